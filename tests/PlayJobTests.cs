/*
 * Drives the game through the scripted commands passed to Play and checks both the text Play
 * returns and live scene state: enemies, bullets, rigidbodies, managers and the State record. Each
 * test begins with Launch or StartGame. It then moves time forward with "wait" commands or polls
 * with Until before it asserts. The Find, Body and Bullets helpers read Enemy.liveEnemies and
 * every Bullet in the scene, so they only see what exists at the moment they are called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class PlayJobTests : GameTest
{
    [Fact]
    public void NewGameLoadsStageAAndShowsReadyOverPlay()
    {
        Launch();
        // The first snapshot is taken right after the click, while the Loading route still shows;
        // the second is taken after six more seconds, once the stage has loaded.
        string loading = Play("click Play", "look");
        string ready = Play("wait 6", "look");

        Assert.Contains("analytics: new_game", loading);
        Assert.Contains("route: Loading", loading);
        Assert.Contains("sounds: Theme, Engage", loading);
        Assert.Contains("route: Ready", ready);
        // The score is zero-padded to eleven digits inside mspace tags.
        Assert.Contains("text ScoreText: <mspace=2.7em>00000000000</mspace>", ready);
        Assert.Contains("game: level=0 score=0 continues=3 health=4", ready);
        Assert.Equal("StageA(Clone)", GameObject.FindGameObjectWithTag("StageObject").name);
    }

    [Fact]
    public void ReadyStartsThePlayerAndTheWavesAfterThreeSeconds()
    {
        Launch();
        // Enemies and bullets are both counted at zero in the Ready route, before the three-second
        // start delay ends.
        string ready = Play("wait 1", "click Play", "wait 6", "look");
        string play = Play("wait 3.5", "look");

        Assert.Contains("enemies=0 bullets=0", ready);
        Assert.Contains("PlayerStart", play);
        Assert.Contains("route: Play", play);
        // The pattern accepts only a single-digit enemy count from 1 to 9. For example, "enemies=3
        // bullets=12" matches, but "enemies=12" does not.
        Assert.Matches("enemies=[1-9] bullets=[1-9]", play);
    }

    [Fact]
    public void PlayerFollowsTheDragInsideTheScreenAndFiresShotsAndRocketsAtTheirRates()
    {
        StartGame();
        Play("wait 1");
        Rigidbody2D[] shots = Bullets("PlayerBullets");

        // After one second of play, the speed split separates the player's bullets: four above 9
        // count as shots, and one below 7 counts as a rocket.
        Assert.Equal(4, shots.Count(b => b.velocity.magnitude > 9f));
        Assert.Equal(1, shots.Count(b => b.velocity.magnitude < 7f));
        // Across these moves, x follows (px − 540) / 80, so 620 gives 1.0 and 1080 gives 6.75,
        // printed as 6.8. By the same scale, a y of 0 would land below −12, so −12.0 shows the
        // clamp.
        Assert.Contains("player=(1.0,-7.0)", Play("move 620 480", "wait 0.1", "look"));
        Assert.Contains("player=(6.8,-12.0)", Play("move 1080 0", "wait 0.1", "look"));
    }

    [Fact]
    public void EnemiesMoveAsSetShootAtTheirRateAndTheirRocketsHomeOnThePlayer()
    {
        StartGame();
        Play("move 700 400", "wait 2.2");   // player at x=2: off the Turret's and the Follower's start lines

        Assert.Equal(new Vector2(0f, -3f), Body("Mover").velocity);
        Assert.Equal(2, Bullets("EnemyBullets").Count(b => b.velocity == new Vector2(-4f, 0f)));   // one a second

        Rigidbody2D rocketeer = Body("Rocketeer");
        // Polls until a bullet sits within 0.5 of the Rocketeer, which is a freshly fired one,
        // then takes that same bullet.
        Until(() => Bullets("EnemyBullets").Any(b => (b.position - rocketeer.position).magnitude < 0.5f));
        Rigidbody2D rocket = Bullets("EnemyBullets").First(b => (b.position - rocketeer.position).magnitude < 0.5f);
        Play("wait 1");

        // After a second, the rocket has turned its horizontal velocity while its speed stays 4 to
        // three decimals, so homing changes only direction.
        Assert.True(rocket.velocity.x < -0.3f);
        Assert.Equal(4f, rocket.velocity.magnitude, 3);
        // The Follower has drifted toward the player's x of 2, while the Turret holds x = 3 and
        // settles between heights 6 and 6.5.
        Assert.True(Body("Follower").position.x > 0.3f);
        Assert.Equal(3f, Body("Turret").position.x);
        Assert.InRange(Body("Turret").position.y, 6f, 6.5f);
    }

    [Fact]
    public void KilledFollowerScoresShowsItShakesExplodesAndFiresItsBulletRing()
    {
        StartGame();
        // Waits for the Follower to spawn and then for it to leave liveEnemies. The score is read
        // in between, so the 200 gain belongs to this kill.
        Until(() => Find("Follower") != null);
        Enemy follower = Find("Follower");
        int score = State.score;
        Until(() => !Enemy.liveEnemies.Contains(follower));
        Vector2 at = follower.transform.position;
        string look = Play("look");

        Assert.Equal(score + 200, State.score);
        // The floating score popup is a clone of the score text and shows the value unpadded.
        Assert.Contains("text ScoreText(Clone): <mspace=2.7em>200</mspace>", look);
        Assert.Contains("EnemyHit", look);
        Assert.Contains("Explosion", look);
        Assert.True(PostProcessManager.SharedInstance.m_shakeVolume.weight > 0f);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Explosion(Clone)" && (Vector2)t.position == at);
        // Eight enemy bullets near the death point are the last-stand ring.
        Assert.Equal(8, Bullets("EnemyBullets").Count(b => (b.position - at).magnitude < 0.5f));
    }

    [Fact]
    public void MoverDropsAFallingPowerUpThatHealsThePlayer()
    {
        StartGame();
        FireAtPlayer(1);
        Until(() => Object.FindObjectsOfType<Pickup>().Length > 0);
        Transform pickup = Object.FindObjectsOfType<Pickup>()[0].transform;
        float top = pickup.position.y;
        Play("wait 0.1");
        // Gets the offset from the player to the falling pickup, plus 1.5 downward, and turns it
        // into a drag target at 80 pixels per unit from (540, 400).
        Vector2 to = (Vector2)pickup.position - PlayerMovement.SharedInstance.GetRBodyPosition() + Vector2.down * 1.5f;

        Assert.True(pickup.position.y < top);
        Assert.Contains("health=3", Play("look"));
        // "pickups=0" after the move shows the pickup was collected, and the next look shows
        // health back at 4.
        Assert.Contains("pickups=0", Play($"move {540 + to.x * 80:0} {400 + to.y * 80:0}", "wait 1", "look"));
        Assert.Contains("health=4", Play("look"));
    }

    [Fact]
    public void ScoreTextCountsUpToTheScore()
    {
        StartGame();
        // Polls until the first points land, then looks at once, while the text is mid-count.
        Until(() => State.score > 0);
        string counting = Play("look");
        string counted = Play("wait 0.5", "look");

        Assert.Equal(200, State.score);
        Assert.Contains("text ScoreText: <mspace=2.7em>000000000", counting);
        // The trailing "<" anchors the full value. The mid-count text has nine leading zeros but
        // is neither the padded 0 nor the padded 200.
        Assert.DoesNotContain("text ScoreText: <mspace=2.7em>00000000000<", counting);
        Assert.DoesNotContain("text ScoreText: <mspace=2.7em>00000000200<", counting);
        Assert.Contains("text ScoreText: <mspace=2.7em>00000000200</mspace>", counted);
    }

    [Fact]
    public void FingerUpEasesIntoSlowMotionAndFingerDownBack()
    {
        StartGame();
        AudioMixer mixer = SoundManager.SharedInstance.MasterGroup.audioMixer;

        // After the finger lifts, the mixer switches to the FingerUp snapshot at once. Time scale
        // is still 1 at 0.9 seconds and reaches 0.3 only by 2.1 seconds.
        Assert.Contains("timescale=1", Play("up", "wait 0.9", "look"));
        Assert.Equal("FingerUp", mixer.snapshot.name);
        Assert.Contains("timescale=0.3", Play("wait 1.2", "look"));
        Assert.Equal(1f, PostProcessManager.SharedInstance.m_overrideVolume.weight);
        // Pressing the finger down eases back: after 2.1 seconds the time scale is 1 again, with
        // the Standard snapshot and the override volume cleared.
        Assert.Contains("timescale=1", Play("down 540 400", "wait 2.1", "look"));
        Assert.Equal("Standard", mixer.snapshot.name);
        Assert.Equal(0f, PostProcessManager.SharedInstance.m_overrideVolume.weight);
    }

    [Fact]
    public void BossComesDownWaveByWaveWithTurretsInvincibleWhileMovingAndDiesWithItsLastTurret()
    {
        StartGame();
        // Waits for level 1's first Mover, then parks the player under the left turret.
        Until(() => State.level == 1 && Find("Mover") != null);
        Play("move 380 400");   // player at x=-2, under TurretL: its shots hit it all the way down
        Until(() => Find("TurretL") != null);
        Enemy left = Find("TurretL");
        Rigidbody2D right = Body("TurretR");
        Boss boss = Object.FindObjectsOfType<Boss>()[0];
        Play("wait 1.9");
        Vector2 aim = PlayerMovement.SharedInstance.GetRBodyPosition() - right.position;

        Assert.True(left.m_settings.invincible);
        Assert.Contains(left, Enemy.liveEnemies);
        Assert.Null(Find("TurretC"));
        // The right turret's rotation must equal the signed angle from straight down to its aim,
        // plus 360, within one degree. For example, an aim straight down gives a rotation of 360.
        Assert.InRange(Mathf.Abs(Vector2.SignedAngle(Vector2.down, aim) + 360f - right.rotation), 0f, 1f);
        Play("wait 0.2");
        Assert.False(left.m_settings.invincible);
        // Once the first turret pair stops moving, the boss stands at y = 7. It ends at y = 4, and
        // bossKilled turns true only once TurretC is gone.
        Assert.Equal(7f, boss.transform.position.y, 3);

        Until(() => Find("TurretC") != null);
        Assert.True(Find("TurretC").m_settings.invincible);
        Assert.False(boss.bossKilled);
        Until(() => Find("TurretC") == null);
        Assert.Equal(4f, boss.transform.position.y, 3);
        Assert.True(boss.bossKilled);
    }

    [Fact]
    public void ClearedStageFliesThePlayerOffAndLoadsTheNextStage()
    {
        StartGame();
        // The level stays 0 through StageCleared and the fly-off above y = 12. It becomes 1 only
        // when the Ready route of the next stage shows.
        Until(() => UIManager.CurrentRoute.name == "StageCleared");
        Assert.Equal(0, State.level);
        Until(() => PlayerMovement.SharedInstance.GetRBodyPosition().y > 12f);
        Until(() => State.level == 1 && UIManager.CurrentRoute.name == "Ready");

        Assert.Equal("StageB(Clone)", GameObject.FindGameObjectWithTag("StageObject").name);
    }

    [Fact]
    public void HitPlayerIsBrieflyInvincibleAndAtZeroHealthDiesIntoTheDeathRoute()
    {
        StartGame();
        // Two hits 0.1 seconds apart cost only one health, because of the brief invincibility
        // after a hit. Three more hits then take health from 3 to 0.
        FireAtPlayer(1);
        Play("wait 0.1");
        FireAtPlayer(1);
        Assert.Contains("health=3", Play("wait 0.5", "look"));
        FireAtPlayer(3);
        Assert.Contains("analytics: death", Play("wait 0.1"));
        string dead = Play("wait 2", "look");

        Assert.Contains("route: Death", dead);
        Assert.Contains("text DeathScore: <mspace=2.7em>00000000000</mspace>", dead);
        Assert.Contains("text DeathHighscore: <mspace=2.7em>00000000000</mspace>", dead);
        Assert.Contains("text ContinuesLeft: 3", dead);
        Assert.Contains("Continue, Restart, Exit, Leaderboard, Settings", dead);
        Assert.Contains("health=0", dead);
        // Death freezes time at a time scale of 0.
        Assert.Contains("timescale=0", dead);
    }

    [Fact]
    public void ContinueRunsTheAdAndRestoresThePlayerUntilTheContinuesRunOut()
    {
        StartGame();
        // Each pass kills the player and continues, and the continue count drops from 2 to 0. A
        // continue brings health back to 2, and Play resumes about two seconds later.
        for (int continues = 2; continues >= 0; continues--)
        {
            FireAtPlayer(9);
            string ad = Play("wait 2.5", "click Continue", "wait 1.1", "look");
            Assert.Contains("analytics: ad_show", ad);
            Assert.Contains("route: Ready", ad);
            Assert.Contains($"continues={continues} health=2", ad);
            Assert.Contains("route: Play", Play("wait 2", "look"));
        }
        FireAtPlayer(9);
        // The fourth death, with no continues left, shows Game over and no Continue button.
        string over = Play("wait 2.5", "look");

        Assert.Contains("route: Death", over);
        Assert.Contains("text GameOver: Game over", over);
        Assert.DoesNotContain("Continue", over);
    }

    /// <summary>
    /// Returns null when no live enemy has that name. Body therefore needs the enemy to be live.
    /// </summary>
    private static Enemy Find(string name) => Enemy.liveEnemies.FirstOrDefault(e => e.name == name);

    private static Rigidbody2D Body(string enemy) => Find(enemy).GetComponent<Rigidbody2D>();

    /// <summary>
    /// Checks every Bullet in the scene, active or not, and keeps those whose layer matches the
    /// named physics layer.
    /// </summary>
    private static Rigidbody2D[] Bullets(string layer) => Object.FindObjectsOfType<Bullet>()
        .Where(b => b.gameObject.layer == LayerMask.NameToLayer(layer)).Select(b => b.GetComponent<Rigidbody2D>()).ToArray();
}
