/*
 * Drives the main menu and the switch into play. On start it drops a row of twenty objects into
 * place one after another, fades in the menu and loops the background through five colours. Play
 * and Retry are coroutines that hide menu parts and show the game canvas and player. After a delay
 * they set GameController.isGameStart and spawn the first spike in the middle lane through
 * SpikeController. Other members swap the speech sprite, toggle the settings panel and load
 * scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class MenuLoader : MonoBehaviour
{

    /// <summary>
    /// Start and AnimateStart index 0 to 19, so every slot must be assigned in the inspector.
    /// </summary>
    public GameObject[] Nucels = new GameObject[20];
    public GameObject MainMenuSpeech, MainMenuText, Nucel, PlayButton, RateButton, SettingsButton, BackCanvas,
        FrontCanvas, MainMenuCanvas, PlayerSprite;
    private SpriteRenderer SR;

    // different texts
    public Sprite speech01, speech02, speech03, speech04, speech05, speech06;
    private int speechTextNow;
    public GameObject BG;
    public Image Box;
    public Color colorOne, colorTwo, colorThree, colorFour, colorFive;

    public GameObject NucelsHolder;
    public GameObject SettingsPanel;

    private bool isSettingsOpen = false;


    public static MenuLoader Instance { get; set; }
    void Awake()
    {
        Instance = this;
        DOTween.Init();
    }

    void Start()
    {
        for (int i = 0; i <= 19; i++)
        {
            // A zero-length tween lifts each one 100 units at once, so AnimateStart can tween it
            // back down to where it was placed.
            Nucels[i].transform.DOMove(Nucels[i].transform.position + new Vector3(0f, 100f, 0f), 0f);
        }
        BackCanvas.SetActive(false);
        FrontCanvas.SetActive(false);
        PlayerSprite.SetActive(false);
        StartCoroutine(AnimateStart());
        StartCoroutine(ColorAnimation());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator AnimateStart()
    {
        yield return new WaitForSeconds(.1f);
        for (int i = 0; i <= 19; i++)
        {
            Nucels[i].transform.DOMove(Nucels[i].transform.position + new Vector3(0f, -100f, 0f), .6f);
            // Staggers the drops 0.05 s apart, so the last starts 0.95 s after the first.
            yield return new WaitForSeconds(.05f);
        }
        yield return new WaitForSeconds(.4f);
        MainMenuSpeech.GetComponent<Image>().DOFade(1f, 1f);
        MainMenuText.GetComponent<Image>().DOFade(1f, 1);
        Nucel.GetComponent<Image>().DOFade(1f, 1);
        PlayButton.GetComponent<Image>().DOFade(1f, .7f);
        yield return new WaitForSeconds(.7f);
        PlayButton.transform.DOShakeRotation(1.5f, 30f, 10, 40f);
        RateButton.transform.DOLocalMoveY(-550f, 1);
        SettingsButton.transform.DOLocalMoveY(-550f, 1);
        yield return new WaitForSeconds(1f);

    }

    public void PlayButtonOnClick()
    {
        StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        yield return new WaitForSeconds(.1f);
        PlayButton.GetComponent<Image>().DOFade(0f, 1);
        MainMenuSpeech.GetComponent<Image>().DOFade(0f, 1);
        MainMenuText.GetComponent<Image>().DOFade(0f, 1);
        Nucel.GetComponent<Image>().DOFade(0f, 1);
        NucelsHolder.SetActive(false);
        yield return new WaitForSeconds(1f);
        MainMenuCanvas.SetActive(false);
        BackCanvas.SetActive(true);
        PlayerSprite.SetActive(true);
        PlayerSprite.GetComponent<SpriteRenderer>().DOFade(1f, 1f);

        yield return new WaitForSeconds(1.5f);
        // Set before SpawnSpike, which does nothing unless the game has started.
        GameController.Instance.isGameStart = true;
        SpikeController.Instance.SpawnSpike(2);
        

        yield return new WaitForSeconds(.1f);
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void LoadFrontCanvas()
    {
        FrontCanvas.SetActive(true);
    }

    public void RetryButtonOnClick()
    {
        StartCoroutine(Retry());
    }

    IEnumerator Retry()
    {
        MainMenuCanvas.SetActive(false);
        BackCanvas.SetActive(true);

        GameController.Instance.Retry();
        Player.Instance.Respawn();

        PlayerSprite.GetComponent<SpriteRenderer>().DOFade(1f, 1f);
        // Resets the target lane to the middle to match Player.Respawn, so the next press moves
        // one lane from there.
        PlayerMovement.Instance.newPlayerPosition = 2;
        ScoreManager.Instance.RestartScore();

        yield return new WaitForSeconds(1.5f);
        GameController.Instance.isGameStart = true;
        SpikeController.Instance.SpawnSpike(2);
        // Runs in the same frame as the spawn, before the new spike reads the lane fields halfway
        // through its fade-in, so the lane chain restarts from the middle.
        SpikeController.Instance.SetUp();

        yield return new WaitForSeconds(.2f);
    }

    public void QuitButtonOnClick()
    {
        SceneManager.LoadScene("Main");
    }

    public void ChangeSpeech()
    {
        // Range with ints excludes the upper bound, so the step is 1 to 4 and the same sprite
        // never shows twice in a row. Example: at 5, a step of 3 gives 8, which wraps to 2 and
        // shows speech02.
        int step = UnityEngine.Random.Range(1, 5);
        speechTextNow += step;
        if (speechTextNow > 6)
        {
            speechTextNow -= 6;
        }
        if (speechTextNow == 1)
        {
            MainMenuText.GetComponent<Image>().sprite = speech01;
        }
        else if (speechTextNow == 2)
        {
            MainMenuText.GetComponent<Image>().sprite = speech02;

        }
        else if (speechTextNow == 3)
        {
            MainMenuText.GetComponent<Image>().sprite = speech03;

        }
        else if (speechTextNow == 4)
        {
            MainMenuText.GetComponent<Image>().sprite = speech04;

        }
        else if (speechTextNow == 5)
        {
            MainMenuText.GetComponent<Image>().sprite = speech05;

        }
        else if (speechTextNow == 6)
        {
            MainMenuText.GetComponent<Image>().sprite = speech06;

        }
    }
    IEnumerator ColorAnimation()
    {
        // Each wait matches the 5 s tween, so each colour change begins as the previous one ends.
        yield return new WaitForSeconds(5);
        BG.GetComponent<Image>().DOColor(colorOne, 5);
        yield return new WaitForSeconds(5);
        BG.GetComponent<Image>().DOColor(colorTwo, 5);
        yield return new WaitForSeconds(5);
        BG.GetComponent<Image>().DOColor(colorThree, 5);
        yield return new WaitForSeconds(5);
        BG.GetComponent<Image>().DOColor(colorFour, 5);
        yield return new WaitForSeconds(5);
        BG.GetComponent<Image>().DOColor(colorFive, 5);
        // Starts a fresh copy whose first 5 s wait lets the last tween finish before colourOne
        // begins again.
        StartCoroutine(ColorAnimation());
        yield return new WaitForSeconds(0);

    }

    public void OpenRate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.ShowMeDaWae&hl=en#details-reviews");
    }

    public void OpenSettings()
    {
        // isSettingsOpen records which of the two world heights, 0 or -1000, the panel was last
        // sent to.
        if(!isSettingsOpen)
        {
            SettingsPanel.transform.DOMoveY(0f, .5f);
            isSettingsOpen = true;
        }
        else if(isSettingsOpen)
        {
            SettingsPanel.transform.DOMoveY(-1000f, .5f);
            isSettingsOpen = false;
        }
    }

    public void ChangeSpeechToOff()
    {
        // AudioManager calls this when sound is off, so the menu shows the fifth speech sprite.
        MainMenuText.GetComponent<Image>().sprite = speech05;
    }

}
