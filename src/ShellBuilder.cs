/*
 * Builds a skirt mesh around the UV-space borders of one submesh. Every triangle edge becomes a
 * Rib, and edges that no other triangle shares in UV space are kept and chained into loops. Each
 * loop edge is then extruded in UV space along its dominant outward axis, while 3D positions and
 * normals stay on the original edge. Corners between consecutive edges get extra fill triangles,
 * and the triangle soup is welded through a small recent-vertex cache into a new single-submesh
 * mesh. checkEdge relies on the ribs having been sorted by RibComparer first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Simple mesh combiner. Actually creates new mesh with shell extrusion.
public class ShellBuilder
{
	//texelOffset - distance, in texels, between vertices of original mesh and shell
	public static Mesh generateForMeshAndMaterialIndex(Mesh mesh, int materialIndex, float texelOffset)
	{
		int[] indices = mesh.GetTriangles(materialIndex);
		// Without UVs no border can be found, so null is returned instead of a mesh.
		if (mesh.uv.Length == 0)
		{
			return null;
		}

		Rib[] ribsArray = new Rib[indices.Length];
		Vector2[] uvs = mesh.uv;
		Vector3[] positions = mesh.vertices;
		Vector3[] normals = mesh.normals;
		for (int i = 0; i < indices.Length; i += 3)
		{
			int idx0 = indices[i];
			int idx1 = indices[i + 1];
			int idx2 = indices[i + 2];
			// Each triangle yields three directed ribs, (0→1), (2→0) and (1→2), each given its
			// opposite corner so that its UV normal points away from the triangle.
			ribsArray[i] = new Rib(uvs[idx0], uvs[idx1], uvs[idx2], positions[idx0], positions[idx1], normals[idx0], normals[idx1]);
			ribsArray[i + 1] = new Rib(uvs[idx2], uvs[idx0], uvs[idx1], positions[idx2], positions[idx0], normals[idx2], normals[idx0]);
			ribsArray[i + 2] = new Rib(uvs[idx1], uvs[idx2], uvs[idx0], positions[idx1], positions[idx2], normals[idx1], normals[idx2]);
		}

		// Sorting by tc1.x is what lets checkEdge binary-search; ribs with equal x end up in
		// unspecified order.
		Array.Sort(ribsArray, new RibComparer());

		List<Rib> borderRibs = new List<Rib>();
		for (int i = 0; i < ribsArray.Length; ++i)
		{
			Rib rib = ribsArray[i];
			bool isEdge = true;
			// A rib is a border only if no other rib runs between the same two UV points in either
			// direction. Both searches hit at least one rib, since tc2 is the tc1 of another rib
			// of the same triangle. Exact float comparison means UV seams count as borders too.
			isEdge &= checkEdge(rib.tc1, rib.tc2, ribsArray, rib);
			isEdge &= checkEdge(rib.tc2, rib.tc1, ribsArray, rib);
			if (isEdge)
			{
				borderRibs.Add(rib);
			}
		}

		List<Vertex> geomVerts = new List<Vertex>();

		// Each pass pulls one chain: starting from the first remaining border rib, it keeps
		// appending a rib whose start (or, after Swap, end) equals the current end, until none
		// connects. The chain is then treated as a closed loop by pairing its last rib with its
		// first.
		while (borderRibs.Count > 0)
		{
			List<Rib> group = new List<Rib>();
			Rib rib = borderRibs[0];
			group.Add(rib);
			borderRibs.Remove(rib);

			bool hasNext = true;
			while (hasNext)
			{
				hasNext = false;
				foreach (Rib rib1 in borderRibs)
				{
					if (rib.tc2 == rib1.tc1)
					{
						hasNext = true;
					}
					else if (rib.tc2 == rib1.tc2)
					{
						hasNext = true;
						// Swap reverses the rib so it continues the chain; tc_normal and
						// tc_primaryAxis stay valid because they come from the opposite corner,
						// not from the edge direction.
						rib1.Swap();
					}
					if (hasNext)
					{
						group.Add(rib1);
						rib = rib1;
						break;
					}
				}

				if (hasNext)
				{
					// Removal waits until the foreach has exited, since changing the list inside
					// it would throw.
					borderRibs.Remove(rib);
				}
			}

			for (int i = 0; i < group.Count; ++i)
			{
				Rib rib0 = group[i];
				Rib rib1 = group[(i + 1) % group.Count];

				Vertex v00 = new Vertex(rib0.tc1, rib0.pos1, rib0.normal1);
				// The edge quad keeps positions and normals but shifts UVs along the primary axis;
				// e.g. axis (1,0) and texelOffset 2 move tc by (2,0).
				Vertex v01 = new Vertex(rib0.tc1 + rib0.tc_primaryAxis * texelOffset, rib0.pos1, rib0.normal1);
				Vertex v10 = new Vertex(rib0.tc2, rib0.pos2, rib0.normal2);
				Vertex v11 = new Vertex(rib0.tc2 + rib0.tc_primaryAxis * texelOffset, rib0.pos2, rib0.normal2);
				geomVerts.Add(v00);
				geomVerts.Add(v11);
				geomVerts.Add(v01);
				geomVerts.Add(v00);
				geomVerts.Add(v10);
				geomVerts.Add(v11);

				Vector3 n1 = (rib1.normal1 + rib0.normal2) * 0.5f;
				Vector3 v1 = (rib1.pos1 + rib0.pos2) * 0.5f;
				// Primary axes are unit and axis-aligned, so their dot is -1, 0 or 1. A dot of 0
				// is a right-angle corner, filled with two triangles meeting at the midpoint of
				// the ribs' shared vertices. A dot of -1 is a U-turn, bridged by three triangles
				// pushed sideways. A dot of 1 needs no fill, because the quads already meet.
				if (Mathf.Abs(Vector2.Dot(rib0.tc_primaryAxis, rib1.tc_primaryAxis)) < 0.5f)
				{
					Vertex v20 = new Vertex(rib0.tc2, v1, n1);
					Vertex v21 = new Vertex(rib0.tc2 + (rib0.tc_primaryAxis + rib1.tc_primaryAxis) * texelOffset, v1, n1);
					Vertex v22 = new Vertex(rib0.tc2 + rib1.tc_primaryAxis * texelOffset, rib1.pos1, rib1.normal1);
					geomVerts.Add(v20);
					geomVerts.Add(v11);
					geomVerts.Add(v21);
					geomVerts.Add(v20);
					geomVerts.Add(v21);
					geomVerts.Add(v22);
				}
				else if (Vector2.Dot(rib0.tc_primaryAxis, rib1.tc_primaryAxis) < -0.5f)
				{
					// tc is perpendicular to rib0's axis and is flipped to face away from both
					// ribs' UV normals, so the bridge bulges outward.
					Vector2 tc = new Vector2(rib0.tc_primaryAxis.y, -rib0.tc_primaryAxis.x);
					if (Vector2.Dot(tc, rib0.tc_normal) < 0.0f || Vector2.Dot(tc, rib1.tc_normal) < 0.0f)
					{
						tc = -tc;
					}
					Vertex v20 = new Vertex(rib0.tc2, v1, n1);
					Vertex v21 = new Vertex(rib0.tc2 + (rib0.tc_primaryAxis + tc) * texelOffset, v1, n1);
					Vertex v22 = new Vertex(rib1.tc1 + (rib1.tc_primaryAxis + tc) * texelOffset, v1, n1);
					Vertex v23 = new Vertex(rib1.tc1 + rib1.tc_primaryAxis * texelOffset, rib1.pos1, rib1.normal1);
					geomVerts.Add(v20);
					geomVerts.Add(v11);
					geomVerts.Add(v21);
					geomVerts.Add(v20);
					geomVerts.Add(v21);
					geomVerts.Add(v22);
					geomVerts.Add(v20);
					geomVerts.Add(v22);
					geomVerts.Add(v23);
				}
			}
		}

		// Welding matches each vertex only against the last 32 unique vertices at most; duplicates
		// older than that become new vertices.
		int[] newIndices = new int[geomVerts.Count];

		List<Vertex> cache = new List<Vertex>();
		List<Vertex> newVerts = new List<Vertex>();
		for (int i = 0; i < geomVerts.Count; ++i)
		{
			int newVertIndex = newVerts.Count;
			bool wasFound = false;
			for (int j = 0; j < cache.Count; ++j)
			{
				if (Vertex.isEqual(geomVerts[i], cache[j]))
				{
					// cache is always the tail of newVerts in the same order, so slot j maps to
					// this index; e.g. 50 vertices with a full 32-entry cache and j = 5 give 23.
					newVertIndex = (newVerts.Count - cache.Count) + j;
					wasFound = true;
					break;
				}
			}

			if (!wasFound)
			{
				cache.Add(geomVerts[i]);
				newVerts.Add(geomVerts[i]);
				if (cache.Count > 32)
				{
					cache.RemoveAt(0);
				}
			}

			newIndices[i] = newVertIndex;
		}

		Mesh resultMesh = new Mesh();
		Vector3[] newPos = new Vector3[newVerts.Count];
		Vector3[] newNormals = new Vector3[newVerts.Count];
		Vector2[] newUVs = new Vector2[newVerts.Count];

		for (int i = 0; i < newVerts.Count; ++i)
		{
			newPos[i] = newVerts[i].position;
			newNormals[i] = newVerts[i].normal;
			newUVs[i] = newVerts[i].uv;
		
		}
		resultMesh.vertices = newPos;
		resultMesh.uv = newUVs;
		resultMesh.normals = newNormals;
		// All rebuilt triangles go into submesh 0, whatever materialIndex was.
		resultMesh.SetTriangles(newIndices, 0);
		resultMesh.Optimize();

		return resultMesh;
	}

	//Simple class for building shell
	class Vertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector2 uv;

		public Vertex(Vector2 uv, Vector3 position, Vector3 normal)
		{
			this.uv = uv;
			this.position = position;
			this.normal = normal;
		}

		//Used for comparing during geometry build
		public static bool isEqual(Vertex lhs, Vertex rhs)
		{
			// Exact equality on all three fields, so values that differ only by rounding stay
			// separate.
			return (lhs.position == rhs.position && lhs.normal == rhs.normal && lhs.uv == rhs.uv);
		}
	}

	//Comparer, used for sorting edges
	class RibComparer : System.Collections.IComparer
	{
		/// <summary>
		/// Only tc1.x is compared, which is all the binary search in checkEdge needs.
		/// </summary>
		int System.Collections.IComparer.Compare(System.Object lhs, System.Object rhs)
		{
			var l = lhs as Rib;
			var r = rhs as Rib;
			if (l.tc1.x < r.tc1.x)
			{
				return -1;
			}
			else if (l.tc1.x > r.tc1.x)
			{
				return 1;
			}

			return 0;
		}
	}

	//Tiny class for storing edge data
	class Rib
	{
		//uv-coordinates for vertices of edge
		public Vector2 tc1;
		public Vector2 tc2;

		//edge normal calculated by uv and primary axis of edge, used for fixing crossing shells
		public Vector2 tc_normal;

		//if |tc_normal.x| > |tc_normal.y| then tc_primaryAxis = (tc_normal.x, 0) else tc_primaryAxis = (0, tc_normal.y)
		public Vector2 tc_primaryAxis;


		//Positions and normals for vertices of edge
		public Vector3 pos1;
		public Vector3 pos2;
		public Vector3 normal1;
		public Vector3 normal2;

		public Rib(Vector2 uv0, Vector2 uv1, Vector2 uv2,
							Vector3 p1, Vector3 p2, Vector3 n1, Vector3 n2)
		{
			tc1 = uv0;
			tc2 = uv1;
			pos1 = p1;
			pos2 = p2;
			normal1 = n1;
			normal2 = n2;

			// Perpendicular of the edge, flipped if it points toward the opposite corner uv2 so
			// tc_normal faces out of the triangle; e.g. edge (0,0)→(1,0) with uv2 (0,1) gives
			// (0,-1).
			Vector2 n = uv1 - uv0;
			n = new Vector2(-n.y, n.x);
			if (Vector2.Dot(n, uv2 - uv0) > 0.0f)
			{
				n = -n;
			}
			tc_normal = n.normalized;

			// For tc_normal (0.8,-0.6) this gives (1,0); a tie such as (0.7071,0.7071) goes to the
			// y axis.
			if (Mathf.Abs(tc_normal.x) > Mathf.Abs(tc_normal.y))
			{
				tc_primaryAxis = new Vector2(tc_normal.x, 0.0f);
			}
			else
			{
				tc_primaryAxis = new Vector2(0.0f, tc_normal.y);
			}

			tc_primaryAxis.Normalize();
		}

		public void Swap()
		{
			Vector2 tc = tc1;
			tc1 = tc2;
			tc2 = tc;

			Vector3 v = pos1;
			pos1 = pos2;
			pos2 = v;

			v = normal1;
			normal1 = normal2;
			normal2 = v;
		}
	}

	/// <summary>
	/// Returns false when some rib other than ribToIgnore has exactly the endpoints (tc1, tc2). The
	/// search stops only on a rib whose tc1.x matches, and for every call above such a rib exists.
	/// </summary>
	static bool checkEdge(Vector2 tc1, Vector2 tc2, Rib[] ribsArray, Rib ribToIgnore)
	{
		//Binary search of ribsArray element with tc1.x equals rib.tc1.x
		int first_idx = 0;
		int last_idx = ribsArray.Length - 1;
		int idx;
		while (true)
		{
			idx = (first_idx + last_idx) / 2;
			if (tc1.x < ribsArray[idx].tc1.x)
			{
				last_idx = idx - 1;
			}
			else if (tc1.x > ribsArray[idx].tc1.x)
			{
				first_idx = idx + 1;
			}
			else
			{
				break;
			}
		}

		// Scan outward from the hit to cover the whole run of equal x, since sorting left ties in
		// arbitrary order.
		first_idx = idx;
		last_idx = idx;

		//Moving indices in both directions to locate all edges with tc1.x equals rib.tc1.x
		for (; first_idx >= 0 && ribsArray[first_idx].tc1.x == tc1.x; --first_idx)
		{
		}
		++first_idx;

		for (; last_idx < ribsArray.Length && ribsArray[last_idx].tc1.x == tc1.x; ++last_idx)
		{
		}
		--last_idx;

		for (int i = first_idx; i <= last_idx; ++i)
		{
			if (tc1 == ribsArray[i].tc1 && tc2 == ribsArray[i].tc2)
			{
				if (ribsArray[i] != ribToIgnore)
				{
					return false;
				}
			}
		}

		return true;
	}
}
