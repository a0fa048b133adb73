// Stand-in for the Unity engine API: Input, KeyCode, Event and EventType, fed by the host (EngineHost).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    /// <summary>The IMGUI event being handled; set only while OnGUI runs.</summary>
    public class Event
    {
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public static Event current { get; internal set; }
        public void Use() { type = EventType.Used; }
    }

    /// <summary>Keys and mouse buttons (Mouse0..2) pressed by the host: down in one frame, held, up in a later one.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        static readonly Dictionary<string, KeyCode[]> s_Buttons = new Dictionary<string, KeyCode[]>
        {
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space } },
            { "Cancel", new[] { KeyCode.Escape } },
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } },
            { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } },
            { "Jump", new[] { KeyCode.Space } },
        };

        const float MOUSE_SENSITIVITY = 0.1f;
        static Vector3 s_LastMousePosition;

        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>
        /// Horizontal and Vertical from held arrow or WASD keys (-1, 0 or 1); Mouse X and Mouse Y from the pointer's
        /// movement in this frame, in pixels times the engine's default mouse sensitivity (0.1).
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal") return Held(KeyCode.RightArrow, KeyCode.D) - Held(KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical") return Held(KeyCode.UpArrow, KeyCode.W) - Held(KeyCode.DownArrow, KeyCode.S);
            if (axisName == "Mouse X") return (mousePosition.x - s_LastMousePosition.x) * MOUSE_SENSITIVITY;
            if (axisName == "Mouse Y") return (mousePosition.y - s_LastMousePosition.y) * MOUSE_SENSITIVITY;
            return 0f;
        }

        static float Held(KeyCode a, KeyCode b) { return s_Held.Contains(a) || s_Held.Contains(b) ? 1f : 0f; }
        public static bool GetButton(string buttonName) { return Any(buttonName, s_Held); }
        public static bool GetButtonDown(string buttonName) { return Any(buttonName, s_Down); }
        public static bool GetButtonUp(string buttonName) { return Any(buttonName, s_Up); }

        static bool Any(string button, HashSet<KeyCode> set)
        {
            if (s_Buttons.TryGetValue(button, out KeyCode[] keys))
                foreach (KeyCode k in keys) if (set.Contains(k)) return true;
            return false;
        }

        /// <summary>
        /// Start of a frame: keys pressed last frame are released unless given again (then held, not down again), the
        /// other given keys go down; the pointer's movement is counted from here.
        /// </summary>
        internal static void BeginFrame(IEnumerable<KeyCode> pressed)
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode k in s_Held) s_Up.Add(k);
            s_Held.Clear();
            foreach (KeyCode k in pressed) { if (!s_Up.Remove(k)) s_Down.Add(k); s_Held.Add(k); }
            s_LastMousePosition = mousePosition;
        }
    }
}
