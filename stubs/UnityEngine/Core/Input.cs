// Stand-in for the Unity engine: Input (state set by the host) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The host sets axes, keys and mouse buttons; "Down"/"Up" are true during the first frame after a change (or until the next frame ends when set between frames).</summary>
    public static class Input
    {
        static Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();
        static bool[] s_mouse = new bool[3], s_mouseUp = new bool[3];

        // ---------- host setters (not Unity) ----------
        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed == s_keys.Contains(key))
            {
                return;
            }
            if (pressed)
            {
                s_keys.Add(key);
                s_down.Add(key);
            }
            else
            {
                s_keys.Remove(key);
            }
        }
        public static void SetMouseButton(int button, bool pressed)
        {
            if (s_mouse[button] != pressed)
            {
                s_mouse[button] = pressed;
                s_mouseUp[button] = !pressed;
            }
        }

        // ---------- Unity ----------
        public static float GetAxis(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        /// <summary>
        /// An unknown key name gives KeyCode.None and so false, where Unity throws an
        /// ArgumentException. Some names Unity knows have no enum member once their spaces are
        /// removed, such as "up" for the up arrow or "left ctrl", so they also give false here.
        /// </summary>
        public static bool GetKeyDown(string name) { return GetKeyDown(FromName(name)); }
        public static bool GetMouseButton(int button) { return s_mouse[button]; }
        public static bool GetMouseButtonUp(int button) { return s_mouseUp[button]; }

        /// <summary>Unity's key names: "a", "1", "escape", "space", "left shift"...</summary>
        static KeyCode FromName(string name)
        {
            string n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0]))
            {
                return KeyCode.Alpha0 + (n[0] - '0');
            }
            KeyCode k;
            return System.Enum.TryParse(n, true, out k) ? k : KeyCode.None;
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_mouseUp = new bool[3];
        }

        internal static void Reset()
        {
            EndFrame();
            s_axes.Clear();
            s_keys.Clear();
            s_mouse = new bool[3];
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335,
        JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339
    }
}
