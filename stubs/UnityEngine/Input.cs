// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touchList.Length;

        public static Touch GetTouch(int index) => touchList[index];
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>
        /// Unity has no setters like these and reads devices; here input changes only through these
        /// calls, and the down and up sets stay true until EndFrame clears them.
        /// </summary>
        public static void SetMousePosition(Vector3 pixels) => mousePosition = pixels;

        public static void SetMouseButton(int button, bool down)
        {
            if (buttons[button] == down) return;
            buttons[button] = down;
            (down ? buttonsDown : buttonsUp)[button] = true;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down ? !keys.Add(key) : !keys.Remove(key)) return;
            (down ? keysDown : keysUp).Add(key);
        }

        public static void SetTouches(params Touch[] touches) => touchList = touches ?? new Touch[0];

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) buttonsDown[i] = buttonsUp[i] = false;
            keysDown.Clear();
            keysUp.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            for (int i = 0; i < 3; i++) buttons[i] = false;
            keys.Clear();
            touchList = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
