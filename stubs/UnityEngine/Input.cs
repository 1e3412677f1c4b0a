// Stand-in for UnityEngine.Input (Unity is not available here): the host sets keys, mouse and touches; a key set down
// reads as GetKeyDown in the next frame and as GetKey until it is set up again.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only a subset of Unity's KeyCode members is defined, with the same numeric values Unity
    /// uses.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only position and phase exist here; Unity's Touch also carries fingerId, deltaPosition,
    /// tapCount and more.
    /// </summary>
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, bool> s_pendingKeys = new Dictionary<KeyCode, bool>();
        static readonly bool[] s_mouseHeld = new bool[3], s_mouseDown = new bool[3], s_mouseUp = new bool[3], s_mousePending = new bool[3];
        static readonly bool[] s_mouseTarget = new bool[3];
        static Touch[] s_touches = new Touch[0], s_pendingTouches;

        /// <summary>
        /// Settable here so the host can move the pointer; in Unity this property is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return s_touches.Length; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_mouseHeld[button]; }
        /// <summary>
        /// There is no GetMouseButtonUp here, unlike Unity, so the release state is never readable.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return s_mouseDown[button]; }

        // host side: takes effect at the start of the next frame
        public static void SetKey(KeyCode key, bool down) { s_pendingKeys[key] = down; }
        public static void SetMouseButton(int button, bool down) { s_mouseTarget[button] = down; s_mousePending[button] = true; }
        public static void SetTouches(params Touch[] touches) { s_pendingTouches = touches; }

        internal static void BeginFrame()
        {
            s_down.Clear();
            s_up.Clear();
            foreach (KeyValuePair<KeyCode, bool> k in s_pendingKeys)
            {
                if (k.Value && s_held.Add(k.Key)) s_down.Add(k.Key);
                if (!k.Value && s_held.Remove(k.Key)) s_up.Add(k.Key);
            }
            s_pendingKeys.Clear();
            for (int i = 0; i < 3; i++)
            {
                s_mouseDown[i] = s_mousePending[i] && s_mouseTarget[i] && !s_mouseHeld[i];
                s_mouseUp[i] = s_mousePending[i] && !s_mouseTarget[i] && s_mouseHeld[i];
                if (s_mousePending[i]) s_mouseHeld[i] = s_mouseTarget[i];
                s_mousePending[i] = false;
            }
            s_touches = s_pendingTouches ?? new Touch[0];
            s_pendingTouches = null;
        }

        internal static void Reset()
        {
            s_held.Clear(); s_down.Clear(); s_up.Clear(); s_pendingKeys.Clear();
            for (int i = 0; i < 3; i++) s_mouseHeld[i] = s_mouseDown[i] = s_mouseUp[i] = s_mousePending[i] = false;
            s_touches = new Touch[0];
            s_pendingTouches = null;
            mousePosition = Vector3.zero;
        }
    }
}
