/*
 * Orbits the camera around pointOfInterest using distance, polar and azimuth values. In play mode
 * it turns input deltas, scaled to the screen size, into angle and distance changes, clamps them
 * and passes the target to cameraMover. After timeToRandomAnim seconds without input, it hands the
 * mover over to random animation until input returns. In edit mode it resets the mover to the
 * initial values every frame as a preview. FixOnPosition freezes Update until Unfix is called.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class GarageFreeViewCameraController : MonoBehaviour
{
	private bool _cachedPolarValue;

	[SerializeField]
	[Range(0f, 20f)]
	private float distanceInitial = 5f;

	[SerializeField]
	[Range(-90f, 90f)]
	private float polarInitial;

	[SerializeField]
	[Range(0f, 360f)]
	private float azimuthInitial;

	/// <summary>
	/// The polar bounds are captured in Awake, so ResetPolarMinMaxValueToInit can undo outside
	/// changes to the public polarMin and polarMax; _cachedPolarValue guards calls made before
	/// Awake.
	/// </summary>
	private float polarMinInitCached;

	private float polarMaxInitCached;

	[SerializeField]
	private bool azimuthUnbound = true;

	[SerializeField]
	private float timeToRandomAnim = 5f;

	public bool inputEnabled = true;

	[SerializeField]
	public GarageCameraMover cameraMover;

	[SerializeField]
	public float polarMin;

	[SerializeField]
	public float polarMax;

	[SerializeField]
	private float azimuthMin;

	[SerializeField]
	private float azimuthMax;

	[SerializeField]
	private float distanceMin = 2f;

	[SerializeField]
	private float distanceRubber = 1f;

	[SerializeField]
	private float distanceMax = 12f;

	[SerializeField]
	private float distanceSpeed = 1f;

	[SerializeField]
	private float polarSpeed = 10f;

	[SerializeField]
	private float azimuthSpeed = 10f;

	[SerializeField]
	private bool initCameraMover = true;

	[SerializeField]
	public Transform pointOfInterest;

	private bool fixedOnPoint;

	private InputWrapper _inputWrapper = null;

	private float _distance;

	private float _polar;

	private float _azimuth;

	private float _timeToRandomAnim;

	private bool _randomAnimMode;

	/// <summary>
	/// For example, distanceInitial 5 gives 4.
	/// </summary>
	private float startEffectDistance
	{
		get
		{
			return distanceInitial * 0.8f;
		}
	}

	/// <summary>
	/// Jumps the mover to the minimum distance, polar and azimuth values at once.
	/// </summary>
	public void Rewind()
	{
		_distance = distanceMin;
		_polar = polarMin;
		_azimuth = azimuthMin;
		cameraMover.Init(pointOfInterest.transform.position, _distance, _polar, _azimuth);
	}

	public void SaveCurrentPositionToInitial()
	{
		distanceInitial = _distance;
		polarInitial = _polar;
		azimuthInitial = _azimuth;
	}

	private void Awake()
	{
		polarMinInitCached = polarMin;
		polarMaxInitCached = polarMax;
		_cachedPolarValue = true;
	}

	private void Start()
	{
		DisableViewController();
		_inputWrapper = new InputWrapper(new Rect(0f, 0f, Screen.width, Screen.height), false);
		// OnEnable already ran before Start; calling it again re-applies the initial values after
		// DisableViewController.
		OnEnable();
	}

	private void OnEnable()
	{
		_distance = distanceInitial;
		_polar = polarInitial;
		_azimuth = azimuthInitial;
		// With initCameraMover off, the mover keeps its current position.
		if (cameraMover != null && initCameraMover)
		{
			cameraMover.Init(pointOfInterest.position, _distance, _polar, _azimuth);
		}
		_timeToRandomAnim = timeToRandomAnim;
		_randomAnimMode = false;
	}

	protected virtual void DisableViewController()
	{
	}

	private void Update()
	{
		if (fixedOnPoint)
		{
			return;
		}
		if (Application.isPlaying)
		{
			if (inputEnabled)
			{
				_inputWrapper.Update();
				// Any input restarts the idle countdown and ends random mode, clearing the screen
				// effects.
				if (_inputWrapper.inputOccured)
				{
					_timeToRandomAnim = timeToRandomAnim;
					if (_randomAnimMode)
					{
						cameraMover.SetRandomAnimationMode(false);
						ScreenFade.DeactivateAllEffects();
						_randomAnimMode = false;
					}
				}
				else if (!_randomAnimMode)
				{
					// The countdown runs only while input is enabled.
					_timeToRandomAnim -= Time.deltaTime;
					if (_timeToRandomAnim < 0f)
					{
						cameraMover.SetRandomAnimationMode(true);
						_randomAnimMode = true;
					}
				}
			}
			if (!_randomAnimMode)
			{
				// A drag of half the screen width gives an azimuthDelta of -0.5, so at
				// azimuthSpeed 10 the azimuth grows by 5.
				float azimuthDelta = (0f - _inputWrapper.dx) / (float)Screen.width;
				float polarDelta = _inputWrapper.dy / (float)Screen.height;
				// Zoom is scaled by the screen diagonal; for 1920 by 1080 that is about 2203
				// pixels.
				float distanceDelta = _inputWrapper.dz / Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
				_polar -= polarDelta * polarSpeed;
				_azimuth -= azimuthDelta * azimuthSpeed;
				_distance -= distanceDelta * distanceSpeed;
				// During a zoom gesture the distance may overshoot the limits by distanceRubber.
				// With a minimum of 2 and a rubber of 1, it can reach 1, then clamps back to 2
				// when the gesture ends.
				float rubber = 0f;
				if (_inputWrapper != null && _inputWrapper.isZoomGesture())
				{
					rubber = distanceRubber;
				}
				_distance = Mathf.Clamp(_distance, distanceMin - rubber, distanceMax + rubber);
				_polar = Mathf.Clamp(_polar, polarMin, polarMax);
				// An unbound azimuth can grow past 360; it is passed by ref, so the mover may
				// adjust it.
				if (!azimuthUnbound)
				{
					_azimuth = Mathf.Clamp(_azimuth, azimuthMin, azimuthMax);
				}
				cameraMover.SetDesired(pointOfInterest.position, _distance, _polar, ref _azimuth);
			}
		}
		else if (cameraMover != null)
		{
			// In edit mode the mover is re-initialised and updated every frame, so inspector
			// changes show at once.
			cameraMover.Init(pointOfInterest.position, distanceInitial, polarInitial, azimuthInitial);
			cameraMover.Update();
		}
	}

	/// <summary>
	/// Clears pending input and restarts the idle countdown.
	/// </summary>
	public void SetInputEnabled(bool input)
	{
		inputEnabled = input;
		if (_inputWrapper != null)
		{
			_inputWrapper.ClearInput();
		}
		_timeToRandomAnim = timeToRandomAnim;
		if (_randomAnimMode)
		{
			cameraMover.SetRandomAnimationMode(false);
			ScreenFade.DeactivateAllEffects();
		}
		_randomAnimMode = false;
	}

	/// <summary>
	/// Resets only the stored values and the azimuth; the mover is not re-initialised here.
	/// </summary>
	public void ResetToInitPos()
	{
		_distance = distanceInitial;
		_polar = polarInitial;
		_azimuth = azimuthInitial;
		cameraMover.MinimizeAzimuth(_azimuth);
		cameraMover.SetRandomAnimationMode(false);
		ScreenFade.DeactivateAllEffects();
	}

	public void ResetPolarMinMaxValueToInit()
	{
		if (_cachedPolarValue)
		{
			polarMin = polarMinInitCached;
			polarMax = polarMaxInitCached;
		}
	}

	public void StartEffect()
	{
		_distance = startEffectDistance;
	}

	/// <summary>
	/// While the camera is fixed, Update returns early; the stored orbit values stay unchanged, so
	/// control resumes from them after Unfix.
	/// </summary>
	public void FixOnPosition(Vector3 position, float distance, float polar, float azimuth)
	{
		fixedOnPoint = true;
		cameraMover.SetDesired(position, distance, polar, ref azimuth);
	}

	public void Unfix()
	{
		fixedOnPoint = false;
	}
}
