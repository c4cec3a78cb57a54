/*
 * Wraps a CarX physics car for drag and slalom racing. Awake caches the transform, rigidbody and
 * collider and sets up the wheels. Start chooses a collision-based ray tracer when an injected
 * IRoadCollision reports no fixed height, and a fixed-height tracer otherwise. Update then tracks
 * jumps and drives surface effects each frame. Nitro swaps the engine torque curve from
 * CarUpgradeData and a coroutine swaps it back. Controllers are stored one per type in a
 * dictionary, and auto-gear requests from several behaviours are counted so that a coroutine
 * shifts gears on each physics step while any request remains.
 */
using System.Collections;
using System.Collections.Generic;
using dependency;
using UnityEngine;
using CarX;
using dependency;

public class CarDragRace : MonoBehaviour
{
	/// <summary>
	/// Position of the car relative to one track's spline; after Init a trackId of -1 means no
	/// track has been assigned.
	/// </summary>
	public struct TrackPos
	{
		public int trackId;
		public float signedDist;
		public CachedSpline.SplinePosition position;

		public void Init()
		{
			trackId = -1;
			position = new CachedSpline.SplinePosition();
		}

		/// <summary>
		/// Copies the segment and positions into the struct's own SplinePosition instead of keeping
		/// the caller's reference, so Init must have run first to create that instance; a null pos
		/// stores zeros.
		/// </summary>
		public void Set(int id, CachedSpline.SplinePosition pos, float dist)
		{
			trackId = id;
			if(pos == null)
				position.Set(0, 0, 0);
			else
				position.Set(pos.segment, pos.position, pos.globalPosition);
			signedDist = dist;
		}

		public void Set(TrackPos src)
		{
			Set(src.trackId, src.position, src.signedDist);
		}
	}

	/// <summary>
	/// primary is the track the car is meant to be on, and from is the track it is coming from,
	/// followed until the car is close to primary.
	/// </summary>
	public struct DesiredTrack
	{
		public TrackPos primary;
		public TrackPos from;
		public float amplificaion; 

		public void Init()
		{
			from.Init();
			primary.Init();
		}
		
		public int trackId 
		{
			get { return primary.trackId; }
		}

		public int fromTrackId
		{
			get { return from.trackId; }
		}

		/// <summary>
		/// from is only seeded while it is still -1, so a later lane change leaves from on the old
		/// track for OnUpdate to follow.
		/// </summary>
		public void _SetTrackId(int track, CachedSpline.SplinePosition pos, float distance)
		{
			if (fromTrackId == -1)
				from.Set(track, pos, distance);
			primary.Set(track, pos, distance);
		}

		/// <summary>
		/// For example, with primary on track 2, from on track 1 and signedDistance 2.0, from's
		/// position and signed distance are recomputed against track 1; once |signedDistance| drops
		/// below 0.5, from copies primary and both ids match.
		/// </summary>
		public void OnUpdate(TrackControl track, CachedSpline.SplinePosition positionOnTrack, Vector3 position, float signedDistance)
		{
			primary.Set(trackId, positionOnTrack, signedDistance);
			
			if (fromTrackId == -1)
				from.trackId = trackId;
			
			if (fromTrackId != trackId)
			{ 
				if (Mathf.Abs(signedDistance) < 0.5f)
				{
					from.Set(primary);
				}
				else
					from.position = track.GetTrackInfo(position, fromTrackId, out from.signedDist, out var p, out var n, from.position);
			}
			else
				from.Set(primary);
		}
	}

	public class InAirInfo
	{
		public float start;
		public float duration;
	}

	public struct StartedAt
	{
		public float position;
		public int track;
	}
	
	/// <summary>
	/// One mile per hour is exactly 0.44704 metres per second.
	/// </summary>
	public static float mphToMetersPerSecond = 0.44704f;
	public static SingletonesHolder<CarDragRace> holder = new SingletonesHolder<CarDragRace>();

