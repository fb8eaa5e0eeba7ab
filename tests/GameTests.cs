/*
 * Plays the real scenes end to end through GameTest's text commands and single frames. It checks
 * scene flow, orb motion and counts, sun colour switching, scoring, game-over reporting, the
 * tutorial, menu buttons, keys and saved stats. Waits are in seconds of engine time, and the tests
 * treat one frame as a thirtieth of a second. Service calls are read back from the captured log,
 * either by substring or by counting lines.
 */
using System.IO;
using System.Linq;
using EasyMobile;
using UnityEngine;
using Xunit;

public class GameTests : GameTest
{
    /// <summary>
    /// Splash moves to Game two seconds in, so waiting 3 seconds leaves a round running.
    /// </summary>
    void StartGame()
    {
        Engine.LoadSceneNow("Splash");
        Run("wait 3");
    }

    /// <summary>Holds the tap button until an orb of another colour ends the game.</summary>
    void LoseRound()
    {
        Run("down TapButton");
        // Holding from the start means the first orb of another colour ends the round, which
        // removes ScoreText. The loop stops after 60 × 30 frames, and the assert fails if the
        // round never ended.
        for (int i = 0; i < 60 * 30 && Shown("ScoreText") != null; i++) Engine.Frame();
        Assert.Null(Shown("ScoreText"));
    }

    [Fact]
    public void SplashInitialisesTheServicesAndLoadsGameTwoSecondsLater()
    {
        Engine.LoadSceneNow("Splash");
        // At 1.9 s Splash is still up and has already logged ManagedInit. Another 0.2 s crosses
        // the two-second mark.
        Run("wait 1.9");
        Assert.Equal("Splash", scene);
        Assert.Contains("GameServices: ManagedInit", log);
        Run("wait 0.2");
        Assert.Equal("Game", scene);
        // A fresh Game starts with exactly one orb.
        Assert.Single(Orbs());
    }

    [Theory]
    [InlineData(0, "Game")]
    [InlineData(1, "Mode")]
    public void LoaderGoesToModeOnlyOnceTheTutorialIsFinished(int finished, string next)
    {
        PlayerPrefs.SetInt("IsTutorialFinished", finished);
        Engine.LoadSceneNow("Loader");
        // At 0.4 s Loader is still showing. After a further 0.1 s and one frame, it has moved on:
        // to Game when the flag is 0, to Mode when it is 1.
        Run("wait 0.4");
        Assert.Equal("Loader", scene);
        Engine.Run(0.1f);
        Engine.Frame();
        Assert.Equal(next, scene);
    }

    [Fact]
    public void ModeSlidesItsButtonsInAndAsksForGameAtOnce()
    {
        Engine.LoadSceneNow("Mode");
        Transform zen = Shown("ZenButton").transform;
        // Before any frame has run, ZenButton sits at y 700, ready to slide in.
        Assert.Equal(new Vector3(0, 700, 0), zen.localPosition);
        // With Mode enabled, a single frame is enough to reach Game.
        Engine.Frame();
        Assert.Equal("Game", scene);
    }

    [Theory]
    [InlineData("ZenButton", Game.Mode.kZen)]
    [InlineData("InsanityButton", Game.Mode.kInsanity)]
    public void ADelayedModeClickSetsTheModeAndLoadsGame(string button, Game.Mode mode)
    {
        // The mode starts as the opposite one, so the final assert can only pass if the click set
        // it.
        Game.sMode = mode == Game.Mode.kZen ? Game.Mode.kInsanity : Game.Mode.kZen;
        Engine.LoadSceneNow("Mode");
        // Disabling Mode stops its immediate jump to Game, which leaves the buttons in place to be
        // clicked.
        Object.FindObjectOfType<Mode>().enabled = false;
        Run("wait 0.2");
        // After 0.2 s the two buttons sit at mirrored heights about y 0.
        Assert.Equal(Shown(button == "ZenButton" ? "InsanityButton" : "ZenButton").transform.localPosition.y, -Shown(button).transform.localPosition.y);
        Run("click " + button);
        // The click shrinks the button to 0.9 at once. The scene is still Mode at 0.1 s, and by
        // 0.25 s the mode is set and Game is loaded.
        Assert.Equal(0.9f, Shown(button).transform.localScale.x, 3);
        Run("wait 0.1");
        Assert.Equal("Mode", scene);
        Run("wait 0.15");
        Assert.Equal(mode, Game.sMode);
        Assert.Equal("Game", scene);
    }

