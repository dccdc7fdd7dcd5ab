// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin). Nothing is drawn; the host
// runs the OnGUI pass to list the controls or to click one by its text (a button returns true, a toggle flips).
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { richText = other.richText; }
        public bool richText { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle box { get; } = new GUIStyle();
        public GUIStyle label { get; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
        static string clicked;
        static List<string> drawn = new List<string>();

        // Host-facing: a mouse click on the control labelled text, as the engine delivers it to the OnGUI of the active
        // behaviours; true when a control took it.
        public static bool Click(string text)
        {
            clicked = text;
            Pass();
            bool taken = clicked == null;
            clicked = null;
            return text != null && taken;
        }

        // Host-facing: a repaint pass; the labels and controls drawn, one a line.
        public static List<string> Controls()
        {
            Pass();
            return drawn;
        }

        static void Pass()
        {
            drawn = new List<string>();
            foreach (var mb in Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
                if (mb.isActiveAndEnabled) Engine.Send(mb, "OnGUI");
        }

        internal static bool Draw(string kind, string text)
        {
            drawn.Add($"{kind}: {text}");
            if (clicked == null || clicked != text || kind == "label") return false;
            clicked = null;
            return true;
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void Label(string text, GUIStyle style) => GUI.Draw("label", text);
        public static bool Button(string text) => GUI.Draw("button", text);
        public static bool Toggle(bool value, string text) => GUI.Draw(value ? "toggle (on)" : "toggle (off)", text) ? !value : value;
        public static void Space(float pixels) { }
    }
}
