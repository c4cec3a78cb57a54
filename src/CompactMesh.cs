/*
 * Stores a mesh as separate encoded byte streams: positions, two texcoord sets, colors, normals
 * and indices. Decompress rebuilds a Unity Mesh from these streams and assigns it to the sibling
 * MeshFilter. OnDestroy destroys that shared mesh.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CompactMesh : MonoBehaviour {
	public CompactMesh() {}

	public Bounds _bounds;
  public int vertexCount;

  void Awake() {
  }

  public int instanceID = -1;

  public byte[] vertices = new byte[] { };
  public byte[] indices = new byte[] { };

  public byte[] uv0 = new byte[] { };
  public byte[] uv1 = new byte[] { };

  public byte[] colors = new byte[] { };
  public byte[] normals = new byte[] { };

  public int originalSize;
  public int compressedSize;

  public void Clear() {
    vertices = new byte[] { };
    indices = new byte[] { };
    uv0 = new byte[] { };
    uv1 = new byte[] { };
    colors = new byte[] { };
    normals = new byte[] { };
  }

  /// <summary>
  /// Positions are decoded first because TexcoordCodec sizes its output from mesh.vertexCount.
  /// _bounds must be the same bounds the positions were encoded with.
  /// </summary>
  public void Decompress() {
    var mesh = new Mesh();
    mesh.name = "decompressed";
    mesh.hideFlags = HideFlags.HideAndDontSave;

    PositionCodec.Decode(mesh, vertices, _bounds);

    TexcoordCodec.Decode(mesh, 0, uv0);
    TexcoordCodec.Decode(mesh, 1, uv1);

    ColorsCodec.Decode(mesh, colors);
    NormalsCodec.Decode(mesh, normals);
    IndexCodec.Decode(mesh, indices);

    // Passing true frees the CPU-side copy, so script can no longer read the mesh after upload.
    mesh.UploadMeshData(true);
    var meshFilter = gameObject.GetComponent<MeshFilter>();
    meshFilter.sharedMesh = mesh;
  }

  void OnDestroy() {
    var meshFilter = gameObject.GetComponent<MeshFilter>();
    if (meshFilter != null && meshFilter.sharedMesh != null) {
      DestroyImmediate(meshFilter.sharedMesh);
    }
  }
};
