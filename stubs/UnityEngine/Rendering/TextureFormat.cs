// Stand-in for Unity's TextureFormat: the pixel formats the game asks of a Texture2D or Cubemap.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7
    }
}