	private GameObject _geometry;
	[SerializeField] private Transform _locatorWheelFL;
	[SerializeField] private Transform _locatorWheelFR;
	[SerializeField] private Transform _locatorWheelRL;
	[SerializeField] private Transform _locatorWheelRR;
	[SerializeField] private Transform _locatorFrontPoint;
	
	private bool _smokeOnStartEnabled = true;
	/// <summary>
	/// -1 means no nitro animation time has been set.
	/// </summary>
	private float _nitroAnimationRelativeTime = -1f;

	private Transform _cachedTransform;
	private Rigidbody _cachedRigidbody;
	private CarRpmInterpolator _cachedRpm;
	private BoxCollider _cachedCollider;

	public DesiredTrack desiredTrack;

	/// <summary>
	/// A null pos with a valid track is resolved from the car's current position. Obstacle and
	/// TrackSteering positions are then reset so that neither keeps a position from the previous
	/// track.
	/// </summary>
	public void SetTrackId(int track, CachedSpline.SplinePosition pos = null, float distance = 0f)
	{
		if (pos == null && track != -1)
		{
			pos = TrackControl.Instance.Track(track).GetPositionOnSpline(transform.position);
		}
		desiredTrack._SetTrackId(track, pos, distance);
		if (obstacle != null)
			obstacle.ResetTrackPosition();
		var ts = GetController<TrackSteering>();
		if (ts)
			ts.ResetTrackPosition();
	}

	public bool DisableShading { get; set; }

	public Transform transform { get { return _cachedTransform; } }
	public Rigidbody rigidbody { get { return _cachedRigidbody; } }
	public BoxCollider collider { get { return _cachedCollider; } }

	public StartedAt startedAt = new StartedAt();
	public IObstacle obstacle;
	bool _crashed = false;
	CARXCar _carx;

	bool _isNitroActive = false;
    float _nitroTime = 0f;

	bool _isTurboActive = false;

	CarX.CarDesc.TorqueCurveSample[] _nitroCurve = null;
	CarX.CarDesc.TorqueCurveSample[] _nitroCurveBackup = null;

	int _playerCarId = -1;

	/// <summary>
	/// Setting true turns on the road collision box without a frame countdown, so any countdown
	/// already pending is left as it is.
	/// </summary>
	public bool crashed
	{
		get { return _crashed; }
		set 
		{
			_crashed = value; 
			if (_crashed) 
				ActivateRoadCollision ();
		}
	}

	public int nitroUsed { get; private set; }

	public int TestNitroGear { get; set; }
	public int TestUpgrade { get; set; }
	
	public bool isPlayerCar { get { return _playerCarId >= 0; } }
	public int playerCarId { get { return _playerCarId; } }
	/// <summary>
	/// True only for the single Update in which onStart changes from true to false.
	/// </summary>
	public bool isStarting { get; private set; }

	public bool isFalseStart { get; set; }

	public bool SuppressWaveEffect { get; set; }
	
	public bool onStart = true;
	bool wasOnStart = true;
	public string carName	
	{	
		get
		{
			// Computed once and cached, so renaming the object afterwards is not seen; for example
			// "Car(Clone)" gives "Car".
			if (_carName == null)
				_carName = this.name.Replace("(Clone)", string.Empty);
			return _carName;
		}	
		set
		{
			_carName = value;
		}
	}

	public float						frontPointOffset = 0f;

	public CarX.Car.MovingPlatformContainer movingGround { get { return carX.movingPlatform; } }

	public float			desiredSpeed = -1f;
	/// <summary>
	/// UpdateJump only counts down the road-collision frames while this is at least 4.
	/// </summary>
	public int				wheelsWithCollision = 4;
	public float			minHeight = 0f;
	internal List<Vector3>	srpoints = new List<Vector3>();
	public bool				isManualVelocity;
	public Vector3			manualVelocity;

	public string	driverName;
	string			_carName;

	public bool		drawGizmo;
	public List<Tuple<PhysicMaterial,CarX.IMaterial>> roadMaterials = new List<Tuple<PhysicMaterial,CarX.IMaterial>>();

	Animator _animatorDriver;

