// Stand-in for Unity's Handheld: a movie is only logged, never shown; the shader cache has nothing to clear; there is no vibrator.
namespace UnityEngine
{
    public enum FullScreenMovieControlMode
    {
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        AspectFit = 1
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld: full-screen movie " + path + " (not shown)");
            return true;
        }

        public static void ClearShaderCache()
        {
        }

        public static void Vibrate()
        {
        }
    }
}
