/*
 * Stores per-material shell meshes for a renderer in compact serialized containers. Init, run from
 * tools, builds a shell for each material slot whose shader name contains CarPaintExtended. Awake
 * unpacks every non-null container, and meshes returns an array indexed like the materials, with
 * null where a slot has no shell.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class ShellMeshContainer : MonoBehaviour {
    [SerializeField]
    private MeshUtils.SerializableCompactMeshContainer[] _meshContainers;
    
    public Mesh[] meshes {
        get {
            Mesh[] meshes = new Mesh[_meshContainers.Length];
            for (int i = 0; i < _meshContainers.Length; ++i ) {
                if (_meshContainers[i] != null ) {
                    meshes[i] = _meshContainers[i].mesh;
                }
            }
            return meshes;
        }
    }

    public void Awake() {
        foreach (var meshContainer in _meshContainers) {
            if (meshContainer != null ) {
                meshContainer.deserialize();
            }
        }
    }

    private const float texelOffset = 1.0f / 256.0f;
    
    // only for tools, never call this at runtime
    public void Init() {
        var mf = gameObject.GetComponent<MeshFilter>();
        var mr = gameObject.GetComponent<MeshRenderer>();

        var baseMesh = mf.sharedMesh;
        var materials = mr.sharedMaterials;
        // Sized by the material count so that container index i matches material slot i.
        var meshes = new Mesh[mr.sharedMaterials.Length];
        for (int i = 0; i < mr.sharedMaterials.Length; ++i) {
            if (materials[i] != null && materials[i].shader.name.Contains("CarPaintExtended")) {
                meshes[i] = ShellBuilder.generateForMeshAndMaterialIndex(baseMesh, i, texelOffset);
            }
        }

        _meshContainers = new MeshUtils.SerializableCompactMeshContainer[meshes.Length];
        for (int i = 0; i < meshes.Length; ++i) {
            if (meshes[i] != null) {
                _meshContainers[i] = new MeshUtils.SerializableCompactMeshContainer(meshes[i], true);
            }
        }
    }
}