	carx_layer.RayTracerWithCollision rayTracer;
	IRoadCollision roadCollision;

	public System.Action onNitro = () => { };
	
	private List<InAirInfo> inAirInfo = new List<InAirInfo>();
	private InAirInfo currentJump = null;

	public GameObject geometry		{get{ return _geometry;}}
	public Transform	frontPoint		{get{ return _locatorFrontPoint;}	set{ _locatorFrontPoint = value;	}}
	public Transform	wheelFL			{get{ return _locatorWheelFL;	}	set{ _locatorWheelFL = value;		}}
	public Transform	wheelFR			{get{ return _locatorWheelFR;	}	set{ _locatorWheelFR = value;		}}
	public Transform	wheelRL			{get{ return _locatorWheelRL;	}	set{ _locatorWheelRL = value;		}}
	public Transform	wheelRR			{get{ return _locatorWheelRR;	}	set{ _locatorWheelRR = value;		}}

	public CarRpmInterpolator rpmInterpolator { get { return _cachedRpm; } }
	/// <summary>
	/// Prefers the smoothed value from the interpolator cached by InitCarX and falls back to the
	/// raw CarX rpm before that.
	/// </summary>
	public float rpm { get { return _cachedRpm != null ? _cachedRpm.rpm : _carx.rpm; } }

	public List<Tuple<PhysicMaterial,CarX.IMaterial>> RoadMaterials()
	{
		return roadMaterials;
	}

	public bool CollisionCacheState
	{
		set
		{
			if (roadCollision != null)
				roadCollision.SetCollisionCacheState(value);
		}
	}

	float clutchTimeout = 0f;
	float prevClutch = 1;

	void Awake()
	{
		_cachedTransform = gameObject.transform;
		_cachedCollider = gameObject.GetComponent<BoxCollider>();
		_cachedRigidbody = gameObject.GetComponent<Rigidbody>();
		
		isFalseStart = false;
		
		// Horizontal XZ distance from the car origin to the front locator; a point 3 m ahead and
		// 0.4 m to the side gives sqrt(9 + 0.16) ≈ 3.03. The front point and all four wheel
		// locators must be assigned before Awake.
		var frontD = frontPoint.position.z - this.transform.position.z;
		var sideD = frontPoint.position.x - this.transform.position.x;
		frontPointOffset = Mathf.Sqrt(frontD * frontD + sideD * sideD);
		
		_carx = gameObject.GetComponent<CARXCar>();

		// Existing skidmark components are replaced by SkidmarksWheelController unless
		// DisableShading is set; because the flag is read here, it only takes effect when set
		// before Awake.
		_locatorWheelFL.RemoveComponent<WheelSkidmark> ();
		_locatorWheelFR.RemoveComponent<WheelSkidmark> ();
		_locatorWheelRL.RemoveComponent<WheelSkidmark> ();
		_locatorWheelRR.RemoveComponent<WheelSkidmark> ();

		if (!DisableShading)
		{
			_locatorWheelFL.gameObject.AddComponent<SkidmarksWheelController> ();
			_locatorWheelFR.gameObject.AddComponent<SkidmarksWheelController> ();
			_locatorWheelRL.gameObject.AddComponent<SkidmarksWheelController> ();
			_locatorWheelRR.gameObject.AddComponent<SkidmarksWheelController> ();
		}

		desiredTrack.Init();

		// The driver animator comes from the first child of "geometry"; without it AnimateMoving
		// does nothing.
		var geom = gameObject.GetFirstChildByName("geometry");	
		if (geom)
			_animatorDriver = geom.transform.GetChild(0).GetComponent<Animator>();
	}

	void OnDestroy()
	{
		holder.Unregister(this);
	}

	void Update()
	{
		UpdateJump();
        
		UpdateFx();

		isStarting = !onStart && wasOnStart;
		wasOnStart = onStart;
	}

