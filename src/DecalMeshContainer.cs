/*
 * Bakes one decal mesh per car view from the object's mesh and stores the results in serializable
 * compact containers; Awake deserializes them for getMesh. For each view, Init keeps the car paint
 * triangles whose UV v values fall in that view's band. It shells them with ShellBuilder and
 * merges identical vertices into an indexed mesh. Views with no matching triangles keep a null
 * container.
 */
using UnityEngine;
using System.Collections.Generic;



[RequireComponent(typeof(MeshFilter))]
public class DecalMeshContainer: MonoBehaviour
{
    [SerializeField]
    private MeshUtils.SerializableCompactMeshContainer[] _meshContainers;

    public Mesh getMesh(DecalView view)
    {
        // Indexed by the view's integer value; a view left empty by Init returns null.
        MeshUtils.SerializableCompactMeshContainer desc = _meshContainers[(int)view];
		return (desc == null) ? null : desc.mesh;
    }
    
    public void Awake() {
        foreach (MeshUtils.SerializableCompactMeshContainer cc in _meshContainers)
        {
            if (cc != null)
            {
                cc.deserialize();
            }
        }
    }

    public void Init()
	{
		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
		MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();

		Mesh mesh = mf.sharedMesh;
		Mesh[] meshes = new Mesh[CarCustomizationData.DecalViewCount];
		
		// View i keeps triangles whose three v values lie in [vMin[i], vMax[i]), giving bands 0 to
		// 0.25, 0.25 to 0.75 and 0.75 to 1. A v of exactly 1 is excluded, and DecalViewCount must
		// not exceed three.
		float[] vMinArray = new float[] { 0.000f, 0.25f, 0.75f };
		float[] vMaxArray = new float[] { 0.25f, 0.75f, 1.00f };

		for (int i = 0; i < CarCustomizationData.DecalViewCount; ++i)
		{
			meshes[i] = null;
			
			List<Vertex> triList = new List<Vertex>();
			for (int j = 0; j < mr.sharedMaterials.Length; ++j)
			{
				if (mr.sharedMaterials[j] == null || !mr.sharedMaterials[j].shader.name.Contains("CarPaintExtended")) continue;
				extractTriangles(triList, mesh, j, vMinArray[i], vMaxArray[i]);
			}

			if (triList.Count == 0) continue;

			// Unindexed mesh in which every triangle owns three vertices, indexed 0 to n-1, used
			// as input for the shell.
			Mesh  srcMesh = new Mesh();
			Vector3[] tmpPositions  = new Vector3[triList.Count];
			Vector2[] tmpUv         = new Vector2[triList.Count];
			Vector3[] tmpNormals    = new Vector3[triList.Count];
			int[] tmpIndices		= new int[triList.Count];
			
			for(int j = 0; j < triList.Count; j++)
			{
				tmpPositions[j] = triList[j].position;
				tmpUv[j] = triList[j].uv;
				tmpNormals[j] = triList[j].normal;
				tmpIndices[j] = j;
			}

			srcMesh.vertices = tmpPositions;
			srcMesh.uv = tmpUv;
			srcMesh.normals = tmpNormals;
			srcMesh.SetTriangles(tmpIndices, 0);
			
			Mesh extrudedMesh = ShellBuilder.generateForMeshAndMaterialIndex(srcMesh, 0, texelOffset);
			// Appends every shell triangle to triList; the -1 to 2 band admits nearly any UV. The
			// final mesh therefore holds both the source triangles and the shell.
			extractTriangles(triList, extrudedMesh, 0, -1.0f, +2.00f);

			Vertex[] uniqueVertices;
			// Merging equal vertices turns the flat triangle list into an indexed mesh.
			int[] indices = extractIndices(triList, out uniqueVertices);

			meshes[i] = new Mesh();
			
			Vector3[] resPositions = new Vector3[uniqueVertices.Length];
			Vector2[] resUv        = new Vector2[uniqueVertices.Length];
			Vector3[] resNormals   = new Vector3[uniqueVertices.Length];
			
			for(int j = 0; j < uniqueVertices.Length; j++)
			{
				resPositions[j] = uniqueVertices[j].position;
				resUv[j] = uniqueVertices[j].uv;
				resNormals[j] = uniqueVertices[j].normal;
			}

			meshes[i].vertices = resPositions;
			meshes[i].uv = resUv;
			meshes[i].normals = resNormals;
			meshes[i].SetTriangles(indices, 0);
			
			meshes[i].Optimize();
		}
		
		_meshContainers = new MeshUtils.SerializableCompactMeshContainer[meshes.Length];
					
		for(int i = 0; i < meshes.Length; i++)
		{
			if(meshes[i] != null)
			{
				_meshContainers[i] = new MeshUtils.SerializableCompactMeshContainer(meshes[i], false);
			}
		}
	}
	
	private class Vertex
	{
		public Vector2 uv;
		public Vector3 position;
		public Vector3 normal;

