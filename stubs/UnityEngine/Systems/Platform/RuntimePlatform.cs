// Stand-in for Unity's RuntimePlatform: the platforms the game tells apart, and the one it runs on here.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        tvOS = 31
    }
}