	void Start()
	{
		// If no IRoadCollision resolves, height stays 0 for the fixed-height tracer.
		var iRoadColl = DependencyInjectionExt.ResolveType<IRoadCollision>(this);
		crashed = false;
		IRayTracer rayTracer;
		float height = 0;
		if (iRoadColl != null && !iRoadColl.FixedHeight(out height))
		{
			roadCollision = iRoadColl.Instance();
			this.rayTracer = new carx_layer.RayTracerWithCollision(roadCollision, this);
			rayTracer = this.rayTracer;
		}
		else
			rayTracer = new carx_layer.FastRayTracer(height);
		
		carX.SetRayTracer(rayTracer);
		
		ClearJumps();

		StartFx();
		if (!DisableShading)
		{
			var ambient = gameObject.AddComponent<CarAmbient>();
			var shadow  = gameObject.AddComponent<CarShadow>();
			shadow.CarDragRace = this;
			shadow.CarAmbient = ambient;
		}
	}

	/// <summary>
	/// Adds one rounded-up boost to every torque sample and returns a new array, leaving the input
	/// untouched. For nitro 1 and displacement 2, 1 × (1.4 + 0.333) = 1.733, which becomes 2.
	/// </summary>
	CarX.CarDesc.TorqueCurveSample[] ApplyNitroUpgrade(float nitro, float displacement, CarX.CarDesc.TorqueCurveSample[] curve)
	{
		var boost = Mathf.Ceil(nitro * (1.4f + displacement / 6.0f));
		var result = new CarX.CarDesc.TorqueCurveSample[curve.Length];
		for (var i = 0; i < curve.Length; i++)
		{
			var item = new CarX.CarDesc.TorqueCurveSample();
			item.rpm = curve[i].rpm;
			item.torque = curve[i].torque + boost;
			result[i] = item;
		}
		return result;
	}

	/// <summary>
	/// Holds the car at the line: no starter, clutch disengaged, full brake, first gear and manual
	/// clutch. It then applies the description and caches the rpm interpolator.
	/// </summary>
	public void InitCarX()
	{
		carX.starter = 0.0f;
		carX.clutch = 0.0f;
		carX.brake = 1.0f;
		carX.gear = 1;
		carX.autoClutch = false;

		ApplyCarDesc();

		_cachedRpm = _carx.GetComponent<CarRpmInterpolator>();
	}

	public void ApplyTurbo(bool state)
	{
		_isTurboActive = state;
	}

	IEnumerator StopCarNitro(float duration)
	{
		yield return new WaitForSeconds(duration);
		_ApplyNitro(false);
	}

	/// <summary>
	/// Each call schedules its own stop, so the first timer to fire ends the nitro.
	/// </summary>
	public void ApplyNitro(float duration)
	{
		_ApplyNitro(true);
		StartCoroutine(StopCarNitro(duration));
	}

	public void ApplyCrashEffect()
	{
        if (PostProcessor.instance && isPlayerCar)
        {
            var camera = PostProcessor.instance.SceneCamera;
            var screenPoint = camera.WorldToScreenPoint(transform.position);
            Vector2 rgPoint = new Vector2();
            // Maps pixels to the range -1..1; the centre pixel 960 of a 1920-wide screen gives 0.
            rgPoint.x = (screenPoint.x / (float)camera.pixelWidth) * 2f - 1f;
            rgPoint.y = (screenPoint.y / (float)camera.pixelHeight) * 2f - 1f;
            PostProcessor.instance.SelectActiveContext(playerCarId);
            PostProcessor.instance.PlayCrashEffect(rgPoint);
        }
    }
    /// <summary>
    /// The haptic event is sent even when the state does not change. The early return means
    /// nitroUsed counts only real transitions, and it counts both on and off. The description is
    /// read, edited and written back, then applied and finalized in that order.
    /// </summary>
    public void _ApplyNitro(bool start)
	{		
		if (isPlayerCar)
			HapticIntegration.SetEvent(HapticIntegration.GameEvent.Nitro, start);
		if (_isNitroActive == start) 
			return;
		if (start)
			onNitro();

		var upgradeData = GetComponent<CarUpgradeData>();

		_nitroCurveBackup = upgradeData.defaultCurve;
		_nitroCurve = upgradeData.nitroCurve;
		// With _nitroTime equal to the full duration, getNitroRelativeTime gives 0; at half the
		// duration it would give 0.5.
		_nitroTime = upgradeData.nitroDuration;
			
		CarX.CarDesc desc;
		carX.GetCarDesc(out desc);

		desc.engine.torqueCurveSamples = start ? _nitroCurve : _nitroCurveBackup;
		carX.SetCarDesc(desc, false);
		
		ApplyCarDesc();
		carX.SetEngineTorqueCurveFinalize();

		_isNitroActive = start;
		if (start && PostProcessor.instance && isPlayerCar && Settings.Instance.levelData.raceType == LevelData.RaceType.Slalom && !SuppressWaveEffect)
		{
			var camera = PostProcessor.instance.SceneCamera;
			var screenPoint = camera.WorldToScreenPoint(transform.position);
			var rgPoint = new Vector2();
			rgPoint.x = screenPoint.x / (float)camera.pixelWidth * 2f - 1f;
			rgPoint.y = screenPoint.y / (float)camera.pixelHeight * 2f - 1f;
			PostProcessor.instance.SelectActiveContext (playerCarId);
			PostProcessor.instance.PlayDistortionWaveEffect (rgPoint);
		}
		nitroUsed++;
	}

