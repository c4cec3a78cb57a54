/*
 * Builds a per-frame shadow receiver mesh and a shared shadow map atlas for cars driving on road
 * geometry. In play mode Start collects all road collider triangles into a CarShadowReceiver
 * indexed by a CarShadowTriangleMap, then creates the atlas and gives up to four CarShadow
 * components one slot each. Each Update first lets every registered CarShadow update itself, then,
 * for each visible shadow, fetches the road triangles under its rectangle, clips them against the
 * shadow's planes and packs the clipped vertices into the receiver mesh. Global shadow color,
 * smoothing parameters and the atlas texture are pushed to shaders on every Update.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Default source of shadow. Based on orthographic projection of car geometry on 3D model of the terrain.
/// There can be several cars on terrain, but only effective only for 4 and less per frame.
/// Each CarShadow register itself in this manager.
/// </summary>
[ExecuteInEditMode]
public class CarShadowManager : MonoBehaviour
{
	#region params

	/// <summary>
	/// With 64 slots, GenerateShadowMapAtlas takes the square root and lays the atlas out as an 8
	/// by 8 grid.
	/// </summary>
	const int ShadowFramesCount = 64;     // max atlas slots count
	/// <summary>
	/// Pixels per slot side; with the 8 by 8 grid each atlas side is 64 * 8 = 512.
	/// </summary>
	const int ShadowFrameResolution = 64;  // generated shadow map resolution per car, defines max resolution
	/// <summary>
	/// Shadows whose car ambient value is below this are skipped in UpdateReceiverMesh.
	/// </summary>
	const float ShadowEpsilon = 0.02f;

	/// <summary>
	/// Set in OnEnable and cleared in OnDestroy only while it still points to this manager.
	/// </summary>
	static CarShadowManager _instance;

	[SerializeField]
	float _minShadowAmbientFactor = 0.5f;
	[SerializeField]
	float _maxShadowAmbientFactor = 1f;


	public float MinShadow
	{
		get { return _minShadowAmbientFactor; }
		set { _minShadowAmbientFactor = value; }
	}

	public float MaxShadow
	{
		get { return _maxShadowAmbientFactor; }
		set { _maxShadowAmbientFactor = value; }
	}

	/// <summary>
	/// singleton
	/// </summary>
	public static CarShadowManager Instance
	{
		get { return _instance; }
	}

	[SerializeField]
	Light _shadowLight;

	/// <summary>
	/// mandatory directional light/street light/sun
	/// </summary>
	public Light ShadowLight
	{
		get { return _shadowLight; }
	}

	[SerializeField, Range(0, 1)]
	float _lightMapBlendFactor = 0.5f;

	/// <summary>
	/// how shadow map should be blended with light map
	/// </summary>
	public float LightMapBlendFactor
	{
		get { return _lightMapBlendFactor; }
	}

	[SerializeField, Range(0, 2)]
	int _downsample = 0;  // set 1 to cut VRAM usage by 4 times or 2 to cut by 16 times
	
	/// <summary>
	/// atlas downsample factor. Used to cut VRAM usage. 0 by default
	/// </summary>
	public int Downsample
	{
		get { return _downsample; }
	}

	[SerializeField]
	Texture2D _shadowMapAtlas;

	[SerializeField]
	bool _debug;

	/// <summary>
	/// debug mode flag
	/// </summary>
	public bool Debug
	{
		get { return _debug; }
	}

	[SerializeField, Range(0, 10)]
	float _blurSize = 0.5f;

	/// <summary>
	/// final atlas gaussian blur kernel size
	/// </summary>
	public float BlurSize
	{
		get { return _blurSize; }
	}

	[SerializeField, Range(1, 4)]
	int _blurIterations = 2;

	/// <summary>
	/// atlas gaussian blur iterations. Use hight values to cut performance. But lower VRAM usage if use downsample=1 or 2
	/// </summary>
	public int BlurIterations
	{
		get { return _blurIterations; }
	}

	[SerializeField]
	Color _shadowColor = Color.black;

	[SerializeField, Range(1f, 10f)]
	float _horizontSmoothnes = 1f;

	[SerializeField, Range(0f, 1f)]
	float _smoothness = 0.2f;

	[SerializeField, HideInInspector]
	Vector2 _cellsSize = new Vector2(10, 10);

	/// <summary>
	/// list of all CarShadow instances in scene
	/// </summary>
	public List<CarShadow> CarShadows
	{
		get;
		set;
	}

	CarShadowReceiver _shadowReceiver;

	/// <summary>
	/// Full ground shadow receiver to test visibility and hit tests
	/// </summary>
	public CarShadowReceiver ShadowReceiver
	{
		get { return _shadowReceiver; }
	}

	#endregion

	#region shader params

	int _shadowAtlasPropertyId;
	int _shadowColorPropertyId;
	int _shadowSmoothParamsPropertyId;

	#endregion

	#region OnEnable/Destroy

	void OnEnable()
	{
		// DestroyImmediate removes the older component, not its GameObject, so the most recently
		// enabled manager becomes Instance.
		if (_instance != null && _instance != this)
		{
			DestroyImmediate(_instance);
		}

		_instance = this;

		// IDs are cached once so UpdateShaderParams avoids string lookups every frame.
		_shadowAtlasPropertyId = Shader.PropertyToID("_ShadowMapAtlas");
		_shadowColorPropertyId = Shader.PropertyToID("_ShadowColor");
		_shadowSmoothParamsPropertyId = Shader.PropertyToID("_ShadowSmoothParams");
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}

		// The atlas is created with DontSave, so it is destroyed here explicitly.
		if (_shadowMapAtlas != null)
		{
			DestroyImmediate(_shadowMapAtlas);
		}

		if (_shadowReceiver != null)
		{
			_shadowReceiver.Destroy();
		}
	}

	void Start()
	{
		// In edit mode Start does nothing, so _shadowReceiver is only set there if
		// GenerateShadowReceiver is called directly. The receiver is built before the atlas, and
		// GenerateShadowMapAtlas rebuilds CarShadows from the scene.
		if (Application.isPlaying)
		{
			GenerateShadowReceiver();
			UpdateShaderParams();
			GenerateShadowMapAtlas();
		}
	}

	#endregion

	#region Update

	HashSet<int> _indexCacheSet = new HashSet<int>();

	/// <summary>
	/// Array returned by the triangle map; entries at or past _trianglesListsCount hold stale data
	/// from earlier calls.
	/// </summary>
	Triangles[] _trianglesList;
	int _trianglesListsCount;
	/// <summary>
	/// Ping-pong buffers for clipping: each plane reads one and writes the other, chosen by the
	/// plane's parity.
	/// </summary>
	CarShadowBuffer<Vector3>[] _vertexBuffers = { new CarShadowBuffer<Vector3>(0, 48), new CarShadowBuffer<Vector3>(0, 48) };
	/// <summary>
	/// Holds the clipped vertices of all shadows for this frame as a triangle soup; _triangles
	/// holds a matching 0, 1, 2, ... index list.
	/// </summary>
	CarShadowBuffer<Vector3> _vertices = new CarShadowBuffer<Vector3>(99, 0);
	CarShadowBuffer<int> _triangles = new CarShadowBuffer<int>(99, 0);

	/// <summary>
	/// Bumped once per shadow; a UniqueTriangle shared by several cells is marked with it on first
	/// visit, so it is clipped only once per shadow.
	/// </summary>
	int _stamp;   // incremental id to test edges occurrence

	/// <summary>
	/// Update CarShadows, compute and pass mesh data for shadow projection  (parts of receiver)
	/// </summary>
	void Update()
	{
		// CarShadows stays null until GenerateShadowMapAtlas gets past its light check.
		if (CarShadows != null)
		{
			foreach (var carShadow in CarShadows)
			{
				carShadow.UpdateInternal();
			}
		}

		// This runs after the CarShadow updates so Visible, the rectangle and the clip planes are
		// current for this frame.
		if (_shadowReceiver != null && _shadowReceiver.ReceiverMesh != null && Application.isPlaying)
		{
			UpdateReceiverMesh();
		}


		UpdateShaderParams();
	}


	/// <summary>
	/// By this moment all CarShadow are updated and ready to generate mesh.
	/// </summary>
	void UpdateReceiverMesh()
	{
		if (CarShadows == null)
		{
			return;
		}

		_vertices.Clear(true);

		Vector3 p0, p1, p2;
		p0 = Vector3.zero; p1 = Vector3.zero; p2 = Vector3.zero;

		Vector3 apex = Vector3.zero, left = Vector3.zero, right = Vector3.zero;
		float apexDist, leftDist, rightDist;

		float d0, d1, d2;

		CarShadowBuffer<Vector3> buffer = null, bufferOut = null;

		foreach (var shadow in CarShadows)
		{
			if (!shadow.Visible || shadow.CarAmbient.Ambient < ShadowEpsilon)
				continue;

			_trianglesListsCount = 0;

			// The rectangle corners pick at most four non-empty cells; triangles in further cells
			// under a larger shadow are not fetched.
			_trianglesList = _shadowReceiver.TriangleMap.GetTrianglesList(shadow.RectLb, shadow.RectRt, out _trianglesListsCount);

			_indexCacheSet.Clear();

			_stamp++;

			for (int t = 0; t < _trianglesListsCount; t++)
			{
				Triangles triangles = _trianglesList[t];

				for (int q = 0; q < triangles.UniqueTriangles.Size; q ++)
				{
					buffer = _vertexBuffers[0];

					// The triangle starts in buffer 0 because plane 0 reads from index 0.
					buffer.Discard();

					UniqueTriangle uniqueTriangle = triangles.UniqueTriangles.Data[q];

					if (uniqueTriangle.stamp != _stamp)
					{
						uniqueTriangle.stamp = _stamp;

						buffer.AddUnsafe(ref uniqueTriangle.v0);
						buffer.AddUnsafe(ref uniqueTriangle.v1);
						buffer.AddUnsafe(ref uniqueTriangle.v2);

						for (int plane = 0; plane < shadow.ShadowPlanes.Length; plane++)
						{
							Vector4 clipPlane = shadow.ShadowPlanes[plane];

							// Plane 0 reads buffer 0 and writes 1, plane 1 reads 1 and writes 0,
							// and so on; after the last plane bufferOut holds the result.
							int index = plane & 1;
							int indexOut = 1 - index;

							buffer = _vertexBuffers[index];
							bufferOut = _vertexBuffers[indexOut];
							bufferOut.Discard();

							for (int i = 0; i < buffer.Size; i += 3)
							{
								p0 = buffer.Data[i];
								p1 = buffer.Data[i + 1];
								p2 = buffer.Data[i + 2];

								// Signed distance to the plane (x, y, z, w), the same formula as
								// Vec4Vec3Dot; negative means outside and gets clipped away.
								d0 = clipPlane.x * p0.x + clipPlane.y * p0.y + clipPlane.z * p0.z + clipPlane.w;
								d1 = clipPlane.x * p1.x + clipPlane.y * p1.y + clipPlane.z * p1.z + clipPlane.w;
								d2 = clipPlane.x * p2.x + clipPlane.y * p2.y + clipPlane.z * p2.z + clipPlane.w;
								bool t0 = d0 < 0;
								bool t1 = d1 < 0;
								bool t2 = d2 < 0;

								int count = 0;

								// Outside distances are negated so all three are absolute, which
								// the interpolation factors below rely on.
								if (t0)
								{
									d0 = -d0;
									count++;
								}
								if (t1)
								{
									d1 = -d1;
									count++;
								}
								if (t2)
								{
									d2 = -d2;
									count++;
								}


								if (count == 3)
									continue;

								if (count == 0)
								{
									bufferOut.AddUnsafe(ref p0);
									bufferOut.AddUnsafe(ref p1);
									bufferOut.AddUnsafe(ref p2);
									continue;
								}
								else if (count == 1)
								{
									// One vertex is outside and becomes the apex; each rotation
									// keeps the p0, p1, p2 cyclic order, so triangle winding is
									// preserved.
									if (t0)
									{
										apex = p0; left = p1; right = p2; apexDist = d0; leftDist = d1; rightDist = d2;
									}
									else if (t1)
									{
										apex = p1; left = p2; right = p0; apexDist = d1; leftDist = d2; rightDist = d0;
									}
									else
									{
										apex = p2; left = p0; right = p1; apexDist = d2; leftDist = d0; rightDist = d1;
									}
								}
								else
								{
									// Two vertices are outside, so the single inside vertex
									// becomes the apex, again keeping the cyclic order.
									if (!t0)
									{
										apex = p0; left = p1; right = p2; apexDist = d0; leftDist = d1; rightDist = d2;
									}
									else if (!t1)
									{
										apex = p1; left = p2; right = p0; apexDist = d1; leftDist = d2; rightDist = d0;
									}
									else
									{
										apex = p2; left = p0; right = p1; apexDist = d2; leftDist = d0; rightDist = d1;
									}
								}

								// ep0 and ep1 are where the apex edges cross the plane: with
								// apexDist 1 and leftDist 3, e0t is 0.25, a quarter of the way
								// from apex to left. The sums are positive because the apex and
								// its neighbours lie on opposite sides.
								float e0 = leftDist + apexDist;
								float e0t = apexDist / e0;
								Vector3 ep0 = apex + (left - apex) * e0t;

								float e1 = rightDist + apexDist;
								float e1t = apexDist / e1;
								Vector3 ep1 = apex + (right - apex) * e1t;

								// One vertex outside leaves the quad ep0, left, right, ep1,
								// emitted as two triangles; two outside leave only the tip
								// triangle apex, ep0, ep1.
								if (count == 1)
								{
									bufferOut.AddUnsafe(ref ep0);
									bufferOut.AddUnsafe(ref left);
									bufferOut.AddUnsafe(ref ep1);
									bufferOut.AddUnsafe(ref left);
									bufferOut.AddUnsafe(ref right);
									bufferOut.AddUnsafe(ref ep1);
								}
								else
								{
									bufferOut.AddUnsafe(ref apex);
									bufferOut.AddUnsafe(ref ep0);
									bufferOut.AddUnsafe(ref ep1);
								}
							}

						}

						// Each y is pushed away from zero by ShadowMapIndex * 1000, keeping its
						// sign: with index 2, y 0.5 becomes 2000.5 and -0.5 becomes -2000.5.
						// Mathf.Sign returns 1 for zero, so y of 0 moves up.
						int offset = shadow.ShadowMapIndex * 1000;

						for (int i = 0; i < bufferOut.Size; ++i)
						{
							Vector3 p = bufferOut.Data[i];
							p.y += offset * Mathf.Sign(p.y);
							_vertices.Add(ref p);
						}
					}
				}
			}
		}

		// The index list only grows: when vertices outnumber indices it is rebuilt as 0, 1, 2, ...
		// and both arrays are set as persistent; otherwise only vertices are replaced and the
		// longer existing index list is kept.
		if (_triangles.Size < _vertices.Size)
		{
			_triangles.Discard();

			for (int i = 0; i < _vertices.Size; i++)
			{
				_triangles.Add(i);
			}

			_shadowReceiver.ReceiverMesh.SetPersistentVertices(_vertices.Data);
			_shadowReceiver.ReceiverMesh.SetPersistentTriangles(_triangles.Data);
		}
		else
		{
			_shadowReceiver.ReceiverMesh.SetDynamicVertices(_vertices.Data);
		}

		_shadowReceiver.Apply();
	}

	/// <summary>
	/// Setup shader props from inspector
	/// </summary>
	void UpdateShaderParams()
	{
		Shader.SetGlobalColor(_shadowColorPropertyId, _shadowColor);

		// With smoothness 0.2: minSmooth 0.3, maxSmooth 0.7, scale 2.5, giving the vector (0.75,
		// 0.7, horizon smoothness, 2.5).
		float minSmooth = 0.5f - _smoothness;
		float maxSmooth = 0.5f + _smoothness;
		float scale = 1.0f / (maxSmooth - minSmooth);
		Shader.SetGlobalVector(_shadowSmoothParamsPropertyId, new Vector4(minSmooth * scale, maxSmooth, _horizontSmoothnes, scale));

		Shader.SetGlobalTexture(_shadowAtlasPropertyId, _shadowMapAtlas);
	}

	#endregion

	#region mesh assign methods

	/// <summary>
	/// Create and assign shadow map atlas texture.
	/// </summary>
	public void GenerateShadowMapAtlas()
	{
		// Returning here leaves CarShadows as it was, so Update and UpdateReceiverMesh keep
		// skipping shadows while it is null.
		if (_shadowLight == null)
		{
			if (Application.isPlaying)
			{
				UnityEngine.Debug.LogError("Light are not assigned to CarShadowManager. Unable to generate shadow map.");
			}
			return;
		}

		CarShadows = new List<CarShadow>();
		CarShadows.AddRange(FindObjectsOfType(typeof(CarShadow)) as CarShadow[]);


		// The texture is twice the grid size on each side: 2 * 64 * 8 = 1024 square, one byte per
		// texel (Alpha8), no mipmaps.
		int framesSize = (int)Mathf.Sqrt(ShadowFramesCount);
		if (!Mathf.IsPowerOfTwo(framesSize))
		{
			UnityEngine.Debug.LogError("framesSize must be pow of two");
			return;
		}

		int atlasResolutionX = ShadowFrameResolution * framesSize;
		int atlasResolutionY = ShadowFrameResolution * framesSize;

		_shadowMapAtlas = new Texture2D(atlasResolutionX * 2, atlasResolutionY * 2, TextureFormat.Alpha8, false);
		_shadowMapAtlas.name = "ShadowMapAtlas";
		_shadowMapAtlas.hideFlags = HideFlags.DontSave;

		/*
			00 10 20 30
			01 11 21 31
			02 12 22 32
			03 13 23 33
			.  .  .  .
			0. 1. 2. 3.
		*/

		int validSlotsCount = Mathf.Clamp(CarShadows.Count, 0, 4);
		// Only the first four shadows found get slots 0 to 3; any of those four slots without a
		// car are cleared instead.
		for (int i = 0; i < validSlotsCount; i++)
		{
			CarShadows[i].InitCarShadowMap(ShadowFramesCount, framesSize, ShadowFrameResolution, i, _shadowMapAtlas);
		}

		for (int i = validSlotsCount; i < 4; i ++)
		{
			CarShadow.ClearShadowMapSlot(framesSize, ShadowFrameResolution, i, _shadowMapAtlas);
		}

		// Uploads without building mipmaps and marks the texture no longer readable, so later CPU
		// pixel writes to this atlas are not possible.
		_shadowMapAtlas.Apply(false, true);

	}

	/// <summary>
	/// Create, assign and setup shadow receiver from map geometry
	/// </summary>
	public void GenerateShadowReceiver()
	{
		_shadowReceiver = new CarShadowReceiver();
		_shadowReceiver.Init();


		RoadCollider[] roadColliders = FindObjectsOfType<RoadCollider>();

		if (roadColliders.Length == 0)
		{
			UnityEngine.Debug.LogError("Can't find shadow receiver geometry");
			return;
		}

		// Bounds are seeded from the first collider and then grown to enclose every collider.
		Bounds bounds = roadColliders[0].meshRenderer.bounds;

		foreach (RoadCollider roadCollider in roadColliders)
		{
			bounds.Encapsulate(roadCollider.meshRenderer.bounds);

			int[] triangles = roadCollider.triangles;
			foreach (int t in triangles)
			{
				// Indices are offset by the vertex count before this collider's vertices are
				// appended: with 100 earlier vertices, local index 0 becomes 100.
				_shadowReceiver.Indices.Add(t + _shadowReceiver.Vertices.Size);
			}
			// Receiver vertices are lifted 0.01 above the road surface.
			Vector3 epsilonOffset = new Vector3(0, 0.01f, 0);
			foreach (Vector3 v in roadCollider.vertices)
			{
				_shadowReceiver.Vertices.Add(v + epsilonOffset);
			}
		}

		_shadowReceiver.Bounds = bounds;

		// The map spans the XZ footprint, with world z stored in the Vector2's y component, split
		// into cells of _cellsSize.
		_shadowReceiver.TriangleMap = new CarShadowTriangleMap(new Vector2(_shadowReceiver.Bounds.min.x, _shadowReceiver.Bounds.min.z),
															   new Vector2(_shadowReceiver.Bounds.max.x, _shadowReceiver.Bounds.max.z),
															   _cellsSize);
		_shadowReceiver.TriangleMap.Insert(_shadowReceiver.Indices, _shadowReceiver.Vertices);
	}

	/// <summary>
	/// Remove old receiver meshes. This is editor method
	/// </summary>
	public void Cleanup()
	{
		// Matches objects by name only; reads _shadowReceiver.ReceiverGameObject, so the receiver
		// must already exist.
		GameObject[] sceneObjects = FindObjectsOfType<GameObject>();
		int deleted = 0;
		foreach (GameObject g in sceneObjects)
		{
			if (g.name == "ShadowReceiver")
			{
				if (g != _shadowReceiver.ReceiverGameObject)
				{
					deleted++;
					DestroyImmediate(g);
				}
			}
		}

		if (deleted != 0)
			UnityEngine.Debug.Log(deleted + " objects cleaned up");
	}

	#endregion
}
