// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin). Nothing is drawn here, so no
// button is ever clicked and a toggle keeps the value it is given.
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
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void Label(string text, GUIStyle style) { }
        public static bool Button(string text) => false;
        public static bool Toggle(bool value, string text) => value;
        public static void Space(float pixels) { }
    }
}