    [Fact]
    public void OrbsTakeDistinctSpeedsAndLiveColoursAndFollowTheirOwnSkewedOrbits()
    {
        StartGame();
        // Scoring a point brings a second orb, which the speed comparison below needs.
        Assert.True(PlayCarefully(() => Orbs().Length >= 2, 60));
        Sphere[] orbs = Orbs();
        var colors = Object.FindObjectOfType<GameColors>().mColorMats.Select(c => c.mColor).ToList();
        Assert.All(orbs, o => Assert.Contains(OrbColor(o), colors));

        Vector3[] before = orbs.Select(o => o.transform.position).ToArray();
        Quaternion spin = orbs[0].transform.Find("Vis/Mesh").localRotation;
        Engine.Frame();
        float[] steps = orbs.Select((o, i) => Vector3.Distance(o.transform.position, before[i])).ToArray();
        // Each step falls between 0.001 and 10/30 units, which is at most 10 units a second at 30
        // frames a second. This matches the 3–10 speed range checked at the end.
        Assert.All(steps, s => Assert.InRange(s, 0.001f, 10f / 30));
        Assert.NotEqual(steps[0], steps[1], 4);
        Vector3 heading = (orbs[0].transform.position - before[0]).normalized;
        // A dot product above 0.9 means Vis faces within about 26 degrees of the way the orb just
        // moved. Meanwhile the Mesh under it spins from frame to frame.
        Assert.True(Vector3.Dot(orbs[0].transform.Find("Vis").forward, heading) > 0.9f);
        Assert.NotEqual(spin, orbs[0].transform.Find("Vis/Mesh").localRotation);

        float speed = 0;
        // Thirty requests in a row give thirty different speeds.
        var handed = Enumerable.Range(0, 30).Select(_ => { Game.sInstance.RequestSphereSpeed(ref speed); return speed; }).ToList();
        Assert.Equal(30, handed.Distinct().Count());
        Assert.All(handed, s => Assert.InRange(s, 3f, 10f));
    }

    [Theory]
    [InlineData(Game.Mode.kZen, new[] { 2, 1, 2, 3, 2, 1, 2, 3, 4 })]
    [InlineData(Game.Mode.kInsanity, new[] { 2, 3, 4, 5 })]
    public void TheOrbCountSwingsBetweenOneAndARisingCeiling(Game.Mode mode, int[] counts)
    {
        // Zen drops back to one orb and then climbs to a higher peak each cycle
        // (2,1,2,3,2,1,2,3,4). Insanity only climbs (2,3,4,5).
        Game.sMode = mode;
        StartGame();
        foreach (int count in counts)
        {
            // Absorbs one live orb the way SphereCollision does, with the sun lit on it.
            Sphere orb = Orbs().OrderBy(o => o.GetInstanceID()).First();
            // The orb leaves the pool before the event fires, so the count read next reflects only
            // what the event's handlers kept or added.
            orb.GetComponent<NoPoolInstance>().ReturnToPool();
            Game.sInstance.FireSphereDestroyed();
            Assert.Equal(count, Orbs().Length);
        }
    }

