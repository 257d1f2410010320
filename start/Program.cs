/*
 * Builds the scene "Main" in code and drives it from standard input, one frame at a time.
 * MainScene.Build creates every behaviour, canvas, button and sprite, and wires their fields while
 * Engine.Load holds back Awake and OnEnable. It also records each button under a short key for
 * Press. Program.Main reads button keys on a background thread and presses at most one of them
 * each frame. It steps the engine by the real time that has passed and prints MainScene.Screen
 * whenever that line differs from the last one printed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for the scene "Main": builds it in code, presses its buttons as a tap
/// would and tells what the screen shows as one line of text.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Short key to button, as used by Press and the input lines. A later button under the same key
    /// replaces the earlier one.
    /// </summary>
    static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    /// <summary>
    /// White with zero alpha, so an object built with it starts invisible. Screen counts an object
    /// as shown only once its alpha reaches 0.5.
    /// </summary>
    static readonly Color clear = new Color(1f, 1f, 1f, 0f);

    public static void Load()
    {
        SceneManager.Register("Main", Build);
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// Presses the named button through its onClick, only when it is interactable and shown.
    /// </summary>
    public static bool Press(string name)
    {
        // Returns false for an unknown key. It also returns false when the button is not
        // interactable or when it or any parent is inactive, so a hidden button can never be
        // pressed.
        if (!buttons.TryGetValue(name, out var button) || !button.interactable || !button.gameObject.activeInHierarchy)
            return false;
        // Listeners run synchronously, so any state they change is already in place when Press
        // returns.
        button.onClick.Invoke();
        return true;
    }

    /// <summary>
    /// The parent is set without keeping the world position, and then x and y are set as the local
    /// position. Under a null parent they are world coordinates.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, float x = 0f, float y = 0f) where T : Component, new() =>
        Make(name, parent, x, y).AddComponent<T>();

    static Image Picture(string name, Transform parent, float x = 0f, float y = 0f, Color? color = null)
    {
        var image = Add<Image>(name, parent, x, y);
        // A null colour keeps the Image's default opaque white.
        image.color = color ?? image.color;
        return image;
    }

    /// <summary>
    /// The key is what Press looks up, and the name is the GameObject's name; the two can differ
    /// ("play" and "Play").
    /// </summary>
    static GameObject Button(string key, string name, Transform parent, UnityAction onClick, float x = 0f, float y = 0f, Color? color = null)
    {
        var button = Picture(name, parent, x, y, color).gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        buttons[key] = button;
        return button.gameObject;
    }

    static Color Rgb(float r, float g, float b) => new Color(r, g, b);

    /// <summary>
    /// Runs inside Engine.Load while loading is set, so no behaviour's Awake or OnEnable runs until
    /// every field below has been assigned.
    /// </summary>
    static void Build()
    {
        // Drops the previous load's buttons, so a key never points to a button from a scene that
        // has been replaced.
        buttons.Clear();
        var menu = Add<MenuLoader>("MenuLoader");
        var audio = Add<AudioManager>("AudioManager");
        var game = Add<GameController>("GameController");
        var score = Add<ScoreManager>("ScoreManager");
        var spikes = Add<SpikeController>("SpikeController");
        var movement = Add<PlayerMovement>("PlayerMovement");
        var speech = Add<RandomSpeechLoader>("RandomSpeechLoader");
        Add<AdManager>("AdManager");

        // Two sources on one object: BGM at half volume, and BGM02 at the default volume of 1.
        audio.BGM = audio.gameObject.AddComponent<AudioSource>();
        audio.BGM.volume = 0.5f;
        audio.BGM02 = audio.gameObject.AddComponent<AudioSource>();

        menu.BG = Picture("BG", null, color: Rgb(0.2f, 0.6f, 0.9f)).gameObject;
        menu.colorOne = Rgb(0.9f, 0.3f, 0.3f);
        menu.colorTwo = Rgb(0.9f, 0.7f, 0.2f);
        menu.colorThree = Rgb(0.3f, 0.8f, 0.4f);
        menu.colorFour = Rgb(0.2f, 0.6f, 0.9f);
        menu.colorFive = Rgb(0.6f, 0.3f, 0.8f);
        // Six blank sprites named speech01 to speech06. Only the name tells them apart, and Screen
        // reports that name.
        var sprites = Enumerable.Range(1, 6).Select(i => new Sprite { name = "speech0" + i }).ToArray();
        (menu.speech01, menu.speech02, menu.speech03, menu.speech04, menu.speech05, menu.speech06) =
            (sprites[0], sprites[1], sprites[2], sprites[3], sprites[4], sprites[5]);

        var mainMenu = Make("MainMenuCanvas").transform;
        menu.MainMenuCanvas = mainMenu.gameObject;
        menu.NucelsHolder = Make("NucelsHolder", mainMenu);
        // Twenty pieces in one row, 50 units apart: x runs from -475 for i = 0 to 475 for i = 19,
        // all at y 600.
        for (int i = 0; i < 20; i++)
            menu.Nucels[i] = Picture("Nucel" + (i + 1), menu.NucelsHolder.transform, -475f + 50f * i, 600f).gameObject;
        menu.MainMenuSpeech = Picture("MainMenuSpeech", mainMenu, 150f, 300f, clear).gameObject;
        menu.MainMenuText = Picture("MainMenuText", mainMenu, 150f, 300f, clear).gameObject;
        menu.MainMenuText.GetComponent<Image>().sprite = menu.speech06;
        menu.Nucel = Button("speech", "Nucel", mainMenu, menu.ChangeSpeech, -150f, 100f, clear);
        menu.PlayButton = Button("play", "Play", mainMenu, menu.PlayButtonOnClick, 0f, -300f, clear);
        menu.RateButton = Button("rate", "Rate", mainMenu, menu.OpenRate, -200f, -700f);
        menu.SettingsButton = Button("settings", "Settings", mainMenu, menu.OpenSettings, 200f, -700f);
        // Starts at y -1000. Screen calls it open once it is above -500, halfway to 0.
        menu.SettingsPanel = Make("SettingsPanel", mainMenu, 0f, -1000f);
        Button("audio", "Audio", menu.SettingsPanel.transform, audio.AudioTurnOff);
        // This field's text is what Screen prints after "audio".
        audio.AudioStatus = Add<Text>("AudioStatus", menu.SettingsPanel.transform, 0f, -100f);

        var back = Make("BackCanvas").transform;
        menu.BackCanvas = back.gameObject;
        // Shows "0" until the first score arrives.
        score.scoreText = Add<Text>("Score", back, 0f, 800f);
        score.scoreText.text = "0";
        game.Score = score.scoreText.gameObject;
        game.ArrowLeft = Button("left", "ArrowLeft", back, movement.MoveLeftOnClick, -300f, -800f);
        game.ArrowRight = Button("right", "ArrowRight", back, movement.MoveRightOnClick, 300f, -800f);
        // Gives the movement behaviour the arrow buttons themselves, not just their GameObjects.
        movement.MoveLeft = game.ArrowLeft.GetComponent<Button>();
        movement.MoveRight = game.ArrowRight.GetComponent<Button>();
        menu.Box = Picture("Box", back, 0f, -800f);
        game.Box = menu.Box.gameObject;
        for (int i = 0; i < 5; i++)
            speech.rand[i] = Add<Text>("Speech" + (i + 1), back, -400f + 200f * i, 500f);

        var front = Make("FrontCanvas").transform;
        menu.FrontCanvas = front.gameObject;
        // Starts at y 1200, above the play area.
        game.GameOverPanel = Make("GameOverPanel", front, 0f, 1200f);
        game.ScoreValue = Add<Text>("ScoreValue", game.GameOverPanel.transform, 0f, 100f);
        game.HighscoreValue = Add<Text>("HighscoreValue", game.GameOverPanel.transform, 0f, 0f);
        Button("retry", "Retry", game.GameOverPanel.transform, menu.RetryButtonOnClick, -200f, -200f);
        Button("quit", "Quit", game.GameOverPanel.transform, menu.QuitButtonOnClick, 200f, -200f);

        var player = Make("PlayerSprite", null, 0f, 1.2f);
        // localPosition is a field of the class, so setting its z changes the transform in place.
        // Contacts compare only x and y.
        player.transform.localPosition.z = 1f;
        player.AddComponent<SpriteRenderer>().color = clear;
        player.AddComponent<PolygonCollider2D>();
        player.AddComponent<Player>();
        menu.PlayerSprite = movement.PlayerSprite = player;
        // The three lane positions at x -1.5, 0 and 1.5. Lane maps them to 1, 2 and 3.
        movement.positionOne = new Vector3(-1.5f, 1.2f, 1f);
        movement.positionTwo = new Vector3(0f, 1.2f, 1f);
        movement.positionThree = new Vector3(1.5f, 1.2f, 1f);
        movement.playerSpeed = 0.1f;

        // The spike is left inactive, so Engine.Load does not wake its Spikes behaviour and
        // Contacts skip it. Screen reads only SpikeController's children, so this object is never
        // listed.
        var spike = Make("Spike", null, 0f, -1f);
        spike.tag = "Spike";
        spike.SetActive(false);
        spike.AddComponent<SpriteRenderer>().color = clear;
        spike.AddComponent<PolygonCollider2D>();
        spike.AddComponent<Spikes>();
        spikes.spike = spike;
        spikes.appearanceTime = 2f;
        spikes.spikeUpSpeed = 0.2f;
        spikes.waitTime = 0.3f;
        spikes.disappearanceTime = 0.5f;
    }

    /// <summary>
    /// What a player sees, rounded so that the line changes only when a player would notice.
    /// </summary>
    public static string Screen()
    {
        // Reads the behaviours through their static Instance members, so it reflects the objects
        // of the latest load.
        var menu = MenuLoader.Instance;
        var game = GameController.Instance;
        // Uses activeSelf, so the menu branch depends only on the canvas's own flag.
        if (menu.MainMenuCanvas.activeSelf)
        {
            var audio = AudioManager.Instance;
            // BGM is checked first. If neither source is playing, the track is "none".
            string track = audio.BGM.isPlaying ? "track 1" : audio.BGM02.isPlaying ? "track 2" : "none";
            // A sprite left null prints as an empty name.
            return $"MENU | speech {menu.MainMenuText.GetComponent<Image>().sprite?.name}"
                + $" | play {(menu.PlayButton.GetComponent<Image>().color.a >= 0.5f ? "shown" : "hidden")}"
                + $" | settings {(menu.SettingsPanel.transform.position.y > -500f ? "open" : "closed")}"
                + $" | audio {audio.AudioStatus.text}, music {track}";
        }
        if (game.isGameOver)
            return $"GAME OVER | score {game.ScoreValue.text} | best {game.HighscoreValue.text}";
        // Lists a pool spike only when it is active and at least half opaque. "rising" marks a
        // spike above y -0.5, which is raised from its starting height of -1.
        var pool = SpikeController.Instance.transform;
        var shown = Enumerable.Range(0, pool.childCount).Select(pool.GetChild)
            .Where(s => s.gameObject.activeSelf && s.GetComponent<SpriteRenderer>().color.a >= 0.5f)
            .Select(s => Lane(s.position.x) + (s.position.y > -0.5f ? " rising" : "")).OrderBy(s => s);
        // Only the first five slots are read. Empty texts are skipped, and slot numbers are
        // 1-based.
        var said = RandomSpeechLoader.Instance.rand.Take(5).Select((t, i) => (t.text, i))
            .Where(s => s.text != "").Select(s => $"slot {s.i + 1} \"{s.text}\"");
        return $"GAME | score {ScoreManager.Instance.scoreText.text}"
            + $" | player {(menu.PlayerSprite.activeSelf ? "lane " + Lane(menu.PlayerSprite.transform.position.x) : "hidden")}"
            + $" | spikes [{string.Join(", ", shown)}] | speech [{string.Join(", ", said)}]";
    }

    /// <summary>
    /// Maps x to lanes: -1.5 gives 1, 0 gives 2, 1.5 gives 3. Midway points round to even, so x =
    /// 0.75 gives 0.5, which rounds to 0, which is lane 2.
    /// </summary>
    static int Lane(float x) => (int)Math.Round(x / 1.5f) + 2;
}

public static class Program
{
    /// <summary>
    /// Runs the scene in real time, about 60 frames a second; each input line names a button
    /// (one press a frame), and the end of the input ends the program.
    /// </summary>
    public static void Main()
    {
        // Filled by the reader thread and emptied by the frame loop.
        var presses = new ConcurrentQueue<string>();
        bool inputEnded = false;
        // A background thread, so a ReadLine still blocked there does not keep the process alive
        // after Main returns.
        new Thread(() =>
        {
            string line;
            // Trimmed and lowercased, so " Play" matches the key "play".
            while ((line = Console.ReadLine()) != null)
                presses.Enqueue(line.Trim().ToLowerInvariant());
            // Set only after the last line has been queued. Once the loop sees it, an empty queue
            // means every press has been handled.
            Volatile.Write(ref inputEnded, true);
        }) { IsBackground = true }.Start();

        MainScene.Load();
        var clock = Stopwatch.StartNew();
        double last = 0;
        string shown = null;
        // Keeps going until input has ended and every queued press has been used.
        while (!Volatile.Read(ref inputEnded) || !presses.IsEmpty)
        {
            // At most one press each frame. A refused or unknown name is dropped silently.
            if (presses.TryDequeue(out var name))
                MainScene.Press(name);
            // Steps by measured real time, so a slow frame moves the game further rather than
            // falling behind.
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - last));
            last = now;
            string screen = MainScene.Screen();
            // Prints only when the line changes, so the output stays quiet while nothing visible
            // moves.
            if (screen != shown)
                Console.WriteLine(shown = screen);
            // About 16 ms a frame, which gives roughly 60 frames a second.
            Thread.Sleep(16);
        }
    }
}
