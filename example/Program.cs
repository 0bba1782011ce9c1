// The console host: it does the engine's part for the game's scripts, on the stand-ins in stubs/.
// It builds the scenes (Scenes.cs), runs frames and turns each typed line into what a player's tap
// or the physics would cause. The commands are listed in README.md.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// One frame is a sixtieth of a second, and wait turns seconds into frames at the same rate of
    /// 60 a second.
    /// </summary>
    const float FrameSeconds = 1f / 60;

    public static void Main()
    {
        // This is set before the first line runs, because every scene load calls the loader; a
        // load command only builds its scene at the end of the frame that follows it.
        SceneManager.loader = Scenes.Build;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A failing command, such as a bad number for int.Parse, prints its message, and the
            // loop carries on with the next line; only the end of input ends Main.
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    /// <summary>Carries out one typed line; every command but wait and show then runs one frame.</summary>
    public static void Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        // The arguments are everything after the first space, split at commas and trimmed, so
        // "click PauseButton, Pause" gives the command click and the arguments PauseButton and
        // Pause.
        string[] args = space < 0 ? new string[0] : line.Substring(space + 1).Split(',').Select(a => a.Trim()).ToArray();
        switch (command)
        {
            // Each case also checks how many arguments it got, so a wrong count falls through to
            // default and prints "not a command".
            case "rounds" when args.Length == 1:
                GameManager._roundsToWin = NetworkGameManagerScript._roundsToWin = int.Parse(args[0]);
                break;
            case "load" when args.Length == 1:
                if (!Scenes.Names.Contains(args[0]))
                {
                    Console.WriteLine("no scene named " + args[0]);
                    return;
                }
                // LoadScene only records the name; the frame run after the switch clears the old
                // objects and builds the new scene.
                SceneManager.LoadScene(args[0]);
                break;
            case "click" when args.Length is 2 or 3:
                var target = Find(args[0]);
                if (target == null) return;
                // A third argument goes through Argument, and the message reaches every
                // MonoBehaviour on the target that has a method of that name.
                target.SendMessage(args[1], args.Length == 3 ? Argument(args[2]) : null);
                break;
            case "hit" when args.Length == 2:
                var snowball = Find(args[0]);
                // The second name is looked up only when the first was found, so a missing
                // snowball gives one "no object" line and no collision.
                var other = snowball ? Find(args[1]) : null;
                if (other == null) return;
                // The snowball is moved onto the object it hits before the collision message, so
                // the scripts see it at the point of impact.
                snowball.transform.position = other.transform.position;
                snowball.SendMessage("OnCollisionEnter", new Collision(other));
                break;
            case "wait" when args.Length == 1:
                // The frame count is seconds times 60, rounded, so "wait 0.5" runs 30 frames; the
                // invariant culture makes "0.5" parse the same on every locale.
                for (int i = 0; i < Math.Round(float.Parse(args[0], CultureInfo.InvariantCulture) * 60); i++)
                {
                    Engine.RunFrame(FrameSeconds);
                }
                // This returns instead of breaking, so wait adds no frame beyond its own and show
                // adds none at all.
                return;
            case "show" when args.Length <= 1:
                Show(args.Length == 1 ? args[0] : null);
                return;
            default:
                Console.WriteLine("not a command: " + line);
                return;
        }
        Engine.RunFrame(FrameSeconds);
    }

    static GameObject Find(string name)
    {
        var found = GameObject.Find(name);
        if (found == null)
        {
            Console.WriteLine("no object named " + name);
        }
        return found;
    }

    static object Argument(string text)
    {
        // Booleans are tried first, then integers, so "true" arrives as a bool, "3" as an int and
        // anything else as the text itself.
        if (bool.TryParse(text, out bool flag)) return flag;
        if (int.TryParse(text, out int number)) return number;
        return text;
    }

    static void Show(string path)
    {
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, timeScale {Number(Time.timeScale)}");
        var top = path == null ? SceneManager.GetActiveScene().GetRootGameObjects() : new[] { Find(path) };
        foreach (var g in top.Where(g => g != null))
        {
            // Ancestors yields the nearest parent first, so it is reversed; for WinnerText this
            // gives the prefix "GameOverBG/WinnerBG".
            Print(g.transform, string.Join("/", Enumerable.Reverse(Ancestors(g.transform.parent))));
        }
    }

    static System.Collections.Generic.IEnumerable<string> Ancestors(Transform t)
    {
        for (; t != null; t = t.parent) yield return t.name;
    }

    static void Print(Transform t, string parentPath)
    {
        // Each object's own flag is checked, so an inactive object and its whole subtree are left
        // out of the listing.
        if (!t.gameObject.activeSelf) return;
        string path = parentPath.Length == 0 ? t.name : parentPath + "/" + t.name;
        var text = t.GetComponent<Text>();
        // A line looks like Player 1 Text "0" @ -100,0, and the position is shown only for UI
        // objects.
        Console.WriteLine(path + (text ? $" \"{text.text}\"" : "")
            + (t is RectTransform r ? $" @ {Number(r.anchoredPosition.x)},{Number(r.anchoredPosition.y)}" : ""));
        for (int i = 0; i < t.childCount; i++)
        {
            Print(t.GetChild(i), path);
        }
    }

    /// <summary>
    /// At most two decimals are shown and trailing zeros are dropped, so 1 prints as "1" and 0.5
    /// prints as "0.5".
    /// </summary>
    static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
}
