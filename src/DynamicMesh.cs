/*
 * Keeps three Mesh copies and cycles the current one 0, 1, 2, 0 on each Swap. Persistent setters
 * write the same data into all three copies, while dynamic setters write only the current copy.
 */
using UnityEngine;

public class DynamicMesh {
	const int BufferCount = 3;
	/// <summary>
	/// A cube a million units across, given to every copy whenever vertices are assigned.
	/// </summary>
	private static Bounds AlwaysVisibleBounds = new Bounds(Vector3.zero, Vector3.one*1000000.0f);

	Mesh[] _meshes = new Mesh[BufferCount];
	int _meshIndex = 0;

	public DynamicMesh(string name = "") {
		for (int i = 0; i < _meshes.Length; ++i) {
			_meshes[i] = new Mesh();

			_meshes[i].hideFlags = HideFlags.DontSave;
			_meshes[i].name = name + i;
		}
	}

	public Mesh current {
		get {
			return _meshes[_meshIndex];
		}
	}

	public void DestroyImmediate() {
		for (int i = 0; i < _meshes.Length; ++i) {
			GameObject.DestroyImmediate(_meshes[i]);
		}
	}

	public void SetPersistentVertices(Vector3[] vertices) {
		for (int i = 0; i < _meshes.Length; ++i) {
			_meshes[i].vertices = vertices;
			// Set after the vertices because assigning vertices recalculates the bounds.
			_meshes[i].bounds = AlwaysVisibleBounds;
		}
	}

	private Vector2[] _delayedUV;
	private int _delayedUV_frameCount;
	
	/// <summary>
	/// With the delay, only the current copy gets the uv now, and each of the next two Swaps writes
	/// it into the newly current copy. Trace: set on copy 0 with count 2, Swap to copy 1 writes it
	/// (count 1), Swap to copy 2 writes it (count 0, reference dropped). After that all three
	/// copies have it.
	/// </summary>
	public void SetPersistentUv0(Vector2[] uv, bool useFrameDelay = false) {
		if (!useFrameDelay) {
			for (int i = 0; i < _meshes.Length; ++i) {
				_meshes[i].uv = uv;
			}
		} else {
			_meshes[_meshIndex].uv = uv;
			_delayedUV_frameCount = 2;
			_delayedUV = uv;
		}
	}

	public void SetPersistentUv1(Vector2[] uv) {
		for (int i = 0; i < _meshes.Length; ++i) {
			_meshes[i].uv2 = uv;
		}
	}

	public void SetPersistentColors(Color32[] colors) {
		for (int i = 0; i < _meshes.Length; ++i) {
			_meshes[i].colors32 = colors;
		}
	}

	public void SetPersistentNormals(Vector3[] normals) {
		for (int i = 0; i < _meshes.Length; ++i) {
			_meshes[i].normals = normals;
		}
	}

	public void SetPersistentTriangles(int[] triangles) {
		for (int i = 0; i < _meshes.Length; ++i) {
			_meshes[i].triangles = triangles;
		}
	}

	public void SetDynamicVertices(Vector3[] vertices) {
		_meshes[_meshIndex].vertices = vertices;
		_meshes[_meshIndex].bounds = AlwaysVisibleBounds;
	}

	public void SetDynamicUv0(Vector2[] uv) {
		_meshes[_meshIndex].uv = uv;
	}

	public void SetDynamicUv1(Vector2[] uv) {
		_meshes[_meshIndex].uv2 = uv;
	}

	public void SetDynamicColors(Color32[] colors) {
		_meshes[_meshIndex].colors32 = colors;
	}

	public void Swap() {
		_meshIndex++;

		if (_meshIndex == BufferCount) {
			_meshIndex = 0;
		}

		if(_delayedUV_frameCount != 0)
		{
			_meshes[_meshIndex].uv = _delayedUV;
			_delayedUV_frameCount--;
			if (_delayedUV_frameCount == 0)
				_delayedUV = null;
		}
	}
};
