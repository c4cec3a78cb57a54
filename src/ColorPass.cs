/*
 * Renders one tiny triangle per texel of a small grid into the currently bound render target,
 * giving each texel a color and a texcoord at which the shader samples a visibility texture. Init
 * builds the geometry once; SetVisibilityId and SetColors then rewrite per-texel texcoords and
 * colors; UpdateTexture binds the texture, draws at once and swaps the DynamicMesh. Destroy
 * releases the mesh and material.
 */
using UnityEngine;


public class ColorPass
{
	public ColorPass()
	{
	}

	public bool isInited
	{
		get { return _mesh.current != null; }
	}

	public void Init(int width, int height, int parentWidth, int parentHeight)
	{
		_propertyID_MainTex				= Shader.PropertyToID("_MainTex");

		_material						= new Material(Shader.Find("Postprocess/ColorUpdater"));

		// setup transforms

		Vector4 parentClipCropping;
		parentClipCropping.x = 1f;
		parentClipCropping.y = 1f;
		// Shifts every texel right by parentWidth - width pixels so the grid sits at the right
		// edge of the parent; with width 4 and parentWidth 36 the offset is 32, and texel x = 0
		// maps to texcoord (0.5 + 32) / 36.
		parentClipCropping.z = parentWidth - width; // this radius is to offset cropping
		parentClipCropping.w = 0f;

		_texelToTexcoord	= PixelToPixel.CombineTransforms(parentClipCropping, PixelToPixel.TexelToTexcoord(parentWidth, parentHeight));
		_pixelToClipSpace	= PixelToPixel.CombineTransforms(parentClipCropping, PixelToPixel.PixelToClipSpace(parentWidth, parentHeight));

		// create texcoords

		_colorSampleTexcoord = new Vector2[width * height];

		for (int y = 0; y < height; y++)
			for (int x = 0; x < width; x++)
				_colorSampleTexcoord[y * width + x] = PixelToPixel.ApplyTransform(_texelToTexcoord, x + 0.5f, y + 0.5f);

		// create mesh

		_mesh = new DynamicMesh("ColorPass");

		int count	= width * height * 3;
		// Clip space spans 2 units over parentWidth pixels, so 0.5 / parentWidth is a quarter
		// pixel; each triangle below contains its texel center and stays inside that pixel, so it
		// shades only its own texel.
		float offset_x = 0.5f / (float)parentWidth;
		float offset_y = 0.5f / (float)parentHeight;

		var indices		= new int[count];
		var vertices	= new Vector3[count];
		_texcoord		= new Vector2[count];
		_colors			= new Color32[count];

		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				var index = y * width + x;

				indices[index * 3 + 0] = index * 3 + 0;
				indices[index * 3 + 1] = index * 3 + 1;
				indices[index * 3 + 2] = index * 3 + 2;

				var v = PixelToPixel.ApplyTransform(_pixelToClipSpace, x + 0.5f, y + 0.5f);

				vertices[index * 3 + 0].x = v.x;
				vertices[index * 3 + 0].y = v.y + offset_y;
				vertices[index * 3 + 0].z = 0f;
				vertices[index * 3 + 1].x = v.x + offset_x;
				vertices[index * 3 + 1].y = v.y - offset_y;
				vertices[index * 3 + 1].z = 0f;
				vertices[index * 3 + 2].x = v.x - offset_x;
				vertices[index * 3 + 2].y = v.y - offset_y;
				vertices[index * 3 + 2].z = 0f;

				// Until SetVisibilityId and SetColors are called, every triangle samples texcoord
				// zero and is black.
				_texcoord[index * 3 + 0] = _stubTexcoord;
				_texcoord[index * 3 + 1] = _stubTexcoord;
				_texcoord[index * 3 + 2] = _stubTexcoord;

				_colors[index * 3 + 0] = _stubColor;
				_colors[index * 3 + 1] = _stubColor;
				_colors[index * 3 + 2] = _stubColor;
			}
		}

		_mesh.SetPersistentVertices(vertices);
		_mesh.SetPersistentUv0(_texcoord, false);
		_mesh.SetPersistentColors(_colors);
		_mesh.SetPersistentTriangles(indices);

		_texcoordSize	= 0;
		_colorsSize		= 0;
	}

	public void Destroy()
	{
		_mesh.DestroyImmediate();
		_mesh = null;

		Material.DestroyImmediate(_material);
	}

	public Vector2 GetTexcoord(int index)
	{
		return _colorSampleTexcoord[index];
	}

	public void SetVisibilityId(int[] visId, Vector2[] lut)
	{
		for (int i = 0; i < visId.Length; i++)
		{
			var tc = lut[visId[i]];

			_texcoord[i * 3 + 0] = tc;
			_texcoord[i * 3 + 1] = tc;
			_texcoord[i * 3 + 2] = tc;
		}

		// Entries written by a longer previous call are reset to the stub; with 10 ids before and
		// 6 now, entries 18..29 are cleared. visId may hold at most width * height ids, each a
		// valid index into lut.
		for (int i = visId.Length * 3; i < _texcoordSize; i++)
			_texcoord[i] = _stubTexcoord;

		_texcoordSize = visId.Length * 3;

		_mesh.SetPersistentUv0(_texcoord, true);
	}

	public void SetColors(Color32[] vertexColor)
	{
		for (int i = 0; i < vertexColor.Length; i++)
		{
			_colors[i * 3 + 0] = vertexColor[i];
			_colors[i * 3 + 1] = vertexColor[i];
			_colors[i * 3 + 2] = vertexColor[i];
		}

		for (int i = vertexColor.Length * 3; i < _colorsSize; i++)
			_colors[i] = _stubColor;

		_colorsSize = vertexColor.Length * 3;

		_mesh.SetDynamicColors(_colors);
	}

	public void UpdateTexture(Texture visibilityMap)
	{
		_material.SetTexture(_propertyID_MainTex, visibilityMap);
		_material.SetPass(0);

		// DrawMeshNow draws into the active render target immediately, so the caller must bind the
		// target first.
		Graphics.DrawMeshNow(_mesh.current, Matrix4x4.identity);

		_mesh.Swap();
	}

	private DynamicMesh			_mesh;
	private Material			_material;
	private Vector4				_texelToTexcoord;
	private Vector4				_pixelToClipSpace;
	private Vector2[]			_colorSampleTexcoord;

	private Vector2[]			_texcoord;
	private int					_texcoordSize;

	private Color32[]			_colors;
	private int					_colorsSize;

	private Color32				_stubColor		= Color.black;
	private Vector2				_stubTexcoord	= Vector2.zero;

	private int					_propertyID_MainTex;
}
