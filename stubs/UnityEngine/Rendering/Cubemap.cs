// Stand-in for Unity's Cubemap: six square faces of real pixels.
namespace UnityEngine
{
    public sealed class Cubemap : Texture
    {
        Color[][] faces = new Color[6][];

        public Cubemap(int width, TextureFormat format, bool mipmap)
        {
            w = width;
            h = width;
            for (int i = 0; i < 6; i++)
                faces[i] = new Color[width * width];
        }

        internal override Object CloneObject(Transform parent)
        {
            Cubemap copy = (Cubemap)base.CloneObject(parent);
            copy.faces = new Color[6][];
            for (int i = 0; i < 6; i++)
                copy.faces[i] = (Color[])faces[i].Clone();
            return copy;
        }

        public void SetPixels(Color[] colors, CubemapFace face)
        {
            if (colors == null || colors.Length != w * w)
            {
                Debug.LogError("Cubemap.SetPixels: the number of pixels does not fit the face.");
                return;
            }
            colors.CopyTo(faces[(int)face], 0);
        }

        /// <summary>
        /// This does nothing here. Unity uploads the pixels to the GPU and can rebuild mipmaps.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }
    }
}
