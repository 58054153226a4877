// Stand-in for Unity's Input and KeyCode; the player and the tests drive it with PressKey/ReleaseKey/TapKey and friends.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Quote = 39, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Vector3 mouse;
        // Queued changes: slot 0 applies at the start of the next frame, slot 1 the frame after...
        private static readonly List<List<Action>> slots = new List<List<Action>>();
        private static readonly Dictionary<KeyCode, int> lastSlot = new Dictionary<KeyCode, int>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        public static Vector3 mousePosition => mouse;

        // Characters typed this frame (what a focused input field takes in).
        internal static string inputString { get; private set; } = "";

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // ---- simulation (the player and the tests) ----

        // The key goes down at the next frame (GetKeyDown true that frame) and stays held.
        public static void PressKey(KeyCode key) => QueueKey(key, true);

        // The key goes up at the next frame (GetKeyUp true that frame); after a queued press, the frame after it.
        public static void ReleaseKey(KeyCode key) => QueueKey(key, false);

        // Down on the next frame, up on the frame after.
        public static void TapKey(KeyCode key)
        {
            PressKey(key);
            ReleaseKey(key);
        }

        public static void PressMouse(int button) => PressKey(KeyCode.Mouse0 + button);
        public static void ReleaseMouse(int button) => ReleaseKey(KeyCode.Mouse0 + button);

        // The wheel turns on the next frame only: the axis is back to 0 the frame after.
        public static void Scroll(float delta)
        {
            lock (slots)
            {
                Slot(0).Add(() => axes["Mouse ScrollWheel"] = delta);
                Slot(1).Add(() => axes["Mouse ScrollWheel"] = 0f);
            }
        }

        // The text arrives in inputString on the next frame.
        public static void TypeText(string text)
        {
            lock (slots) Slot(0).Add(() => inputString += text);
        }

        public static void SetMousePosition(Vector3 position)
        {
            lock (slots) Slot(0).Add(() => mouse = position);
        }

        private static List<Action> Slot(int index)
        {
            while (slots.Count <= index) slots.Add(new List<Action>());
            return slots[index];
        }

        private static void QueueKey(KeyCode key, bool press)
        {
            lock (slots) QueueKeyLocked(key, press);
        }

        private static void QueueKeyLocked(KeyCode key, bool press)
        {
            int index = lastSlot.TryGetValue(key, out var last) ? last + 1 : 0;
            lastSlot[key] = index;
            Slot(index).Add(() =>
            {
                if (press) { if (held.Add(key)) down.Add(key); }
                else if (held.Remove(key)) up.Add(key);
            });
        }

        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            inputString = "";
            List<Action> now;
            lock (slots)
            {
                if (slots.Count == 0) return;
                now = slots[0];
                slots.RemoveAt(0);
                foreach (var k in lastSlot.Keys.ToList())
                    if (--lastSlot[k] < 0) lastSlot.Remove(k);
            }
            foreach (var a in now) a();
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
            inputString = "";
            mouse = Vector3.zero;
            lock (slots)
            {
                slots.Clear();
                lastSlot.Clear();
            }
        }
    }
}
