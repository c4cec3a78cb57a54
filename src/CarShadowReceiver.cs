using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The road geometry the car shadows are drawn on: the source triangles, their bounds and a map of
/// them by area, and the object that shows the shadow mesh built from them each frame.
/// </summary>
public class CarShadowReceiver
{
	public GameObject ReceiverGameObject { get; private set; }
	public DynamicMesh ReceiverMesh { get; private set; }
	public List<int> Indices { get; private set; }
	public CarShadowBuffer<Vector3> Vertices { get; private set; }
	public Bounds Bounds { get; set; }
	public CarShadowTriangleMap TriangleMap { get; set; }

	public void Init()
	{
		Indices = new List<int>();
		Vertices = new CarShadowBuffer<Vector3>();
		ReceiverGameObject = new GameObject("ShadowReceiver");
		ReceiverGameObject.AddComponent<MeshFilter>();
		ReceiverGameObject.AddComponent<MeshRenderer>();
		ReceiverMesh = new DynamicMesh("ShadowReceiver");
	}

	/// <summary>
	/// Shows the mesh just written and moves on to the next buffer.
	/// </summary>
	public void Apply()
	{
		ReceiverGameObject.GetComponent<MeshFilter>().sharedMesh = ReceiverMesh.current;
		ReceiverMesh.Swap();
	}

	public void Destroy()
	{
		ReceiverMesh.DestroyImmediate();
		Object.Destroy(ReceiverGameObject);
	}
}
