// Stand-in for Unity's Rendering.GraphicsDeviceType: the graphics API in use.
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Null = 4,
        Metal = 16
    }
}
