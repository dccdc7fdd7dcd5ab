// The stand-in for the headset and controllers: one action a line, delivered through the stand-ins as the devices
// would. A line that names nothing there says why, and the game goes on.
using System;
using System.Globalization;
using System.Linq;
using Oculus.Interaction;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ConsoleInput
{
    readonly Host host;
    readonly HandInteractor hand = new HandInteractor();
    float waitUntil;

    public ConsoleInput(Host host) { this.host = host; }

    /// <summary>
    /// Real time, so a wait also runs out while the game's time scale is zero.
    /// </summary>
    public bool Busy => Time.realtimeSinceStartup < waitUntil;

    /// <summary>
    /// Shared by every printer. BirdWatch copies it when created, so replacing it later does not
    /// reach birds already spawned.
    /// </summary>
    public static Action<string> Output = Console.WriteLine;

    public void Execute(string line)
    {
        // Words are split on single spaces: runs of spaces collapse, and tabs do not separate
        // words.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        // Any failure, including a missing argument, prints as "! message", and the next line
        // still runs.
        try
        {
            // The verb is lowercased so it matches in any case. The trimmed line is passed as well
            // for verbs that need the text's own spacing.
            Run(words[0].ToLowerInvariant(), words.Skip(1).ToArray(), line.Trim());
        }
        catch (Exception e)
        {
            Output($"! {e.Message}");
        }
    }

    void Run(string verb, string[] a, string line)
    {
        switch (verb)
        {
            // An object of that exact name wins. Otherwise everything after the five letters of
            // "click" goes to the GUI, and a label is looked up by its first word only when no GUI
            // control takes the click.
            case "click": if (GameObject.Find(a[0]) != null || !GUI.Click(line.Substring(5).Trim())) Click(Find(a[0])); break;
            // The text is whatever follows the field name, which is searched for only after
            // "type". So "type Name hello world" writes "hello world".
            case "type": Type(Find(a[0]), line.Substring(line.IndexOf(a[0], 4) + a[0].Length).Trim()); break;
            case "press": Press(a); break;
            case "point": EventSystem.current.Point(Find(a[0])); break;
            case "grab": Grab(Find(a[0])); break;
            case "release": Release(Find(a[0])); break;
            case "snap": Snap(Find(a[0]), Find(a[1])); break;
            case "unsnap": Unsnap(Find(a[0])); break;
            // The target's name is every later word, so it may hold spaces. Only the position is
            // copied.
            case "move": Find(a[0]).transform.position = Find(string.Join(" ", a.Skip(1))).transform.position; break;
            case "aim": Find(a[0]).transform.LookAt(Find(string.Join(" ", a.Skip(1))).transform); break;
            // Invariant culture, so "0.5" parses under any system locale. A new wait replaces the
            // old one rather than adding to it.
            case "wait": waitUntil = Time.realtimeSinceStartup + float.Parse(a[0], CultureInfo.InvariantCulture); break;
            case "look": Look(); break;
            case "quit": Application.Quit(); break;
            default: Output($"! unknown action '{verb}' (click, type, press, point, grab, release, snap, unsnap, move, aim, wait, look, quit)"); break;
        }
    }

    static GameObject Find(string name)
    {
        // The name comes first, so a label is used only when no active object has that name.
        var go = GameObject.Find(name) ?? Labelled(name);
        if (go == null) throw new ArgumentException($"nothing active named '{name}'");
        return go;
    }

    // A control picked by the text it shows, as list entries cloned from one prefab share their name.
    static GameObject Labelled(string text) => UnityEngine.Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.None)
        .FirstOrDefault(t => t.text == text && t.GetComponentInParent<Selectable>() != null)?.gameObject;

    void Click(GameObject go)
    {
        var poke = go.GetComponent<PokeInteractable>();
        if (poke != null && go.GetComponent<ButtonPokeHandler>() != null)
        {
            // A poke button that refuses gets no second try through the event system.
            if (!poke.Poke()) Output($"! '{go.name}' did not take the poke");
            return;
        }
        if (!EventSystem.Click(go)) Output($"! '{go.name}' has no button that can be pressed");
    }

    void Type(GameObject go, string text)
    {
        var field = go.GetComponent<TMP_InputField>();
        if (field == null) throw new ArgumentException($"'{go.name}' has no text field");
        if (!field.Type(text)) Output($"! '{go.name}' does not take text now");
    }

    void Press(string[] a)
    {
        var input = UnityEngine.Object.FindFirstObjectByType<PlayerInput>();
        var action = input?.actions?.FindAction(a[0]);
        // An input action of that name wins over a key. Key names match in any case, and numbers
        // that name no KeyCode are refused, as is None.
        if (action == null && Enum.TryParse(a[0], true, out KeyCode key) && key != KeyCode.None && Enum.IsDefined(key))
        {
            UnityEngine.Input.Press(key.ToString());
            return;
        }
        if (action == null) throw new ArgumentException($"no input action or key named '{a[0]}'");
        // Two numbers give a 2D value, as in "press Move 0 1". A single number is ignored.
        if (a.Length >= 3) action.Perform(new Vector2(float.Parse(a[1], CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture)));
        else action.Perform();
    }

    static Interactable<HandInteractor> Grabbable(GameObject go)
    {
        var target = go.GetComponentInChildren<Interactable<HandInteractor>>();
        // Poke targets are pressed with click, not held.
        if (target == null || target is PokeInteractable) throw new ArgumentException($"'{go.name}' cannot be grabbed");
        return target;
    }

    void Grab(GameObject go)
    {
        if (!hand.Select(Grabbable(go))) Output($"! '{go.name}' cannot be grabbed now");
    }

    void Release(GameObject go)
    {
        // Lets go of every interactor holding it, not only this console's hand.
        foreach (var h in Grabbable(go).Interactors) h.ForceRelease();
    }

    static SnapInteractor Snapper(GameObject go)
    {
        var snap = go.GetComponentInChildren<SnapInteractor>();
        if (snap == null) throw new ArgumentException($"'{go.name}' has nothing that snaps");
        return snap;
    }

    void Snap(GameObject go, GameObject target)
    {
        var slot = target.GetComponentInChildren<SnapInteractable>();
        if (slot == null) throw new ArgumentException($"'{target.name}' has no snap point");
        if (!Snapper(go).Snap(slot)) Output($"! '{go.name}' does not snap onto '{target.name}'");
    }

    // A free hand takes the part off only where it can take hold of it, and sets it down beside the camera.
    void Unsnap(GameObject go)
    {
        // A hand of its own, so whatever the console's hand holds is left alone.
        var other = new HandInteractor();
        bool held = other.Select(Grabbable(go));
        other.ForceRelease();
        if (!held || !Snapper(go).Unsnap()) Output($"! '{go.name}' stays where it is");
    }

    // The renderer's stand-in: the active menus and every visible text.
    public void Look()
    {
        foreach (var menu in UnityEngine.Object.FindObjectsByType<MenuBase>(FindObjectsSortMode.None)) Output($"[menu] {menu.name}");
        foreach (var text in UnityEngine.Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.None))
        {
            // Disabled texts, texts under a disabled canvas and blank texts are left out.
            if (!text.enabled || Hidden(text.transform) || string.IsNullOrWhiteSpace(text.text)) continue;
            Output($"{text.name}: {text.text}");
        }
        foreach (var field in UnityEngine.Object.FindObjectsByType<TMP_InputField>(FindObjectsSortMode.None))
        {
            // Fields are listed even when empty.
            if (!Hidden(field.transform)) Output($"{field.name} [field]: {field.text}");
        }
        foreach (var mesh in UnityEngine.Object.FindObjectsByType<TextMesh>(FindObjectsSortMode.None))
        {
            // Newlines become " / " to keep one line per text. A mesh with no parent gets an empty
            // prefix.
            if (!string.IsNullOrWhiteSpace(mesh.text)) Output($"{mesh.transform.parent?.name}/{mesh.name}: {mesh.text.Replace("\n", " / ")}");
        }
        foreach (var control in GUI.Controls()) Output($"[gui] {control}");
    }

    static bool Hidden(Transform t)
    {
        // Any disabled Canvas between here and the root hides it.
        for (; t != null; t = t.parent)
        {
            var canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return true;
        }
        return false;
    }
}
