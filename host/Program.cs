// The start: loads the scene, then reads one command a line from standard input and runs frames
// on the simulated clock (see README.md for the commands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the loaded scene from text commands and prints, after each command, the texts that
/// changed.
/// </summary>
public static class Program
{
    static GameScene scene;
    /// <summary>
    /// Entries from the most recent show; click N looks up entry N counted from 1, even if the
    /// scene has changed since.
    /// </summary>
    static List<(string path, Text text, Button button)> listed = new List<(string, Text, Button)>();

    public static int Main()
    {
        // Invariant culture keeps number parsing and the printed coordinates using '.' on any
        // machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        scene = GameScene.Start();
        Console.WriteLine("Game loaded. Commands: wait S, show, click N, call Type.Method [args], down/drag/up X Y, key NAME, open/close NAME, quit");
        string line;
        // The loop ends when the game requests quit, when input runs out, or on the quit command.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            Console.WriteLine("> " + line);
            // Takes a snapshot of the shown texts before each command so Changes can print what
            // the command altered. The show command is left out of that report because it prints
            // its own listing.
            Dictionary<string, string> before = Texts();
            try
            {
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // Reflection wraps a called method's exception in TargetInvocationException, so
                // the inner one is printed. An error never ends the loop.
                Console.WriteLine("  error: " + (e is TargetInvocationException ? e.InnerException : e));
            }
            if (line != "show") Changes(before, Texts());
        }
        // Runs on every exit path, so the scene's quit handling and saving happen after EOF too.
        scene.Quit();
        Console.WriteLine(Application.quitRequested ? "Application.Quit: the game ended." : "Input ended.");
        return 0;
    }

    static void Run(string[] words)
    {
        // The trimmed line is never empty here, so words[0] exists. A missing argument throws, and
        // Main reports it.
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "show":
                Show();
                break;
            case "click":
                // Indexing with N - 1 throws when N falls outside the last listing, for example
                // before any show.
                Button button = listed[int.Parse(words[1]) - 1].button;
                if (button == null) throw new ArgumentException("entry " + words[1] + " is not a button");
                if (!button.gameObject.activeInHierarchy) throw new ArgumentException("the button is no longer shown");
                if (!button.interactable) throw new ArgumentException("the button is not interactable");
                button.onClick.Invoke();
                break;
            case "call":
                Call(words[1], words.Skip(2).ToArray());
                break;
            case "down":
            case "drag":
            case "up":
                scene.Pointer(words[0], new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
                break;
            case "key":
                // The key name is case-insensitive, and one frame is stepped so the press is seen
                // by the scripts.
                Input.Press(Enum.Parse<KeyCode>(words[1], true));
                Engine.Step();
                break;
            case "open":
            case "close":
                // Finds the first object with that name, depth first, including inactive objects.
                // If none exists, the null makes SetActive throw, and Main reports it.
                Find(scene.canvas.transform, words[1]).SetActive(words[0] == "open");
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    /// <summary>Active objects that carry a Text (with text) or a Button, with path and screen position.</summary>
    static void Show()
    {
        listed.Clear();
        Collect(scene.canvas.transform, "", listed);
        for (int i = 0; i < listed.Count; i++)
        {
            var (path, text, button) = listed[i];
            // The position comes from the Text when there is one, otherwise from the Button.
            Component c = (Component)text ?? button;
            Vector3 p = c.transform.position;
            string label = text != null ? "\"" + text.text.Replace("\n", "\\n") + "\"" : "";
            Console.WriteLine("  [" + (i + 1) + "] " + path + " " + label + (button != null ? " <button>" : "") + " @ (" + p.x.ToString("0") + ", " + p.y.ToString("0") + ")");
        }
    }

    static void Collect(Transform t, string parentPath, List<(string path, Text text, Button button)> found)
    {
        // Stops at any inactive object, so its whole subtree is skipped and only objects active in
        // the hierarchy are collected.
        if (!t.gameObject.activeSelf) return;
        string path = parentPath.Length == 0 ? t.name : parentPath + "/" + t.name;
        // Keeps only a component on this object itself, not one on a child.
        Text text = t.gameObject.GetComponentsInChildren<Text>().FirstOrDefault(x => x.gameObject == t.gameObject);
        Button button = t.gameObject.GetComponentsInChildren<Button>().FirstOrDefault(x => x.gameObject == t.gameObject);
        // A Text with an empty string is kept only when the same object also carries a Button.
        if ((text != null && text.text.Length > 0) || button != null) found.Add((path, text, button));
        foreach (Transform child in t) Collect(child, path, found);
    }

    static Dictionary<string, string> Texts()
    {
        var found = new List<(string path, Text text, Button button)>();
        Collect(scene.canvas.transform, "", found);
        var result = new Dictionary<string, string>();
        foreach (var (path, text, _) in found)
        {
            if (text == null) continue;
            string key = path;
            // Paths that repeat get numbered: three siblings named Cell give Cell, Cell#2 and
            // Cell#3 in traversal order. Inserting a sibling shifts the numbers after it.
            for (int n = 2; result.ContainsKey(key); n++) key = path + "#" + n;
            result[key] = text.text;
        }
        return result;
    }

    static void Changes(Dictionary<string, string> before, Dictionary<string, string> after)
    {
        foreach (var pair in after)
            if (!before.TryGetValue(pair.Key, out string old) || old != pair.Value)
                Console.WriteLine("  + " + pair.Key + " \"" + pair.Value.Replace("\n", "\\n") + "\"");
        // A text that became empty leaves the map too, so it counts as gone rather than changed.
        int gone = before.Keys.Count(k => !after.ContainsKey(k));
        if (gone > 0) Console.WriteLine("  - " + gone + " texts no longer shown");
    }

    static GameObject Find(Transform t, string name)
    {
        if (t.name == name) return t.gameObject;
        foreach (Transform child in t)
        {
            GameObject found = Find(child, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// A button wired in the scene: a public void method with at most one parameter, on the active
    /// instance of the component. Never the no-ads grant (only the store's IAPManager.ProcessPurchase
    /// gives it) nor the debug panel (off in this build).
    /// </summary>
    static void Call(string target, string[] args)
    {
        string[] parts = target.Split('.');
        // Refusals are printed and return normally, so they don't count as errors.
        string refused = parts[0] == nameof(DebugSetting) ? "DebugSetting is the debug panel, off in this build"
            : target == "OverallScript.BuyNoAds" ? "only the store grants no-ads (IAPManager.ProcessPurchase)" : null;
        if (refused != null)
        {
            Console.WriteLine("  refused: " + refused);
            return;
        }
        // Searches inactive objects as well, matching the type's simple name, and puts an active
        // instance first. An inactive instance found alone is reported as not active.
        MonoBehaviour instance = scene.canvas.GetComponentsInChildren<MonoBehaviour>(true)
            .Where(mb => mb.GetType().Name == parts[0])
            .OrderByDescending(mb => mb.gameObject.activeInHierarchy)
            .FirstOrDefault();
        if (instance == null) throw new ArgumentException("no " + parts[0] + " in the scene");
        if (!instance.gameObject.activeInHierarchy) throw new ArgumentException(parts[0] + " is not active");
        // Among public void instance methods with at most one parameter, takes the first whose
        // required and total parameter counts fit the number of arguments.
        MethodInfo method = instance.GetType()
            .GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == parts[1] && m.ReturnType == typeof(void) && m.GetParameters().Length <= 1
                && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
        if (method == null)
        {
            Console.WriteLine("  refused: a button calls only a public void method with at most one parameter, and " + target + " with " + args.Length + " argument(s) is none");
            return;
        }
        ParameterInfo[] ps = method.GetParameters();
        // A parameter left without an argument gets its declared default.
        object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        method.Invoke(instance, values);
    }

    static object Convert(string text, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, text, true);
        // A char parameter takes the first character; an empty word throws.
        if (type == typeof(char)) return text[0];
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}
