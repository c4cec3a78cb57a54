/*
 * Packs a mesh's vertex colors into a compact byte array and restores them. RGB is quantized to
 * 16-bit 5-6-5 words through lookup tables built on the first encode. Alpha is stored as one
 * shared byte when every vertex has the same alpha, and as one byte per vertex otherwise. Encode
 * writes a format byte, then the color words, then the alpha data; Decode reads them back in that
 * order and expands each channel to 8 bits.
 */
using System.IO;
using UnityEngine;

public static class ColorsCodec
{
    /// <summary>
    /// Stored as the first byte of the encoded data; it decides whether one alpha byte or one byte
    /// per vertex follows the color words.
    /// </summary>
    private enum Format : byte
    {
        RGB565      = 0,
        RGB565_A8   = 1,
    }

    private static byte[] rbTable;
    private static byte[] gTable;

    /// <summary>
    /// Expands a 5-bit channel to 8 bits by repeating its top bits in the low bits, so 0 maps to 0
    /// and 31 maps to 248 | 7 = 255.
    /// </summary>
    private static byte DecodeRB(int val)
    {
        return (byte)((val >> 2) | (val << 3));
    }

    /// <summary>
    /// Same expansion for the 6-bit green channel: 63 gives 252 | 3 = 255.
    /// </summary>
    private static byte DecodeG(int val)
    {
        return (byte)((val >> 4) | (val << 2));
    }

    /// <summary>
    /// Fills each table by brute force: for every 8-bit value it picks the code whose expanded
    /// value is closest, keeping the lower code on a tie because the test is strict. For 128, code
    /// 15 expands to 123 (delta 5) and code 16 to 132 (delta 4), so rbTable[128] = 16.
    /// </summary>
    private static void InitConversionTables()
    {
        if (rbTable != null && gTable != null)
            return;

        rbTable = new byte[256];
        gTable = new byte[256];

        for (int src = 0; src < 256; ++src)
        {
            byte srcVal = (byte)src;
            byte rbVal = 0;
            byte gVal = 0;
            int rbMinDelta = 512;
            int gMinDelta = 512;
            for (byte i = 0; i < 32; ++i)
            {
                byte decodedVal = DecodeRB(i);
                int delta = Mathf.Abs(srcVal - decodedVal);
                if (delta < rbMinDelta)
                {
                    rbVal = i;
                    rbMinDelta = delta;
                }
            }
            for (byte i = 0; i < 64; ++i)
            {
                byte decodedVal = DecodeG(i);
                int delta = Mathf.Abs(srcVal - decodedVal);
                if (delta < gMinDelta)
                {
                    gVal = i;
                    gMinDelta = delta;
                }
            }
            rbTable[srcVal] = rbVal;
            gTable[srcVal] = gVal;
        }
    }

    public static byte[] Encode( Mesh mesh )
    {
        byte[] res = null;
        using (var mem = new MemoryStream())
        {
            using (var writer = new BinaryWriter(mem))
            {
                Color32[] colors = mesh.colors32;
                // A mesh with no colors encodes to an empty array, which Decode treats as nothing
                // to restore.
                if (colors.Length == 0)
                    return new byte[0];

                InitConversionTables();
                
                Format format = Format.RGB565;
                byte mainAlpha = colors[0].a;
                for (int i = 1; i < colors.Length; ++i)
                {
                    if (mainAlpha != colors[i].a)
                    {
                        format = Format.RGB565_A8;
                        break;
                    }
                }
                writer.Write((byte)format);

                for (int i = 0; i < colors.Length; ++i)
                {
                    ushort r = rbTable[colors[i].r];
                    ushort g = gTable[colors[i].g];
                    ushort b = rbTable[colors[i].b];
                    // Red goes in bits 11-15, green in 5-10 and blue in 0-4. BinaryWriter writes
                    // the word little-endian, which is the byte order Decode reassembles.
                    ushort data = (ushort)((r << 11) | (g << 5) | b);
                    writer.Write(data);
                }

                // Output size is 1 + 2n + 1 bytes with shared alpha and 1 + 3n otherwise; for 10
                // vertices that is 22 or 31 bytes.
                if (format == Format.RGB565)
                {
                    writer.Write(mainAlpha);
                }
                else if (format == Format.RGB565_A8)
                {
                    for (int i = 0; i < colors.Length; ++i)
                    {
                        writer.Write(colors[i].a);
                    }
                }

                res = mem.ToArray();
            }
        }
        return res;
    }

    public static void Decode( Mesh mesh, byte[] srcData )
    {
        if (srcData.Length == 0)
            return;

        int offset = 0;
        Format format = (Format)srcData[offset++];
        // The color count comes from the mesh's vertex count, not from the data, so the mesh must
        // already hold the vertices it had when encoded.
        Color32[] colors = new Color32[mesh.vertexCount];
        for (int i = 0; i < colors.Length; ++i)
        {
            int val = srcData[offset] | (srcData[offset + 1] << 8);
            offset += 2;
            colors[i].r = DecodeRB(val >> 11);
            colors[i].g = DecodeG((val >> 5) & 63);
            colors[i].b = DecodeRB(val & 31);
        }

        if (format == Format.RGB565)
        {
            byte mainAlpha = srcData[offset++];
            for (int i = 0; i < colors.Length; ++i)
            {
                colors[i].a = mainAlpha;
            }
        }
        else if (format == Format.RGB565_A8)
        {
            for (int i = 0; i < colors.Length; ++i)
            {
                colors[i].a = srcData[offset];
                ++offset;
            }
        }

        mesh.colors32 = colors;
    }
}
