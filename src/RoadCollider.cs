/*
 * Keeps vertex and triangle arrays that are saved with the object but hidden in the Inspector and
 * exposed read-only, plus a settable MeshRenderer reference. It also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RoadCollider : MonoBehaviour
{
	[HideInInspector][SerializeField]private Vector3[] _vertices;
	[HideInInspector][SerializeField]private int[] _triangles;
	[SerializeField]private MeshRenderer _meshRenderer;
	
	public MeshRenderer meshRenderer
	{
		get { return _meshRenderer; }
		set { _meshRenderer = value; }
	}
	
	public Vector3[] vertices
	{
		get { return _vertices; }
	}
	
	public int[] triangles
	{
		get { return _triangles; }
	}
	
	void Awake()
	{
	}
}
