// Stand-in for Unity's CameraClearFlags: what a camera clears before it renders.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Nothing = 4
    }
}
