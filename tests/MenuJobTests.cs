/*
 * Plays the game through UI commands and checks what look prints alongside the managers' state:
 * death, restart and exit, pausing and resuming, the highscore and leaderboard, the settings
 * buttons, sound pooling and mixer volumes, route animations, camera and post-process shake, the
 * play-test start, stage A's phase timing and ConsoleProDebug output. Each test starts from a
 * fresh Launch or StartGame; Die fires a 4-damage bullet at the player and returns three seconds
 * of output.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class MenuJobTests : GameTest
{
    [Fact]
    public void RestartAfterDeathChecksTheHighscoreAndStartsANewGameFromLevelZero()
    {
        // 22 s of play is expected to reach level 1; Restart must then save that score as the
        // highscore and reset to level 0, score 0, 3 continues and 4 health.
        StartGame();
        Play("wait 22");
        int score = State.score;
        Assert.Equal(1, State.level);
        Die();
        string restart = Play("click Restart", "wait 6", "look");

        Assert.Equal(score, PlayerPrefs.GetInt("highscore", 0));
        Assert.Contains("analytics: restart", restart);
        Assert.Contains("PlayerStart", restart);
        Assert.Contains("game: level=0 score=0 continues=3 health=4", restart);
    }

    [Fact]
    public void AHigherScoreIsSavedReportedToTheLeaderboardAndShownOnDeathAndSettings()
    {
        // The first game's score becomes the highscore; the second game, started by Restart, opens
        // Settings after 7.5 s to show it, then continues and dies to show it on the death panel.
        // D11 pads to eleven digits, so a score of 150 reads 00000000150.
        StartGame();
        Play("wait 5");
        int score = State.score;
        Die();
        Play("click Restart", "wait 7.5");
        string settings = Play("click Settings", "look", "click Leaderboard");
        string death = Play("click Continue", "wait 1.5") + Die();
        Play("click Exit", "wait 6");

        Assert.True(score > 0 && State == null);
        Assert.Equal(score, PlayerPrefs.GetInt("highscore", 0));
        Assert.Contains($"SettingsHighscore: <mspace=2.7em>{score:D11}", settings);
        Assert.Contains($"DeathHighscore: <mspace=2.7em>{score:D11}", death);
        // The leaderboard stand-in keeps its scores over launches: another test may have reported a higher one.
        Assert.True(long.Parse(Regex.Match(settings, @"leaderboard: \S+ (\d+)").Groups[1].Value) >= score);
    }

    [Fact]
    public void SettingsButtonAndEscapePauseThePlayAndContinueResumesItThroughReady()
    {
        StartGame();
        string[] pauses = { "click Settings", "key escape" };
        // Round 1 pauses with the Settings button, round 2 with Escape; after Continue and the
        // Ready route, a move to x 620 and then 700 must put the player at x 1.0 and 2.0, that is
        // (move x − 540) / 80 world units.
        for (int i = 1; i <= 2; i++)
        {
            string paused = Play(pauses[i - 1], "wait 0.1", "look");
            string ready = Play("click Continue", "look");
            string resumed = Play("wait 1.5", $"move {540 + 80 * i} 400", "wait 0.1", "look");

            Assert.Contains("route: Settings", paused);
            Assert.Contains("buttons: Settings, Continue, Exit, Leaderboard, Privacy, Terms", paused);
            Assert.Contains("timescale=0", paused);
            Assert.Contains("route: Ready", ready);
            Assert.Contains("Unpause", resumed);
            Assert.Contains("timescale=1", resumed);
            Assert.Contains($"player=({i}.0,-8.0)", resumed);
        }
    }

    [Fact]
    public void ExitFromSettingsOrDeathLoadsTheMainMenuAtFullTimeScale()
    {
        // Both ways out, Exit from the paused settings and Exit from the death panel, must load
        // the menu with the time scale back at 1 and no game state.
        foreach (string end in new[] { "click Settings", "death" })
        {
            StartGame();
            string before = end == "death" ? Die() : Play(end, "look");
            string menu = Play("click Exit", "wait 6", "look");

            Assert.Contains("timescale=0", before);
            Assert.Contains("route: MainMenu", menu);
            Assert.Contains("buttons: Play, Settings\n", menu);
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(State);
        }
    }

    [Fact]
    public void SettingsFromTheMenuShowBackAndItsBackExitOrEscapeReturnToTheMenu()
    {
        Launch();
        // Each of Back, Exit and Escape must leave the settings; the trailing \n in the menu check
        // makes Play and Settings the only buttons.
        foreach (string back in new[] { "click Back", "click Exit", "key escape" })
        {
            string settings = Play("wait 1", "click Settings", "look");
            string menu = Play(back, "wait 0.1", "look");

            Assert.Contains("route: Settings", settings);
            Assert.Contains("buttons: Play, Settings, Back, Exit, Leaderboard, Privacy, Terms", settings);
            Assert.Contains("route: MainMenu", menu);
            Assert.Contains("buttons: Play, Settings\n", menu);
        }
    }

    [Fact]
    public void LeaderboardPrivacyAndTermsButtonsShowTheBoardAndOpenTheAddresses()
    {
        Launch();
        // Leaderboard, Privacy and Terms are clicked from the menu's settings; Leaderboard is
        // clicked again from the death panel after a game.
        string settings = Play("wait 1", "click Settings", "click Leaderboard", "click Privacy", "click Terms");
        StartGame();
        Die();

        Assert.Contains("leaderboard: ", settings);
        Assert.Contains("open url: https://gamestudio.example/2042/privacy_policy.html", settings);
        Assert.Contains("open url: https://gamestudio.example/2042/terms_and_conditions.html", settings);
        Assert.Contains("leaderboard: ", Play("click Leaderboard"));
    }

    [Fact]
    public void SoundsPlayByIdFromPooledSourcesWithSavedVolumesAndUnmuteAfterTheAd()
    {
        Program.Load(Scenes.Preload);
        // A stored music volume of 5 is expected to become 20 × log10(0.5) ≈ -6.02 dB, and an SFX
        // volume of 0 the floor of -80 dB.
        PlayerPrefs.SetFloat("musicVolume", 5f);
        PlayerPrefs.SetFloat("SFXVolume", 0f);
        Play("wait 1");
        AudioMixer mixer = SoundManager.SharedInstance.MasterGroup.audioMixer;
        mixer.GetFloat("VolumeMusic", out float music);
        mixer.GetFloat("VolumeSFX", out float sfx);
        Assert.Equal(20f * MathF.Log10(0.5f), music, 3);
        Assert.Equal(-80f, sfx);

        // Twelve Explosion plays need twelve sources besides Theme's, 13 in all; the second round,
        // after each 0.5 s clip has had 1 s to end, must still find 13, so sources are reused, not
        // added.
        for (int round = 0; round < 2; round++)
        {
            for (int i = 0; i < 12; i++)
            {
                SoundManager.SharedInstance.PlaySFX("Explosion");
            }
            Assert.Matches(@"sounds: Theme(, Explosion2?){12}\n", Play("look", "wait 1"));
            Assert.Equal(13, UnityEngine.Object.FindObjectsOfType<AudioSource>().Length);
        }

        Play("click Play", "wait 6", "down 540 400", "wait 0.1");
        // VolumeMaster is unset at death, -80 dB half a second after Continue, and back to 0 dB a
        // second later.
        Die();
        Assert.False(mixer.GetFloat("VolumeMaster", out float master));
        Play("click Continue", "wait 0.5");
        Assert.True(mixer.GetFloat("VolumeMaster", out master) && master == -80f);
        Play("wait 1");
        Assert.True(mixer.GetFloat("VolumeMaster", out master) && master == 0f);
    }

    [Fact]
    public void TheLoadingRouteFadesInOverTheMenuOutOnUnloadAndRestoresItsStartState()
    {
        Launch();
        Play("wait 1");
        CanvasGroup loading = UIManager.GetRouteByName("Loading").routeObject.GetComponent<CanvasGroup>();

        // Each step's commands are split on '|' and the Loading route's alpha is read, rounded to
        // two places, or -1 when the route is inactive: 0.56 at 0.1 s and 1 at 0.4 s while fading
        // in, 0.44 at 4.1 s while fading out, inactive 0.5 s later, and 1 again 0.4 s after
        // Settings and Exit leave the game.
        Assert.Equal(new[] { 0.56f, 1f, 0.44f, -1f, 1f }, new[] { "click Play|wait 0.1", "wait 0.3", "wait 3.7", "wait 0.5", "click Settings|click Exit|wait 0.4" }.Select(step =>
        {
            Play(step.Split('|'));
            return loading.gameObject.activeSelf ? MathF.Round(loading.alpha, 2) : -1f;
        }));
    }

    [Fact]
    public void ASerialRouteAnimationFadesAfterAMoveOnTheSameTarget()
    {
        Launch();
        PanelAnimation animation = UIManager.GetRouteByName("Loading").routeObject.GetComponent<PanelAnimation>();
        animation.showSettings.runSerial = true;
        // With runSerial the inserted 0.2 s move runs before the fade, so 0.3 s after Play the
        // fade is partway and alpha must lie between 0.1 and 0.9.
        animation.showSettings.animations.Insert(0, new AnimationSetting { type = AnimationSettingType.Move, position = new Vector3(0f, 100f, 0f), duration = 0.2f });
        Play("click Play", "wait 0.3");
        Assert.InRange(animation.GetComponent<CanvasGroup>().alpha, 0.1f, 0.9f);
    }

    [Fact]
    public void AnEnemyDeathShakesTheCameraAndThePostProcessWhichDecayBackToRest()
    {
        StartGame();
        Transform camera = CameraManager.SharedInstance.transform;
        Vector3 rest = camera.position;
        PostProcessVolume shake = PostProcessManager.SharedInstance.m_shakeVolume;
        // Waits for the first shake, which an enemy death starts (the score must be above zero);
        // 0.05 s later the weight must have fallen but not to zero, and a second in Settings must
        // bring it to 0 and the camera to its rest position.
        Until(() => shake.weight > 0f);
        float weight = shake.weight;
        bool moved = !camera.position.Equals(rest);
        Assert.True(State.score > 0);
        Play("wait 0.05");
        Assert.True(shake.weight > 0f && shake.weight < weight);
        // The noise sits at its middle on whole numbers, so the shake is nil one frame in four.
        Assert.True(moved || !camera.position.Equals(rest));
        Play("click Settings", "wait 1");
        Assert.Equal(0f, shake.weight);
        Assert.Equal(rest, camera.position);
    }

    [Fact]
    public void ThePlayTestStartPlaysAtOnceAndAGameFromTheMenuKeepsOneOfEachManager()
    {
        // Launching the Stage scene directly shows no route and lets an 80-pixel drag move the
        // player to x 1.0 while it shoots; a later game from the menu must leave a single
        // DataManager, SoundManager and StageManager, the last from the preload.
        Launch(Scenes.Stage);
        string look = Play("wait 1", "down 540 400", "wait 0.1", "move 620 400", "wait 0.1", "look");
        Assert.DoesNotContain("route:", look);
        Assert.Matches(@"field: player=\(1.0,-8.0\) enemies=0 bullets=[1-9]", look);
        StartGame();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DataManager>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundManager>());
        Assert.True(Assert.Single(UnityEngine.Object.FindObjectsOfType<StageManager>()).isOnPreload);
    }

    [Fact]
    public void StageAPhaseWaveActivatesItsPhasesInOrderAfterTheirDelaysAndAgainWhenReEnabled()
    {
        Launch();
        Play("wait 1", "click Play");
        // Times come from Until: PhaseOne 6 s after the stage object appears; after the wave is
        // disabled and re-enabled its enemies are gone, PhaseOne returns 6 s later and PhaseTwo 3
        // s after that.
        float start = Until(() => GameObject.FindGameObjectWithTag("StageObject") != null);
        float one = Until(() => Live("PhaseOne"));
        GameObject wave = Assert.Single(UnityEngine.Object.FindObjectsOfType<Wave>()).gameObject;
        wave.SetActive(false);
        wave.SetActive(true);
        Assert.False(Live("PhaseOne"));
        float again = Until(() => Live("PhaseOne"));
        Assert.False(Live("PhaseTwo"));
        float two = Until(() => Live("PhaseTwo"));
        Assert.Equal(6f, one - start, 0.1f);
        Assert.Equal(6f, again - one, 0.1f);
        Assert.Equal(3f, two - again, 0.1f);
    }

    [Fact]
    public void ConsoleProDebugPrintsItsClearFilterAndWatchLines()
    {
        Launch();
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        ConsoleProDebug.Clear();
        ConsoleProDebug.LogToFilter("hit", "Enemies");
        ConsoleProDebug.Watch("score", "500");

        // Clear, filter and watch each print a CPAPI line; a filtered log prints its message
        // first, and a watch prints name : value before its command.
        Assert.Equal("CPAPI:{\"cmd\":\"Clear\"}\nhit\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"Enemies\"}\nscore : 500\nCPAPI:{\"cmd\":\"Watch\" \"name\":\"score\"}\n", log.ToString());
    }

    /// <summary>
    /// Matches by name prefix, so spawned enemies whose names carry a suffix still count.
    /// </summary>
    private static bool Live(string enemy)
    {
        return UnityEngine.Object.FindObjectsOfType<Enemy>().Any(e => e.name.StartsWith(enemy));
    }

    /// <summary>
    /// 4 damage matches the 4 health the restart test reads on the look line; the output of the
    /// next 3 s and a look is returned.
    /// </summary>
    private string Die()
    {
        FireAtPlayer(4);
        return Play("wait 3", "look");
    }
}
