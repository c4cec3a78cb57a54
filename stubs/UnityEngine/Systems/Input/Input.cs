// Stand-in for Unity's Input: no device is attached, so nothing is touched, pressed or moved.
namespace UnityEngine
{
    public static class Input
    {
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Vector3 mousePosition => Vector3.zero;

        public static float GetAxis(string axisName) => 0f;
        public static string[] GetJoystickNames() => new string[0];
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }
}
