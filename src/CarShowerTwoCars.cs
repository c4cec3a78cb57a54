/*
 * Shows one car model twice, at a left and a right placeholder, each with its own paint preset.
 * SetCarName only stores the desired values. Update then runs a state machine that moves about one
 * step per frame: wait for the fade to cover, destroy the old cars, wait for the prefab load and
 * asset unload, instantiate and warm up each car on separate frames, place them, apply settings,
 * then fade out. While idle, preset changes are applied in place without a reload.
 */
using UnityEngine;
using CarVisual;

public class CarShowerTwoCars : CarShowerBase
{
	/// <summary>
	/// Members are listed in the order Update walks through them. Instantiation and warm-up take
	/// separate frames to spread the heavy work.
	/// </summary>
	private enum State
	{
		WaitingForUser,
		WaitingForFader,
		WaitingForCarPrefab,
		InstantiateLeft,
		InstantiateLeftStep2,
		InstantiateRight,
		InstantiateRightStep2,
		PlaceCars,
		SetCarVisualLeft,
		SetCarVisualRight,
		FadeOut
	}

	public static SingletonesHolder<CarShowerTwoCars> holder = new SingletonesHolder<CarShowerTwoCars>();

	public GameObject carPlaceLeft;

	public GameObject carPlaceRight;

	/// <summary>
	/// The desired fields are compared in Update with carName, presetIdLeft and presetIdRight; -1
	/// means no preset.
	/// </summary>
	private string carNameDesired = string.Empty;

	private int presetIdLeftDesired = -1;

	private int presetIdRightDesired = -1;

	private GameObject carLeft;

	private GameObject carRight;

	private string carName = string.Empty;

	private int presetIdLeft = -1;

	private int presetIdRight = -1;

	private State state;

	private ResourcesLoaderRequest assetLoader;

	private AsyncOperation unloadUnusedAssets;

	private CarVisualSettings visualSettings;

	private ScreenFade fader;

	/// <summary>
	/// Does no work itself; the next Update acts on it. When called twice before that, only the
	/// last call counts.
	/// </summary>
	public void SetCarName(string newCarName, int newPresetIdLeft, int newPresetIdRight)
	{
		carNameDesired = newCarName;
		presetIdLeftDesired = newPresetIdLeft;
		presetIdRightDesired = newPresetIdRight;
	}

	/// <summary>
	/// Clearing the desired values stops a request left over from before the disable from
	/// reloading.
	/// </summary>
	private void OnEnable()
	{
		carNameDesired = string.Empty;
		presetIdLeftDesired = -1;
		presetIdRightDesired = -1;
		state = State.WaitingForUser;
		fader = Camera.main.GetComponent<ScreenFade>();
		holder.Register(this, base.name);
	}

	/// <summary>
	/// OnDisable destroys the cars at once and empties carName, so the next requested name always
	/// differs and triggers a full reload.
	/// </summary>
	private void OnDisable()
	{
		holder.Unregister(this);
		carName = string.Empty;
		assetLoader = null;
		visualSettings = null;
		if ((bool)fader)
		{
			fader.enabled = false;
			fader = null;
		}
		if ((bool)PostProcessor.instance)
		{
			PostProcessor.instance.FadeBlackFactor = 0f;
		}
		ReleaseSceneObjects();
		// The operation is kept so that WaitingForCarPrefab waits for it after a re-enable.
		unloadUnusedAssets = Resources.UnloadUnusedAssets();
	}

