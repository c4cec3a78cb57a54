/*
 * Holds a mesh as serialized byte arrays for positions, two UV channels, colors, normals and
 * indices, and rebuilds a Unity Mesh from them on first demand. The constructor runs each codec
 * over the source mesh and quantizes positions against the caller's bounds in the 48-bit
 * compressed format. Decode reverses every codec into a new hidden mesh and then drops the arrays,
 * so decoding happens once per instance. PreserveMeshDataForRead must come before the first decode
 * to keep the mesh CPU-readable.
 */
using UnityEngine;
using System;

[Serializable]
public class CarCompactMesh
{
    public CarCompactMesh(Mesh originalMesh, Bounds bounds)
    {
        // The source mesh's own bounds are kept apart from the quantization bounds and are put
        // back on the decoded mesh.
        _meshBounds = originalMesh.bounds;

        vertices = PositionCodec.Encode(originalMesh, bounds, PositionCodec.Format.Compressed_48bit);
        uv0 = TexcoordCodec.Encode(originalMesh, 0);
        uv1 = TexcoordCodec.Encode(originalMesh, 1);
        colors = ColorsCodec.Encode(originalMesh);
        normals = NormalsCodec.Encode(originalMesh);
        indices = IndexCodec.Encode(originalMesh);

        _decompressBounds = bounds;
    }

    public void PreserveMeshDataForRead()
    {
        preserveMeshDataForRead = true;
    }

    public void Decode()
    {
        if (runtimeMesh == null)
        {
            runtimeMesh = new Mesh();
            runtimeMesh.name = "decompressed";
            runtimeMesh.hideFlags = HideFlags.DontUnloadUnusedAsset | HideFlags.DontSaveInBuild | HideFlags.HideAndDontSave;

            PositionCodec.Decode(runtimeMesh, vertices, _decompressBounds);
            TexcoordCodec.Decode(runtimeMesh, 0, uv0);
            TexcoordCodec.Decode(runtimeMesh, 1, uv1);
            ColorsCodec.Decode(runtimeMesh, colors);
            NormalsCodec.Decode(runtimeMesh, normals);
            IndexCodec.Decode(runtimeMesh, indices);

            runtimeMesh.bounds = _meshBounds;
            // UploadMeshData(true) frees the CPU-side copy after upload, so the mesh stays
            // readable only if PreserveMeshDataForRead ran earlier.
            runtimeMesh.UploadMeshData(!preserveMeshDataForRead);

            // The encoded arrays are released once decoded, so the runtime mesh is the only copy
            // from here on.
            vertices = null;
            indices = null;
            uv0 = null;
            uv1 = null;
            colors = null;
            normals = null;
        }
    }

    public Mesh mesh
    {
        get
        {
            Decode();
            return runtimeMesh;
        }
    }

    public void CleanUp()
    {
        if (runtimeMesh != null)
        {
            UnityEngine.Object.DestroyImmediate(runtimeMesh);
        }
    }

    [SerializeField, HideInInspector]
    private Bounds _decompressBounds;
    [HideInInspector, SerializeField]
    private Bounds _meshBounds;

    private Mesh runtimeMesh;
    private bool preserveMeshDataForRead = false;

    [SerializeField, HideInInspector]
    private byte[] vertices = new byte[0];
    [SerializeField, HideInInspector]
    private byte[] indices = new byte[0];
    [HideInInspector, SerializeField]
    private byte[] uv0 = new byte[0];
    [SerializeField, HideInInspector]
    private byte[] uv1 = new byte[0];
    [SerializeField, HideInInspector]
    private byte[] colors = new byte[0];
    [SerializeField, HideInInspector]
    private byte[] normals = new byte[0];
};
