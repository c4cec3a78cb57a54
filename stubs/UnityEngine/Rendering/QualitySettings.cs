// Stand-in for Unity's QualitySettings: the texture size limit, kept as set.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int masterTextureLimit { get; set; }
    }
}
