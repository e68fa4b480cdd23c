// The player's input, one command a line:
//   click NAME          clicks the button or toggle of the object NAME that is on screen
//   pick NAME INDEX     chooses the value INDEX of the dropdown NAME
//   type NAME TEXT      types TEXT into the input field NAME
//   key KEY             presses a key (Tab, Backspace, Escape, F, L, P, ...) for one frame
//   hold KEY SECONDS    holds a key down: a direction (up, down, left, right), fire, or an aim
//                       (aim-up, aim-down, aim-left, aim-right), which fires that way
//   down KEY, up KEY    holds a key down until it is let go, as LeftShift for the scoreboard
//   wait SECONDS        lets the game run
//   show                prints the names of the clickable objects and the texts on screen
//   quit                ends the game
// Each command runs at least one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Commands
{
    static readonly Dictionary<string, KeyCode> sDirections = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase)
    {
        { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
        { "fire", KeyCode.Mouse0 },
        { "aim-up", KeyCode.I }, { "aim-down", KeyCode.K }, { "aim-left", KeyCode.J }, { "aim-right", KeyCode.L },
    };

    /// <summary>Runs one command; false when the player quits.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0].ToLowerInvariant())
        {
            case "quit":
                return false;
            case "click":
                Click(arg);
                break;
            case "pick":
                int split = arg.LastIndexOf(' ');
                Pick(arg.Substring(0, Math.Max(0, split)), int.Parse(arg.Substring(split + 1)));
                break;
            case "type":
                string[] field = arg.Split(new[] { ' ' }, 2);
                Type(field[0], field.Length > 1 ? field[1] : "");
                break;
            case "key":
                Input.Press(Key(arg));
                break;
            case "hold":
                string[] parts = arg.Split(' ');
                KeyCode key = Key(parts[0]);
                Input.SetKey(key, true);
                Engine.Run(Seconds(parts.Length > 1 ? parts[1] : "1"));
                Input.SetKey(key, false);
                break;
            case "down":
            case "up":
                Input.SetKey(Key(arg), words[0].ToLowerInvariant() == "down");
                break;
            case "wait":
                Engine.Run(Seconds(arg));
                return true;
            case "show":
                Console.WriteLine(Show());
                return true;
            default:
                Debug.LogWarning("Unknown command: " + line);
                return true;
        }
        Engine.Step();
        return true;
    }

    static float Seconds(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static KeyCode Key(string name)
    {
        return sDirections.TryGetValue(name, out KeyCode k) ? k : (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary>On screen: active, enabled, and under no disabled canvas or invisible canvas group.</summary>
    public static bool OnScreen(Behaviour b)
    {
        if (!b.isActiveAndEnabled) return false;
        for (Transform t = b.transform; t != null; t = t.parent)
        {
            Canvas c = t.GetComponent<Canvas>();
            if (c != null && !c.enabled) return false;
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.alpha <= 0) return false;
        }
        return true;
    }

    static bool Clickable(Selectable s)
    {
        if (!s.interactable || !OnScreen(s)) return false;
        for (Transform t = s.transform; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && (!g.interactable || !g.blocksRaycasts)) return false;
        }
        return true;
    }

    static IEnumerable<Selectable> Controls() { return Object.FindObjectsOfType<Selectable>().Where(Clickable); }

    /// <summary>Clicks the named button or toggle, as a player's tap would.</summary>
    public static bool Click(string name)
    {
        Selectable s = Controls().FirstOrDefault(c => c.name == name && (c is Button || c is Toggle));
        if (s == null) { Debug.LogWarning("Nothing to click named " + name); return false; }
        if (s is Button b) b.onClick.Invoke();
        else if (s is Toggle t) t.isOn = t.group != null || !t.isOn;
        return true;
    }

    public static bool Type(string name, string text)
    {
        InputField f = Controls().OfType<InputField>().FirstOrDefault(c => c.name == name);
        if (f == null) { Debug.LogWarning("No input field named " + name); return false; }
        f.text = text;
        return true;
    }

    public static bool Pick(string name, int index)
    {
        Dropdown d = Controls().OfType<Dropdown>().FirstOrDefault(c => c.name == name);
        if (d == null) { Debug.LogWarning("No dropdown named " + name); return false; }
        d.value = index;
        return true;
    }

    /// <summary>The names of the clickable objects and the texts on screen.</summary>
    public static string Show()
    {
        var lines = new List<string> { "clickable: " + string.Join(", ", Controls().Select(c => c.name).Distinct()) };
        foreach (Text t in Object.FindObjectsOfType<Text>().Where(t => OnScreen(t) && t.text.Length > 0))
            lines.Add(t.name + ": " + t.text.TrimEnd());
        foreach (TMPro.TMP_Text t in Object.FindObjectsOfType<TMPro.TMP_Text>().Where(t => OnScreen(t) && t.text.Length > 0))
            lines.Add(t.name + ": " + t.text.TrimEnd());
        foreach (InputField f in Controls().OfType<InputField>().Where(f => f.text.Length > 0))
            lines.Add(f.name + ": " + f.text);
        return string.Join("\n", lines);
    }
}
