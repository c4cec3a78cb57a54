using UnityEngine;

/// <summary>
/// Draws a car's static paint map: for each paint setup its fill mesh with the clear coat's colours
/// and maps, over the aerography layer. The drawing material is shared by all cars until Clear.
/// </summary>
[ExecuteInEditMode]
public class CarStaticPaintMap : MonoBehaviour
{
	/// <summary>
	/// One painted surface: its clear coat data, the mesh that fills its part of the map, and the
	/// car material it belongs to.
	/// </summary>
	public class SetupData
	{
		public ClearCoatSetupData data;
		public Mesh fillMesh;
		public Material material;
	}

	private static Material _fillMaterial;

	[SerializeField]
	private CarVisualSettings _settings;

	public CarVisualSettings Settings
	{
		get { return _settings; }
		set { _settings = value; }
	}

	public void applyForAllParts(RenderTexture paintMap, SetupData[] setupDataArray, RenderTexture aerographyLayer)
	{
		if (_fillMaterial == null)
		{
			_fillMaterial = new Material(Shader.Find("PaintMap/GeneratePaintMapStatic"));
		}
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = paintMap;
		GL.Clear(true, true, Color.clear);
		_fillMaterial.SetTexture("_AerographyLayer", aerographyLayer);
		foreach (SetupData setup in setupDataArray)
		{
			ClearCoatSetupData data = setup.data;
			_fillMaterial.SetVector("_FresnelConstants", data.fresnelConstants);
			_fillMaterial.SetFloat("_Shininess1", data.shininess1);
			_fillMaterial.SetColor("_SpecularColor1", data.specularColor1);
			_fillMaterial.SetFloat("_Shininess2", data.shininess2);
			for (int i = 0; data.diffuseColor != null && i < data.diffuseColor.Length; i++)
			{
				_fillMaterial.SetColor("_DiffuseColor" + i, data.diffuseColor[i]);
				_fillMaterial.SetColor("_SpecularColor2" + i, data.specularColor2[i]);
			}
			_fillMaterial.SetTexture("_DiffuseMap", data.diffuseMap);
			_fillMaterial.SetTexture("_SpecularMap", data.specularMap);
			_fillMaterial.SetFloat("_DiffSpecTileCount", data.diffSpecTileCount);
			if (setup.fillMesh != null && _fillMaterial.SetPass(0))
			{
				Graphics.DrawMeshNow(setup.fillMesh, Matrix4x4.identity);
			}
		}
		RenderTexture.active = previous;
	}

	/// <summary>
	/// Drops the shared drawing material, as a new scene loads.
	/// </summary>
	public static void Clear()
	{
		if (_fillMaterial != null)
		{
			DestroyImmediate(_fillMaterial);
			_fillMaterial = null;
		}
	}
}
