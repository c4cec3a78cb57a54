/*
 * Produces car preview images of rendWidth by rendHeight and hands them to callers.
 * GetThumbnailForCar queues a request and starts LoadTexture. LoadTexture looks in Resources, then
 * for a PNG under the persistent data path, and only then renders the car and reads the written
 * PNG back. OnTexLoaded delivers the result at frame end to the matching queued callback. Every
 * render ends in the five-argument RenderCar, which spawns the garage prefab, paints it, renders
 * it into a supersampled canvas, halves it down and reads the pixels into a Texture2D. The static
 * inRendering flag makes LoadTexture wait while a render runs, and ownsRender lets OnLevelUnload
 * undo a render that was cut off.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CarVisual;

public class CarThumbnails : MonoBehaviour
{
	/// <summary>
	/// Receives the loaded texture, or null when even a fresh render left no PNG at the expected
	/// path.
	/// </summary>
	public delegate void OnIconLoad(Texture tex);

	public static readonly string RESOURCE_THUMBNAILS_PATH = "CarThumbnails";
	public static readonly string RESOURCE_THUMBNAILS_PATH_FULL = "Assets/Textures/Resources/" + RESOURCE_THUMBNAILS_PATH;
	public static readonly string CAR_THUMBNAILS_CACHE = "Assets/Textures/CarThumbnailsCache/";

	public Transform rendPosition;
	public Camera rendCamera;
	public WheelRotation wheelRotation;

	private List<LoadData> iconRequests = new List<LoadData>();
	private RenderTexture _canvas;
	private bool loadCoroutineRunning;
	private bool ownsRender;
	private GameObject renderingCar;
	private bool renderFlaresEnabled;

	/// <summary>
	/// One pending GetThumbnailForCar call; OnTexLoaded matches it by texName alone, so carName and
	/// preset are only carried along.
	/// </summary>
	class LoadData
	{
		public string texName { get; set; }
		public string carName { get; set; }
		public int preset { get; set; }
		public OnIconLoad callback { get; set; }
	}

	public static string APP_THUMBNAILS_PATH
	{
		get { return Application.persistentDataPath; }
	}

	/// <summary>
	/// 512 in normal quality and 256 when QualityManager reports SD; rendHeight halves the same
	/// way, so the shot is always twice as wide as it is high.
	/// </summary>
	private int rendWidth
	{
		get { return 512 / (!QualityManager.instance().IsSD ? 1 : 2); }
	}

	private int rendHeight
	{
		get { return 256 / (!QualityManager.instance().IsSD ? 1 : 2); }
	}

	/// <summary>
	/// Static so that LoadTexture's wait loop serializes renders started from any instance; the
	/// five-argument RenderCar sets and clears it, and OnLevelUnload also clears it.
	/// </summary>
	private static bool inRendering = false;

	/// <summary>
	/// For example "car" with preset 3 gives "car_p3", the key used in Resources, on disk and in
	/// iconRequests.
	/// </summary>
	public static string ToTexName(string carName, int presetId)
	{
		return string.Format("{0}_p{1}", carName, presetId);
	}

	/// <summary>
	/// Callers pass a texture name as carName, so "dir" and "car_p3" give "dir/car_p3.png".
	/// </summary>
	public static string PathToImage(string carName, string directory)
	{
		return string.Format("{0}/{1}.png", directory, carName);
	}

	/// <summary>
	/// The canvas is superSample times the shot size on each side, for example 1024 by 512 with the
	/// defaults in normal quality; superSample must be a power of two for the halving loop in
	/// RenderCar to land exactly on rendWidth (with 3, 1536 goes to 768 and then 384).
	/// </summary>
	void CreateCanvas(int superSample = 2, int msaa = 1)
	{
		_canvas = new RenderTexture(rendWidth * superSample, rendHeight * superSample, 16, RenderTextureFormat.ARGB32);
		_canvas.antiAliasing = msaa;
		_canvas.generateMips = false;
	}

	void ReleaseCanvas()
	{
		Destroy(_canvas);
	}

	/// <summary>
	/// Drops every pending request without calling it back and stops this component's coroutines;
	/// if a render was in progress, destroys its car and re-enables the flare batch it had switched
	/// off.
	/// </summary>
	public void OnLevelUnload()
	{
		iconRequests.Clear();
		StopAllCoroutines();
		if (ownsRender)
		{
			if (renderingCar)
			{
				Destroy(renderingCar);
			}
			renderingCar = null;
			wheelRotation.car = null;
			if (renderFlaresEnabled && ProFlareBatch.Instance)
			{
				ProFlareBatch.Instance.enabled = true;
			}
			renderFlaresEnabled = false;
			ownsRender = false;
			inRendering = false;
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// presetId must match an entry in the car's Presets, since the paint, wheel paint and decal
	/// set ids are read from that entry.
	/// </summary>
	public IEnumerator RenderCar(string carName, string directory, int presetId)
	{
		CarVisualSettings data = CarVisualSettings.LoadSettingsByCarName(carName, true);
		CarVisualPreset preset = data.Presets.Find(a => a.Id == presetId);
		CarPaintDesc paintDesc = data.GetCarPaintById(preset.PaintId);
		WheelPaintDesc wheelPaintDesc = data.GetWheelPaintById(preset.WheelPaintId);
		CarDecalLayers carDecalLayers = data.GetDecalSetById(preset.DecalSetId);
		yield return CoroutineStarter.StartCoroutine(RenderCar(carName, directory, presetId, paintDesc, wheelPaintDesc, carDecalLayers));
	}
	
	/// <summary>
	/// Renders the custom preset into the persistent data path, with a decal set that appends the
	/// custom preset's layers after the car's current DecalSet layers for each of views 0, 1 and 2.
	/// </summary>
	public IEnumerator RenderCustomCar(string carName, CarVisualSettings data)
	{
		string directory = APP_THUMBNAILS_PATH;
		int presetId = Settings.customPresetId;
		CarVisualPreset preset = data.Presets.Find(a => a.Id == presetId);
		CarPaintDesc paintDesc = data.GetCarPaintById(preset.PaintId);
		WheelPaintDesc wheelPaintDesc = data.GetWheelPaintById(preset.WheelPaintId);

		List<CarDecalDesc> left = new List<CarDecalDesc>();
		List<CarDecalDesc> right = new List<CarDecalDesc>();
		List<CarDecalDesc> top = new List<CarDecalDesc>();

		CarDecalLayers decalsForView = CarDecalLayers.Create(0);

		left.AddRange(data.DecalSet.GetLayersForView(0));
		right.AddRange(data.DecalSet.GetLayersForView(2));
		top.AddRange(data.DecalSet.GetLayersForView(1));

		CarDecalLayers customDecalSet = data.DecalSets.Find(p => p.Id == Settings.customPresetId);
		if (customDecalSet != null)
		{
			left.AddRange(customDecalSet.GetLayersForView(0));
			right.AddRange(customDecalSet.GetLayersForView(2));
			top.AddRange(customDecalSet.GetLayersForView(1));
		}

		// The merged set keeps the Id of the current DecalSet rather than the custom one.
		decalsForView.Id = data.DecalSet.Id;
		decalsForView.SetLayersForView(0, left);
		decalsForView.SetLayersForView(2, right);
		decalsForView.SetLayersForView(1, top);

		yield return CoroutineStarter.StartCoroutine(RenderCar(carName, directory, presetId, paintDesc, wheelPaintDesc, decalsForView));
	}

	/// <summary>
	/// Creates the directory if needed, renders into extShot or a new rendWidth by rendHeight
	/// texture, and saves it as directory/carName_pId.png; an extShot must be at least that large
	/// because the read covers the full rect.
	/// </summary>
	public IEnumerator RenderCar(string carName, string directory, int presetId,
		CarPaintDesc paintDesc, WheelPaintDesc wheelPaintDesc, CarDecalLayers carDecalLayers, Texture2D extShot = null)
	{
		if (!Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}
		string texName = ToTexName(carName, presetId);
		Texture2D shot = !extShot ? NewRenderTexture() : extShot;
		yield return StartCoroutine(RenderCar(carName, paintDesc, wheelPaintDesc, carDecalLayers, shot));
		File.WriteAllBytes(PathToImage(texName, directory), shot.EncodeToPNG());
	}


	public Texture2D NewRenderTexture()
	{
		return new Texture2D(rendWidth, rendHeight, TextureFormat.ARGB32, false);
	}

	public IEnumerator RenderCar(string carName, CarPaintDesc paintDesc, WheelPaintDesc wheelPaintDesc, CarDecalLayers carDecalLayers, Texture2D shot)
	{
		// Both flags are raised before the first yield, so LoadTexture calls and OnLevelUnload see
		// the render as running while the prefab is still loading.
		inRendering = true;
		ownsRender = true;
		renderFlaresEnabled = false;
		ResourcesLoaderRequest request = ResourcesLoader.LoadAsync("CarGarage/" + carName);
		yield return request.request;

		GameObject car = Instantiate(request.asset, rendPosition.position, Quaternion.identity) as GameObject;
		renderingCar = car;

		wheelRotation.car = car;

		CarVisual.CarVisual carVisual = car.GetComponent<CarVisual.CarVisual>();
		carVisual.settings.Paints = new List<CarPaintDesc> { paintDesc };
		carVisual.settings.Paint = paintDesc;
		carVisual.settings.WheelPaints = new List<WheelPaintDesc> { wheelPaintDesc };
		carVisual.settings.WheelPaint = wheelPaintDesc;
		carVisual.settings.DecalSets = new List<CarDecalLayers> { carDecalLayers };
		carVisual.settings.DecalSet = carDecalLayers;
		carVisual.ApplySettings();

		// Records whether the flare batch was on, so it is re-enabled only in that case, either
		// here or by OnLevelUnload if the render is cut short.
		var flaresEnabled = false;
		if (ProFlareBatch.Instance)
		{
			flaresEnabled = ProFlareBatch.Instance.enabled;
			ProFlareBatch.Instance.enabled = false;
		}
		renderFlaresEnabled = flaresEnabled;

		yield return new WaitForEndOfFrame();

		// Reuses an existing canvas, such as the 8x one made by RendCarToResources; otherwise
		// creates the default 2x canvas, which stays alive for later renders.
		if (!_canvas)
		{
			CreateCanvas();
		}

		car.transform.parent = rendPosition.transform;
		car.transform.localPosition = Vector3.zero;
		car.transform.localRotation = Quaternion.identity;

		// The camera is enabled only for this single manual Render into the canvas, then detached
		// and disabled again.
		rendCamera.enabled = true;
		rendCamera.targetTexture = _canvas;
		rendCamera.Render();
		rendCamera.targetTexture = null;
		rendCamera.enabled = false;

		var imageSource = _canvas;
		
		// Each pass blits into a temporary at half width and height with bilinear filtering; for
		// an 8x canvas in normal quality, 4096 goes to 2048, 1024 and 512, which takes three
		// passes. Every temporary except the final one is released inside the loop, and the canvas
		// itself is never released here.
		while (imageSource.width > rendWidth)
		{
			var imageDest = RenderTexture.GetTemporary(imageSource.width / 2, imageSource.height / 2, 0, RenderTextureFormat.ARGB32);
			imageSource.filterMode = FilterMode.Bilinear;
			imageSource.wrapMode = TextureWrapMode.Clamp;
			Graphics.Blit(imageSource, imageDest);
			if (imageSource != _canvas)
			{
				RenderTexture.ReleaseTemporary(imageSource);
			}
			imageSource = imageDest;
		}

		// Copies the rendWidth by rendHeight rect from the target passed to setRT into shot, and
		// Apply uploads the pixels before the target is unset.
		FullScreenRenderer.setRT(imageSource);
		shot.ReadPixels(new Rect(0, 0, rendWidth, rendHeight), 0, 0);
		shot.Apply();
		FullScreenRenderer.setRT(null);

		if (imageSource != _canvas)
		{
			RenderTexture.ReleaseTemporary(imageSource);
		}

		if (flaresEnabled)
		{
			ProFlareBatch.Instance.enabled = true;
		}

		// Unhooks wheel rotation and destroys the temporary car before clearing the flags, which
		// lets waiting LoadTexture calls go on.
		wheelRotation.car = null;
		Destroy(car);
		renderingCar = null;
		renderFlaresEnabled = false;
		ownsRender = false;
		inRendering = false;
	}

	/// <summary>
	/// Renders every car in carInfoDict one after another, skipping the one key named below.
	/// </summary>
	public IEnumerator RendAllCarsToResources(bool onlyNew = false)
	{
		foreach (var carName in InfoCarData.instance.carInfoDict.Keys)
		{
			if (carName != "ford_mustang_boss_302")
			{
				yield return CoroutineStarter.StartCoroutine(RendCarToResources(carName, onlyNew));
			}
		}
	}

	/// <summary>
	/// Builds an 8x supersampled, 8x MSAA canvas for the whole run and destroys it at the end, so
	/// the per-preset renders use it instead of the default canvas. Presets with the custom preset
	/// id are written to the persistent data path, and all others to CAR_THUMBNAILS_CACHE.
	/// </summary>
	public IEnumerator RendCarToResources(string carName, bool onlyNew = false)
	{
		CreateCanvas(8, 8);

		CarVisualSettings data = CarVisualSettings.LoadSettingsByCarName(carName, true);
		foreach (var preset in data.Presets)
		{
			CarPaintDesc paintDesc = data.GetCarPaintById(preset.PaintId);
			WheelPaintDesc wheelPaintDesc = data.GetWheelPaintById(preset.WheelPaintId);
			CarDecalLayers carDecalLayers = data.GetDecalSetById(preset.DecalSetId);

			// With onlyNew, a preset is skipped when a texture is found either in Resources or as
			// a PNG under the persistent data path.
			if (onlyNew)
			{
				Texture tex = null;
				string texName = ToTexName(carName, preset.Id);
				tex = ResourcesLoader.Load<Texture>(string.Format("{0}/{1}", RESOURCE_THUMBNAILS_PATH, texName));
				if (tex == null)
				{
					tex = LoadTexByPath(string.Format("{0}/{1}.png", APP_THUMBNAILS_PATH, texName));
				}
				// Nothing in this class sets loadCoroutineRunning, so this wait ends at once and
				// tex is set by the direct lookup above.
				while (loadCoroutineRunning)
				{
					yield return new WaitForFixedUpdate();
				}
				if (tex != null)
				{
					//already got thumbnail
					continue;
				}
			}

			string resPath = preset.Id != Settings.customPresetId ? CAR_THUMBNAILS_CACHE : APP_THUMBNAILS_PATH;
			yield return CoroutineStarter.StartCoroutine(RenderCar(carName, resPath, preset.Id,
				paintDesc, wheelPaintDesc, carDecalLayers ));

		}
		ReleaseCanvas();
	}

	/// <summary>
	/// Returns null when the file is missing; LoadImage resizes the 0 by 0 texture to the PNG's
	/// size, and the name is the file name without extension, for example "car_p3".
	/// </summary>
	private Texture2D LoadTexByPath(string path)
	{
		if (File.Exists(path))
		{
			Texture2D t = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			t.name = Path.GetFileNameWithoutExtension(path);
			t.LoadImage(File.ReadAllBytes(path));
			return t;
		}
		return null;
	}

	/// <summary>
	/// Duplicate calls for the same car and preset each queue their own entry and start their own
	/// load, and each completion removes one entry, so each callback fires once.
	/// </summary>
	public void GetThumbnailForCar(string carName, int presetId, OnIconLoad callback)
	{
		string texName = ToTexName(carName, presetId);
		iconRequests.Add(new LoadData { texName = texName, carName = carName, preset = presetId, callback = callback });
		StartCoroutine(LoadTexture(texName, carName, presetId));
	}

	/// <summary>
	/// Delays the callback to the end of the frame, so it never runs synchronously inside
	/// GetThumbnailForCar, even when the texture comes straight from Resources.
	/// </summary>
	IEnumerator OnTexLoadedWait(string texName, Texture texture)
	{
		yield return new WaitForEndOfFrame();
		OnTexLoaded(texName, texture);
	}

	/// <summary>
	/// Calls back the first pending request with this texName and removes it; if OnLevelUnload
	/// cleared the list in the meantime, nothing is called.
	/// </summary>
	void OnTexLoaded(string texName, Texture texture)
	{
		LoadData loadData = iconRequests.Find((a) =>
		{
			return a.texName == texName;
		});
		if (loadData != null)
		{
			loadData.callback(texture);
			iconRequests.Remove(loadData);
		}
	}

	IEnumerator LoadTexture(string texName, string carName, int presetId)
	{
		//try from resources
		string resPath = string.Format("{0}/{1}", RESOURCE_THUMBNAILS_PATH, texName);
		Texture image = ResourcesLoader.Load<Texture>(resPath);

		if (image != null)
		{
			yield return StartCoroutine(OnTexLoadedWait(texName, image)); 
			yield break;
		}

		//try from disk
		resPath = string.Format("{0}/{1}.png", APP_THUMBNAILS_PATH, texName);
		image = LoadTexByPath(resPath);

		if (image != null)
		{
			yield return StartCoroutine(OnTexLoadedWait(texName, image)); 
			yield break;
		}

		// make image then
		while (inRendering)
		{
			yield return null;
		}
		// After waiting frame by frame for any other render to end, renders into the persistent
		// data path and reloads the PNG from the same path checked above, so a missing file passes
		// null to the callback.
		yield return StartCoroutine(RenderCar(carName, APP_THUMBNAILS_PATH, presetId));
		
		image = LoadTexByPath(resPath);
		yield return StartCoroutine(OnTexLoadedWait(texName, image));
	}
}