	public float getNitroRelativeTime()
	{
		// Returns -1 when nitro is off.
		return IsNitroChargeActive == false ? -1.0f : 1.0f - _nitroTime / GetComponent<CarUpgradeData>().nitroDuration;
	}

	public float NitroTime { get { return _nitroTime; } }
	public bool IsNitroChargeActive { get { return _isNitroActive; } }
	public bool IsTurboChargeActive { get { return _isTurboActive || _isNitroActive; } }

	public float NitroAnimationRelativeTime {
		get {
			return _nitroAnimationRelativeTime;
		}
		set {
			_nitroAnimationRelativeTime = value;
		}
	}

	public bool SmokeOnStartEffectEnabled { get { return _smokeOnStartEnabled; } }

	public void enableSmokeOnStartEffect()
	{
		_smokeOnStartEnabled = true;
	}

	public void setFrontPoint(Transform frontPoint)
	{
		_locatorFrontPoint = frontPoint;
	}

	public void setWheelsLocators(Transform locatorWheelFL, Transform locatorWheelFR, Transform locatorWheelRL, Transform locatorWheelRR)
	{
		_locatorWheelFL = locatorWheelFL;
		_locatorWheelFR = locatorWheelFR;
		_locatorWheelRL = locatorWheelRL;
		_locatorWheelRR = locatorWheelRR;
	}

	public void notifyAsPlayerCar(int playerCarId)
	{
		_playerCarId = playerCarId;
	}

	public void ApplyCarDesc()
	{
		carX.ApplyCarDesc();
	}

	/// <summary>
	/// Places the car so its front point lands on pos; with an offset of 2 and a forward direction,
	/// the origin ends up 2 m behind pos.
	/// </summary>
	public void SetPosition(Vector3 pos, Vector3 direction)
	{
		gameObject.GetComponent<Rigidbody>().transform.forward = direction;
		gameObject.GetComponent<Rigidbody>().transform.position = pos - direction * frontPointOffset;
	}

	void OnDrawGizmos()
	{
		foreach (var p in srpoints)
			Gizmos.DrawSphere(p, 0.3f);
	}

	public CARXCar carX { get { return _carx; } }

	public void SleepCar(bool resetTransform)
	{
		if (resetTransform)
			transform.position = Vector3.one * -1000f;
		rigidbody.Sleep();
		carX.activeX = false;
		gameObject.SetActive (false);
	}

	public void AwakeCar()
	{
		rigidbody.WakeUp();		
		carX.activeX = true;
		gameObject.SetActive (true);
	}

	public void AnimateMoving(TrackControl.Arrangement where)
	{		
		if (_animatorDriver != null)
			_animatorDriver.SetTrigger(where == TrackControl.Arrangement.Left ? "left" : "right");
	}

