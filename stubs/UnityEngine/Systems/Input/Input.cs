// Stand-in for Unity's Input: no device is attached, so no key or axis moves; it holds the touches and the mouse a test sets.
namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] mouseHeld = new bool[3];
        static readonly int[] mouseChangedAt = { -1, -1, -1 };

        // The fingers on the screen, as a test sets them; they stay until it sets others.
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Vector3 mousePosition { get; set; }

        // A test presses or releases a mouse button; the next frame sees it go down or up.
        public static void SetMouseButton(int button, bool pressed)
        {
            mouseHeld[button] = pressed;
            mouseChangedAt[button] = Time.frameCount + 1;
        }

        public static float GetAxis(string axisName) => 0f;
        public static string[] GetJoystickNames() => new string[0];
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseHeld[button] && mouseChangedAt[button] == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => !mouseHeld[button] && mouseChangedAt[button] == Time.frameCount;
    }
}
