/*
 * Checks whether screen points are visible by drawing one tiny triangle per visibility ID into a
 * width×height block of pixels inside a parentWidth×parentHeight target. Init builds the static
 * geometry, and UV1 holds each ID's own pixel texcoord. Callers take an ID from the static
 * allocation map, which all instances share, and call RequestVisibilityCheck each frame to write
 * the point to test into that ID's UV0. UpdateTexture then draws the mesh with the
 * VisibilityChecker material, feeding it the scene texture and the previous visibility texture.
 * Afterwards it resets every UV0 back to the (-2,-2) stub.
 */
using UnityEngine;

public class VisibilityPass
{
	public Vector2[] texcoord {
		get { return _visibilityIdTexcoord; }
	}	
	
	public void Init (int width, int height, int parentWidth, int parentHeight)
	{	
		_propertyID_prevVisibilityTex = Shader.PropertyToID("_PrevVisibilityTex");
		// IDs passed to RequestVisibilityCheck must stay below width*height, because _texcoord
		// holds exactly three entries per ID.
		_visibilityIdMaxCount = width * height;
		_visibilityIdTexcoord = new Vector2[_visibilityIdMaxCount];
		_mesh = new DynamicMesh("VisibilityPass");
		var vertices = new Vector3 [_visibilityIdMaxCount * 3];
		var texcoordNull = new Vector2 [_visibilityIdMaxCount * 3];
		var triangles = new int [_visibilityIdMaxCount * 3];
		_texcoord = new Vector2[_visibilityIdMaxCount * 3];
		for (int i = 0; i < _texcoord.Length; i++)
			_texcoord[i] = _texcoordStub;
	
		var screenToClip = PixelToPixel.PixelToClipSpace(parentWidth, parentHeight);
		// Shifts the grid by parentHeight - height pixels in y. For example, with parentHeight
		// 1080 and height 2 the offset is 1078.
		var scaleOffset = new Vector4 (1.0f, 1.0f, 0, parentHeight - height);
		var combinedScreenToClip = PixelToPixel.CombineTransforms(scaleOffset, screenToClip);
		var combinedScreenToTexcoord = PixelToPixel.CombineTransforms(scaleOffset, PixelToPixel.TexelToTexcoord(parentWidth, parentHeight));
		// These half-texel amounts are used as vertex offsets around each pixel centre. For
		// example, a parentWidth of 1920 gives about 0.00026.
		var texelToTexcoordX = 0.5f / (float)parentWidth;
		var texelToTexcoordY = 0.5f / (float)parentHeight;
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				// IDs are row-major. With width 16, pixel (3,2) is ID 35 and owns vertices 105 to
				// 107.
				var ID = y * width + x;
				_visibilityIdTexcoord[ID] = PixelToPixel.ApplyTransform(combinedScreenToTexcoord, x + 0.5f, y + 0.5f);
				var vertexPos = PixelToPixel.ApplyTransform(combinedScreenToClip, x + 0.5f, y + 0.5f);
				vertices[ID * 3].x = vertexPos.x;
				vertices[ID * 3].y = vertexPos.y + texelToTexcoordY;
				vertices[ID * 3].z = 0.0f;
				vertices[ID * 3 + 1].x = vertexPos.x + texelToTexcoordX;
				vertices[ID * 3 + 1].y = vertexPos.y - texelToTexcoordY;
				vertices[ID * 3 + 1].z = 0.0f;
				vertices[ID * 3 + 2].x = vertexPos.x - texelToTexcoordX;
				vertices[ID * 3 + 2].y = vertexPos.y - texelToTexcoordY;
				vertices[ID * 3 + 2].z = 0.0f;
				// All three vertices carry the same UV1, so the shader reads the ID's own pixel
				// wherever the triangle is sampled.
				texcoordNull[ID * 3] = _visibilityIdTexcoord[ID];
				texcoordNull[ID * 3 + 1] = _visibilityIdTexcoord[ID];
				texcoordNull[ID * 3 + 2] = _visibilityIdTexcoord[ID];
				triangles[ID * 3] = ID * 3;
				triangles[ID * 3 + 1] = ID * 3 + 1;
				triangles[ID * 3 + 2] = ID * 3 + 2;
			}
		}
		_mesh.SetPersistentVertices(vertices);
		_mesh.SetPersistentUv0(_texcoord, false);
		_mesh.SetPersistentUv1(texcoordNull);
		_mesh.SetPersistentTriangles(triangles);
		
		_material = new Material(Shader.Find("Postprocess/VisibilityChecker"));
	}
	
	public void Destroy ()
	{
		_mesh.DestroyImmediate();
		_mesh = null;
		Object.DestroyImmediate(_material);
	}
	
	public static int AllocateVisibilityID ()
	{
		// Returns the lowest free slot, and the 512 slots do not depend on width*height. When
		// every slot is taken it logs an error and returns -1.
		for (int id = 0; id < _visibilityIdAllocationMap.Length; id++)
		{
			if (_visibilityIdAllocationMap[id] == false)
			{
				_visibilityIdAllocationMap[id] = true;
				return id;
			}
		}	
		Debug.LogError("Lens flares visibilityID limit exceeded");
		return -1;
	}

	public static void FreeVisibilityID (ref int visID)
	{
		// Out-of-range IDs are ignored. The caller's variable is still set to -1, so freeing the
		// same variable twice does nothing.
		if ( visID >= 0 && visID < _visibilityIdAllocationMap.Length )
			_visibilityIdAllocationMap[visID] = false;
		visID = -1;
	}
		
	public void RequestVisibilityCheck (Vector2 screenPoint, int visID)
	{
		_texcoord[visID * 3] = screenPoint;
		_texcoord[visID * 3 + 1] = screenPoint;	
		_texcoord[visID * 3 + 2] = screenPoint;	
	}

	public void UpdateTexture (Texture  sceneTexture, Texture previousVisTexture)
	{
		// The texture and texel size are rebound only when the scene texture changes, but they are
		// rebound every call outside play mode.
		if (_prevSceneTexture != sceneTexture || !Application.isPlaying)
		{
			_material.SetVector("_TexelToTexcoord", PixelToPixel.TexelToTexcoord(sceneTexture.width, sceneTexture.height));
			_material.mainTexture = sceneTexture;
			_prevSceneTexture = sceneTexture;
		}

		var visibilityMarkerAmp = PostProcessor.instance.CommonData.visibilityMarkerAmp;
		var visibilityMarkerBeginThreshold = PostProcessor.instance.CommonData.visibilityMarkerBeginThreshold;
		var visibilityMarkerEndThreshold = PostProcessor.instance.CommonData.visibilityMarkerEndThreshold;
		
		// The filter constant is 0 while paused and 1 in edit mode. For example, deltaTime 0.02,
		// filter time 0.1 and timeScale 1 give 0.2.
		var filterConst = Application.isPlaying ? (Time.timeScale > 0.0f ? (Time.deltaTime / (PostProcessor.instance.CommonData.visibilityCheckerFilterTime * Time.timeScale)) : 0.0f) : 1.0f;
		// With begin 0.5, end 0.1 and amp 1, the vector is (0.625, -0.25, filterConst, 1).
		_material.SetVector(ShaderPropertyIds.inst.VisibilityPassConst, new Vector4 (1.0f / (4.0f * visibilityMarkerAmp * (visibilityMarkerBeginThreshold - visibilityMarkerEndThreshold)),
		                                        -visibilityMarkerEndThreshold / (visibilityMarkerBeginThreshold - visibilityMarkerEndThreshold), filterConst, visibilityMarkerAmp));

		_material.SetTexture(_propertyID_prevVisibilityTex, previousVisTexture);
		_material.SetPass(0);
		_mesh.SetDynamicUv0(_texcoord);
		Graphics.DrawMeshNow(_mesh.current, Matrix4x4.identity);
		_mesh.Swap();
		
		// Only points requested again before the next call get tested. Stub entries stay at
		// (-2,-2).
		for (int i = 0; i < _texcoord.Length; i++)
			_texcoord[i] = _texcoordStub;
	}

	int _visibilityIdMaxCount;
	Material _material;
	DynamicMesh _mesh;
	Vector2 _texcoordStub = new Vector2(-2.0f, -2.0f);
	Vector2[] _texcoord;
	Vector2[] _visibilityIdTexcoord;
	static bool[] _visibilityIdAllocationMap = new bool[512];
	Texture _prevSceneTexture;			
	int _propertyID_prevVisibilityTex;
};
