/*
 * Checks game rules and edge cases by calling the managers directly (StageManager, UIManager,
 * BulletsManager, SoundManager, DataManager) alongside scripted input. Printed swaps Console.Out
 * while an action runs, so error and warning text can be compared exactly. ReadyForStage brings a
 * fresh game to a loaded stage. Spawn builds a wave enemy from a stage prefab with its settings
 * changed before Init, which lets tests place enemies and kill them at will.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RuleTests : GameTest
{
    [Fact]
    public void StagesAfterTheFirstDoNotRepeatCountOnesRepeatInTurn()
    {
        StartGame();
        List<string> stages = new List<string> { Stage() };
        for (int level = 1; level <= 3; level++)
        {
            // Ending the last wave directly skips the fighting. The six-second wait then covers
            // the fly-off and the next stage's loading.
            StageManager.SharedInstance.OnLastWaveDone();
            Play("wait 6");
            stages.Add(Stage());
        }

        // Level 3 goes back to StageB rather than StageA, so only the stages after the first take
        // turns.
        Assert.Equal(new[] { "0 StageA", "1 StageB", "2 StageC", "3 StageB" }, stages);
    }

    [Fact]
    public void ModalRoutesKeepTheLastRouteAndNonModalOnesRestoreOrUnloadIt()
    {
        StartGame();
        // The added score gives the score text something to hold, so the later check can show the
        // Play panel was not reloaded.
        StageManager.SharedInstance.AddScore(5000);
        Play("wait 1", "click Settings");
        // Settings opens as a modal over Play, so Play stays the last route and both panels show.
        AssertRoutes("Settings", "Play", "Play", "Settings");
        string score = ScoreText();

        Play("click Continue");
        AssertRoutes("Ready", "Play", "Play", "Ready");

        Play("wait 1.1");
        // When Ready gives way to Play, the last route is cleared and only Play stays visible,
        // with its score text unchanged.
        AssertRoutes("Play", null, "Play");
        Assert.Equal(score, ScoreText());

        Play("click Settings", "click Exit", "wait 6");
        AssertRoutes("MainMenu", null, "MainMenu");
    }

    [Fact]
    public void RoutesAreRefusedWithoutACurrentRouteForAModalOrWithAnUnknownName()
    {
        Program.Load(Scenes.Preload);
        // What UICanvas.Start does first, before it loads the initial route.
        UIManager.UpdateRoutes(UIManager.UICanvas.routes);
        // This modal request is refused, so no current route exists until the wait lets the main
        // menu load.
        string modal = Printed(() => UIManager.GoToRoute("Settings", true));
        Assert.Null(UIManager.CurrentRoute);

        Play("wait 1");
        string unknown = Printed(() =>
        {
            UIManager.GoToRoute("Nowhere");
            UIManager.GoToRoute("Nowhere", true);
        });

        Assert.Equal("error: There is no current route, can't load modal!\n", modal);
        // Each unknown name prints one error, modal or not, and the main menu stays current.
        Assert.Equal(string.Concat(Enumerable.Repeat("error: Route you are trying to access is null!\n", 2)), unknown);
        Assert.Equal("MainMenu", UIManager.CurrentRoute.routeName);
    }

    [Fact]
    public void BulletPoolGrowsWhenEveryBulletIsInUse()
    {
        Launch(Scenes.Stage);
        Play("wait 0.1");
        BulletsManager bullets = BulletsManager.SharedInstance;
        int pooled = bullets.poolHolder.childCount;

        // Asks for five more bullets than the pool holds. Every returned object is distinct and
        // active, so the pool had to grow.
        GameObject[] shots = Enumerable.Range(0, pooled + 5)
            .Select(i => bullets.ShootBullet(new BulletSettings { type = BulletType.Shot, speed = 1f, initPosition = new Vector2(i * 0.1f, 5f) }))
            .ToArray();

        Assert.Equal(pooled + 5, shots.Distinct().Count());
        Assert.All(shots, shot => Assert.True(shot.activeInHierarchy));
        Assert.True(bullets.poolHolder.childCount >= pooled + 5);
    }

    [Fact]
    public void PlayerRocketTurnsToTheNearestEnemyInsideTheScreen()
    {
        ReadyForStage();
        // Seen from the rocket at (0, −8), the Bomber at (−7, −7) is nearest, at about 7.1. The
        // expected turn toward positive x means it is passed over, and the one at (5, 2), at about
        // 11.2, wins over (−4, 8), at about 16.5.
        Spawn("Bomber", 5f, 2f, s => s.speed = 0f);
        Spawn("Bomber", -4f, 8f, s => s.speed = 0f);
        Spawn("Bomber", -7f, -7f, s => s.speed = 0f);
        Play("wait 0.1");

        GameObject rocket = BulletsManager.SharedInstance.ShootBullet(new BulletSettings { isPlayers = true, type = BulletType.Rocket, damage = 1, speed = 6f, turnSpeed = 4f, direction = Vector2.up, initPosition = new Vector2(0f, -8f) });
        Play("wait 0.3");

        Assert.True(rocket.GetComponent<Rigidbody2D>().velocity.x > 1f);
    }

    [Fact]
    public void LastStandsFireARingOfBulletsOrClearTheScreenButBossTurrets()
    {
        ReadyForStage();
        Enemy follower = Spawn("Follower", 0f, 4f);
        Play("wait 0.1");
        // Ten damage kills the Follower. Its ring is exactly lastStandBulletAmount bullets whose
        // velocities sum to nearly zero, which means they are spread evenly.
        follower.OnHit(new BulletSettings { damage = 10 });
        Bullet[] ring = Object.FindObjectsOfType<Bullet>();

        Assert.Equal(follower.m_settings.lastStandBulletAmount, ring.Length);
        Assert.True(ring.Aggregate(Vector2.zero, (sum, b) => sum + b.GetComponent<Rigidbody2D>().velocity).magnitude < 0.01f);

        // Places the stage-1 boss wave, a Mover from stage 2 and a Bomber. The Bomber's last stand
        // then clears every bullet and every enemy except the two boss turrets.
        Object.Instantiate(StageManager.SharedInstance.stageObjects[1].GetComponent<Stage>().bossWaveList[0], Vector3.zero, Quaternion.identity);
        Spawn("Mover", 2f, 0f, s => s.speed = 0f, 2);
        Enemy bomber = Spawn("Bomber", -2f, 0f, s => s.speed = 0f);
        Play("wait 0.5");
        bomber.OnHit(new BulletSettings { damage = 10 });

        Assert.Empty(Object.FindObjectsOfType<Bullet>());
        Assert.Equal(new[] { "TurretL", "TurretR" }, Enemy.liveEnemies.Select(e => e.name).OrderBy(n => n));
    }

    [Fact]
    public void ContinueWithNoContinuesLeftOnlyReportsAnError()
    {
        StartGame();
        State.continues = 0;
        FireAtPlayer(4);
        Play("wait 3");
        string dead = Play("look");

        // With no continues left, ContinueGame only prints the error, and the next look is
        // identical.
        Assert.Equal("error: No more continues\n", Printed(StageManager.SharedInstance.ContinueGame));
        Assert.Equal(dead, Play("look"));
        Assert.Contains("route: Death", dead);
        Assert.Contains("continues=0 health=0", dead);
    }

    [Fact]
    public void HighscoreIsRaisedByAHigherScoreOnly()
    {
        Launch();
        Play("wait 1");
        DataManager.SharedInstance.SaveHighscore(500);
        // Each round plays, sets the score and exits. A score of 300 leaves the saved 500 alone,
        // while 800 replaces it.
        foreach ((int score, int highscore) in new[] { (300, 500), (800, 800) })
        {
            Play("click Play", "wait 5");
            State.score = score;
            Play("click Settings", "click Exit", "wait 6");

            Assert.Equal(highscore, DataManager.SharedInstance.GetHighscore());
        }
    }

    [Fact]
    public void UnknownSoundIdsOnlyWarn()
    {
        Launch();
        Play("wait 1");
        string printed = Printed(() =>
        {
            SoundManager.SharedInstance.PlaySFX("Laser");
            SoundManager.SharedInstance.PlayMusic("Engage");
        });

        Assert.Equal("warning: No sound with key: Laser\nwarning: No sound with key: Engage\n", printed);
        // Both unknown keys are only warned about, and the menu theme keeps playing.
        Assert.Contains("sounds: Theme\n", Play("look"));
    }

    [Fact]
    public void TimedWaveActivatesAnEnemyOneSecondBeforeItsHeightIsReached()
    {
        ReadyForStage();
        string[] wave = { "Mover", "Turret", "Rocketeer" };
        // Keeping the finger down avoids the slow motion that follows a lifted finger, so the
        // waits run at full speed.
        Play("down 540 400");
        for (int active = 1; active <= 3; active++)
        {
            Play(active == 1 ? "wait 0.5" : "wait 1");

            // Intersect keeps liveEnemies' order. The Mover is live after half a second, and the
            // Turret and then the Rocketeer follow a second apart each.
            Assert.Equal(wave.Take(active), Enemy.liveEnemies.Select(e => e.name).Intersect(wave));
        }
    }

    [Fact]
    public void EnemyWithZeroShotsPerSecondReportsAnError()
    {
        ReadyForStage();

        string printed = Printed(() => Spawn("Mover", -3f, 4f, s => s.shotsPerSecond = 0f));

        Assert.Equal("error: Shots per second cannot be 0\n", printed);
    }

    private void ReadyForStage()
    {
        Launch();
        // Five seconds after Play is clicked, the stage is loaded and the game sits in Ready,
        // before the player and the waves start.
        Play("wait 1", "click Play", "wait 5");
    }

    private string Stage()
    {
        // Pairs the level with the stage object's name, stripped of "(Clone)", for example "1
        // StageB".
        return State.level + " " + GameObject.FindGameObjectWithTag("StageObject").name.Replace("(Clone)", "");
    }

    private static string ScoreText()
    {
        return UIManager.GetRouteByName("Play").routeObject.GetComponent<PlayPanel>().scoreText.text;
    }

    private static void AssertRoutes(string current, string last, params string[] shown)
    {
        Assert.Equal(current, UIManager.CurrentRoute.routeName);
        Assert.Equal(last, UIManager.LastRoute?.routeName);
        // Lists the routes whose panels are active, in the canvas's own route order.
        Assert.Equal(shown, UIManager.UICanvas.routes.Where(r => r.routeObject.activeSelf).Select(r => r.Route.routeName));
    }

    // As TimedWave does: the example's enemy, its settings changed before Init and activation.
    private static Enemy Spawn(string name, float x, float y, Action<EnemySettings> setup = null, int stage = 0)
    {
        // Searches the children of every wave in the chosen stage and takes the first one with the
        // name. First throws if none matches.
        Transform prefab = StageManager.SharedInstance.stageObjects[stage].GetComponent<Stage>().waveList
            .SelectMany(w => w.transform.Cast<Transform>()).First(t => t.name == name);
        Enemy enemy = Object.Instantiate(prefab, new Vector3(x, y, 0f), Quaternion.identity).GetComponent<Enemy>();
        // The copy is kept inactive until setup has changed its settings and Init has run with
        // them.
        enemy.gameObject.SetActive(false);
        setup?.Invoke(enemy.m_settings);
        enemy.Init();
        enemy.gameObject.SetActive(true);
        return enemy;
    }

    private static string Printed(Action action)
    {
        TextWriter output = Console.Out;
        StringWriter printed = new StringWriter();
        // Everything the action writes to the console goes into the buffer. The previous writer is
        // put back afterward.
        Console.SetOut(printed);
        action();
        Console.SetOut(output);
        return printed.ToString();
    }
}
