// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Input: keys, mouse and touches as the host sets them through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
        {
            this.fingerId = fingerId;
            this.position = position;
            this.phase = phase;
        }

        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        /// <summary>
        /// Nothing here computes deltaPosition from the touch's movement between frames: it stays
        /// zero unless the host sets it, whereas Unity reports how far the touch moved since the
        /// last update.
        /// </summary>
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>What the host presses through EngineHost takes effect at the start of the next frame; mouse buttons are keys Mouse0-6.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_ReleaseNext = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>(), s_PendingTap = new HashSet<KeyCode>(), s_PendingUp = new HashSet<KeyCode>();
        internal static Touch[] s_PendingTouches;
        static Touch[] s_Touches = new Touch[0];

        internal static void ResetState()
        {
            foreach (var set in new[] { s_Held, s_Down, s_Up, s_ReleaseNext, s_PendingDown, s_PendingTap, s_PendingUp }) set.Clear();
            s_PendingTouches = null;
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode k in s_ReleaseNext) if (s_Held.Remove(k)) s_Up.Add(k);
            s_ReleaseNext.Clear();
            foreach (KeyCode k in s_PendingUp) if (s_Held.Remove(k)) s_Up.Add(k);
            foreach (KeyCode k in s_PendingDown) if (s_Held.Add(k)) s_Down.Add(k);
            foreach (KeyCode k in s_PendingTap) { if (s_Held.Add(k)) s_Down.Add(k); s_ReleaseNext.Add(k); }
            s_PendingUp.Clear(); s_PendingDown.Clear(); s_PendingTap.Clear();
            s_Touches = s_PendingTouches ?? new Touch[0];
            s_PendingTouches = null;
        }

        internal static void EndFrame()
        {
            s_Touches = new Touch[0];
        }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
    }
}
