// Stand-in for Unity's RenderTexture: a render target with its settings, the active one, and a pool of temporary ones.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();
        static RenderTexture activeTexture;
        bool created;

        // Nothing is drawn: a render target holds the colour it was last cleared to.
        internal Color contents;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            w = width;
            h = height;
            depthBits = depth;
            this.format = format;
        }

        public static RenderTexture active
        {
            get { return activeTexture; }
            set
            {
                activeTexture = value;
                if (value != null)
                    value.created = true;
            }
        }

        readonly int depthBits;
        public RenderTextureFormat format { get; }
        public int antiAliasing { get; set; } = 1;
        public bool generateMips { get; set; } = true;
        public bool isPowerOfTwo { get; set; }

        // Made when first used, as in Unity.
        internal void Use()
        {
            created = true;
        }

        public bool Create()
        {
            created = true;
            return true;
        }

        public bool IsCreated()
        {
            return created;
        }

        public void Release()
        {
            // Here the cleared colour survives a release; in Unity the contents are lost.
            created = false;
        }

        /// <summary>
        /// The cleared colour stays here; Unity leaves discarded contents undefined.
        /// </summary>
        public void DiscardContents()
        {
        }

        public void DiscardContents(bool discardColor, bool discardDepth)
        {
        }

        public void MarkRestoreExpected()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            foreach (RenderTexture rt in pool)
            {
                if (rt && rt.w == width && rt.h == height && rt.depthBits == depthBuffer && rt.format == format)
                {
                    pool.Remove(rt);
                    return rt;
                }
            }
            return new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            // Pooled textures stay here until reused; Unity frees temporaries left unused for a
            // few frames.
            if (temp && !pool.Contains(temp))
                pool.Add(temp);
        }
    }
}
