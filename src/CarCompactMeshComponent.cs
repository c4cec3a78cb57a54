/*
 * Swaps a GameObject's MeshFilter mesh for a CarCompactMesh and restores it on Awake.
 * CreateForGameObject adds the component when needed and compresses the filter's shared mesh, and
 * Awake decodes it back into the filter.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CarCompactMeshComponent : MonoBehaviour, ICopyConstructible<CarCompactMeshComponent>
{
    [SerializeField, HideInInspector]
    private CarCompactMesh compactMesh;
    
    private void Compress(Bounds bounds)
    {
        var meshFilter = gameObject.GetComponent<MeshFilter>();

        compactMesh = new CarCompactMesh(meshFilter.sharedMesh, bounds);
        // Clearing the filter leaves the compact data as the only copy the object keeps.
        meshFilter.sharedMesh = null;
    }

    public static void CreateForGameObject(GameObject go, Bounds bounds)
    {
        if (go.GetComponent<MeshFilter>() != null &&
            go.GetComponent<MeshFilter>().sharedMesh != null)
        {
            if (go.GetComponent<CarCompactMeshComponent>() == null)
            {
                go.AddComponent<CarCompactMeshComponent>();
            }

            go.GetComponent<CarCompactMeshComponent>().Compress(bounds);
        }
    }

    private void OnDestroy()
    {
        if (compactMesh != null)
        {
            compactMesh.CleanUp();
        }
    }

    private void Awake()
    {
        if (compactMesh == null)
            return;

        // The read flag has to be set before the mesh property below triggers decoding.
        if (GetComponent<ProjectOnRoad>() != null || GetComponent<CarWheels>() != null)
            compactMesh.PreserveMeshDataForRead();

        MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
        meshFilter.sharedMesh = compactMesh.mesh;
    }

    public void CopyFrom(CarCompactMeshComponent source)
    {
        // The reference is shared, not copied, so both components use one decoded mesh.
        compactMesh = source.compactMesh;
    }
}
