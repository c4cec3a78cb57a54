/*
 * Tests the mesh codecs that pack positions, indices, texture coordinates, colours and normals
 * into byte arrays and unpack them into meshes. Positions are quantized inside a bounding box from
 * PositionCodec.ComputeBoundingVolume, so each error bound below is the box edge divided by the
 * number of steps a format has. MakeMesh builds a repeatable random mesh with fixed corner
 * vertices, and each test encodes it and compares the decoded mesh with the source, either through
 * CarCompactMesh or CompactMesh or through a single codec. The last test checks the range encoder
 * and decoder arithmetic directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CodecTests
{
    static Mesh MakeMesh(int vertexCount, params int[][] subMeshes)
    {
        var mesh = new Mesh();
        // A fixed seed, so each run builds the same mesh and the error bounds are checked against
        // the same values.
        var rnd = new System.Random(7);
        float R(float a, float b) => a + (float)rnd.NextDouble() * (b - a);
        Vector3[] vertices = Enumerable.Range(0, vertexCount).Select(_ => new Vector3(R(-1.3f, 2.2f), R(0f, 1.5f), R(-3f, 3f))).ToArray();
        // These two vertices pin the lowest and highest corners of the coordinate ranges drawn
        // above.
        vertices[0] = new Vector3(-1.3f, 0f, -3f);
        vertices[1] = new Vector3(2.2f, 1.5f, 3f);
        mesh.vertices = vertices;
        mesh.uv = Enumerable.Range(0, vertexCount).Select(_ => new Vector2(R(0f, 1f), R(0f, 1f))).ToArray();
        mesh.uv2 = Enumerable.Range(0, vertexCount).Select(_ => new Vector2(R(-2f, 3f), R(0f, 4f))).ToArray();
        // Channel values wrap past 255. Alpha cycles through 0, 100 and 200, so the mesh has more
        // than one alpha value.
        mesh.colors32 = Enumerable.Range(0, vertexCount).Select(i => new Color32((byte)(i * 37), (byte)(i * 91), (byte)(i * 13), (byte)(i % 3 * 100))).ToArray();
        // Vertex 0 gets an exact up normal, and the rest get random unit normals.
        mesh.normals = Enumerable.Range(0, vertexCount).Select(i => i == 0 ? Vector3.up : new Vector3(R(-1f, 1f), R(-1f, 1f), R(-1f, 1f)).normalized).ToArray();
        mesh.subMeshCount = subMeshes.Length;
        for (int i = 0; i < subMeshes.Length; i++)
            mesh.SetTriangles(subMeshes[i], i);
        return mesh;
    }

    [Fact]
    public void CarCompactMeshGivesBackTheMeshWithinItsPrecision()
    {
        Mesh original = MakeMesh(6, new[] { 0, 1, 2, 3, 4, 5 }, new[] { 5, 4, 3 });
        // The vertices span x from −1.3 to 2.2, y from 0 to 1.5 and z from −3 to 3. The expected
        // box runs from (−2, 0, −3) to (6, 4, 5), with edges of 8, 4 and 8.
        Bounds bounds = PositionCodec.ComputeBoundingVolume(original);
        Assert.Equal(new Vector3(-2f, 0f, -3f), bounds.min);
        Assert.Equal(new Vector3(6f, 4f, 5f), bounds.max);

        var compact = new CarCompactMesh(original, bounds);
        compact.PreserveMeshDataForRead();
        Mesh mesh = compact.mesh;

        Assert.Equal(original.vertexCount, mesh.vertexCount);
        for (int i = 0; i < mesh.vertexCount; i++)
        {
            // 16 bits over spans of 8 units at most.
            Assert.True((mesh.vertices[i] - original.vertices[i]).magnitude < 8f / 65536f * 1.5f);
            Assert.True((mesh.uv[i] - original.uv[i]).magnitude < 2f / 65536f * 1.5f);
            Assert.True((mesh.uv2[i] - original.uv2[i]).magnitude < 8f / 65536f * 1.5f);
            Color32 a = original.colors32[i], b = mesh.colors32[i];
            // Colours come back within 4 on red and blue and within 2 on green, while alpha is
            // exact.
            Assert.True(System.Math.Abs(a.r - b.r) <= 4 && System.Math.Abs(a.g - b.g) <= 2 && System.Math.Abs(a.b - b.b) <= 4);
            Assert.Equal(a.a, b.a);
            Assert.True(Vector3.Dot(mesh.normals[i], original.normals[i]) > 0.9999f);
        }
        Assert.Equal(2, mesh.subMeshCount);
        Assert.Equal(original.GetTriangles(0), mesh.GetTriangles(0));
        Assert.Equal(original.GetTriangles(1), mesh.GetTriangles(1));
        // The centre of the decoded mesh's bounds matches the source exactly, not just within the
        // quantization step.
        Assert.Equal(original.bounds.center, mesh.bounds.center);
    }

    [Fact]
    public void CompactMeshDecompressesIntoItsMeshFilter()
    {
        // 300 vertices take the 12-bit index format; one triangle is an odd count of indices.
        Mesh original = MakeMesh(300, new[] { 299, 7, 256 });
        Bounds bounds = PositionCodec.ComputeBoundingVolume(original);
        // Decompress writes its result into this object's MeshFilter, which is read back below.
        var go = new GameObject("compact", typeof(MeshFilter));
        var compact = go.AddComponent<CompactMesh>();
        // Only positions, indices, uv0 and normals are set. uv2 and colours are left out, so the
        // decoded mesh has none, as the last checks show.
        compact._bounds = bounds;
        compact.vertices = PositionCodec.Encode(original, bounds, PositionCodec.Format.Compressed_64bit);
        compact.indices = IndexCodec.Encode(original);
        compact.uv0 = TexcoordCodec.Encode(original, 0);
        compact.normals = NormalsCodec.Encode(original);

        compact.Decompress();

        Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(300, mesh.vertexCount);
        Assert.Equal(new[] { 299, 7, 256 }, mesh.GetTriangles(0));
        for (int i = 0; i < 300; i++)
            Assert.True((mesh.vertices[i] - original.vertices[i]).magnitude < 8f / (1 << 18) * 1.5f);
        Assert.Empty(mesh.uv2);
        Assert.Empty(mesh.colors32);

        Object.DestroyImmediate(go);
        // Destroying the object also destroys the decoded mesh, so the mesh then compares false.
        Assert.False(mesh);
    }

    [Theory]
    [InlineData(PositionCodec.Format.Uncompressed_96bit, 13)]
    [InlineData(PositionCodec.Format.Compressed_48bit, 7)]
    public void PositionFormatsStoreTheirSizeAVertex(PositionCodec.Format format, int bytesForOne)
    {
        var mesh = new Mesh { vertices = new[] { new Vector3(1.25f, 0.5f, -0.75f) } };
        var bounds = new Bounds();
        bounds.SetMinMax(new Vector3(-1, -1, -1), new Vector3(3, 3, 3));
        byte[] data = PositionCodec.Encode(mesh, bounds, format);
        // One vertex takes 12 bytes at 96 bits or 6 bytes at 48 bits, and the data holds one byte
        // more in each case.
        Assert.Equal(bytesForOne, data.Length);

        var back = new Mesh();
        PositionCodec.Decode(back, data, bounds);
        // The box edge is 4, so one 16-bit step is 4 / 65536.
        Assert.True((back.vertices[0] - mesh.vertices[0]).magnitude < 4f / 65536f);
    }

    [Fact]
    public void IndicesPastFourThousandVerticesTakeSixteenBits()
    {
        var mesh = new Mesh { vertices = new Vector3[5000] };
        // Index 4096 is beyond what 12 bits can hold (0 to 4095).
        mesh.SetTriangles(new[] { 4999, 0, 4096 }, 0);
        byte[] data = IndexCodec.Encode(mesh);
        // 13 bytes in all: 2 + 1 + 4 of other data, then 2 bytes for each of the three indices.
        Assert.Equal(2 + 1 + 4 + 3 * 2, data.Length);

        var back = new Mesh { vertices = new Vector3[5000] };
        IndexCodec.Decode(back, data);
        Assert.Equal(new[] { 4999, 0, 4096 }, back.GetTriangles(0));
    }

    [Fact]
    public void ColorsWithOneAlphaKeepASingleAlphaByte()
    {
        var mesh = new Mesh { vertices = new Vector3[3], colors32 = new[] { new Color32(255, 0, 0, 128), new Color32(0, 255, 0, 128), new Color32(8, 4, 250, 128) } };
        byte[] data = ColorsCodec.Encode(mesh);
        // One leading byte, 2 bytes for each of the three colours, and a single byte for the
        // shared alpha of 128.
        Assert.Equal(1 + 3 * 2 + 1, data.Length);

        var back = new Mesh { vertices = new Vector3[3] };
        ColorsCodec.Decode(back, data);
        Assert.Equal(new Color32(255, 0, 0, 128), back.colors32[0]);
        Assert.Equal(new Color32(0, 255, 0, 128), back.colors32[1]);
        // Blue 250 comes back as 247, a loss that the 2-byte colour allows.
        Assert.Equal(new Color32(8, 4, 247, 128), back.colors32[2]);
        // A mesh with no colours encodes to an empty array.
        Assert.Empty(ColorsCodec.Encode(new Mesh()));
    }

    [Fact]
    public void RangeDecoderInvertsRangeEncoder()
    {
        var enc = new RangeEncoder(-2f, 6f, 16);
        var dec = new RangeDecoder(-2f, 6f, 16);
        // The range −2 to 6 spans 8 units over 2^16 steps, so one step is 8 / 65536 = 1/8192.
        Assert.Equal(1f / 8192f, dec.factor);
        // (1 − (−2)) × 8192 = 24576, which is 8192 × 3.
        Assert.Equal(8192u * 3, enc.Encode(1f));
        Assert.Equal(1f, dec.Decode(enc.Encode(1f)));
        // (3.49999 + 2) × 8192 ≈ 45055.92, and adding 0.5 gives 45056.42, which becomes 45056.
        // That decodes to 45056 / 8192 − 2 = 3.5.
        Assert.Equal(3.5f, dec.Decode(enc.Encode(3.49999f, 0.5f)), 3);
    }
}
