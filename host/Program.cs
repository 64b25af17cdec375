/*
 * Runs the game headless as a line-driven console: Main picks a data folder, boots through
 * Shell.Boot, then feeds each input line to Shell.Run until input ends or "quit" arrives. Shell
 * turns commands into simulated clicks, typing, pointer and scroll input, pauses and waits, each
 * followed by engine frames, and prints the visible texts on "show". Each Boot puts the game's
 * static fields back to the values captured in Initial before anything is registered. Find, Walk
 * and Show see only objects that are active in the hierarchy, across every loaded scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // What the device and the service keep between two starts: GAME_DATA, else a folder in the user's local data.
        var data = Environment.GetEnvironmentVariable("GAME_DATA");
        // When GAME_DATA is unset or empty, data goes to a card-battle folder under the local
        // application data path.
        if (string.IsNullOrEmpty(data)) data = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "card-battle");
        Directory.CreateDirectory(data);
        var shell = new Shell(Console.Out);
        // The hook attaches prefs.json and playfab.json from the data folder; Boot runs it after
        // scenes and prefabs are registered and before scene 0 loads.
        Shell.Boot(() => { PlayerPrefs.Keep(System.IO.Path.Combine(data, "prefs.json")); PlayFab.StandIn.Keep(System.IO.Path.Combine(data, "playfab.json")); });
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit") shell.Run(line);
        shell.Run("quit");
        PlayFab.StandIn.Save();
    }
}

public class Shell
{
    readonly TextWriter o;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public Shell(TextWriter output) { o = output; }

    // A fresh start, as in a new process: the game's static values back to their first ones, its static objects to none.
    static readonly Dictionary<FieldInfo, object> Initial = typeof(Timer).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
        .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
        .ToDictionary(f => f, f => f.FieldType.IsValueType || f.FieldType == typeof(string) ? f.GetValue(null) : null);

    public static void Boot(Action beforeLoad = null)
    {
        Engine.Reset();
        // Every type named StandIn in the engine assembly that has a public static Reset gets it
        // called; types without one are skipped.
        foreach (var t in typeof(Engine).Assembly.GetTypes().Where(t => t.Name == "StandIn"))
            t.GetMethod("Reset", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
        // Initial holds every static, non-constant, non-readonly field of the game assembly whose
        // type is a value type, string or UnityEngine.Object; value types and strings return to
        // their captured values, and Unity objects are set to null.
        foreach (var f in Initial) f.Key.SetValue(null, f.Value);
        Resources.AddFolder(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"));
        Scenes.Register();
        Prefabs.Register();
        beforeLoad?.Invoke();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Engine.Frame();
    }

    public void Run(string line)
    {
        // Words are split on spaces with empty entries dropped, so a blank line does nothing.
        var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return;
        // Bad numbers and missing words are reported as text; any other exception propagates to
        // the caller.
        try { Exec(a, line.Trim()); }
        catch (FormatException) { o.WriteLine("bad arguments: " + line.Trim()); }
        catch (IndexOutOfRangeException) { o.WriteLine("missing arguments: " + line.Trim()); }
    }

    static float F(string s) => float.Parse(s, Inv);

    void Exec(string[] a, string line)
    {
        switch (a[0])
        {
            // Everything after "click " is the object name, so names with spaces work; a matched
            // object is clicked and one frame runs.
            case "click": { var g = Find(line.Substring(6).Trim()); if (g == null) { Missing(a[1]); return; } Click(g); Engine.Frame(); break; }
            case "type":
                {
                    // The first word after "type " names the InputField; the rest of the line,
                    // spaces included, becomes its text, or empty text when nothing follows.
                    var rest = line.Substring(5).Trim(); int sp = rest.IndexOf(' ');
                    string name = sp < 0 ? rest : rest.Substring(0, sp), text = sp < 0 ? "" : rest.Substring(sp + 1);
                    var f = Find(name)?.GetComponent<InputField>();
                    if (f == null) { Missing(name); return; }
                    f.text = text; Engine.Frame(); break;
                }
            // A tap is a press and then a release at the same screen point, one frame each.
            case "tap": Pointer(new Vector3(F(a[1]), F(a[2])), true); Engine.Frame(); Pointer(new Vector3(F(a[1]), F(a[2])), false); Engine.Frame(); break;
            case "drag":
                {
                    Vector3 p1 = new Vector3(F(a[1]), F(a[2])), p2 = new Vector3(F(a[3]), F(a[4])); const int n = 6;
                    // With n = 6 there are seven pressed frames at 0, 1/6 … 6/6 of the way from p1
                    // to p2, then a release at p2; a drag from (0,0) to (60,0) presses at x = 0,
                    // 10, … 60.
                    for (int i = 0; i <= n; i++) { Pointer(Vector3.Lerp(p1, p2, i / (float)n), true); Engine.Frame(); }
                    Pointer(p2, false); Engine.Frame(); break;
                }
            // The scroll amount lasts exactly one frame and is zeroed afterwards.
            case "scroll": Input.SetScroll(F(a[1])); Engine.Frame(); Input.SetScroll(0); break;
            case "pause": Pause(true); break;
            case "resume": Pause(false); break;
            // Runs the engine for the given amount, parsed with the invariant culture.
            case "wait": Engine.Run(F(a[1])); break;
            case "show": Show(); break;
            case "quit": Application.Quit(); break;
            case "offline": PlayFab.StandIn.Reachable = false; break;
            case "online": PlayFab.StandIn.Reachable = true; break;
            default: o.WriteLine("unknown command: " + a[0]); break;
        }
    }

    void Missing(string name) => o.WriteLine("no active object named " + name);

    static void Pointer(Vector3 p, bool down) => Input.SetMouse(p, down);

    static void Pause(bool paused) => Engine.ApplicationPause(paused);

    public static void Click(GameObject g)
    {
        var ev = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = Input.mousePosition };
        // Button and Toggle are left out of the pointer passes and handled directly below, so each
        // acts only once per click.
        var cs = g.GetComponents<MonoBehaviour>().Where(c => !(c is Button) && !(c is Toggle)).ToList();
        // Three separate passes: every component gets pointer-down before any gets pointer-up, and
        // only then click.
        foreach (var c in cs) (c as IPointerDownHandler)?.OnPointerDown(ev);
        foreach (var c in cs) (c as IPointerUpHandler)?.OnPointerUp(ev);
        foreach (var c in cs) (c as IPointerClickHandler)?.OnPointerClick(ev);
        var b = g.GetComponent<Button>();
        if (b != null && b.IsInteractable()) b.onClick.Invoke();
        var t = g.GetComponent<Toggle>();
        // Setting isOn flips an interactable toggle and fires its onValueChanged listeners.
        if (t != null && t.interactable) t.isOn = !t.isOn;
    }

    public static IEnumerable<Transform> Walk()
    {
        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
            foreach (var r in UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).GetRootGameObjects())
                foreach (var t in Walk(r.transform)) yield return t;
    }

    static IEnumerable<Transform> Walk(Transform t)
    {
        // Skipping an inactive object also skips its whole subtree.
        if (!t.gameObject.activeInHierarchy) yield break;
        yield return t;
        for (int i = 0; i < t.childCount; i++) foreach (var c in Walk(t.GetChild(i))) yield return c;
    }

    /// <summary>
    /// Full path from the scene root, such as LoadingController/Loading/LoadingText.
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    public static GameObject Find(string name)
    {
        // A name containing a slash also matches the end of a path, so "Loading/LoadingText" finds
        // LoadingController/Loading/LoadingText; the first match in scene and child order wins.
        foreach (var t in Walk())
            if (t.name == name || (name.Contains('/') && Path(t).EndsWith("/" + name))) return t.gameObject;
        return null;
    }

    static bool Visible(Transform t)
    {
        // Hidden if the object or any ancestor has a disabled Canvas, or a CanvasGroup with alpha
        // 0 or less.
        for (var p = t; p != null; p = p.parent)
        {
            var c = p.GetComponent<Canvas>(); if (c != null && !c.enabled) return false;
            var g = p.GetComponent<CanvasGroup>(); if (g != null && g.alpha <= 0f) return false;
        }
        return true;
    }

    void Show()
    {
        foreach (var t in Walk())
        {
            var x = t.GetComponent<Text>();
            // Prints "name: text" for each enabled Text on an active, visible object.
            if (x != null && x.enabled && Visible(t)) o.WriteLine(t.name + ": " + x.text);
        }
    }
}
