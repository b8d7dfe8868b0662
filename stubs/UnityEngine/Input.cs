// Stand-in for Unity's legacy UnityEngine.Input (Unity is not available here). The keys and mouse are pressed by
// the host through HostInput (not a Unity API); a press reads as "down" during the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        internal static int _pressFrame = -1;

        static Input()
        {
            EngineLoop.Resetting += () =>
            {
                _held.Clear();
                _down.Clear();
                _up.Clear();
                mousePosition = Vector3.zero;
            };
        }

        public static Vector3 mousePosition { get; internal set; }

        public static bool anyKey => _held.Count > 0;

        public static bool anyKeyDown => _down.Count > 0;

        public static bool GetKey(KeyCode key) => _held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);

        public static bool GetMouseButton(int button) => _held.Contains(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => _down.Contains(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) => _up.Contains(KeyCode.Mouse0 + button);

        /// <summary>
        /// GetAxis and GetAxisRaw ignore the name and always give 0 in this stub, unlike Unity,
        /// which reads axes set up in the Input Manager and throws an ArgumentException for an
        /// unknown name.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;

        public static float GetAxisRaw(string axisName) => 0f;

        /// <summary>
        /// Fixed at 0 in this stub, whereas Unity reports how many touches are on the screen.
        /// </summary>
        public static int touchCount => 0;

        // Called by EngineLoop at the end of each frame: presses from before this frame stop reading as down.
        internal static void EndFrame()
        {
            if (_pressFrame < Time.frameCount)
            {
                _down.Clear();
                _up.Clear();
            }
        }
    }

    /// <summary>The host's keyboard and mouse for the Input stand-in (not a Unity API).</summary>
    public static class HostInput
    {
        public static void Press(KeyCode key)
        {
            if (Input._held.Add(key))
                Input._down.Add(key);
            Input._pressFrame = Time.frameCount;
        }

        public static void Release(KeyCode key)
        {
            if (Input._held.Remove(key))
                Input._up.Add(key);
            Input._pressFrame = Time.frameCount;
        }

        public static void MoveMouse(Vector3 screenPosition) => Input.mousePosition = screenPosition;
    }

    /// <summary>
    /// Holds only part of Unity's KeyCode members.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333
    }
}
