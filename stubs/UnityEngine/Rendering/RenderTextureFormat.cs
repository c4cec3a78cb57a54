// Stand-in for Unity's RenderTextureFormat: the formats of render textures.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        RGB565 = 4
    }
}
