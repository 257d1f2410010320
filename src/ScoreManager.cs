/*
 * Keeps the running score, one point per spawned spike, and a best score saved under the highscore
 * key. Awake seeds that key with 0 on the first run. SetHighscore writes it only when it is
 * beaten, which GameController checks at game over.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance { get; set; }
    public int score, highscore;

    public Text scoreText;

    void Awake()
    {
        Instance = this;
        GameStartedFirstTime();

    }

    void Start()
    {
        GetHighscore();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AddScore()
    {
        score += 1;
        scoreText.text = score.ToString();
    }

    public void RestartScore()
    {
        score = 0;
        scoreText.text = score.ToString();
    }

    public void SetHighscore()
    {
        // A tie leaves the stored best untouched.
        if (score > highscore)
        {
            highscore = score;
            PlayerPrefs.SetInt("highscore", highscore);
        }
    }

    public void GetHighscore()
    {
        highscore = PlayerPrefs.GetInt("highscore");
    }

    void MakeSingleton()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void GameStartedFirstTime()
    {
        // The marker key stays set afterwards, so later launches never reset the best score.
        if (!PlayerPrefs.HasKey("isGameStartedFirstTime"))
        {
            PlayerPrefs.SetInt("highscore", 0);
            PlayerPrefs.SetInt("isGameStartedFirstTime", 0);
        }
    }

}
