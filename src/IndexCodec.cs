/*
 * Serializes a mesh's submesh triangle index lists at 8, 12 or 16 bits per index, choosing the
 * width from the vertex count so every index fits. Encode writes the vertex count as a 16-bit
 * value and the submesh count as a byte, then each submesh's 32-bit index count and packed
 * indices. Decode reads the same header, recomputes the width from the stored vertex count and
 * rebuilds each submesh.
 */
using System.IO;
using UnityEngine;

public static class IndexCodec
{
    private enum Format : int
    {
        Compressed_8bit  = 0,
        Compressed_12bit = 1,
        Compressed_16bit = 2,
    }

    /// <summary>
    /// With at most 256 vertices every index lies in 0..255 and fits in a byte; up to 4096 vertices
    /// it fits in 12 bits. For example, 300 vertices gives the 12-bit format.
    /// </summary>
    private static Format GetFormat(int vertexCount)
    {
        Format format = Format.Compressed_16bit;
        if (vertexCount <= 0xff + 1)
            format = Format.Compressed_8bit;
        else if (vertexCount <= 0xfff + 1)
            format = Format.Compressed_12bit;
        return format;
    }

    public static byte[] Encode(Mesh mesh)
    {
        byte[] res = null;
        using (var mem = new MemoryStream())
        {
            using (var writer = new BinaryWriter(mem))
            {
                writer.Write((ushort)mesh.vertexCount);
                writer.Write((byte)mesh.subMeshCount);

                Format format = GetFormat(mesh.vertexCount);
                for (int i = 0; i < mesh.subMeshCount; ++i)
                {
                    int[] indices = mesh.GetTriangles(i);
                    writer.Write(indices.Length);
                    for (int j = 0; j < indices.Length; )
                    {
                        if (format == Format.Compressed_8bit)
                        {
                            writer.Write((byte)indices[j++]);
                        }
                        else if (format == Format.Compressed_16bit)
                        {
                            writer.Write((ushort)indices[j++]);
                        }
                        else if (format == Format.Compressed_12bit)
                        {
                            // Two indices share three bytes: first a little-endian word holding
                            // the first index shifted up 4 bits plus the top 4 bits of the second,
                            // then the second index's low byte. An odd trailing index is paired
                            // with 0, so the last group is still three bytes.
                            ushort t1 = (ushort)indices[j++];
                            ushort t2 = (ushort)(j < indices.Length ? indices[j++] : 0);
                            writer.Write((ushort)((t1 << 4) | (t2 >> 8)));
                            writer.Write((byte)(t2 & 0xff));
                        }
                    }
                }

                res = mem.ToArray();
            }
        }
        return res;
    }

    public static void Decode(Mesh mesh, byte[] srcData)
    {
        if (srcData.Length == 0)
            return;

        ByteStream stream = new ByteStream(srcData);
        ushort vertexCount = stream.ReadUInt16();
        byte subMeshCount = stream.ReadByte();
        mesh.subMeshCount = subMeshCount;
        Format format = GetFormat(vertexCount);
        // Reading continues by hand from the position the stream reached after the header.
        int srcPos = stream.offset;
        for (int i = 0; i < subMeshCount; ++i)
        {
            // Little-endian 32-bit count, matching BinaryWriter.Write(int) in Encode.
            int triCount = srcData[srcPos] | (srcData[srcPos + 1] << 8) | (srcData[srcPos + 2] << 16) | (srcData[srcPos + 3] << 24);
            srcPos += 4;
            int[] indices = new int[triCount];
            if (format == Format.Compressed_8bit)
            {
                for (int j = 0; j < triCount; ++j)
                {
                    indices[j] = srcData[srcPos];
                    ++srcPos;
                }
            }
            else if (format == Format.Compressed_16bit)
            {
                for (int j = 0; j < triCount; ++j)
                {
                    indices[j] = srcData[srcPos] | (srcData[srcPos + 1] << 8);
                    srcPos += 2;
                }
            }
            else if (format == Format.Compressed_12bit)
            {
                int triCount2 = triCount & ~1;
                for (int j = 0; j < triCount2; j += 2)
                {
                    int temp1 = srcData[srcPos] | (srcData[srcPos + 1] << 8);
                    int temp2 = srcData[srcPos + 2];
                    srcPos += 3;
                    // Example: indices 0x123 and 0x456 were written as word 0x1234 and byte 0x56,
                    // giving 0x1234 >> 4 = 0x123 and (0x4 << 8) | 0x56 = 0x456.
                    indices[j] = temp1 >> 4;
                    indices[j + 1] = ((temp1 & 0x0f) << 8) | temp2;
                }
                if (triCount % 2 != 0)
                {
                    int temp1 = srcData[srcPos] | (srcData[srcPos + 1] << 8);
                    // The padding index's byte is skipped so that srcPos stays aligned with the
                    // three bytes Encode wrote.
                    srcPos += 3;
                    indices[triCount2] = temp1 >> 4;
                }
            }
            mesh.SetTriangles(indices, i);
        }
    }
}
