// Stand-in for the Unity engine, written from what the game's scripts call: the immediate-mode GUI.
// Nothing is laid out or drawn; each control and texture is kept for the host's screen, and a
// control answers the click that the host gives for its frame.
namespace UnityEngine
{
    public class GUIStyle { }

    public class GUISkin : Object { }

    public class GUILayoutOption { }

    public class GUIContent
    {
        internal readonly string text;
        public GUIContent(string text, string tooltip) { this.text = text; }
    }

    public enum ScaleMode { StretchToFill }

    public enum EventType { Repaint, ScrollWheel }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; internal set; }
        public Vector2 delta { get; internal set; }
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill) =>
            Host.drawn.Add(image.name + " " + position);
    }

    public static class GUILayout
    {
        public static void BeginHorizontal(GUIStyle style) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(GUIStyle style = null) { }
        public static void EndVertical() { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static bool Button(string text)
        {
            Host.controls.Add(text);
            return text == Host.click;
        }

        public static bool Button(GUIContent content, params GUILayoutOption[] options) => Button(content.text);

        public static bool Toggle(bool value, string text)
        {
            if (text == Host.click) value = !value;
            Host.controls.Add(text + (value ? ": on" : ": off"));
            return value;
        }
    }
}