	public bool InJump { get { return currentJump != null; } }

	GameObject roadCollisionBox = null;
	int disableInFrames = 0;

	/// <summary>
	/// Creates a child box on the first call, copying this collider and raised by 0.2, on the
	/// CarRoadCollision layer; later calls only reactivate it. A frame count can only lengthen a
	/// pending countdown: with 10 frames pending, a request for 5 keeps 10.
	/// </summary>
	public void ActivateRoadCollision(int in_disableInFrames = -1)
	{
		if (roadCollisionBox == null)
		{
			roadCollisionBox = new GameObject("__road_collision");

			var collision = roadCollisionBox.AddComponent<BoxCollider>();

			roadCollisionBox.transform.parent = transform;
			roadCollisionBox.transform.localPosition = Vector3.zero;
			roadCollisionBox.transform.localRotation = Quaternion.identity;

			BoxCollider srcCollider = GetComponent<BoxCollider>();

			collision.size = srcCollider.size;
			collision.center = srcCollider.center + new Vector3(0, 0.2f, 0);

			roadCollisionBox.layer = LayerMask.NameToLayer("CarRoadCollision");
		}
		else
		{
			roadCollisionBox.SetActive(true);
		}
		
		if(in_disableInFrames > 0)
			disableInFrames = Mathf.Max(disableInFrames, in_disableInFrames); 
	}

	public void JumpStarted()
	{
		// Records a new flight using real time, appends it to Jumps and enables the road collision
		// box.
		currentJump = new InAirInfo();
		currentJump.start = Time.realtimeSinceStartup;
		currentJump.duration = 0;

		inAirInfo.Add(currentJump);
		
		ActivateRoadCollision();
	}

	public void JumpEnded()
	{
		if (isPlayerCar)
			StagesManager.instance.OnEvent (StageBase.StageEvent.Jump, this);

		// The road box stays on for 16 more frames, and only frames with all wheels in contact
		// count toward them.
		disableInFrames = 16;
		currentJump = null;
	}

	/// <summary>
	/// After 0.3 s in the air the clutch is disengaged once, its previous value is saved, and a 0.1
	/// s timer is armed. The timer only runs after landing, so the saved clutch value comes back
	/// 0.1 s after touchdown.
	/// </summary>
	void UpdateJump()
	{
        if (disableInFrames > 0)
		{
			if(wheelsWithCollision >= 4)
				disableInFrames--;
			
			if (disableInFrames == 0)		
				roadCollisionBox.SetActive(false);
		}
		
		if (currentJump != null)
		{
			currentJump.duration += Time.deltaTime;
			if (currentJump.duration > 0.3f && clutchTimeout <= 0)
			{
				clutchTimeout = 0.1f;
				prevClutch = carX.clutch;
				carX.clutch = 0.0f;
			}
		}
		else
		{
			if (clutchTimeout > 0)
			{
				clutchTimeout -= Time.deltaTime;
				if (clutchTimeout <= 0)
					carX.clutch = prevClutch;
			}
		}
	}

	public float JumpDuration { get { return currentJump == null ? 0 : currentJump.duration; } }

	void ClearJumps()
	{
		inAirInfo.Clear();
		currentJump = null;
	}

	public List<InAirInfo> Jumps { get { return inAirInfo; } }

	/// <summary>
	/// Holds one controller per type key; adding under a key that is already present replaces the
	/// old entry.
	/// </summary>
	internal Dictionary<System.Type, CarController> activeControllers = new Dictionary<System.Type, CarController>();
	public Dictionary<System.Type, CarController> ActiveControllers { get { return activeControllers; } }


