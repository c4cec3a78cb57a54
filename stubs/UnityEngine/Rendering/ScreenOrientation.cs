// Stand-in for Unity's ScreenOrientation: which way the screen is turned.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        LandscapeLeft = 3,
        LandscapeRight = 4
    }
}
