// Stand-in for UnityEngine.Input, Touch, TouchPhase, KeyCode and Screen (Unity is not here): the state
// that Engine's MouseDown/MouseMove/MouseUp/PressKey/Pinch put in for the next frame; a fixed 1280x720 screen.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Queued mouse, key and touch input becomes visible only when Apply runs, and the down, up and
    /// key flags then hold until the next Apply, so each frame sees one step of input.
    /// </summary>
    public static class Input
    {
        static Vector3 mouse;
        static bool held, down, up;
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0];
        internal static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static readonly List<KeyValuePair<int, Vector2>> pending = new List<KeyValuePair<int, Vector2>>(); // 0 down, 1 move, 2 up
        internal static Touch[] pendingTouches;

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];

        internal static void Apply()
        {
            down = up = false;
            keys = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
            foreach (var e in pending)
            {
                mouse = new Vector3(e.Value.x, e.Value.y, 0);
                if (e.Key == 0) { held = true; down = true; }
                else if (e.Key == 2) { held = false; up = true; }
            }
            pending.Clear();
            current = pendingTouches ?? new Touch[0];
            pendingTouches = null;
        }

        internal static void Clear()
        {
            mouse = Vector3.zero;
            held = down = up = false;
            keys.Clear(); pendingKeys.Clear(); pending.Clear();
            current = new Touch[0];
            pendingTouches = null;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        /// <summary>
        /// dpi is fixed at 320 here, while Unity reports the device's value.
        /// </summary>
        public static float dpi => 320f;
        public static Resolution currentResolution => new Resolution { width = 1280, height = 720, refreshRate = 60 };
    }
}
