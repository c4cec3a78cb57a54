/*
 * Scene component that pushes lighting, fog, reflection and road-specular values into
 * RenderSettings and global shader properties, and registers itself as the static instance. Init
 * sets up the cubemap generators, then lighting, fog and the sun-path cubemap, and then registers.
 * It runs from Awake, from OnEnable when in edit mode or not yet registered, and every edit-mode
 * Update, so inspector changes show at once. OnEnable loads three detail levels of the reflection
 * cubemap, which OnDisable unloads. The diffuse and road-specular cubemaps it generates are
 * destroyed and rebuilt on each Init and destroyed in OnDestroy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LocationRenderSettings : MonoBehaviour
{
	// Cubemaps
	private Cubemap[] _reflectionCubeMap = new Cubemap[ReflectionTypeHelper.Count];
	public Texture2D[] ReflectionMapTunnel = new Texture2D[ReflectionTypeHelper.Count];
	
	// Reflection settings.
	public float AxisScale = 1.0f;
	public float AxisReflectionScale = 1.0f;
	public float AngleReflectionScale = 0.25f;

	// Fog settings.
	public bool fogEnabled;
	public Color fogColor;
	public float fogDensity;
	public float linearFogStart;
	public float linearFogEnd;

	// Base lighting settings.
	public Light LightSource1;
	public Light LightSource2;
	public Light LightSource3;
	public Cubemap DiffuseCubeMap;
	public Light SunPathLightSource;
	public Cubemap RoadSpecularCubemap;
	public bool useShopCubemap;
	public bool useGarageCubemap;
	public bool useWWCubemap;
	public bool useWWSimpleCubemap;
	public bool useMapScreenCubemap;
	public Color Ambient = new Color(0f, 0f, 0f, 0f);
	public float RoadShininess = 47.0f;
	public float RoadSpecularIntensityMin = -0.3f;
	public float RoadSpecularIntensityMax = 2.0f;
	public float RoadSpecularCubemapCompressionFactor = 2.0f;
	/// <summary>
	/// When set, OnEnable adds a StaticSceneHelper to each camera that lacks one.
	/// </summary>
	[HideInInspector]
	public bool _optimized = false;
	
	/// <summary>
	/// Set at the end of every Init, so the last component to initialise wins; cleared in OnDestroy
	/// only if it still points here.
	/// </summary>
	private static LocationRenderSettings mInstance = null;
	public static LocationRenderSettings instance
	{
		get
		{
			return mInstance;
		}
	}

	public Cubemap[] ReflectionMapCube
	{
		get
		{
			return _reflectionCubeMap;
		}
	}

	private void Awake()
	{
		Init();
	}

	private void OnDestroy()
	{
		if (RoadSpecularCubemap != null)
			DestroyImmediate(RoadSpecularCubemap);

		if (DiffuseCubeMap != null)
			DestroyImmediate(DiffuseCubeMap);

		if (mInstance == this)
			mInstance = null;
	}

	private void OnEnable()
	{
		InitReflectionCubemap();

		// In play mode Awake has usually already run Init and registered this component, so it is
		// skipped then; in edit mode it always runs again.
		if (!Application.isPlaying || mInstance != this)
		{
			Init();
		}
		if (_optimized)
		{
			foreach (Camera c in Camera.allCameras)
			{
				if (c.gameObject.GetComponent<StaticSceneHelper>() == null)
				{
					c.gameObject.AddComponent<StaticSceneHelper>();
				}
			}
		}
	}

	private void SafeUnloadCubemap(ReflectionType rType)
	{
		// LoadCubemap yields null when the resource is missing or is not a Cubemap, because of the
		// "as" cast.
		if(_reflectionCubeMap[(int)rType] != null)
		{
			Resources.UnloadAsset(_reflectionCubeMap[(int)rType]);
		}
	}

	private void OnDisable()
	{
		SafeUnloadCubemap(ReflectionType.HighDetail);
		SafeUnloadCubemap(ReflectionType.MediumDetail);
		SafeUnloadCubemap(ReflectionType.LowDetail);
	}

	private void Update()
	{
		if (!Application.isPlaying)
		{
			Init();
		}

		UpdateFog();
	}

	public void Init()
	{
		// forceUpdate is true only outside play mode.
		InitCubemapGenerators( !Application.isPlaying );
		// The generators are configured first so that InitLighting's
		// DiffuseCubemapGenerator.generate uses the current size and this component.
		InitReflection();
		InitLighting();
		InitFog();
		InitSunPath();

		mInstance = this;
	}

	private Cubemap LoadCubemap(string path)
	{
		return ResourcesLoader.Load(path) as Cubemap;
	}

	private void InitReflectionCubemap()
	{
		// The flags are checked in order and the first true one wins. Example: useShopCubemap
		// loads "EnvironmentMaps/ShopEmap", then "..._medium" and "..._low".
		string path = "EnvironmentMaps/SunnyTownEmap";

		if (useShopCubemap)
		{
			path = "EnvironmentMaps/ShopEmap";
		}
		else if (useGarageCubemap)
		{
			path = "EnvironmentMaps/GarageEmap";
		}
		else if (useWWCubemap)
		{
			path = "EnvironmentMaps/wwEmap";
		}
		else if (useWWSimpleCubemap)
		{
			path = "EnvironmentMaps/ww_simple_Emap";
		}
		else if (useMapScreenCubemap)
		{
			path = "EnvironmentMaps/MapScreenEmap";
		}

		_reflectionCubeMap[(int)ReflectionType.HighDetail] = LoadCubemap(path);
		_reflectionCubeMap[(int)ReflectionType.MediumDetail] = LoadCubemap(path + "_medium");
		_reflectionCubeMap[(int)ReflectionType.LowDetail] = LoadCubemap(path + "_low");
	}

	public static Color GetLightColor(Light lightSource)
	{
		// Only directional lights count; a null or non-directional slot gives black and, in
		// GetLightDirection, a zero direction, so the light adds nothing.
		if (lightSource != null && lightSource.type == LightType.Directional)
			return lightSource.color * lightSource.intensity;
		else
			return Color.black;
	}

	public static Vector3 GetLightDirection(Light lightSource)
	{
		if (lightSource != null && lightSource.type == LightType.Directional)
			return -lightSource.transform.forward;
		else
			return Vector4.zero;
	}

	public static void UpdateViewProjection(Camera camera, bool revertY)
	{
		Matrix4x4 VP = camera.projectionMatrix * camera.worldToCameraMatrix;

		Shader.SetGlobalVector("global_VP_row0", VP.GetRow(0));
		// Row 1 is negated only when revertY is true and the platform is the Windows editor or the
		// API is Metal.
		if ((Application.platform != RuntimePlatform.WindowsEditor &&
			GpuInfo.isMetalApi == false) ||
			revertY == false)
		{
			Shader.SetGlobalVector("global_VP_row1", VP.GetRow(1));
		}
		else
		{
			Shader.SetGlobalVector("global_VP_row1", -VP.GetRow(1));
		}
		// Averaging rows 2 and 3 gives clip z' = (z+w)/2, so NDC depth becomes (z/w+1)/2: -1 maps
		// to 0 and 1 maps to 1.
		Shader.SetGlobalVector("global_VP_row2", (VP.GetRow(2) + VP.GetRow(3)) / 2.0f);
 		Shader.SetGlobalVector("global_VP_row3", VP.GetRow(3));
	}

	private static Matrix4x4 GetWorldToCubemap(Vector3 lightDirection, float compressionFactor)
	{
		// The pole mirrors the light in x and z. cpA is perpendicular to both, cpB is
		// perpendicular to cpA and the pole, and rows 0 and 2 are their diagonals scaled by
		// compressionFactor. A zero direction, which is what a missing directional light gives,
		// makes all three rows zero.
		Vector3 pole = new Vector3(-lightDirection.x,
								   lightDirection.y,
								   -lightDirection.z);

		Vector3 cpA = Vector3.Cross(pole, lightDirection).normalized;
		Vector3 cpB = Vector3.Cross(cpA, pole);

		Vector3 scaleA = (cpA + cpB).normalized * compressionFactor;
		Vector3 scaleB = (cpA - cpB).normalized * compressionFactor;

		Matrix4x4 S = Matrix4x4.identity;
		S.SetRow(0, scaleA);
		S.SetRow(1, pole);
		S.SetRow(2, scaleB);
		
		return S;
	}

	private void InitFog()
	{
		RenderSettings.fog = fogEnabled;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogStartDistance = linearFogStart;
		RenderSettings.fogEndDistance = linearFogEnd;
		
		if (fogEnabled)
		{
			// The fog factor is z*(-1/(end-start)) + end/(end-start) = (end-z)/(end-start). With
			// start 10 and end 110 it is 1 at z=10 and 0 at z=110. Equal start and end divide by
			// zero.
			Shader.SetGlobalVector("global_unity_FogParams", new Vector4(0.0f,
				0.0f,
				-1f / (linearFogEnd - linearFogStart),
				linearFogEnd / (linearFogEnd - linearFogStart)));
			Shader.SetGlobalColor("global_unity_FogColor", RenderSettings.fogColor);
		}
		else
		{
			Shader.SetGlobalVector("global_unity_FogParams", Vector4.zero);
			Shader.SetGlobalColor("global_unity_FogColor", Color.black);
		}
	}

	private void InitReflection()
	{
	}

	private void InitLighting()
	{
		SetupLightSource(LightSource1, 1);
		SetupLightSource(LightSource2, 2);
		SetupLightSource(LightSource3, 3);

		Shader.SetGlobalColor("global_Ambient", Ambient);
	
		// With a size of 0, the existing DiffuseCubeMap and the global texture are left as they
		// were.
		if(QualityManager.diffuseCubemapSize > 0)
		{
			if (DiffuseCubeMap != null)
				DestroyImmediate(DiffuseCubeMap);

			DiffuseCubeMap = DiffuseCubemapGenerator.generate(Color.white * 0.5f);

			Shader.SetGlobalTexture("global_DiffuseCubemap", DiffuseCubeMap);
		}
	}

	private void InitCubemapGenerators(bool forceUpdate = false)
	{
		DiffuseCubemapGenerator.setCubemapSize(QualityManager.diffuseCubemapSize);
		DiffuseCubemapGenerator.setRenderSettings(this);

		SpecularCubemapGenerator.SetCubemapSize(QualityManager.specularCubemapSize);
		SpecularCubemapGenerator.SetRenderSettings(this, forceUpdate);
	}

	/// <summary>
	/// Fills each cubemap texel with a Blinn-Phong highlight of the sun. The basis comes from
	/// GetWorldToCubemap with factor 1, and x and z of each lookup direction are divided by
	/// compressionFactor.
	/// </summary>
	class SunPathGenerator : CubemapFiller.IFiller<Color>
	{
		private const int CubeMapSize = 32;
		private readonly Color Black = new Color(0.0f, 0.0f, 0.0f, 1.0f);

		private Vector3 V;
		private Vector3 L;
		private Vector3 N;
		private Color lightColor;
		private float shininess;
		private Matrix4x4 worldToCubemap;
		private float decompressionFactor;
		private float threshold;

		private SunPathGenerator(Vector3 lightDirection, Color lightColor,
								 float shininess, float compressionFactor)
		{
			this.lightColor = lightColor;
			this.shininess = shininess;

			worldToCubemap = LocationRenderSettings.GetWorldToCubemap(lightDirection, 1.0f);
			decompressionFactor = 1.0f / compressionFactor;

			L = worldToCubemap.MultiplyVector(lightDirection).normalized;
			N = worldToCubemap.MultiplyVector(Vector3.up);

			// Below this value f^shininess would be under 1/255, which is zero in an 8-bit
			// channel. With shininess 47 the threshold is about 0.889.
			threshold = Mathf.Pow(0.003921569f, 1.0f / shininess);
		}

		Color CubemapFiller.IFiller<Color>.getColor(Vector3 direction)
		{
			V.x = direction.x * decompressionFactor;
			V.y = direction.y;
			V.z = direction.z * decompressionFactor;
			// Half vector between view and light; f is its dot product with the cubemap-space up
			// vector N.
			Vector3 H = (V.normalized + L).normalized;
			float f = N.x * H.x + N.y * H.y + N.z * H.z;
			if (f <= threshold)
				return Black;
			else
				return lightColor * Mathf.Pow(f, shininess);
		}

		public static Cubemap Generate(Vector3 lightDirection, Color lightColor,
									   float shininess, float compressionFactor)
		{
			// 32x32 with mipmaps. Apply(true, true) then rebuilds the mips and drops the CPU copy,
			// so the pixels cannot be read back.
			Cubemap result = new Cubemap(CubeMapSize, TextureFormat.ARGB32, true);
			result.name = "RoadSpecular." + result.width;
			result.filterMode = FilterMode.Bilinear;

			CubemapStorage<Color> buf = new CubemapStorage<Color>(result.width);
			CubemapFiller.fillCubemap(buf, new SunPathGenerator(lightDirection, lightColor,
																shininess, compressionFactor));

			Color[] pixels;
			// Face index i is cast directly to CubemapFace, so buffer faces must follow that
			// enum's order.
			for (int i = 0; i < 6; i++)
			{
				pixels = buf.getFace(i);
				result.SetPixels(pixels, (CubemapFace)i);
			}
			result.Apply(true, true);
			return result;
		}
	}

	void SetupLightSource(Light lightSource, int index)
	{
		// Index 2, for example, writes global_LightDirection2 and global_LightColor2.
		Shader.SetGlobalVector("global_LightDirection" + index, GetLightDirection(lightSource));
		Shader.SetGlobalColor("global_LightColor" + index, GetLightColor(lightSource));
	}

	private void InitSunPath()
	{
		Vector3 lightDirection = GetLightDirection(SunPathLightSource);
		Color lightColor = GetLightColor(SunPathLightSource);

		Matrix4x4 world2cube = GetWorldToCubemap(lightDirection,
												 RoadSpecularCubemapCompressionFactor);
		
		float specularRange = RoadSpecularIntensityMax - RoadSpecularIntensityMin;
		// Example with the defaults min -0.3 and max 2.0: the range is 2.3, giving (0.69, 1.334,
		// 0.276, -0.15).
		Vector4 constFactor = new Vector4(0.3f * specularRange,
										0.58f * specularRange,
										0.12f * specularRange,
										0.5f * RoadSpecularIntensityMin);
		
		if (RoadSpecularCubemap != null)
			DestroyImmediate(RoadSpecularCubemap);

		RoadSpecularCubemap = SunPathGenerator.Generate(lightDirection, lightColor,
														RoadShininess, RoadSpecularCubemapCompressionFactor);
	
		Shader.SetGlobalMatrix("global_World2SunPathMap", world2cube);
		Shader.SetGlobalVector("global_RoadSpecularIntensityConst", constFactor);
		Shader.SetGlobalTexture("global_RoadSpecularCubemap", RoadSpecularCubemap);
	}

	/// <summary>
	/// Writes different shader globals than InitFog, reading fog state from RenderSettings but the
	/// colour from fogColor. With fog on the factor is 1 - z/end: with end 200 it is 0.5 at z=100,
	/// and z carries end times fogColor.a.
	/// </summary>
	private void UpdateFog()
	{
		Vector4 fogParams = Vector4.zero;
		if (RenderSettings.fog)
		{
			float invFogRange = 1.0f / RenderSettings.fogEndDistance;
			fogParams.x = -invFogRange;
			fogParams.y = invFogRange * RenderSettings.fogEndDistance;
			fogParams.z = RenderSettings.fogEndDistance * fogColor.a; // intensity
		}
		else
		{
			// make fog so far away it won't be rendered
			fogParams.x = 0;
			fogParams.y = 1;
		}

		Shader.SetGlobalColor(ShaderPropertyIds.inst.global_FogColor, fogColor);
		Shader.SetGlobalVector(ShaderPropertyIds.inst.global_FogParams, fogParams);
	}
}
