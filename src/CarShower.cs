/*
 * Displays one car model as a child of this object and swaps it when the requested model or paint
 * preset changes. OnEnable registers the component in the shared holder, then loads either the
 * profile's current car or the model it last held. SetCarName picks the cheapest action: record
 * the current screen, re-apply a preset, or do a full reload. A full reload runs as a coroutine:
 * fade the screen to covered, destroy and unload the old car, load the prefab from the CarGarage
 * path, set up paint and preset, update the logo, then fade back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarShower : CarShowerBase
{
	public static SingletonesHolder<CarShower> holder = new SingletonesHolder<CarShower>();

	public bool resetOnStart = true;

	public bool registerByName;

	public bool isPlayerCar = true;

	public bool withFading = true;

	private ScreenFade _fader;

	public WheelRotation wheelRotation;

	private GameObject _car;

	public string carName { get; protected set; }

	public int presetId { get; protected set; }

	/// <summary>
	/// Returns null when fading is off, so every fade step below is skipped by the bool checks.
	/// Otherwise it fetches the main camera's ScreenFade once and caches it.
	/// </summary>
	private ScreenFade fader
	{
		get
		{
			if (!withFading)
			{
				return null;
			}
			if (_fader == null)
			{
				_fader = Camera.main.GetComponent<ScreenFade>();
			}
			return _fader;
		}
	}

	public CarVisual.CarVisual carVisual { get; set; }

	public GameObject car
	{
		get
		{
			return _car;
		}
		set
		{
			_car = value;
			// Keeps carVisual and wheelRotation in step with the car, so assigning null clears all
			// three together.
			carVisual = ((!_car) ? null : _car.GetComponent<CarVisual.CarVisual>());
			wheelRotation.car = _car;
		}
	}

	private void Awake()
	{
		carName = string.Empty;
	}

	private void OnEnable()
	{
		// The key is the object's name only when registerByName is set; otherwise it is the empty
		// string.
		holder.Register(this, (!registerByName) ? string.Empty : base.name);
		// carName is empty only before the first load, so a first enable with resetOnStart loads
		// the profile car. A later enable rebuilds the car named before, because OnDisable
		// destroyed the instance.
		if (resetOnStart && carName == string.Empty)
		{
			Reset();
		}
		else
		{
			UpdateCar();
		}
	}

	private void OnDisable()
	{
		UnityEngine.Object.Destroy(car);
		car = null;
		holder.Unregister(this);
		// Clears the fade so the screen is not left covered if the object is disabled mid-swap.
		if ((bool)fader)
		{
			fader.fadeValue = 0f;
		}
	}

	public void Reset()
	{
		if (Application.isPlaying)
		{
			NetworkModel.Car car = Settings.Instance.currentCar;
			SetCarName(car.Model, car.PaintId);
		}
	}

	/// <summary>
	/// Keeps the current presetId, so only the model can change.
	/// </summary>
	public void SetCarName(string newCarName)
	{
		SetCarName(newCarName, presetId);
	}

	public void SetCarName(string newCarName, int newPaintId)
	{
		// Instances are named after their prefab with a suffix (for example "X(Clone)"), so a
		// prefix match means the same model is already shown. In that case the car is kept and
		// carName is left untouched.
		if ((bool)car && car.name.StartsWith(newCarName))
		{
			if (presetId == newPaintId)
			{
				// Nothing is reloaded; only lastScreen is refreshed, so a later FadeOut on this
				// screen plays no appear sound.
				UpdateLastScreen();
			}
			else
			{
				UpdatePaintId(newPaintId);
			}
			return;
		}
		carName = newCarName;
		presetId = newPaintId;
		UpdateCar();
	}

	public void UpdatePaintId(int newPaintId)
	{
		if (presetId != newPaintId)
		{
			presetId = newPaintId;
			// Custom decals are dropped before any non-custom preset is applied; they are kept
			// only for the custom preset.
			if (presetId != Settings.customPresetId)
			{
				carVisual.settings.CustomDecalSet.Clear();
			}
			carVisual.ApplyPreset(presetId);
		}
	}

	private void UpdateCar()
	{
		if (base.gameObject.activeSelf && base.gameObject.activeInHierarchy)
		{
			// Cancels a reload that is still running, so only the latest request finishes.
			StopAllCoroutines();
			StartCoroutine(_UpdateCar());
		}
	}

	public void GenerateThumbnalIfNeeded()
	{
		// The thumbnail is rendered once per flagged custom preset: the flag is cleared and the
		// profile saved right after.
		if (Settings.Instance.currentCar != null && Settings.Instance.currentCar.CustomPresetInfo != null && Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail && LocationRenderSettings.instance.useGarageCubemap)
		{
			UpdateThumbnail();
			Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = false;
			Settings.Instance.SaveProfile();
		}
	}

	private void UpdateThumbnail()
	{
		CarThumbnails carThumbnails = InfoCarData.instance.carThumbnails;
		string model = Settings.Instance.currentCar.Model;
		// The coroutine runs on the thumbnails component, so it keeps running on that object.
		carThumbnails.StartCoroutine(carThumbnails.RenderCustomCar(model, carVisual.settings));
		UnityEngine.Debug.Log("Icon Updated");
	}

	private IEnumerator _UpdateCar()
	{
		// With a car present, the screen fades to covered before the old car is destroyed, hiding
		// the swap. With no car, the fader jumps straight to covered (1) with no animation.
		if ((bool)car)
		{
			yield return StartCoroutine(FadeIn());
			wheelRotation.car = null;
			UnityEngine.Object.Destroy(car);
			// Waits for the unload to finish, so the old car's assets can be freed before the new
			// prefab loads.
			yield return Resources.UnloadUnusedAssets();
			CompressedTexture.UnloadUnusedAssets();
		}
		else if ((bool)fader)
		{
			fader.fadeValue = 1f;
		}
		if (carName != string.Empty)
		{
			ResourcesLoaderRequest request = ResourcesLoader.LoadAsync("CarGarage/" + carName);
			yield return request.request;
			// When the load yields nothing, no car is shown, but the logo update and fade-out
			// below still run.
			if (request.asset != null)
			{
				car = UnityEngine.Object.Instantiate(request.asset, Vector3.zero, Quaternion.identity) as GameObject;
				car.transform.parent = base.transform;
				car.transform.localPosition = Vector3.zero;
				car.transform.localRotation = Quaternion.identity;
				// Settings are loaded by model name. Only a player car also gets per-car custom
				// initialisation.
				CarVisualSettings carPaint = CarVisualSettings.LoadSettingsByCarName(carName, true);
				carVisual.carPaint.Settings = carPaint;
				if (isPlayerCar)
				{
					carVisual.carPaint.Settings.InitCustomForCar(carName);
				}
				carVisual.settings.isPlayerCar = isPlayerCar;
				carVisual.ApplyPreset(presetId);
				wheelRotation.car = car;
				CarThumbnails carThumbnails = InfoCarData.instance.carThumbnails;
				if (presetId == Settings.customPresetId)
				{
					carThumbnails.RendCarToResources(carName, true);
				}
			}
		}
		if ((bool)logo3D)
		{
			InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(carName);
			string title = ((carInfo != null) ? carInfo.title : string.Empty);
			// Enables only the child whose name matches the title, ignoring case. An unknown car
			// gives an empty title, which hides every named child.
			for (int i = 0; i < logo3D.transform.childCount; i++)
			{
				Transform child = logo3D.transform.GetChild(i);
				child.gameObject.SetActive(child.name.ToLower() == title.ToLower());
			}
		}
		GenerateThumbnalIfNeeded();
		yield return StartCoroutine(FadeOut());
	}

	private void OnDrawGizmos()
	{
		UnityEngine.Gizmos.DrawIcon(base.transform.position, "car-icon", true);
	}

	/// <summary>
	/// Starts the fade, then waits one frame at a time until fadeValue reaches 1 (fully covered).
	/// </summary>
	private IEnumerator FadeIn()
	{
		if (!withFading)
		{
			yield break;
		}
		if ((bool)fader)
		{
			fader.FadeIn();
			while (fader.fadeValue < 1f)
			{
				yield return null;
			}
		}
	}

	private IEnumerator FadeOut()
	{
		// The sound plays only when the screen changed since the last record, and it plays even
		// when fading is off.
		if (needFadeOutSound)
		{
			AudioTools.PlayRandomSound(appearSounds);
			UpdateLastScreen();
		}
		if (!withFading)
		{
			yield break;
		}
		if ((bool)fader)
		{
			fader.FadeOut();
			while (fader.fadeValue > 0f)
			{
				yield return null;
			}
		}
	}
}
