/*
 * Plays the crash of a player car: impulse forces, pooled debris, crash sounds, slow motion and a
 * camera and post-processing effect that ends in a "death" phase. The static side pools debris:
 * Warmup builds one inactive cache per player (two in split screen) from the prefab's fragment
 * settings, Allocate hands a cache out and removes it, and Cleanup drops the references. Create
 * instantiates the prefab; the caller sets Collision before Start. Start applies forces, spawns
 * debris and records the previous camera pose and post-process values. Update then blends these
 * through the CrashParams curves over real time until DeathTime, after which a gravity-driven
 * death phase takes over. OnDisable resets slow motion.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public
class
CrashController
:
MonoBehaviour
{
	/// <summary>
	/// Pool filled by Warmup and consumed by Allocate, one cache per crash; with an empty pool,
	/// Allocate's _cache[0] throws.
	/// </summary>
	static List<CrashControllerCache> _cache = new List<CrashControllerCache>();
	/// <summary>
	/// One set of debris objects, all parented under root, which stays inactive until
	/// GenerateFragments uses it.
	/// </summary>
	private class CrashControllerCache
	{
		public GameObject root;

		public List<GameObject> fragments = new List<GameObject>();
		public List<GameObject> paints = new List<GameObject>();
		public List<GameObject> sparkles = new List<GameObject>();
		/// <summary>
		/// Per-cache copies of the paint materials, so recolouring them for one car changes neither
		/// the source assets nor other caches.
		/// </summary>
		public List<Material> paintsMaterials = new List<Material>();
	}

	/// <summary>
	/// Loaded lazily by ValidatePrefab and cleared by Cleanup.
	/// </summary>
	static GameObject	prefab = null;

	static void
	ValidatePrefab()
	{
		if (prefab == null)
			prefab = ResourcesLoader.Load<GameObject>("CrashController");
	}

	public static CrashController
	Create()
	{
		ValidatePrefab();
		GameObject go = Instantiate(prefab) as GameObject;
		go.name = "__CrashController";
		return   go.GetComponent<CrashController>();
	}
	
	/// <summary>
	/// Each cache holds FragMaxCount fragments, PaintsMaxCount paints and SparklesMaxCount
	/// sparkles, so these maxima also cap what GenerateFragments can show.
	/// </summary>
	public static void
	Warmup(bool isSplitScreen)
	{
		ValidatePrefab();
		CrashFragmentsParams fragPar = prefab.GetComponent<CrashController>()._crashFragmentsParams;

		int controllersCount = (isSplitScreen) ? 2 : 1;

		for (int i = 0; i < controllersCount; i++)
		{
			CrashControllerCache cache = new CrashControllerCache();

			cache.root = new GameObject("Fragments");

			for (int ii = 0; ii < fragPar.FragMaxCount; ii++)
			{
				GameObject go = Instantiate(fragPar.Fragments[UnityEngine.Random.Range(0, fragPar.Fragments.Length)]) as GameObject;
				go.transform.parent = cache.root.transform;
				// Each axis is multiplied by one component of a random point in a sphere scaled by
				// the spread; with spread 1 and the point (0.5, -0.2, 0.8), a unit scale becomes
				// (0.5, -0.2, 0.8).
				Vector3 scale = UnityEngine.Random.insideUnitSphere * fragPar.FragRandomScaleSpread;
				Vector3 locScale = go.transform.localScale;
				locScale.x *= scale.x;
				locScale.y *= scale.y;
				locScale.z *= scale.z;
				go.transform.localScale = locScale;
				go.SetActive(false);

				cache.fragments.Add(go);
			}

			// Maps each distinct source material to the single copy kept for this cache.
			Dictionary<Material, Material> pairedMaterials = new Dictionary<Material, Material>();
			for (int ii = 0; ii < fragPar.Paints.Length; ii++)
			{
				Material mat = fragPar.Paints[ii].GetComponent<MeshRenderer>().sharedMaterial;
				Material instMat = Instantiate(mat) as Material;

				if (pairedMaterials.ContainsKey(mat) == false)
				{
					pairedMaterials.Add(mat, instMat);
					cache.paintsMaterials.Add(instMat);
				}
			}

			for (int ii = 0; ii < fragPar.PaintsMaxCount; ii++)
			{
				GameObject go = Instantiate(fragPar.Paints[UnityEngine.Random.Range(0, fragPar.Paints.Length)]) as GameObject;
				// The clone still shares the source material, so it serves as the lookup key for
				// swapping in this cache's copy.
				go.GetComponent<Renderer>().sharedMaterial = pairedMaterials[go.GetComponent<Renderer>().sharedMaterial];
				go.transform.parent = cache.root.transform;
				Vector3 scale = UnityEngine.Random.insideUnitSphere * fragPar.PaintsRandomScaleSpread;
				Vector3 locScale = go.transform.localScale;
				locScale.x *= scale.x * 3.5f;
				locScale.y *= scale.y * 3.5f;
				locScale.z *= scale.z * 3.5f;
				go.transform.localScale = locScale;
				go.SetActive(false);

				cache.paints.Add(go);
			}

			for (int ii = 0; ii < fragPar.SparklesMaxCount; ii++)
			{
				GameObject go = Instantiate(fragPar.Sparkles[UnityEngine.Random.Range(0, fragPar.Sparkles.Length)]) as GameObject;
				go.transform.parent = cache.root.transform;
				Vector3 scale = UnityEngine.Random.insideUnitSphere * fragPar.SparklesRandomScaleSpread;
				Vector3 locScale = go.transform.localScale;
				locScale.x *= scale.x;
				locScale.y *= scale.y;
				locScale.z *= scale.z;
				go.transform.localScale = locScale;
				go.SetActive(false);

				cache.sparkles.Add(go);
			}

			cache.root.SetActive(false);

			_cache.Add(cache);
		}
	}

	/// <summary>
	/// Removing the cache hands it to exactly one crash, so two crashes in split screen get
	/// separate sets.
	/// </summary>
	static CrashControllerCache
	Allocate()
	{
		CrashControllerCache cache = _cache[0];
		_cache.Remove(cache);
		return cache;
	}

	/// <summary>
	/// Only the references are dropped; pooled GameObjects are not destroyed here.
	/// </summary>
	public static void
	Cleanup()
	{
		prefab = null;
		_cache.Clear();
	}


	PostProcessor	_postProcessor;
	/// <summary>
	/// Key used to resolve the car and the fixed camera from their holders.
	/// </summary>
	public	string		playerName = "player";
	CarDragRace 	_playerCar;
	FixedCamera		_fixedCamera;

	[SerializeField]
	CrashParams		_crashParams;
	[SerializeField]
	CrashFragmentsParams _crashFragmentsParams;

	float	_elapsed;
	float	_followerCameraFov;

	[SerializeField]
	List<CarSound.AudioClipExt>	crashSounds = new List<CarSound.AudioClipExt>();
	[SerializeField]
	float				carSoundsFade = 0.2f;


	/// <summary>
	/// Camera offset from the car when the crash began; its y keeps the camera height in Update.
	/// </summary>
	Vector3	_ralativePosition;
	float	_distance;
	float	_fov;

	Collision	_collision;
	Color		_color;
	/// <summary>
	/// Post-process values from before the crash, which the effect fades back toward.
	/// </summary>
	float		_bloomIntensity;
	float		_bloomThreshold;
	float		_hdrGamma;

	Vector3		_headLean;
	Vector3		_headLeanTarget;
	/// <summary>
	/// Post-process values captured on the first death frame, the start point of the death blend.
	/// </summary>
	Color		_deathColor;
	float		_deathBloomThreshold;
	float		_deathBloomIntensity;
	float		_deathHdrGamma;

	Vector3		_collisionPosition;
	Vector3		_collisionNormal;

	float		_vignetteBeginRadius;	
	float		_vignetteExpandRadius;
	Color		_vignetteColor;

	Rigidbody	_rigidbody;
	Camera		crashCamera;



	/// <summary>
	/// Runs in Start and replaces _playerCar and _fixedCamera with lookups by playerName, so values
	/// given through Car and CameraController are overwritten.
	/// </summary>
	void
	ResolveDependencies()
	{
		_postProcessor	= PostProcessor.instance;
		_playerCar			= CarDragRace.holder.Resolve(playerName);
		_fixedCamera	= FixedCamera.holder.Resolve(playerName);
	}

	public	Collision
	Collision
	{
		get { return _collision; }
		set { _collision = value; }
	}

	public	FixedCamera
	CameraController
	{
		get	{	return _fixedCamera;	}
		set	{	_fixedCamera	=	value;	}
	}

	public	CarDragRace
	Car
	{
		set	{	_playerCar	=	value;	}
	}

	/// <summary>
	/// Music fades only outside split screen, even with sound turned off; the crash clip is picked
	/// at random and played from a new AudioSource at the car's origin.
	/// </summary>
	void
	SoundsOnCrash()
	{
		if (Settings.SplitScreen == false)
		{
			MusicPlayer player = MusicPlayer.Instance;
			player.longCarFadeOut = carSoundsFade;
			player.FadeOut(true);
		}

		if (Settings.Instance.soundEnabled == false)
			return;

		if (crashSounds.Count > 0)
		{
			CarSound.AudioClipExt sndClip = crashSounds[UnityEngine.Random.Range(0, crashSounds.Count)];
			AudioSource audio = new GameObject("CrashSound").AddComponent<AudioSource>();
			audio.transform.parent = _playerCar.transform;
			audio.transform.localPosition = Vector3.zero;

			sndClip.Apply(audio, 1, 1, false, 0, 0);
			audio.Play();

		}
	}


	void
	Start()
	{
		ResolveDependencies();

		_rigidbody = GetComponent<Rigidbody>();

		SoundsOnCrash();


		// Contacts are averaged, so points (0,0,0) and (2,0,0) give a collision position of
		// (1,0,0); forces and debris need a Collision to have been set.
		if (_collision != null)
		{
			foreach (var contact in _collision.contacts)
			{
				_collisionPosition += contact.point;
				_collisionNormal += contact.normal;
			}
			_collisionPosition /= (float)_collision.contacts.Length;
			_collisionNormal /= (float)_collision.contacts.Length;

			TrafficAgent tagent = _collision.gameObject.GetComponent<TrafficAgent>();


			RearrangeController	rearrangeController = _collision.gameObject.GetComponent<RearrangeController>();
			if (rearrangeController != null)
				rearrangeController.StopController();

			// For traffic, the agent's own velocity is taken out of the relative velocity.
			Vector3 relativeVelocity = (tagent == null) ? _collision.relativeVelocity : _collision.relativeVelocity - tagent.velocity;

			if (_collision.rigidbody)
			{
				// Making the other body non-kinematic lets the impulse move it.
				_collision.rigidbody.isKinematic = false;
				_collision.rigidbody.AddForceAtPosition(relativeVelocity * _crashParams.ForceOther, _collision.transform.position, ForceMode.Impulse);
				_collision.rigidbody.AddExplosionForce(relativeVelocity.magnitude * _crashParams.ExpForceOther, _collisionPosition + UnityEngine.Random.insideUnitSphere, 3.0f);

				if (tagent != null)
					tagent.CrashForceApplied();
			}

			// The player receives the opposite impulse, scaled by its own factor.
			_playerCar.rigidbody.AddForceAtPosition(-relativeVelocity * _crashParams.ForcePlayer, _playerCar.transform.position, ForceMode.Impulse);
			_playerCar.rigidbody.AddExplosionForce(relativeVelocity.magnitude * _crashParams.ExpForcePlayer, _collisionPosition + UnityEngine.Random.insideUnitSphere, 3.0f);

			GenerateFragments();
		}

		// Slow motion is set for time 0 at once, before the first Update.
		SloMoManager.Set(this, _crashParams.TimeScaleCurve.Evaluate(_elapsed));


		Camera oldCamera = null;
		// Without a fixed camera, the pose comes from the top of CamerasStack; otherwise from the
		// fixed camera's recorded previous pose.
		if (_fixedCamera == null)
		{
			oldCamera = CamerasStack.Top();
			_ralativePosition = oldCamera.transform.position - _playerCar.transform.position;
			_distance = _ralativePosition.magnitude;
			transform.rotation	= oldCamera.transform.rotation;
			_fov = oldCamera.fieldOfView;
		}
		else
		{
			oldCamera = _fixedCamera.controlled.GetComponent<Camera>();
			_ralativePosition = _fixedCamera.PrevPostion - _playerCar.transform.position;
			_distance = _ralativePosition.magnitude;
			transform.rotation	= _fixedCamera.PrevRotation;
			_fov = _fixedCamera.PrevFov;
		}

		Camera newCamera = GetComponent<Camera>();

		float nearClipPlaneValue = newCamera.nearClipPlane;

		_followerCameraFov = oldCamera.fieldOfView;

		// crashCamera keeps the original camera, which the effects below drive; this object's
		// camera is given to the fixed camera as its substitute, when there is a fixed camera.
		crashCamera = oldCamera;
		oldCamera = newCamera;
		if (_fixedCamera != null)
			_fixedCamera.SubstituteCamera(oldCamera);

		// The crash object's camera settings supply only the near clip plane of the camera being
		// driven.
		crashCamera.nearClipPlane = nearClipPlaneValue;

		// The context for this player's car is selected before its values are read and saved.
		_postProcessor.SelectActiveContext(_playerCar.playerCarId);
		_color				= _postProcessor.Colorize;
		_bloomIntensity		= _postProcessor.BloomIntensity;
		_bloomThreshold		= _postProcessor.BloomThreshold;
		_hdrGamma			= _postProcessor.HdrGamma;

		_vignetteBeginRadius		=	_postProcessor.VignetteBeginRadius;
		_vignetteExpandRadius		=	_postProcessor.VignetteExpandRadius;
		_vignetteColor				=	_postProcessor.VignetteColor;

		if (Settings.SplitScreen == false)
			ScreenController.instance.HideAllScreens();
	}


	void
	OnDisable()
	{
		SloMoManager.Reset(this);
	}


	/// <summary>
	/// Paused frames are skipped, which also keeps the division by timeScale below away from zero.
	/// </summary>
	void
	Update()
	{
		if (Time.timeScale == 0f)
			return;

		SloMoManager.Set(this, _crashParams.TimeScaleCurve.Evaluate(_elapsed));

		transform.LookAt(_playerCar.transform);

		float	effectLerp	= _crashParams.EffectCurve.Evaluate(_elapsed);
		float	fovLerp		= _crashParams.FovCurve.Evaluate(_elapsed);
		// The inner lerp moves from the start FOV to the follower FOV over one second (Mathf.Lerp
		// clamps _elapsed); the outer one blends from CrashParams.Fov, so Fov 30, both others 60
		// and fovLerp 0.5 give 45.
		crashCamera.fieldOfView	= Mathf.Lerp(_crashParams.Fov, Mathf.Lerp(_fov, _followerCameraFov, _elapsed), fovLerp);

		// Distance grows as FOV narrows, so a follower FOV of 60 against a current 30 doubles it.
		float	scaledDistance	= _distance * (_followerCameraFov / crashCamera.fieldOfView);

		// The position is placed behind the car along the view direction, and then its height is
		// shifted to keep the original vertical offset.
		Vector3	oldPos	= _playerCar.transform.position + -transform.forward * scaledDistance;
		Vector3	fOffset	= oldPos - _playerCar.transform.position;
		oldPos.y		= oldPos.y + (_ralativePosition.y - fOffset.y);


		_postProcessor.SelectActiveContext(_playerCar.playerCarId);
		// Before DeathTime, effect values apply where EffectCurve is 0 and the saved scene values
		// where it is 1.
		if (_elapsed < _crashParams.DeathTime)
		{
			_postProcessor.Colorize					= Color.Lerp(_crashParams.EffectColor, _color, effectLerp);
			_postProcessor.BloomIntensity			= Mathf.Lerp(_crashParams.EffectBloomIntensity, _bloomIntensity, effectLerp);
			_postProcessor.BloomThreshold			= Mathf.Lerp(_crashParams.EffectBloomThreshold, _bloomThreshold, effectLerp);
			_postProcessor.HdrGamma					= Mathf.Lerp(_crashParams.EffectHdrGamma, _hdrGamma, effectLerp);

			_postProcessor.VignetteBeginRadius		= Mathf.Lerp(_crashParams.VignetteBeginRadius, _vignetteBeginRadius, effectLerp);
			_postProcessor.VignetteExpandRadius		= Mathf.Lerp(_crashParams.VignetteExpandRadius, _vignetteExpandRadius, effectLerp);
			_postProcessor.VignetteColor			= Color.Lerp(_crashParams.VignetteColor, _vignetteColor, effectLerp);
		}
		else
		{	
			// Turning isKinematic off makes later frames skip this block, so the death setup runs
			// once.
			if (_rigidbody.isKinematic)
			{
				_rigidbody.isKinematic = false;
				_rigidbody.useGravity = true;
				// Gravity with X and Z frozen lets the camera only drop straight down.
				_rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

				// The lean is sin(HeadLeanAngle) toward the camera's right or left at random; 30
				// degrees gives 0.5.
				_headLeanTarget	=	transform.right * (Mathf.Sin(_crashParams.HeadLeanAngle  * Mathf.Deg2Rad) * (float)Math.Sign(UnityEngine.Random.Range(-1f, 1f)));

				_deathColor				= _postProcessor.Colorize;
				_deathBloomThreshold	= _postProcessor.BloomThreshold;
				_deathBloomIntensity	= _postProcessor.BloomIntensity;
				_deathHdrGamma			= _postProcessor.HdrGamma;
			}

			float elapsed = (_elapsed - _crashParams.DeathTime);
			float deathLerp	= _crashParams.DeathCurve.Evaluate(elapsed);
			// In the death phase, physics drives the height instead of the computed one.
			oldPos.y = transform.position.y;

			_headLean = Vector3.Lerp(Vector3.zero, _headLeanTarget, deathLerp);
			transform.rotation = Quaternion.LookRotation(transform.forward, transform.up + _headLean);

			_postProcessor.Colorize					= Color.Lerp(_deathColor, _crashParams.DeathColor, deathLerp);
			_postProcessor.BloomIntensity			= Mathf.Lerp(_deathBloomIntensity, _crashParams.DeathBloomIntensity, deathLerp);
			_postProcessor.BloomThreshold			= Mathf.Lerp(_deathBloomThreshold, _crashParams.DeathBloomThreshold, deathLerp);
			_postProcessor.HdrGamma					= Mathf.Lerp(_deathHdrGamma, _crashParams.DeathHdrGamma, deathLerp);
		}

		/// this camera could not set quaternion.identity. If it will be set so, than speed effect will seem to be delayed. 
		/// set the position directly for the camera separated from the car. 
		/// Do not use transform.parent.

		if (_fixedCamera != null)
			transform.position = oldPos;

		// Dividing by timeScale counts real seconds: at timeScale 0.25, a 0.005 s frame adds 0.02.
		_elapsed += Time.deltaTime / Time.timeScale;
	}

	/// <summary>
	/// Strength num = max(1, log10(speed)) − 1, so speeds up to 10 give 0 and no debris, 100 gives
	/// 1 and 1000 gives 2; each count is num times a random value between the min and max counts,
	/// truncated and capped by the pool size.
	/// </summary>
	void
	GenerateFragments()
	{
		CrashControllerCache cache = Allocate();

		float num = Mathf.Log10(_collision.relativeVelocity.magnitude);
		num = Mathf.Max(1.0f, num) - 1.0f;

		int genNum = (int)(num * UnityEngine.Random.Range(_crashFragmentsParams.FragMinCount, _crashFragmentsParams.FragMaxCount));
		genNum = Mathf.Min(genNum, cache.fragments.Count);
		for (int i = 0; i < genNum; i++)
		{
			GameObject frag = cache.fragments[i];
			frag.transform.position = _collisionPosition + UnityEngine.Random.insideUnitSphere * _crashFragmentsParams.FragRandomPositionSpread;
			frag.GetComponent<Rigidbody>().AddExplosionForce(_crashFragmentsParams.FragAdditiveForce * num,
				_collisionPosition + UnityEngine.Random.insideUnitSphere * _crashFragmentsParams.FragRandomPositionSpread, 2.0f);
			frag.SetActive(true);
		}


		// All paint copies in the cache take the door colour of the player's car.
		UnityEngine.Color paintColor = _playerCar.GetComponent<CarVisual.CarVisual>().carPaint.Settings.Paint[CarPaintDetail.DOORS];
		for (int i = 0; i < cache.paintsMaterials.Count; i++)
		{
			cache.paintsMaterials[i].color = paintColor;
		}
		genNum = (int)(num * UnityEngine.Random.Range(_crashFragmentsParams.PaintsMinCount, _crashFragmentsParams.PaintsMaxCount));
		genNum = Mathf.Min(genNum, cache.paints.Count);
		for (int i = 0; i < genNum; i++)
		{
			GameObject frag = cache.paints[i];
			frag.transform.position = _collisionPosition + UnityEngine.Random.insideUnitSphere * _crashFragmentsParams.PaintsRandomPositionSpread;
			frag.GetComponent<Rigidbody>().AddExplosionForce(_crashFragmentsParams.PaintsAdditiveForce * num,
				_collisionPosition + UnityEngine.Random.insideUnitSphere * _crashFragmentsParams.PaintsRandomPositionSpread, 2.0f);
			frag.SetActive(true);
		}


		genNum = (int)(num * UnityEngine.Random.Range(_crashFragmentsParams.SparklesMinCount, _crashFragmentsParams.SparklesMaxCount));
		genNum = Mathf.Min(genNum, cache.sparkles.Count);
		for (int i = 0; i < genNum; i++)
		{
			GameObject frag = cache.sparkles[i];
			frag.transform.position = _collisionPosition + UnityEngine.Random.insideUnitSphere * _crashFragmentsParams.SparklesRandomPositionSpread;
			frag.GetComponent<Rigidbody>().AddExplosionForce(_crashFragmentsParams.SparklesAdditiveForce * num,
				_collisionPosition + UnityEngine.Random.insideUnitSphere * _crashFragmentsParams.SparklesRandomPositionSpread, 2.0f);
			frag.SetActive(true);
		}

		// The root is activated last, so the pieces appear together.
		cache.root.SetActive(true);
	}
}