		public Vertex(Vector2 uv, Vector3 position, Vector3 normal)
		{
			this.uv = uv;
			this.position = position;
			this.normal = normal;
		}
	}
	
	/// <summary>
	/// Copies each kept triangle's three vertices by value with no sharing, so extractIndices can
	/// merge them afterwards.
	/// </summary>
	private static void extractTriangles(List<Vertex> triList, Mesh mesh, int materialIndex, float vMin, float vMax)
	{
		int[] tris      = mesh.GetTriangles(materialIndex);
		Vector2[] uv    = mesh.uv;
		Vector3[] verts = mesh.vertices;
		Vector3[] normals = mesh.normals;
		
		// An empty mesh adds nothing; missing uv or normals are only logged.
		if (verts.Length == 0) return;
		if (uv.Length == 0)
		{
			Debug.LogError("uv not found in mesh " + mesh.name);
		}

		if (normals.Length == 0) 
		{
			Debug.LogError("normal not found in mesh " + mesh.name);
		}
		
		for (int i = 0; i < tris.Length; i += 3)
		{
			int idxA = tris[i];
			int idxB = tris[i + 1];
			int idxC = tris[i + 2];
			
			if (uv[idxA].y >= vMin && uv[idxA].y < vMax &&
				uv[idxB].y >= vMin && uv[idxB].y < vMax &&
				uv[idxC].y >= vMin && uv[idxC].y < vMax)
			{
				triList.Add(new Vertex(uv[idxA], verts[idxA], normals[idxA]));
				triList.Add(new Vertex(uv[idxB], verts[idxB], normals[idxB]));
				triList.Add(new Vertex(uv[idxC], verts[idxC], normals[idxC]));
			}
		}
	}
	
	private class VertexComparer: System.Collections.IComparer
	{
		public int Compare(object lhsObj, object rhsObj)
		{
			return compareVtx(lhsObj as Vertex, rhsObj as Vertex);
		}
		
		/// <summary>
		/// Lexicographic order over uv, then position, then normal, using exact float comparisons.
		/// It returns 0 only when all eight components are equal.
		/// </summary>
		public int compareVtx(Vertex lhs, Vertex rhs) {
			if (lhs.uv.x < rhs.uv.x) return -1;
			if (lhs.uv.x > rhs.uv.x) return 1;
			if (lhs.uv.y < rhs.uv.y) return -1;
			if (lhs.uv.y > rhs.uv.y) return 1;

			if (lhs.position.x < rhs.position.x) return -1;
			if (lhs.position.x > rhs.position.x) return 1;
			if (lhs.position.y < rhs.position.y) return -1;
			if (lhs.position.y > rhs.position.y) return 1;
			if (lhs.position.z < rhs.position.z) return -1;
			if (lhs.position.z > rhs.position.z) return 1;

			if (lhs.normal.x < rhs.normal.x) return -1;
			if (lhs.normal.x > rhs.normal.x) return 1;
			if (lhs.normal.y < rhs.normal.y) return -1;
			if (lhs.normal.y > rhs.normal.y) return 1;
			if (lhs.normal.z < rhs.normal.z) return -1;
			if (lhs.normal.z > rhs.normal.z) return 1;
			
			return 0;
		}
	}
    
	private static int[] extractIndices(List<Vertex> srcVertices, out Vertex[] uniqueVertices)
	{
		// Sorts a copy so equal vertices become adjacent, keeps the first vertex of each run, then
		// finds each original vertex's index in the sorted unique array by binary search. For
		// example, two triangles sharing an edge give six entries that collapse to four unique
		// vertices referenced by six indices.
		Vertex[] tmpVertices = srcVertices.ToArray();
		VertexComparer comparer = new VertexComparer();
		System.Array.Sort(tmpVertices, comparer);
		
		// Needs at least one vertex; Init calls this only after confirming the list is not empty.
		Vertex prev = tmpVertices[0];
		List<Vertex> uniqueVertList = new List<Vertex>();
		uniqueVertList.Add(prev);
		for (int i = 1; i < tmpVertices.Length; ++i)
		{
			if (comparer.compareVtx(prev, tmpVertices[i]) != 0)
			{
				uniqueVertList.Add(tmpVertices[i]);
			}
			prev = tmpVertices[i];
		}
		
		int[] indices = new int[tmpVertices.Length];
		uniqueVertices = uniqueVertList.ToArray();
		for (int i = 0; i < tmpVertices.Length; ++i)
		{
			// srcVertices keeps its original order, so each triangle keeps its winding while its
			// indices point into the sorted unique array.
			indices[i] = System.Array.BinarySearch(uniqueVertices, srcVertices[i], comparer);
		}
		
		return indices;
	}

	/// <summary>
	/// Offset of 1/256 handed to ShellBuilder when building the shell.
	/// </summary>
	private const float texelOffset = 1.0f / 256.0f;
}