    [Fact]
    public void HoldingLightsTheSunAndReleasingSwitchesToAnotherLiveColour()
    {
        PlayerPrefs.SetInt("IsTutorialFinished", 1);
        StartGame();
        Transform sun = Shown("Player").transform;
        NoSound sound = NoSound.sInstance;
        // The idle material is captured before pressing, to show that releasing restores it.
        Material idle = sun.Find("Vis/Sphere").GetComponent<MeshRenderer>().sharedMaterial;

        Run("down TapButton");
        Assert.True(sound.GetAudioSource("PlayerActive").isPlaying);
        var mats = Object.FindObjectOfType<GameColors>().mColorMats;
        GameColors.ColorMat lit = mats.First(m => m.mColor == SunColor());
        // While held, the sun sphere wears the material paired with its current colour.
        Assert.Same(lit.mMaterial, sun.Find("Vis/Sphere").GetComponent<MeshRenderer>().sharedMaterial);

        // A second live orb colour for the sun to switch to.
        GameColors.ColorMat other = lit;
        while (other.mColor == lit.mColor) Game.sInstance.RequestColorMat(ref other);
        // The multiplier is pushed to 3 before release, so "x1" afterwards shows that releasing
        // resets it.
        Game.sInstance.FireMultiplierChanged(3);
        Run("up TapButton");
        Assert.Same(idle, sun.Find("Vis/Sphere").GetComponent<MeshRenderer>().sharedMaterial);
        Assert.False(sound.GetAudioSource("PlayerActive").isPlaying);
        Assert.True(sound.GetAudioSource("PlayerDeactivate").isPlaying);
        // After release the sun takes a new colour, and its ring shows the matching material.
        Assert.Equal(other.mColor, SunColor());
        Assert.Same(other.mMaterial, sun.Find("Vis/ColorRing").GetComponent<MeshRenderer>().sharedMaterial);
        Assert.Equal("x1", Text("MultiplierText"));
    }

