// Stand-in for UnityEngine's Input (and the host's input setters): not the engine; only what this game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape }

    public static class Input
    {
        internal static bool held, down, up;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 is tracked; other buttons always read false, unlike Unity, which also
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static partial class Engine
    {
        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void PressMouse(float x, float y)
        {
            MoveMouse(x, y);
            Input.held = Input.down = true;
        }

        public static void MoveMouse(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);

        public static void ReleaseMouse()
        {
            Input.held = false;
            Input.up = true;
        }

        public static void PressKey(KeyCode key) => Input.keys.Add(key);

        static partial void EndInputFrame()
        {
            Input.down = Input.up = false;
            Input.keys.Clear();
        }

        static partial void ResetInput()
        {
            EndInputFrame();
            Input.held = false;
            Input.mousePosition = Vector3.zero;
        }
    }
}
