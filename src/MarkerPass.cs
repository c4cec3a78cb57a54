/*
 * Draws a small patterned square at each requested screen point into the scene camera's rendering.
 * Init builds the pattern texture, material and a mesh of preallocated quads;
 * RequestVisibilityCheck fills the next free quad in pixel coordinates, and RenderVisibilityMeshes
 * uploads the quads, queues one draw and empties the batch. Destroy frees the mesh, material and
 * texture.
 */
using UnityEngine;


public class MarkerPass
{
	public MarkerPass()
	{
	}

	public void Init(int visIdMaxCount, int width, int height)
	{
		_texture				= new Texture2D(width, height, TextureFormat.ARGB32, false);
		_texture.filterMode		= FilterMode.Point;

		// setup pattern

		var colors = new Color[width * height];

		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				var hx = x / 2;
				var hy = y / 2;

				// For an 8-pixel pattern, hy 0 and 3 are rows 0-1 and 6-7, which stay fully
				// transparent; middle rows get a per-pixel checkerboard in red and complementary
				// 2x2-block checkerboards in green and blue.
				if ((hy == 0) || (hy == 3))
				{
					colors[y * width + x] = new Color32(0, 0, 0, 0);
				}
				else
				{
					byte a = (byte)(((x + y) % 2) != 0 ? 0 : 255);
					byte b = (byte)(((hx + hy) % 2) != 0 ? 0 : 255);
					byte c = (byte)(((hx + hy) % 2) != 1 ? 0 : 255);

					colors[y * width + x] = new Color32(a, b, c, 255);
				}
			}
		}

		_texture.SetPixels(colors);
		// Apply with makeNoLongerReadable true uploads the pixels and frees the CPU copy, so the
		// texture cannot be edited later.
		_texture.Apply(false, true);

		_material = new Material(Shader.Find("Postprocess/VisibilityMarker"));

		UpdatePersistentMaterialData();

		// construct mesh

		_mesh = new DynamicMesh("MarkerPass");

		_vertices = new Vector3[visIdMaxCount * 4];

		var texcoords	= new Vector2[visIdMaxCount * 4];
		var indices		= new int[visIdMaxCount * 6];

		for (int i = 0; i < visIdMaxCount; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				// Unused quads have all four corners at zero, so they collapse to a point and
				// produce no pixels.
				_vertices[i * 4 + j] = _stubVertex;
			}

			texcoords[i * 4]		= Vector2.zero;
			texcoords[i * 4 + 1]	= Vector2.right;
			texcoords[i * 4 + 2]	= Vector2.one;
			texcoords[i * 4 + 3]	= Vector2.up;

			indices[i * 6]		= i * 4;
			indices[i * 6 + 1]	= i * 4 + 1;
			indices[i * 6 + 2]	= i * 4 + 2;
			
			indices[i * 6 + 3]	= i * 4;
			indices[i * 6 + 4]	= i * 4 + 2;
			indices[i * 6 + 5]	= i * 4 + 3;
		}

		_mesh.SetPersistentVertices(_vertices);
		_mesh.SetPersistentUv0(texcoords, false);
		_mesh.SetPersistentTriangles(indices);
	}

	public void Destroy()
	{
		_mesh.DestroyImmediate();
		_mesh = null;

		Material.DestroyImmediate(_material);
		Texture.DestroyImmediate(_texture);
	}

	private void UpdatePersistentMaterialData()
	{
		// zTransform depends only on the graphics API; it is set in Init and re-set only in edit
		// mode.
		if (GpuInfo.isMetalApi)
			_material.SetVector("zTransform", new Vector4(0.5f, 0.5f));
		else
			_material.SetVector("zTransform", new Vector4(1f, 0f));

		_material.mainTexture = _texture;
	}

	public void RequestVisibilityCheck(ref Vector3 screenPoint)
	{
		// Corners lie 4 pixels either side of the point at its depth; the index is unchecked, so
		// requests per render must stay at or below visIdMaxCount.
		_vertices[_visibilityCheckCount * 4].x = screenPoint.x - GpuVisibilityChecker.PatternTextureSizeHalf;
		_vertices[_visibilityCheckCount * 4].y = screenPoint.y - GpuVisibilityChecker.PatternTextureSizeHalf;
		_vertices[_visibilityCheckCount * 4].z = screenPoint.z;
		_vertices[_visibilityCheckCount * 4 + 1].x = screenPoint.x + GpuVisibilityChecker.PatternTextureSizeHalf;
		_vertices[_visibilityCheckCount * 4 + 1].y = screenPoint.y - GpuVisibilityChecker.PatternTextureSizeHalf;
		_vertices[_visibilityCheckCount * 4 + 1].z = screenPoint.z;
		_vertices[_visibilityCheckCount * 4 + 2].x = screenPoint.x + GpuVisibilityChecker.PatternTextureSizeHalf;
		_vertices[_visibilityCheckCount * 4 + 2].y = screenPoint.y + GpuVisibilityChecker.PatternTextureSizeHalf;
		_vertices[_visibilityCheckCount * 4 + 2].z = screenPoint.z;
		_vertices[_visibilityCheckCount * 4 + 3].x = screenPoint.x - GpuVisibilityChecker.PatternTextureSizeHalf;
		_vertices[_visibilityCheckCount * 4 + 3].y = screenPoint.y + GpuVisibilityChecker.PatternTextureSizeHalf;
		_vertices[_visibilityCheckCount * 4 + 3].z = screenPoint.z;

		++_visibilityCheckCount;
	}

	public void RenderVisibilityMeshes(Texture sceneTexture, Camera sceneCamera)
	{
		// The pixel-to-clip transform is recomputed only when a different scene texture arrives,
		// or on every call in edit mode.
		if (_prevSceneTexture != sceneTexture || !Application.isPlaying)
		{
			_material.SetVector("vtxTransform", PixelToPixel.PixelToClipSpace(sceneTexture.width, sceneTexture.height));

			_prevSceneTexture = sceneTexture;
		}

		if (!Application.isPlaying) // support edit mode changes
			UpdatePersistentMaterialData();

		float amp = PostProcessor.instance.CommonData.visibilityMarkerAmp;
		_material.SetColor(ShaderPropertyIds.inst.MarkerAmp, new Color(amp, amp, amp, 1f));

		_mesh.SetDynamicVertices(_vertices);
		// Graphics.DrawMesh queues the mesh for sceneCamera's next render rather than drawing now.
		Graphics.DrawMesh(_mesh.current, Matrix4x4.identity, _material, 0, sceneCamera);

		_mesh.Swap();

		// Resetting only this frame's quads suffices because later ones still hold the stub.
		for (int i = 0; i < _visibilityCheckCount; i++)
		{
			_vertices[i * 4]		= _stubVertex;
			_vertices[i * 4 + 1]	= _stubVertex;
			_vertices[i * 4 + 2]	= _stubVertex;
			_vertices[i * 4 + 3]	= _stubVertex;
		}

		_visibilityCheckCount = 0;
	}

	// VARIABLES

	private Texture2D	_texture;
	private Material 	_material;
	private DynamicMesh	_mesh;
	private Vector3[]	_vertices;
	private int			_visibilityCheckCount;
	private Texture		_prevSceneTexture;

	private Vector3		_stubVertex = Vector3.zero;
}
