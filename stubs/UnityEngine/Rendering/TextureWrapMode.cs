// Stand-in for Unity's TextureWrapMode: what sampling outside 0..1 reads.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }
}