	[System.NonSerialized] public RearrangeController rearrange = null;
	internal bool forcedRearrange { get { return rearrange != null; } }
	public void Add(CarController controller)
	{
		Add (controller, controller.GetType ());
	}
	public void Remove(CarController controller)
	{
		Remove (controller, controller.GetType ());
	}
	/// <summary>
	/// Registers under T rather than the runtime type. GetController&lt;T&gt; looks up the exact
	/// key, so a subclass added with Add(controller) is not found by a query for its base type.
	/// </summary>
	public void AddT<T>(T controller) where T : CarController
	{
		Add (controller, typeof (T));
	}
	public void RemoveT<T>(T controller) where T : CarController
	{
		Remove (controller, typeof (T));
	}
	public void Add(CarController controller, System.Type t)
	{
		activeControllers [t] = controller;
	}
	public void Remove(CarController controller, System.Type t)
	{
		activeControllers.Remove (t);
	}
	public T GetController<T>() where T : CarController
	{
		if (!activeControllers.ContainsKey (typeof(T))) 
			return null;
		return activeControllers [typeof(T)] as T;
	}
	public CarController GetController(System.Type t)
	{
		CarController result;
		if (!activeControllers.TryGetValue (t, out result))
			return null;
		return result;
	}
	public void ActivateControllers(bool state)
	{
		foreach (var c in activeControllers.Values)
			c.enabled = state;
	}
	/// <summary>
	/// Activates the controller, calls OnRaceStart and records it on the stage; this method itself
	/// never touches activeControllers.
	/// </summary>
	public void AddController(CarController ctrl, StageBase stageOwner = null)
	{
		ctrl.SetActive(true);
		ctrl.OnRaceStart();
		if (stageOwner != null)
			stageOwner.controllers.Add (ctrl);
	}
	public void DelController(CarController ctrl, StageBase stageOwner)
	{
		ctrl.SetActive(false);
		if (stageOwner != null)
			stageOwner.controllers.Remove (ctrl);
	}
	/// <summary>
	/// Does nothing when no controller of type T is registered.
	/// </summary>
	public void DelController<T>(StageBase stageOwner = null) where T : CarController
	{
		T ctrl = GetController<T> ();
		if (ctrl)
			DelController (ctrl, stageOwner);
	}

	public CarSound csound { get; internal set; }

	public void SetForceTyreSound(bool state)
	{
		if (csound)
			csound.isForceTyre = state;
	}

	public int maxCollisionEffects = 4;
	int effectTrack = -1;
	public float fxThresholdSpeed = 30f;

	TrackControl						track;

	public List<GameObject> flaresDrag, flaresSlalom;
	/// <summary>
	/// The rear effect point sits midway between the rear wheels and faces backward; without wheel
	/// locators it falls back to 2 m behind and 0.25 m up. The collision effect pool and the
	/// collision callback are only set up when the track has trackEffects.
	/// </summary>
	void StartFx()
	{
		track = TrackControl.Instance;
		roadLayer = LayerMask.NameToLayer("RoadCollision");
		var attach = new GameObject("__RearWheelsEffect").transform;
		attach.parent = transform;
		if (wheelRL != null && wheelRR != null)
		{
			attach.position = (wheelRL.position + wheelRR.position) * 0.5f;
		}
		else
		{
			attach.localPosition = Vector3.forward * (-2f) + Vector3.up * 0.25f;
		}
		attach.forward = -transform.forward;
		surfaceEffect = new FxContainer(attach);

		if (!csound)
			csound = GetComponent<CarSound>();

		if (track.trackEffects != null)
		{
			collisionEffects = new FxContainer[maxCollisionEffects];
			for (int i = 0; i < maxCollisionEffects; i++)
			{
				var attPoint = new GameObject("_Attach_point_" + i);
				attPoint.transform.parent = transform;
				collisionEffects[i] = new FxContainer(attPoint.transform);
				currentCollision = 0;
			}
			this.SetupCollisionReaction(FxOnCollision);
		}
	}

	FxContainer 	surfaceEffect;
	FxContainer[] 	collisionEffects;
	int 			currentCollision = 0;

	/// <summary>
	/// Collisions are ignored after a crash, and road-layer contacts play no sound. The effect is
	/// chosen by the relative velocity projected on the first contact normal.
	/// </summary>
	void FxOnCollision(Collision collision)
	{
		if (crashed)
			return;
		var car = this;
		var colliderLayer = collision.collider.gameObject.layer;
		if (csound && colliderLayer != roadLayer)
		{
			csound.PlayCollisionSound();
			if (isPlayerCar) HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.Collision);
		}

