using UnityEngine;

/// <summary>
/// A set of rims for a car's wheels: the rim mesh and the material settings it is drawn with.
/// Applying it puts the mesh on the car's rim node, scaled to the car's wheels.
/// </summary>
public class CarRimsData
{
	private const string RimNodeName = "rim_opaque";

	public Mesh mesh;
	public MaterialSetuperAsset materialSettingsAsset;

	private Mesh _scaledMesh;

	/// <summary>
	/// Keeps a copy of the rims the car came with, so they can be put back later.
	/// </summary>
	public static CarRimsData ExtractStockRimsData(GameObject carWheels, int wheelsVertexCount)
	{
		MeshFilter filter = RimFilter(carWheels);
		if (filter == null || filter.sharedMesh == null)
		{
			return null;
		}
		CarRimsData result = new CarRimsData();
		result.mesh = Object.Instantiate(filter.sharedMesh) as Mesh;
		return result;
	}

	/// <summary>
	/// Puts this rim on the car's rim node; with wheel scales the mesh is scaled to the first
	/// wheel's size.
	/// </summary>
	public void ApplyRimsData(GameObject carWheels, int wheelsVertexCount, Vector3[] wheelScales)
	{
		MeshFilter filter = RimFilter(carWheels);
		if (filter == null)
		{
			return;
		}
		Mesh applied = mesh;
		if (wheelScales != null && wheelScales.Length > 0)
		{
			if (_scaledMesh == null)
			{
				_scaledMesh = Object.Instantiate(mesh) as Mesh;
				Vector3[] vertices = _scaledMesh.vertices;
				for (int i = 0; i < vertices.Length; i++)
				{
					vertices[i] = Vector3.Scale(vertices[i], wheelScales[0]);
				}
				_scaledMesh.vertices = vertices;
			}
			applied = _scaledMesh;
		}
		filter.sharedMesh = applied;
	}

	public void CleanUp()
	{
		if (_scaledMesh != null)
		{
			Object.DestroyImmediate(_scaledMesh);
			_scaledMesh = null;
		}
	}

	private static MeshFilter RimFilter(GameObject carWheels)
	{
		Transform node = carWheels.transform.FindChild(RimNodeName);
		return node != null ? node.GetComponent<MeshFilter>() : null;
	}
}