    [Fact]
    public void AbsorbingScoresPointsTimesTheMultiplierWithEffectsAndNewOrbs()
    {
        StartGame();
        Assert.Equal("0", Text("ScoreText"));
        Assert.Equal("x1", Text("MultiplierText"));

        // The first absorb gives score 1, raises the multiplier to x2, adds an orb, sets the Point
        // sound's pitch to 1.6 and plays both absorb particle effects.
        Assert.True(PlayCarefully(() => Text("ScoreText") == "1", 60));
        Assert.Equal("x2", Text("MultiplierText"));
        Assert.Equal(2, Orbs().Length);
        Assert.Equal(1.6f, NoSound.sInstance.GetAudioSource("Point").pitch, 3);
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "SphereAbsorb(Clone)" && p.isPlaying);
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "SphereRing(Clone)" && p.isPlaying);

        // The next point counts at x2.
        Game.sInstance.FireAddPoints(1);
        // One point at x2 adds 2, so 1 + 2 = 3, and the multiplier steps up to x3.
        Assert.Equal("3", Text("ScoreText"));
        Assert.Equal("x3", Text("MultiplierText"));

        // A score overlay that wakes before its Game still hears that Game's score.
        Engine.AddScene("HudBeforeGame", () =>
        {
            Transform canvas = new GameObject("Canvas").transform;
            canvas.SetParent(new GameObject("Hud", typeof(HudScore)).transform, false);
            foreach (string text in new[] { "HighScoreText", "ScoreShareText", "ScoreText" })
                new GameObject(text, typeof(UnityEngine.UI.Text)).transform.SetParent(canvas, false);
            // The Game object is created last, so HudScore wakes before any Game exists and must
            // still receive Game's score events.
            new GameObject("Game", typeof(Game));
        });
        Engine.LoadSceneNow("HudBeforeGame");
        Game.sInstance.FireScoreChanged(7);
        Assert.Equal("7", Text("ScoreText"));
    }

    [Fact]
    public void AnotherColourEndsTheGameSavingReportingAndShowingTheMenu()
    {
        StartGame();
        Transform camera = Shown("Camera").transform;
        LoseRound();
        // Releasing and pressing again after the loss does not restart PlayerActive, so tap input
        // is ignored once the game is over.
        Run("up TapButton\ndown TapButton");
        Assert.False(NoSound.sInstance.GetAudioSource("PlayerActive").isPlaying);
        int score = NoStats.Instance().GetIntStat("HighScoreZen").value;
        Assert.True(score > 0);
        Assert.Contains("GameServices: ReportScore " + score + " to Zen", log);
        // The high score is kept in stats, reported to the Zen board and written into
        // PlayerPrefs.json in the save folder.
        Assert.Contains("\"HighScoreZen\":" + score, File.ReadAllText(Path.Combine(mDataPath, "PlayerPrefs.json")));
        // The camera has left (0, 0, -10) once the round is lost.
        Assert.NotEqual(new Vector3(0, 0, -10), camera.localPosition);

        Run("wait 0.3");
        // At 0.3 s the death particles are playing but the high-score text is not shown yet. By
        // 0.4 s both texts are filled in, and PlayButton is still hidden.
        Assert.Null(Shown("HighScoreText"));
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "PlayerDeathChunk(Clone)" && p.isPlaying);
        Run("wait 0.1");
        Assert.Equal(score + "\n high", Text("HighScoreText"));
        Assert.Equal(score + " destroyed!\n#destructsun", Text("ScoreShareText"));
        Assert.Null(Shown("PlayButton"));

        Run("wait 1.2");
        // By 1.6 s the orbs and TapButton are gone, the full menu is up, and one play has been
        // counted.
        Assert.Empty(Orbs());
        Assert.Null(Shown("TapButton"));
        foreach (string button in new[] { "PlayButton", "ZenButton", "InsanityButton", "LeaderboardButton", "ShareButton", "MoreGamesButton" })
            Assert.NotNull(Shown(button));
        Assert.Equal(1, NoStats.Instance().GetIntStat("PlayCount").value);
    }

    [Theory]
    [InlineData(0, null)]
    [InlineData(101, "1")]
    [InlineData(350, "3")]
    [InlineData(501, "5")]
    public void GameOverUnlocksOnlyTheHighestTierReached(int highScore, string achievement)
    {
        PlayerPrefs.SetInt("HighScoreZen", highScore);
        StartGame();
        // A second game-over event still produces one score report, so a repeated game over is
        // ignored.
        Game.sInstance.FireGameOver();
        Game.sInstance.FireGameOver();
        Assert.Single(log.Split('\n'), l => l.StartsWith("GameServices: ReportScore"));
        // The tiers are 101 → "1", 350 → "3" and 501 → "5". Only the highest tier reached is
        // unlocked, and a score of 0 unlocks nothing.
        Assert.Equal(achievement == null ? 0 : 1, log.Split('\n').Count(l => l.StartsWith("GameServices: UnlockAchievement")));
        if (achievement != null) Assert.Contains("GameServices: UnlockAchievement " + achievement + "\n", log);
    }

    [Fact]
    public void EveryTwentiethPlayAsksForARatingAndEveryFifthGameOverShowsAnInterstitial()
    {
        // PlayCount starts at 18, so the first game over makes 19 with no rating request. From
        // round 1 the count reaches 20 and exactly one request appears. Five rounds end at 23,
        // with a single interstitial shown.
        PlayerPrefs.SetInt("PlayCount", 18);
        for (int round = 0; round < 5; round++)
        {
            Engine.LoadSceneNow("Game");
            Game.sInstance.FireGameOver();
            // Five seconds gives the delayed game-over steps time to finish before the log is
            // read.
            Run("wait 5");
            Assert.Equal(round >= 1 ? 1 : 0, log.Split('\n').Count(l => l.StartsWith("StoreReview: RequestRating")));
        }
        Assert.Equal(23, NoStats.Instance().GetIntStat("PlayCount").value);
        Assert.Single(log.Split('\n'), l => l.StartsWith("Advertising: ShowInterstitialAd"));
    }

    [Fact]
    public void TheFirstSixOrbsStepThroughTheTutorialAndFinishIt()
    {
        StartGame();
        Assert.Equal("the sun will\n destroy orbs!", Text("Text0"));
        NoStatBool finished = NoStats.Instance().GetBoolStat("IsTutorialFinished");
        // Each stage has its own time limit, and the tutorial flag stays false until the last
        // stage is cleared.
        Assert.True(PlayCarefully(() => Text("Text0") == "for bonus points!", 60));
        Assert.True(PlayCarefully(() => Text("Text0") == "sun & orb color \nmust match!", 90));
        Assert.False(finished.value);
        Assert.True(PlayCarefully(() => finished.value, 120));
        Assert.Null(Shown("Text0"));
        Assert.Null(Shown("Text1"));

        // Return goes back to Loader. Since the tutorial is now finished, Loader picks Mode after
        // 0.5 s and a frame, and Mode asks for Game on the next frame.
        Run("press Return\nrelease Return\nwait 0.5");
        Engine.Frame();
        Assert.Equal("Mode", scene);
        Engine.Frame();
        Assert.Equal("Game", scene);
        Assert.Null(Shown("Text0"));
    }

    [Fact]
    public void TheMenuReloadsPicksTheModeAndOpensTheServices()
    {
        // Game is loaded directly without Splash, so GameServices has not been initialised before
        // the leaderboard click.
        Engine.LoadSceneNow("Game");
        LoseRound();
        Run("wait 2");
        // The score is taken from the first word of the share text.
        int score = int.Parse(Text("ScoreShareText").Split(' ')[0]);

        Run("click InsanityButton\nwait 0.2");
        Assert.Equal(Game.Mode.kInsanity, Game.sMode);
        Assert.True(Shown("InsanityButton").transform.Find("White").gameObject.activeSelf);
        Assert.False(Shown("InsanityButton").transform.Find("Black").gameObject.activeSelf);
        // The chosen mode's button shows its White child, and the other button shows Black.
        Assert.True(Shown("ZenButton").transform.Find("Black").gameObject.activeSelf);
        Assert.DoesNotContain("GameServices: Init", log);
        Run("click LeaderboardButton\nwait 0.2");
        Assert.Contains("GameServices: Init", log);
        // Insanity opens the "High Score" board, and Zen opens the "Zen" board.
        Assert.Contains("GameServices: ShowLeaderboardUI High Score", log);
        Run("click ZenButton\nwait 0.2\nclick LeaderboardButton\nwait 0.2");
        Assert.Contains("GameServices: ShowLeaderboardUI Zen", log);
        Assert.True(Shown("ZenButton").transform.Find("White").gameObject.activeSelf);

        Run("click ShareButton\nwait 0.2");
        // Sharing saves a screenshot into the save folder and shares it along with a message that
        // includes the score.
        Assert.Contains("Sharing: ShareImage " + Path.Combine(mDataPath, "screenshot.png") + " \"I scored " + score + " in", log);
        Run("click MoreGamesButton\nwait 0.2");
        Assert.Contains("OpenURL: market://", log);
        Assert.True(NoSound.sInstance.GetAudioSource("Button").isPlaying);

        Run("click PlayButton\nwait 0.2");
        Assert.Contains("Advertising: ShowBannerAd Bottom", log);
        // Play shows the bottom banner and goes to Loader, which reaches Game 0.6 s later.
        Assert.Equal("Loader", scene);
        Run("wait 0.6");
        Assert.Equal("Game", scene);
    }

    [Fact]
    public void ReturnReloadsUpArrowTapsAndEscapeQuits()
    {
        StartGame();
        // UpArrow acts like the tap button, starting PlayerActive on press and PlayerDeactivate on
        // release.
        Run("press UpArrow");
        Assert.True(NoSound.sInstance.GetAudioSource("PlayerActive").isPlaying);
        Run("release UpArrow");
        Assert.True(NoSound.sInstance.GetAudioSource("PlayerDeactivate").isPlaying);

        Run("press Return\nrelease Return");
        Assert.Equal("Loader", scene);
        Run("wait 0.6\npress Escape");
        // Escape quits on release, not on press.
        Assert.False(Engine.hasQuit);
        Run("release Escape");
        Assert.True(Engine.hasQuit);
    }

    [Fact]
    public void StatsAndHighScoresSurviveARestart()
    {
        StartGame();
        LoseRound();
        int score = NoStats.Instance().GetIntStat("HighScoreZen").value;
        Run("wait 2\npress Escape\nrelease Escape");

        // Reset clears every live object but keeps the same save folder, so the scenes must be
        // registered again and the stats are reloaded from disk.
        Engine.Reset();
        Start.Scenes.Register();
        StartGame();
        Assert.Equal(score, NoStats.Instance().GetIntStat("HighScoreZen").value);
        // Only the one finished round counts as a play.
        Assert.Equal(1, NoStats.Instance().GetIntStat("PlayCount").value);
    }
}
