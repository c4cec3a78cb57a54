// Stand-in for Unity's Time: the clock that the frame driver advances.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        // Inside FixedUpdate the step is the fixed one, as in the engine.
        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
            internal set { frameDelta = value; }
        }
        static float frameDelta;
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static int renderedFrameCount => frameCount;
        public static float realtimeSinceStartup { get; internal set; }
        internal static bool inFixedStep;
    }
}
