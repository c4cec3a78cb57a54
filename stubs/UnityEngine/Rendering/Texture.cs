// Stand-in for Unity's Texture: the size and sampling settings common to all textures.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int w;
        internal int h;

        internal Texture()
        {
        }

        public int width => w;
        public int height => h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }
}
