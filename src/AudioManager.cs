/*
 * Restores the saved sound setting on start and toggles it from a button, writing ON or OFF to
 * PlayerPrefs and to a status label. The on state plays BGM with BGM02 stopped, and the off state
 * swaps them and sets the menu speech sprite through MenuLoader. Mute and Unmute change only
 * volumes, so game over silences both sources without changing which one plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    // Start is called before the first frame update
    public AudioSource BGM;
    public AudioSource BGM02;
    public static AudioManager Instance { get; set; }
    public Text AudioStatus;
    private string StoredIsAudioOn;
    private bool IsAudioOn = true;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Loads the saved flag first; MenuLoader.Instance is already set, because scene Awake
        // calls run before Start calls.
        GetAudio();
        if (IsAudioOn)
        {
            Play();
        }
        else
        {
            Stop();
            MenuLoader.Instance.ChangeSpeechToOff();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Stop()
    {
        BGM.Stop();
        BGM02.Play();

        MenuLoader.Instance.ChangeSpeechToOff();
    }

    public void Play()
    {
        BGM.Play();
        BGM02.Stop();
    }

    public void Mute()
    {
        BGM.volume = 0;
        BGM02.volume = 0;
    }

    public void Unmute()
    {
        BGM.volume = 0.5f;
        BGM02.volume = 1f;
    }

    public void AudioTurnOff()
    {
        if (IsAudioOn == true)
        {
            IsAudioOn = false;
            Stop();
            AudioStatus.text = "OFF";
            PlayerPrefs.SetString("StoredIsAudioOn", "OFF");
        }
        else
        {
            IsAudioOn = true;
            Play();
            AudioStatus.text = "ON";
            PlayerPrefs.SetString("StoredIsAudioOn", "ON");
        }
    }

    public void GetAudio()
    {
        StoredIsAudioOn = PlayerPrefs.GetString("StoredIsAudioOn");
        // A missing key, or any value other than OFF, counts as on.
        if (StoredIsAudioOn == "OFF")
        {
            IsAudioOn = false;
            AudioStatus.text = "OFF";
        }
        else
        {
            IsAudioOn = true;
            AudioStatus.text = "ON";
        }
    }


}
