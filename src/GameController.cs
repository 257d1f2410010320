/*
 * Runs the game over and retry transitions. Setting isGameOver stops spawning and makes live
 * spikes disable themselves. The result panel slides in and out with DOTween, the HUD is hidden or
 * restored, and the score and best score are shown. isGameStart gates spawning and is set later by
 * MenuLoader. A countdown kept in PlayerPrefs decides which game overs show an ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    public static GameController Instance { get; set; }
    public bool isGameOver;
    public bool isGameStart;
    public GameObject GameOverPanel, Box, Score, ArrowRight, ArrowLeft;
    public Text ScoreValue, HighscoreValue;

    private int numberToAd;

    void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        isGameStart = false;
        ScoreManager.Instance.GetHighscore();
        if (!PlayerPrefs.HasKey("numberToAd"))
            PlayerPrefs.SetInt("numberToAd", 10);
        numberToAd = PlayerPrefs.GetInt("numberToAd");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void GameOver()
    {
        AudioManager.Instance.Mute();
        MenuLoader.Instance.LoadFrontCanvas();
        isGameOver = true;
        GameOverPanel.SetActive(true);
        StartCoroutine(GameOverWait());
        Score.SetActive(false);
        ArrowRight.SetActive(false);
        ArrowLeft.SetActive(false);
        Box.SetActive(false);
        ScoreValue.text = ScoreManager.Instance.score.ToString();

        // Updated before display so a new record shows at once.
        ScoreManager.Instance.SetHighscore();
        HighscoreValue.text = ScoreManager.Instance.highscore.ToString();

        // Example: from the initial 10, each game over saves one less and the ad shows on the
        // tenth. The next game over sets 7 without saving, so the following ad comes seven game
        // overs after that.
        if (numberToAd > 0)
        {
            numberToAd--;
            PlayerPrefs.SetInt("numberToAd", numberToAd);
        }
        else
            numberToAd = 7;

        if (numberToAd == 0)
            AdManager.Instance.ShowAd();

    }

    public IEnumerator GameOverWait()
    {
        GameOverPanel.transform.DOLocalMove(new Vector3(0f, 0f, 0f), .7f);
        yield return new WaitForSeconds(.7f);
    }

    public void Retry()
    {
        isGameOver = false;
        GameOverPanel.transform.DOLocalMoveY(1200f, 1f);
        Score.SetActive(true);
        ArrowRight.SetActive(true);
        ArrowLeft.SetActive(true);
        Box.SetActive(true);
        AudioManager.Instance.Unmute();
    }
}
