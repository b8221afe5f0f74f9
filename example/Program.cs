// The host's part: launches the game on the engine stand-in and plays it from commands on standard input.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // Sets the invariant culture both as the default for new threads and for the current
        // thread. This way float.TryParse reads "0.5" with a dot, and the 0.0 and 0.## formats in
        // Look print dots on any host locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        // An optional first argument picks the scene by index; int.Parse throws on anything that
        // is not a whole number. With no argument the game starts at Scenes.Preload.
        Launch(args.Length > 0 ? int.Parse(args[0]) : Scenes.Preload);

        string line;
        // Reads commands until the end of input; blank lines are skipped, and every other line is
        // trimmed before Command sees it.
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                Command(line.Trim());
            }
        }
    }

    public static void Launch(int scene)
    {
        Load(scene);
        Engine.Frame();
    }

    // A new launch up to the scene's first frame, which plays every Start.
    public static void Load(int scene)
    {
        Engine.Reset();
        Engine.SetScreen(1080, 1920);
        Scenes.Register();
        Engine.LoadScene(scene);
    }

    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = 0f, y = 0f;
        // point holds only for exactly three words whose last two parse as floats. Example: "down
        // 540 960" gives x 540 and y 960, while "down 540" fails the check and ends up as an
        // unknown command.
        bool point = words.Length == 3 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y);

        if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], out float seconds))
        {
            Engine.Run(seconds);
        }
        else if (words[0] == "down" && point)
        {
            Engine.PressMouse(x, y);
        }
        else if (words[0] == "move" && point)
        {
            Engine.MoveMouse(x, y);
        }
        else if (line == "up")
        {
            Engine.ReleaseMouse();
        }
        else if (line == "key escape")
        {
            Engine.PressKey(KeyCode.Escape);
        }
        else if (words[0] == "click" && words.Length == 2)
        {
            // When several buttons share the name, the last one found is used. Its onClick
            // listeners are called directly, without any pointer events.
            Button button = UnityEngine.Object.FindObjectsOfType<Button>().LastOrDefault(b => b.name == words[1]);
            if (button == null)
            {
                Console.WriteLine("no button " + words[1]);
            }
            else
            {
                button.onClick.Invoke();
            }
        }
        else if (line == "look")
        {
            Look();
        }
        else
        {
            Console.WriteLine("unknown command: " + line);
        }
    }

    /// <summary>
    /// Prints the current state section by section; a section whose source is missing or empty
    /// prints nothing.
    /// </summary>
    private static void Look()
    {
        if (UIManager.SharedInstance != null && UIManager.CurrentRoute != null)
        {
            Console.WriteLine("route: " + UIManager.CurrentRoute.name);
        }
        foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
        {
            Console.WriteLine("text " + text.name + ": " + text.text);
        }
        string[] buttons = UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name).ToArray();
        if (buttons.Length > 0)
        {
            Console.WriteLine("buttons: " + string.Join(", ", buttons));
        }
        StageManager.GameState state = StageManager.SharedInstance != null ? StageManager.SharedInstance.GetCurrentGameState() : null;
        if (state != null)
        {
            Console.WriteLine($"game: level={state.level} score={state.score} continues={state.continues} health={state.lastHealth}");
        }
        if (PlayerMovement.SharedInstance != null)
        {
            Vector2 player = PlayerMovement.SharedInstance.GetRBodyPosition();
            // Example: a player at (1.26, -4) prints as (1.3,-4.0); a time scale of 0.5 prints as
            // 0.5, and a time scale of 1 prints as 1.
            Console.WriteLine($"field: player=({player.x:0.0},{player.y:0.0}) enemies={Enemy.liveEnemies.Count} bullets={UnityEngine.Object.FindObjectsOfType<Bullet>().Length} pickups={UnityEngine.Object.FindObjectsOfType<Pickup>().Length} timescale={Time.timeScale:0.##}");
        }
        string[] sounds = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
        if (sounds.Length > 0)
        {
            Console.WriteLine("sounds: " + string.Join(", ", sounds));
        }
    }
}
