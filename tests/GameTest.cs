using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's game as a user would: a new launch, then the example's commands; what they print is captured.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// The real console is kept so Dispose can restore it.
    /// </summary>
    private readonly TextWriter m_console = Console.Out;
    private readonly StringWriter m_output = new StringWriter();

    protected GameTest()
    {
        // The invariant culture makes printed numbers use a point, as in "player=(1.0,-8.0)".
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.SetOut(m_output);
    }

    public void Dispose()
    {
        Console.SetOut(m_console);
    }

    protected void Launch(int scene = Scenes.Preload)
    {
        Program.Launch(scene);
    }

    protected string Play(params string[] commands)
    {
        // Play returns only what was printed since it began.
        int start = m_output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            Program.Command(command);
        }
        return m_output.ToString().Substring(start);
    }

    // A new game from the menu, in play with the finger held.
    protected void StartGame()
    {
        Launch();
        Play("wait 1", "click Play", "wait 6", "down 540 400", "wait 0.1");
    }

    // An enemy bullet fired at the player from just above it.
    protected static void FireAtPlayer(int damage)
    {
        BulletsManager.SharedInstance.ShootBullet(new BulletSettings
        {
            isPlayers = false, type = BulletType.Shot, damage = damage, speed = 10, direction = Vector2.down,
            initPosition = PlayerMovement.SharedInstance.GetRBodyPosition() + Vector2.up
        });
    }

    // Plays frame by frame until done; returns the game time then.
    protected float Until(Func<bool> done)
    {
        // At most 3600 frames of 0.02 s run, which is 72 s of game time, before the assert fails.
        for (int frame = 0; frame < 3600 && !done(); frame++)
        {
            Play("wait 0.02");
        }
        Assert.True(done());
        return Time.time;
    }

    protected StageManager.GameState State => StageManager.SharedInstance.GetCurrentGameState();
}
