// Stand-in for Unity's Screen: a fixed 1280x720 landscape screen with its orientation and sleep setting.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 96f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        // -2 is Unity's SleepTimeout.SystemSetting.
        public static int sleepTimeout { get; set; } = -2;
    }
}
