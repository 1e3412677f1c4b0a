// Stand-in for Unity's immediate-mode GUI (Unity is not available here): nothing is drawn. Each OnGUI pass (one a
// frame) lists what it drew in GUI.Drawn; the host can press a button or toggle by its label (GUI.Press) or type into
// the text field that follows a label (GUI.Type), and the press or text takes effect in the next pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;

        internal GUILayoutOption(string kind, float value)
        {
            this.kind = kind;
            this.value = value;
        }
    }

    public class GUI
    {
        public delegate void WindowFunction(int id);

        // What the current pass drew, in order: "Window: <title>", "Label: <text>", "Button: <text>",
        // "Toggle: [x] <text>" or "Toggle: [ ] <text>", "TextField: <text>", "Slider: <value>".
        public static readonly List<string> Drawn = new List<string>();

        static readonly List<string> s_queuedPresses = new List<string>();
        static readonly List<string> s_presses = new List<string>();
        static readonly List<KeyValuePair<string, string>> s_queuedTyping = new List<KeyValuePair<string, string>>();
        static readonly List<KeyValuePair<string, string>> s_typing = new List<KeyValuePair<string, string>>();
        static int s_passFrame = -1;
        static string s_lastLabel;

        static GUI()
        {
            EngineHost.OnLateFrame += BeginPass;
        }

        // Host: the first button or toggle with this label drawn in the next pass is pressed.
        public static void Press(string label) { s_queuedPresses.Add(label); }

        // Host: the first text field drawn right after a label with this text in the next pass returns this text.
        public static void Type(string label, string text) { s_queuedTyping.Add(new KeyValuePair<string, string>(label, text)); }

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color contentColor { get; set; } = Color.white;

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Record("Window", text);
            func(id);
            return clientRect;
        }

        public static void Label(Rect position, string text) { DrawLabel(text); }
        public static void Label(Rect position, string text, GUIStyle style) { DrawLabel(text); }
        public static bool Button(Rect position, string text) { return DrawButton(text); }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            return scrollPosition;
        }
        public static void EndScrollView() { }

        internal static void DrawLabel(string text)
        {
            Record("Label", text);
            s_lastLabel = text;
        }

        internal static bool DrawButton(string text)
        {
            Record("Button", text);
            return s_presses.Remove(text);
        }

        internal static bool DrawToggle(bool value, string text)
        {
            BeginPassIfNew();
            if (s_presses.Remove(text)) value = !value;
            Record("Toggle", (value ? "[x] " : "[ ] ") + text);
            return value;
        }

        internal static string DrawTextField(string text)
        {
            BeginPassIfNew();
            int typed = s_lastLabel == null ? -1 : s_typing.FindIndex(t => t.Key == s_lastLabel);
            if (typed >= 0)
            {
                text = s_typing[typed].Value;
                s_typing.RemoveAt(typed);
            }
            Record("TextField", text);
            return text;
        }

        internal static float DrawSlider(float value)
        {
            Record("Slider", value.ToString());
            return value;
        }

        static void Record(string kind, string text)
        {
            BeginPassIfNew();
            Drawn.Add(kind + ": " + text);
            s_lastLabel = null;
        }

        static void BeginPassIfNew()
        {
            if (s_passFrame != Time.frameCount) BeginPass();
        }

        // A pass begins each frame just before the OnGUI messages (or at the first thing drawn in a frame): the list
        // is cleared and what the host queued before it becomes active; what the previous pass left unused is dropped.
        static void BeginPass()
        {
            s_passFrame = Time.frameCount;
            Drawn.Clear();
            s_presses.Clear();
            s_presses.AddRange(s_queuedPresses);
            s_queuedPresses.Clear();
            s_typing.Clear();
            s_typing.AddRange(s_queuedTyping);
            s_queuedTyping.Clear();
            s_lastLabel = null;
        }
    }

    public class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Space(float pixels) { }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.DrawLabel(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DrawButton(text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.DrawToggle(value, text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.DrawTextField(text); }

        // Nothing drags the thumb, so the value comes back as it went in.
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return GUI.DrawSlider(value);
        }
    }
}
