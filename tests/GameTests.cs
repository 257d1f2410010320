/*
 * xUnit checks of the game, run through MainScene.Press and Engine.Step at a fixed 1/60 s a frame.
 * Each one asserts on positions, alphas, texts and saved PlayerPrefs. Tests run one at a time
 * because the engine, the button table and the Instance members are static. Run and RunUntil
 * advance game time, and Reload rebuilds the scene with one frame for Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the scene "Main" as the start program does, with PlayerPrefs in a fresh file,
/// and steps the engine 60 frames a second.
/// </summary>
public class GameTests
{
    /// <summary>
    /// One frame at 60 frames a second.
    /// </summary>
    const float Frame = 1f / 60f;

    public GameTests()
    {
        // A new file for each test, so saved values never carry over between tests. Setting Path
        // also empties the cached values.
        PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        MainScene.Load();
        // One frame, so Start runs for every behaviour before the test begins.
        Engine.Step(Frame);
    }

    static void Run(float seconds)
    {
        // Rounds to whole frames: 0.9 s is 54 frames and 1.05 s is 63.
        for (int i = 0; i < Math.Round(seconds / Frame); i++)
            Engine.Step(Frame);
    }

    static void RunUntil(Func<bool> done)
    {
        // Gives up after 600 frames, which is 10 s of game time, and then the assert fails.
        for (int i = 0; i < 600 && !done(); i++)
            Engine.Step(Frame);
        Assert.True(done());
    }

    static void Reload()
    {
        // Objects kept by DontDestroyOnLoad survive the load, and every other object is rebuilt.
        SceneManager.LoadScene("Main");
        Engine.Step(Frame);
    }

    static void PlayUntilHit(string button)
    {
        // The press must be accepted. Otherwise the wait for game over would run out and fail with
        // a less clear message.
        Assert.True(MainScene.Press(button));
        RunUntil(() => GameController.Instance.isGameOver);
    }

    static List<Transform> ActiveSpikes()
    {
        var pool = SpikeController.Instance.transform;
        // Counts an inactive pool spike as gone, even though it remains a child of the pool.
        return Enumerable.Range(0, pool.childCount).Select(pool.GetChild).Where(s => s.gameObject.activeSelf).ToList();
    }

    static string Printed(Action act)
    {
        var printed = new StringWriter();
        var console = Console.Out;
        // Captures the lines printed for ads and opened addresses.
        Console.SetOut(printed);
        try
        {
            act();
        }
        finally
        {
            // Restored in finally, so a failing action does not leave the console redirected for
            // later tests.
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    static float Alpha(GameObject go) => go.GetComponent<Image>().color.a;

    [Fact]
    public void MenuIntroDropsThePiecesFadesInTheMenuAndCyclesTheBackground()
    {
        // Saved before Reload, so the new load reads a best of 7.
        PlayerPrefs.SetInt("highscore", 7);
        Reload();
        var menu = MenuLoader.Instance;
        Engine.Step(Frame);
        // World y equals local y here, because every parent sits at the origin. The piece built at
        // 600 stands at 700 one frame after loading.
        Assert.Equal(700f, menu.Nucels[0].transform.position.y, 3);
        Assert.Equal(7, ScoreManager.Instance.highscore);
        Assert.Equal("ON", AudioManager.Instance.AudioStatus.text);

        Run(0.9f);
        // At 0.9 s the first piece is back at 600 while the last is still at 700, so the pieces
        // drop one after another.
        Assert.Equal(600f, menu.Nucels[0].transform.position.y, 3);
        Assert.Equal(700f, menu.Nucels[19].transform.position.y, 3);

        Run(3.6f);
        Assert.All(menu.Nucels, n => Assert.Equal(600f, n.transform.position.y, 3));
        Assert.All(new[] { menu.MainMenuSpeech, menu.MainMenuText, menu.Nucel, menu.PlayButton }, o => Assert.Equal(1f, Alpha(o)));
        // Rate and Settings have risen from their built y of -700.
        Assert.Equal(-550f, menu.RateButton.transform.localPosition.y, 3);
        Assert.Equal(-550f, menu.SettingsButton.transform.localPosition.y, 3);
        Assert.Equal(0f, menu.PlayButton.transform.eulerAngles.z, 3);

        // One colour every 5 s from 5 s on, each reached after a 5 s tween, then round again.
        var background = menu.BG.GetComponent<Image>();
        // Game time reached so far in this test. Each step runs only the difference to the next
        // mark.
        float at = 4.5f;
        foreach (var (until, color) in new[] { (10.1f, menu.colorOne), (15.1f, menu.colorTwo), (30.1f, menu.colorFive), (35.1f, menu.colorOne) })
        {
            Run(until - at);
            at = until;
            // One decimal place, so the colours are compared only roughly.
            Assert.Equal(color.g, background.color.g, 1);
            Assert.Equal(color.r, background.color.r, 1);
        }
    }

    [Fact]
    public void PlayFadesTheMenuOutShowsTheGameAndBringsTheFirstSpikeInTheMiddle()
    {
        var menu = MenuLoader.Instance;
        Assert.True(MainScene.Press("play"));
        // After 1.2 s the menu has faded out and the game canvas and player are shown.
        Run(1.2f);
        Assert.Equal(0f, Alpha(menu.PlayButton));
        Assert.False(menu.MainMenuCanvas.activeSelf);
        Assert.True(menu.BackCanvas.activeSelf);
        Assert.True(menu.PlayerSprite.activeSelf);

        // At 2.5 s nothing has scored and no spike is up. By 2.7 s the first spike is in, in the
        // middle lane at x 0.
        Run(1.3f);
        Assert.Equal("0", ScoreManager.Instance.scoreText.text);
        Assert.Empty(ActiveSpikes());
        Run(0.2f);
        Assert.Equal("1", ScoreManager.Instance.scoreText.text);
        Assert.Equal(0f, Assert.Single(ActiveSpikes()).position.x);
    }

    [Fact]
    public void SpikesChainInOtherLanesRiseAndScoreFasterAsTheScoreGrows()
    {
        // The player is not hit here, so the chain runs on.
        Player.Instance.GetComponent<PolygonCollider2D>().enabled = false;
        // The first spike is lane 2, which is why the lane list starts with 2.
        MainScene.Press("play");
        RunUntil(() => ScoreManager.Instance.score == 1);
        var first = Assert.Single(ActiveSpikes());
        var lanes = new List<int> { 2 };
        var gaps = new List<int>();
        int frames = 0;
        // Stops at 12 spikes, or after 20 s of frames so that a stalled chain cannot loop forever.
        while (lanes.Count < 12 && frames < 60 * 20)
        {
            Engine.Step(Frame);
            frames++;
            if (frames == 60)
                Assert.InRange(first.GetComponent<SpriteRenderer>().color.a, 0.3f, 0.7f);
            if (frames == 140)
                Assert.Equal(2f, first.position.y, 3);
            if (ScoreManager.Instance.score > lanes.Count)
            {
                lanes.Add(SpikeController.Instance.nextSpikePosition);
                // Lane 1 is x -1.5 and lane 3 is x 1.5. The new spike must start at y -1.
                Assert.Contains(ActiveSpikes(), s => s.position.x == 1.5f * (lanes[^1] - 2) && s.position.y == -1f);
                // Frames since the previous score, because the sum of earlier gaps equals the
                // frame count at that score.
                gaps.Add(frames - gaps.Sum());
            }
        }
        Assert.Equal(12, lanes.Count);
        // No two spikes in a row share a lane.
        Assert.All(lanes.Zip(lanes.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
        Assert.Equal(lanes.Count, ScoreManager.Instance.score);
        Assert.True(gaps[^1] < gaps[0]);
        // The pool reuses spikes, so only a few children exist after twelve spikes.
        Assert.InRange(SpikeController.Instance.transform.childCount, 2, 4);

        // Where the shrinking waits would reach zero, a spike is still fully shown before it rises.
        ScoreManager.Instance.score = 100;
        Run(3);
        int rising = 0;
        for (int i = 0; i < 120; i++, Engine.Step(Frame))
            foreach (var spike in ActiveSpikes().Where(s => s.position.y > -1f && s.position.y < 2f))
            {
                rising++;
                Assert.True(spike.GetComponent<SpriteRenderer>().color.a > 0.9f);
            }
        // Makes sure some rising spike was actually checked, so the alpha test above cannot pass
        // vacuously.
        Assert.True(rising > 0);
    }

    [Fact]
    public void MovesSlideOneLaneTheEdgeButtonDoesNothingAndAPhraseShowsForASecond()
    {
        MainScene.Press("play");
        Run(1.2f);
        var player = Player.Instance.transform;
        Assert.True(MainScene.Press("left"));
        Run(0.2f);
        // One press slides the player one lane in under 0.2 s.
        Assert.Equal(-1.5f, player.position.x, 3);
        // Refused at the left edge: the button is either not interactable or hidden.
        Assert.False(MainScene.Press("left"));
        Assert.True(MainScene.Press("right"));
        // One frame between the two presses to the right.
        Engine.Step(Frame);
        Assert.True(MainScene.Press("right"));
        Run(0.2f);
        Assert.Equal(1.5f, player.position.x, 3);
        Assert.False(MainScene.Press("right"));

        // The player is not hit here, so the moves go on.
        Player.Instance.GetComponent<PolygonCollider2D>().enabled = false;
        // Just over a second with no moves, so every slot is empty.
        Run(1.05f);
        var slots = RandomSpeechLoader.Instance.rand.Take(5).ToList();
        Assert.All(slots, t => Assert.Equal("", t.text));
        // Alternating moves for up to 80 frames, until some phrase appears.
        for (int i = 0; i < 80 && slots.All(t => t.text == ""); i++)
        {
            MainScene.Press(i % 2 == 0 ? "left" : "right");
            Engine.Step(Frame);
        }
        // Exactly one slot shows a phrase, and it is gone again after about a second.
        Assert.Single(slots, t => t.text != "");
        Run(1.05f);
        Assert.All(slots, t => Assert.Equal("", t.text));
    }

    [Fact]
    public void AHitEndsTheGameAndABeatenBestIsSavedForTheNextStart()
    {
        PlayUntilHit("play");
        var game = GameController.Instance;
        Assert.False(Player.Instance.gameObject.activeSelf);
        // The music is silenced on a hit.
        Assert.Equal(0f, AudioManager.Instance.BGM.volume);
        Assert.All(new[] { game.Score, game.ArrowLeft, game.ArrowRight, game.Box }, o => Assert.False(o.activeSelf));
        Run(0.8f);
        // After 0.8 s the panel has slid from 1200 down to 0.
        Assert.Equal(0f, game.GameOverPanel.transform.localPosition.y, 3);
        int score = ScoreManager.Instance.score;
        Assert.True(score > 0);
        Assert.Equal(score.ToString(), game.ScoreValue.text);
        // The first game starts from a best of 0, so any score above 0 beats it.
        Assert.Equal(score.ToString(), game.HighscoreValue.text);

        // Assigning Path again empties the cache, so the best below is read back from the file.
        // This proves it was written.
        PlayerPrefs.Path = PlayerPrefs.Path;
        Reload();
        Assert.Equal(score, ScoreManager.Instance.highscore);
    }

    [Fact]
    public void TheGameOverThatBringsTheCountdownToZeroShowsAnAd()
    {
        // A fresh file reads 0 for a missing key, so the 10 seen here was written by the load.
        Assert.Equal(10, PlayerPrefs.GetInt("numberToAd"));
        Assert.DoesNotContain("[ad]", Printed(() => PlayUntilHit("play")));
        Assert.Equal(9, PlayerPrefs.GetInt("numberToAd"));

        PlayerPrefs.SetInt("numberToAd", 1);
        Reload();
        Assert.Contains("[ad]", Printed(() => PlayUntilHit("play")));
        Assert.Equal(0, PlayerPrefs.GetInt("numberToAd"));
        // Waits until the panel's buttons can take a press.
        Run(3f);
        // With the countdown at 0, this game over shows no ad and leaves it at 0.
        Assert.DoesNotContain("[ad]", Printed(() => PlayUntilHit("retry")));
        Assert.Equal(0, PlayerPrefs.GetInt("numberToAd"));
        Run(3f);
        PlayUntilHit("retry");
        // The game over after that sets the countdown to 6.
        Assert.Equal(6, PlayerPrefs.GetInt("numberToAd"));
    }

    [Fact]
    public void RetryBringsTheGameBackAndRestartsTheChainInTheMiddle()
    {
        PlayUntilHit("play");
        // Retries as soon as the panel is in; the spikes of the last game are gone by then.
        Run(0.8f);
        Assert.True(MainScene.Press("retry"));
        var game = GameController.Instance;
        var audio = AudioManager.Instance;
        Assert.All(new[] { game.Score, game.ArrowLeft, game.ArrowRight, game.Box }, o => Assert.True(o.activeSelf));
        // Both sources are back at their built volumes.
        Assert.Equal((0.5f, 1f), (audio.BGM.volume, audio.BGM02.volume));
        Assert.True(Player.Instance.gameObject.activeSelf);
        Assert.Equal(0f, Player.Instance.transform.position.x);
        Assert.Equal("0", ScoreManager.Instance.scoreText.text);

        Run(1.1f);
        // The panel has slid back up to 1200.
        Assert.Equal(1200f, game.GameOverPanel.transform.localPosition.y, 3);
        Run(0.5f);
        // The chain starts again in the middle lane, as in the first game.
        Assert.Equal("1", ScoreManager.Instance.scoreText.text);
        Assert.Equal(0f, Assert.Single(ActiveSpikes()).position.x);
        Assert.False(game.isGameOver);
    }

    [Fact]
    public void QuitLoadsMainAfreshAndKeepsTheBest()
    {
        PlayUntilHit("play");
        int best = ScoreManager.Instance.highscore;
        var before = MenuLoader.Instance;
        Assert.True(MainScene.Press("quit"));
        // Two frames after the press, MenuLoader.Instance belongs to a new load.
        Engine.Step(Frame);
        Engine.Step(Frame);
        var menu = MenuLoader.Instance;
        Assert.NotSame(before, menu);
        Assert.True(menu.MainMenuCanvas.activeSelf);
        Assert.False(menu.BackCanvas.activeSelf);
        Assert.Equal(700f, menu.Nucels[0].transform.position.y, 3);
        Assert.Equal(best, ScoreManager.Instance.highscore);
    }

    [Fact]
    public void AudioTogglesTracksAndTheChoiceHoldsAtTheNextLoad()
    {
        Assert.True(MainScene.Press("audio"));
        var audio = AudioManager.Instance;
        Assert.Equal(("OFF", false, true), (audio.AudioStatus.text, audio.BGM.isPlaying, audio.BGM02.isPlaying));
        // Pressing audio also changes the menu text's sprite.
        Assert.Equal("speech05", MenuLoader.Instance.MainMenuText.GetComponent<Image>().sprite.name);

        Reload();
        audio = AudioManager.Instance;
        // The OFF choice still holds after reloading.
        Assert.Equal(("OFF", false, true), (audio.AudioStatus.text, audio.BGM.isPlaying, audio.BGM02.isPlaying));
        Assert.True(MainScene.Press("audio"));
        Assert.Equal(("ON", true, false), (audio.AudioStatus.text, audio.BGM.isPlaying, audio.BGM02.isPlaying));
        Assert.Equal("ON", PlayerPrefs.GetString("StoredIsAudioOn"));
    }

    [Fact]
    public void ATapOnTheCharacterNeverShowsTheSameSpeechTwice()
    {
        var image = MenuLoader.Instance.MainMenuText.GetComponent<Image>();
        for (int i = 0; i < 30; i++)
        {
            var before = image.sprite;
            Assert.True(MainScene.Press("speech"));
            // Compares references. The six sprites are distinct objects, so a different name means
            // a different object.
            Assert.NotSame(before, image.sprite);
        }
    }

    [Fact]
    public void RateOpensTheStoreReviewPage()
    {
        string printed = Printed(() => MainScene.Press("rate"));
        Assert.StartsWith("[open] https://play.google.com/store/apps/details?id=", printed);
        // Trim removes the newline that WriteLine adds.
        Assert.EndsWith("#details-reviews", printed.Trim());
    }

    [Fact]
    public void SettingsSlidesThePanelUpAndBack()
    {
        var panel = MenuLoader.Instance.SettingsPanel.transform;
        Assert.True(MainScene.Press("settings"));
        // Each slide takes under 0.6 s, up to y 0 and back down to -1000.
        Run(0.6f);
        Assert.Equal(0f, panel.position.y, 3);
        Assert.True(MainScene.Press("settings"));
        Run(0.6f);
        Assert.Equal(-1000f, panel.position.y, 3);
    }

    [Fact]
    public void TheNextSpikeIsAlwaysInAnotherLaneAndBothOthersCome()
    {
        var spikes = SpikeController.Instance;
        foreach (int lane in new[] { 1, 2, 3 })
            foreach (int previous in new[] { 1, 2, 3 })
            {
                var next = new HashSet<int>();
                // 200 draws for each of the nine lane and previous-lane pairs, so any lane that
                // can come almost surely shows up.
                for (int i = 0; i < 200; i++)
                {
                    spikes.spikePosition = lane;
                    spikes.prevSpikePosition = previous;
                    spikes.DetermineNextSpike();
                    next.Add(spikes.nextSpikePosition);
                }
                // Order sorts ascending. The next lane is never the current one, and the previous
                // lane never removes a choice.
                Assert.Equal(new[] { 1, 2, 3 }.Where(l => l != lane), next.Order());
            }
    }

    [Fact]
    public void AScoreThatOnlyTiesTheBestSavesNothing()
    {
        var score = ScoreManager.Instance;
        score.highscore = 5;
        score.score = 5;
        score.SetHighscore();
        // A tie writes nothing, so the fresh file still reads 0 for the missing key.
        Assert.Equal(0, PlayerPrefs.GetInt("highscore"));
    }

    [Fact]
    public void ThePoolReusesAnInactiveSpikeBeforeMakingANewOne()
    {
        var spikes = SpikeController.Instance;
        // Set directly, so spikes can be spawned without pressing play.
        GameController.Instance.isGameStart = true;
        spikes.SpawnSpike(1);
        var first = spikes.transform.GetChild(0).gameObject;
        spikes.SpawnSpike(3);
        Assert.Equal(2, spikes.transform.childCount);
        first.SetActive(false);
        spikes.SpawnSpike(2);
        // Spawning after the first spike is deactivated reuses it instead of adding a third child.
        Assert.Equal(2, spikes.transform.childCount);
        Assert.True(first.activeSelf);
        // The reused spike is active again and moved to lane 2 at x 0.
        Assert.Equal(0f, first.transform.position.x);
    }
}