	private void Update()
	{
		// A new name is taken in every state except the two waiting ones. A change during the
		// build steps restarts the load; during waiting it is picked up once the waiting state
		// ends.
		if (carNameDesired != string.Empty && carName != carNameDesired && state != State.WaitingForFader && state != State.WaitingForCarPrefab)
		{
			carName = carNameDesired;
			assetLoader = ResourcesLoader.LoadAsync("CarGarage/" + carNameDesired);
			if ((bool)fader)
			{
				// Existing cars are faded over. With no cars, the fader jumps straight to covered.
				if ((bool)carLeft || (bool)carRight)
				{
					fader.FadeIn();
				}
				else
				{
					fader.fadeValue = 1f;
				}
			}
			// From idle, the cars are destroyed only once the fade covers them. A change mid-build
			// destroys them at once and goes straight to waiting for the prefab.
			if (state == State.WaitingForUser)
			{
				state = State.WaitingForFader;
			}
			else
			{
				ReleaseSceneObjects();
				unloadUnusedAssets = Resources.UnloadUnusedAssets();
				state = State.WaitingForCarPrefab;
			}
		}
		else if (state == State.WaitingForUser)
		{
			// Left goes first; right changes only once left already matches, so a change to both
			// takes two frames.
			if ((bool)carLeft && presetIdLeftDesired != presetIdLeft)
			{
				presetIdLeft = presetIdLeftDesired;
				carLeft.GetComponent<CarVisual.CarVisual>().ApplyPreset(presetIdLeft);
			}
			else if ((bool)carRight && presetIdRightDesired != presetIdRight)
			{
				presetIdRight = presetIdRightDesired;
				carRight.GetComponent<CarVisual.CarVisual>().settings.isPlayerCar = presetIdRightDesired == Settings.customPresetId;
				carRight.GetComponent<CarVisual.CarVisual>().ApplyPreset(presetIdRight);
			}
		}
		// Continues once the fader is missing or disabled, or covers at least 0.98.
		if (state == State.WaitingForFader && (!fader || !fader.enabled || fader.fadeValue >= 0.98f))
		{
			ReleaseSceneObjects();
			state = State.WaitingForCarPrefab;
		}
		// Both the prefab load and any pending unload must be done before instantiating.
		if (state == State.WaitingForCarPrefab && (unloadUnusedAssets == null || unloadUnusedAssets.isDone) && assetLoader.isDone)
		{
			unloadUnusedAssets = null;
			CompressedTexture.UnloadUnusedAssets();
			state = State.InstantiateLeft;
		}
		if (state == State.InstantiateLeft)
		{
			carLeft = UnityEngine.Object.Instantiate(assetLoader.asset, Vector3.zero, Quaternion.identity) as GameObject;
			state = State.InstantiateLeftStep2;
		}
		else if (state == State.InstantiateLeftStep2)
		{
			// Warm-up runs on the frame after instantiation.
			carLeft.GetComponentInChildren<CarPaint>().WarmupGeometry();
			state = State.InstantiateRight;
		}
		else if (state == State.InstantiateRight)
		{
			carRight = UnityEngine.Object.Instantiate(assetLoader.asset, Vector3.zero, Quaternion.identity) as GameObject;
			// The loader is dropped once the second copy exists.
			assetLoader = null;
			state = State.InstantiateRightStep2;
		}
		else if (state == State.InstantiateRightStep2)
		{
			carRight.GetComponentInChildren<CarPaint>().WarmupGeometry();
			state = State.PlaceCars;
		}
		else if (state == State.PlaceCars)
		{
			// The settings are loaded once; SetCarVisual gives each car its own instantiated copy,
			// so the two cars never share one settings object.
			visualSettings = CarVisualSettings.LoadSettingsByCarName(carName, true);
			PlaceCar(carLeft, carPlaceLeft);
			PlaceCar(carRight, carPlaceRight);
			UpdateCarLogo(carName);
			state = State.SetCarVisualLeft;
		}
		else if (state == State.SetCarVisualLeft)
		{
			// The desired presets are read here, so changes made during the build are still
			// applied.
			presetIdLeft = presetIdLeftDesired;
			SetCarVisual(visualSettings, carLeft, presetIdLeft);
			state = State.SetCarVisualRight;
		}
		else if (state == State.SetCarVisualRight)
		{
			presetIdRight = presetIdRightDesired;
			SetCarVisual(visualSettings, carRight, presetIdRight);
			visualSettings = null;
			state = State.FadeOut;
		}
		else if (state == State.FadeOut)
		{
			// The unload is not awaited here, but the next load waits for it in
			// WaitingForCarPrefab.
			unloadUnusedAssets = Resources.UnloadUnusedAssets();
			if (needFadeOutSound)
			{
				AudioTools.PlayRandomSound(appearSounds);
				UpdateLastScreen();
			}
			if ((bool)fader)
			{
				fader.FadeOut();
			}
			state = State.WaitingForUser;
		}
	}

	private void OnDrawGizmos()
	{
		if (carPlaceLeft != null)
		{
			UnityEngine.Gizmos.DrawIcon(carPlaceLeft.transform.position, "car-icon", true);
		}
		if (carPlaceRight != null)
		{
			UnityEngine.Gizmos.DrawIcon(carPlaceRight.transform.position, "car-icon", true);
		}
	}

	/// <summary>
	/// DestroyImmediate removes the old cars in the same frame, before the new ones appear.
	/// </summary>
	private static void SafeDestroyImmediate(GameObject go)
	{
		if (go != null)
		{
			UnityEngine.Object.DestroyImmediate(go);
		}
	}

	private void ReleaseSceneObjects()
	{
		SafeDestroyImmediate(carLeft);
		SafeDestroyImmediate(carRight);
		SpecularCubemapGenerator.PurgeCache();
	}

	private void UpdateCarLogo(string carName)
	{
		if ((bool)logo3D)
		{
			InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(carName);
			string title = ((carInfo != null) ? carInfo.title : string.Empty);
			for (int i = 0; i < logo3D.transform.childCount; i++)
			{
				Transform child = logo3D.transform.GetChild(i);
				child.gameObject.SetActive(child.name.ToLower() == title.ToLower());
			}
		}
	}

	private void PlaceCar(GameObject car, GameObject parent)
	{
		car.transform.parent = parent.transform;
		car.transform.localPosition = Vector3.zero;
		car.transform.localRotation = Quaternion.identity;
		// The placeholder must carry a WheelRotation, which is pointed at the placed car.
		parent.GetComponent<WheelRotation>().car = car;
	}

	private void SetCarVisual(CarVisualSettings visualSettings, GameObject car, int presetId)
	{
		CarVisual.CarVisual component = car.GetComponent<CarVisual.CarVisual>();
		component.carPaint.Settings = UnityEngine.Object.Instantiate(visualSettings);
		// A car counts as the player's only when it uses the custom preset.
		component.settings.isPlayerCar = presetId == Settings.customPresetId;
		component.ApplyPreset(presetId);
	}
}
