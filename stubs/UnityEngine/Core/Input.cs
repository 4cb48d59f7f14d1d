// Stand-in for UnityEngine.Input (Unity engine): keys and the mouse / one touch, pressed by the
// host (Stubs.Engine.PressKey, Input.PressPointer) for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, A = 97, C = 99, P = 112, Print = 316 }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        private static int pointerPending = -1, pointerState = -1;
        private static bool held;

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }

        internal static void Press(KeyCode key) { pending.Add(key); }

        /// <summary>Host: the pointer goes down (true) or up (false) at a screen position next frame.</summary>
        public static void PressPointer(bool isDown, Vector3 position) { pointerPending = isDown ? 1 : 0; mousePosition = position; }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pending);
            pending.Clear();
            pointerState = pointerPending;
            pointerPending = -1;
            if (pointerState == 1) held = true;
            if (pointerState == 0) held = false;
        }

        internal static void Clear() { pending.Clear(); down.Clear(); pointerPending = pointerState = -1; held = false; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// This is true only in the frame a key was pressed, the same as GetKeyDown; in Unity,
        /// GetKey stays true while the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && pointerState == 1; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && pointerState == 0; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }

        public static int touchCount { get { return pointerState >= 0 || held ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            TouchPhase phase = pointerState == 1 ? TouchPhase.Began : pointerState == 0 ? TouchPhase.Ended : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = mousePosition, phase = phase };
        }
    }
}
