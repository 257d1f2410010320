/*
 * Shows a short phrase in one of several text slots when the player moves, then clears it after a
 * second. changeRand advances a counter through ten phrase indices and picks a slot. AnimateText
 * writes that slot's text and blanks it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RandomSpeechLoader : MonoBehaviour
{
    // text array
    public Text[] rand = new Text[6];
    public int speechTextNow;
    string phrase;
    public static RandomSpeechLoader Instance { get; set; }

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void changeRand()
    {
        // Range with ints excludes the upper bound, so slot is 1 to 7 and only 1 to 5 show text;
        // about five moves in seven produce a phrase.
        int slot = UnityEngine.Random.Range(1, 8);
        int step = UnityEngine.Random.Range(1, 10);
        // A step of 1 to 9, wrapped past 10, never repeats the last index. Example: 7 plus 6 gives
        // 13, which wraps to 3.
        speechTextNow += step;
        if (speechTextNow > 10)
        {
            speechTextNow -= 10;
        }

        if (slot <= 5)
        {
            if (speechTextNow == 1)
                phrase = "Run brudda run!";
            else if (speechTextNow == 2)
                phrase = "";
            else if (speechTextNow == 3)
                phrase = "This is not da wae!";
            else if (speechTextNow == 4)
                phrase = "Smell like ebola...";
            else if (speechTextNow == 5)
                phrase = "Best of da best";
            else if (speechTextNow == 6)
                phrase = "";
            else if (speechTextNow == 7)
                phrase = "*cluck cluck cluck*";
            else if (speechTextNow == 8)
                phrase = "";
            else if (speechTextNow == 9)
                phrase = "Bwalalala action";
            else if (speechTextNow == 10)
                phrase = "";
            StartCoroutine(AnimateText(slot, phrase));
        }
    }

    public IEnumerator AnimateText(int location, string speechText)
    {
        if(location <= 5)
        {
            // Slots are 1-based, so slot 1 writes rand[0].
            rand[location - 1].text = speechText;
            yield return new WaitForSeconds(1f);
            rand[location-1].text = "";
        }
    }

}