		var speed = Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal);
		var effect = track.trackEffects.Get(car, speed);
		if (effect != null && effect.particles != null)
		{
			var fx = collisionEffects[currentCollision];
			fx.Move(collision.contacts[0].point, -car.transform.forward);
			fx.Start(effect.particles);
		}
	}

	/// <summary>
	/// Particles restart only when the track id changes; below fxThresholdSpeed mph (30 by default)
	/// they are paused.
	/// </summary>
	void UpdateFx()
	{
		if (desiredTrack.trackId != effectTrack)
		{
			effectTrack = desiredTrack.trackId;
			if (track == null)
				return;
			var trackEffect = track.TrackEffect(effectTrack);
			surfaceEffect.Start(trackEffect == null ? null : trackEffect.particles);
		}

		if (carX.speedMPH < fxThresholdSpeed)
			surfaceEffect.Pause();
		else
			surfaceEffect.Play();
	}

	int roadLayer;

	int gearsUp = 0;
	int gearsDown = 0;
	float _prevSpeed = 0;

	/// <summary>
	/// Moves the counter by one only when the flag changes: false to true adds 1, true to false
	/// subtracts 1.
	/// </summary>
	public void update(ref int counter, bool prev, bool curr)
	{
		if(prev != curr) counter += !curr ? -1 : 1;
	}
	int checkRpmCounter;
	Dictionary<MonoBehaviour, Tuple<bool,bool>> states = new Dictionary<MonoBehaviour, Tuple<bool, bool>>();
	/// <summary>
	/// gearsUp and gearsDown count the behaviours that want each direction. If two behaviours both
	/// request gear up, gearsUp is 2; after one is removed it is 1 and shifting continues.
	/// </summary>
	public void SetAutoGear(MonoBehaviour behaviour, bool gearUp = true, bool gearDown = true)
	{
		Tuple<bool,bool> pr;
		if (!states.TryGetValue(behaviour, out pr))
			pr = Tuple.Create(false, false);

		update(ref gearsUp, pr._1, gearUp);
		update(ref gearsDown, pr._2, gearDown);

		pr._1 = gearUp;
		pr._2 = gearDown;

		states[behaviour] = pr;

		StartCoroutine(CheckRpm());
	}
	public void RemoveAutoGear(MonoBehaviour behaviour)
	{
		Tuple<bool,bool> pr;
		if (states.TryGetValue(behaviour, out pr))
		{
			update(ref gearsUp, pr._1, false);
			update(ref gearsDown, pr._2, false);
			states.Remove(behaviour);
		}
	}
	float _gearDownRpmFactor = 0.5f;
	/// <summary>
	/// Incrementing checkRpmCounter makes every older loop exit at its next check. On each physics
	/// step the loop shifts up when rpm ≥ optimal − greenZoneWidth and shifts down when gear &gt; 1
	/// and rpm &lt; optimal × 0.5. For example, optimal 6000 and width 500 give an upshift at 5500
	/// and a downshift below 3000. It acts only in forward gears and never during a shift.
	/// </summary>
	IEnumerator CheckRpm(float switchThreshold = 0)
	{
		int currCounter = ++checkRpmCounter;

		var car = this;
		yield return new WaitForFixedUpdate();

		var carRpm = car.rpmInterpolator;

		while (currCounter == checkRpmCounter && (gearsUp > 0 || gearsDown > 0))
		{
			if (car.carX.gear > 0	&& 
				!car.carX.isShifting)
			{
				if (gearsUp > 0 && car.carX.rpm >= carRpm.optimal - carRpm.greenZoneWidth)
					car.carX.GearUp();
				else if (gearsDown > 0 && car.carX.gear > 1 && car.carX.rpm < carRpm.optimal * _gearDownRpmFactor)
					car.carX.GearDown();
			}
			yield return new WaitForFixedUpdate();
		}
	}
}
