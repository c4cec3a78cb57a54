// Stand-in for Unity's Texture2D: a real array of pixels, row by row from the bottom, set and read back.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        Color[] pixels;

        // For blank placeholders made by reflection.
        internal Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            w = Math.Max(width, 0);
            h = Math.Max(height, 0);
            pixels = new Color[w * h];
        }

        internal override Object CloneObject(Transform parent)
        {
            Texture2D copy = (Texture2D)base.CloneObject(parent);
            copy.pixels = (Color[])pixels.Clone();
            return copy;
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < w && y >= 0 && y < h)
                pixels[y * w + x] = color;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, w, h, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length != blockWidth * blockHeight || x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h)
            {
                Debug.LogError("Texture2D.SetPixels: the block or the number of pixels does not fit the texture.");
                return;
            }
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(colors, row * blockWidth, pixels, (y + row) * w + x, blockWidth);
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
            {
                Debug.LogError("Texture2D.SetPixels32: the number of pixels does not fit the texture.");
                return;
            }
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colors[i];
        }

        // The pixels are already where they are read from; there is no GPU copy to update.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        // As in Unity, the contents after a resize are not kept (here they are cleared).
        public bool Resize(int width, int height)
        {
            w = Math.Max(width, 0);
            h = Math.Max(height, 0);
            pixels = new Color[w * h];
            return true;
        }

        // Copies the given block of the active render target, which holds the colour it was last cleared to.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color fill = RenderTexture.active != null ? RenderTexture.active.contents : GL.screenContents;
            int bw = (int)source.width;
            int bh = (int)source.height;
            for (int y = Math.Max(destY, 0); y < Math.Min(destY + bh, h); y++)
                for (int x = Math.Max(destX, 0); x < Math.Min(destX + bw, w); x++)
                    pixels[y * w + x] = fill;
        }

        // PNG and JPG through the StbImageWriteSharp package; rows go top first in the file, bottom first here.
        public byte[] EncodeToPNG()
        {
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopFirstBytes(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        public byte[] EncodeToJPG()
        {
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopFirstBytes(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
                return stream.ToArray();
            }
        }

        byte[] TopFirstBytes()
        {
            byte[] data = new byte[pixels.Length * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    int at = ((h - 1 - y) * w + x) * 4;
                    data[at] = c.r;
                    data[at + 1] = c.g;
                    data[at + 2] = c.b;
                    data[at + 3] = c.a;
                }
            return data;
        }

        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        // Decodes a PNG or JPG through the StbImageSharp package and takes its size; other data leaves the texture as it was.
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0)
                return false;
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            Resize(image.Width, image.Height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int at = ((h - 1 - y) * w + x) * 4;
                    pixels[y * w + x] = new Color32(image.Data[at], image.Data[at + 1], image.Data[at + 2], image.Data[at + 3]);
                }
            return true;
        }
    }
}
