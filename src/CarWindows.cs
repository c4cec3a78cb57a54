/*
 * Swaps a car window mesh among four variants depending on which side of the car the rendering
 * camera is on, and applies the window tint through a MaterialSetuper. The camera position is
 * cached in static fields per camera per frame and shared by every instance.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MaterialSetuper))]
public class CarWindows : MonoBehaviour, ICopyConstructible<CarWindows> {
	public enum Orientation {
		Front, Back, Left, Right, Count
	};

	private static Vector3 cacheCameraPosition;

	private static int cacheCurrCameraInstanceID = -1;

	private static int cacheFrameCount = -1;

	[SerializeField]
	private CarVisualSettings _settings;

	[SerializeField, HideInInspector]
	private float _k1;

	[SerializeField, HideInInspector]
	private float _k2;

	[SerializeField, HideInInspector]
	private float _k3;

	[SerializeField, HideInInspector]
	private float _k4;

	[SerializeField]
	private CarCompactMesh[] _compactMeshes = new CarCompactMesh[(int)Orientation.Count];

	private MeshFilter meshFilter;

	private Transform cacheTransform;

	private int selectedMesh;

	private MaterialSetuper materialSetuper;

	[SerializeField]
	private Mesh[] _meshes = new Mesh[(int)Orientation.Count];

	private void Awake() {
		Init();
	}

	private void OnWillRenderObject()
	{
		var cache = Camera.current;
		int instanceId = cache.GetInstanceID();
		int frameCount = Time.frameCount;
		// Reads the camera transform once per camera and frame for all windows.
		if (instanceId != cacheCurrCameraInstanceID || frameCount != cacheFrameCount) {
			cacheCurrCameraInstanceID = instanceId;
			cacheFrameCount = frameCount;
			cacheCameraPosition = cache.transform.position;
		}

		Matrix4x4 lwm = cacheTransform.localToWorldMatrix;

		float dx = cacheCameraPosition.x - lwm.m03;
		float dy = cacheCameraPosition.y - lwm.m13;
		float dz = cacheCameraPosition.z - lwm.m23;

		// Camera offset projected onto the object's X and Z axes, which include the transform's
		// scale.
		float camX = dx * lwm.m00 + dy * lwm.m10 + dz * lwm.m20;
		float camZ = dx * lwm.m02 + dy * lwm.m12 + dz * lwm.m22;

		int ss;

		// Front when camZ lies above both lines camZ = k*camX for _k1 and _k2, and Back when it
		// lies below both for _k3 and _k4. Otherwise the sign of camX picks Right or Left. With
		// _k1 = 1 and _k2 = -1, Front covers camZ > |camX|.
		if (camZ > camX * _k1 && camZ > camX * _k2) {
			ss = (int)Orientation.Front;
		} else if (camZ < camX * _k3 && camZ < camX * _k4) {
			ss = (int)Orientation.Back;
		} else if (camX > 0) {
			ss = (int)Orientation.Right;
		} else {
			ss = (int)Orientation.Left;
		}

		// The shared mesh is reassigned only when the choice changes.
		if (ss != selectedMesh) {
			meshFilter.sharedMesh = _meshes[ss];
			selectedMesh = ss;
		}
	}

	public void ApplySettings() {
		materialSetuper.color = _settings.windows.tint;
		materialSetuper.ApplyAll();
	}

	/// <summary>
	/// Rebuilds the meshes from their compact forms, then starts on the Front mesh.
	/// </summary>
	private void Init() {
		if (_compactMeshes != null) {
			for (int i = 0; i < (int)Orientation.Count; i++) {
				if (_compactMeshes[i] != null) {
					_meshes[i] = _compactMeshes[i].mesh;
				}
			}
		}

		if (meshFilter == null) {
			meshFilter = GetComponent<MeshFilter>();
			if (meshFilter != null) {
				meshFilter.sharedMesh = _meshes[(int)Orientation.Front];
			}
			selectedMesh = (int)Orientation.Front;
		}

		if (cacheTransform == null) {
			cacheTransform = transform;
		}

		if (materialSetuper == null) {
			materialSetuper = GetComponent<MaterialSetuper>();
		}
	}

	private void OnDestroy() {
		for (int i = 0; i < (int)Orientation.Count; i++) {
			DestroyImmediate(_meshes[i]);
		}
	}

	/// <summary>
	/// Replaces each mesh with a compact copy within bounds and drops the mesh; Init restores them.
	/// </summary>
	public void Compress(Bounds bounds) {
		for(int i = 0; i < (int)Orientation.Count; ++i) {
			_compactMeshes[i] = new CarCompactMesh(_meshes[i], bounds);
			_meshes[i] = null;
		}
	}

	public void CopyFrom(CarWindows source) {
		// Copies the source's array so each component keeps its own.
		_compactMeshes = source._compactMeshes == null ? null : (CarCompactMesh[])source._compactMeshes.Clone();

		// Keeps its own settings if they are already assigned.
		if (_settings == null) {
			_settings = source._settings;
		}

		_k1 = source._k1;
		_k2 = source._k2;
		_k3 = source._k3;
		_k4 = source._k4;
	}
}
