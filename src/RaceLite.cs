/*
 * Runs a one-car drag race simulation for the view held in OpponentsView. StartRace sets the
 * finish distance, builds and upgrades the player car, turns the physic materials into CarX
 * materials, places cars on the start tracks and activates the stage. In Fast mode StartAsync
 * launches AsyncJob, which steps physics in a loop within a per-frame time budget; otherwise
 * FixedUpdate steps once per physics tick. Stage processors raise _finished, and Update then hands
 * the stats to the view and tears everything down. The static instance, OpponentsView and
 * PhysicsHandler.EmptyFixedUpdate are shared with other code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class RaceLite : MonoBehaviour
{
    /// <summary>
    /// Gap between cars that share a start track. PlaceCarOnStart divides it by the race length to
    /// get a global spline offset.
    /// </summary>
    private const float StartOffsetDistance = 5;

    static RaceLite _instance;

    public static RaceLite Instance { get { return _instance; } }

    /// <summary>
    /// Set by the caller before the race starts and cleared to null by Update once the race is
    /// over, which also stops FixedUpdate from stepping.
    /// </summary>
    public static IOpponentsView OpponentsView { get; set; }

    [SerializeField]
	private TrackControl _track;
    [SerializeField]
    private int[] _startTracks;

	[SerializeField]
    private PhysicMaterial[] _raceMaterials;

    [SerializeField]
	private int _preProcessCarsSteps;

    [SerializeField]
    private StageBase _stage;

    [SerializeField]
    private List<CarDragRace> _cars = new List<CarDragRace>();

    /// <summary>
    /// Raised by the stage processors registered in Awake, or by the step cap in AsyncJob; the next
    /// Update then turns it into _exit.
    /// </summary>
    private bool _finished = false;

    private bool _exit = false;

    /// <summary>
    /// Keeps a second AsyncJob from starting: StartAsync waits while it is set, and Update clears
    /// it at teardown, which also ends the job loop.
    /// </summary>
    private bool _asyncJobWorking = false;

    private CarDragRace _car;

	/// <summary>
	/// Counts simulation steps. FixedUpdate uses the first call only to move it from 0 to 1, and
	/// AsyncJob uses it as a step cap.
	/// </summary>
	private int _times;

    /// <summary>
    /// Seconds of stepping AsyncJob may spend before yielding a frame. It applies only when
    /// Race.IsSimulator accepts the view.
    /// </summary>
    public float processingTime = 0.035f;

    private void OnDestroy()
	{
        dependency.DependencyInjectionExt.UnregisterDependency(this);

        if (_car) {
		    DestroyImmediate(_car.gameObject);
        }

        StopAllCoroutines();

        // Clears the flag AsyncJob raises while it is yielded, so physics handlers are not left in
        // that state after this object is gone.
        PhysicsHandler.EmptyFixedUpdate = false;

        _instance = null;
	}

    void SetupFinish() {
        // Needs OpponentsView to be set, because its Distance indexes the table of race lengths.
        _track.InitRaceDistance(Opponents.Distance.Lengths[OpponentsView.Distance]);
    }

	/// <summary>
	/// Returns null and logs an error when the asset cannot be loaded. Otherwise it removes a
	/// sphere collider from the children and the root box collider; the box collider's rigidbody is
	/// made kinematic before the collider is destroyed.
	/// </summary>
	CarDragRace LoadCar(string carName, bool lookInPreloaded = true)
	{
		UnityEngine.Object carObject = GameAssetLoader.Instance.LoadCar(carName);
		if(!carObject)
		{
			Debug.LogError("Can't load car by name " + carName);
			return null;
		}

		GameObject car = Instantiate(carObject, Vector3.zero, Quaternion.identity) as GameObject;

        car.gameObject.SetActive(true);
		car.name = carName;

		SphereCollider sphereCollider = car.GetComponentInChildren<SphereCollider>();
		if(sphereCollider != null)
		{
			DestroyImmediate(sphereCollider);
		}

		BoxCollider bc = car.GetComponent<BoxCollider>();
		if(bc != null)
		{
			bc.attachedRigidbody.isKinematic = true;
			DestroyImmediate(bc);
		}

		return car.GetComponent<CarDragRace>();
	}

    CarDragRace CreateCar(string carName, string driverName, int playerCarId)
    {
		var race_car = LoadCar(carName);
		race_car.driverName = driverName;
		race_car.gameObject.layer = LayerMask.NameToLayer("Cars");
		if (playerCarId >= 0)
			race_car.notifyAsPlayerCar(playerCarId);
				
		// Registers the car under its driver name only if that name is still free, but the car is
		// always added to _cars.
		CarDragRace currentCar = CarDragRace.holder.Resolve(race_car.driverName);
        if(null == currentCar)
        {
			CarDragRace.holder.Register(race_car, race_car.driverName);
        }
				
		race_car.InitCarX();
        _cars.Add(race_car);
        return race_car;
    }

    void CreateCars() {

        // Any car still registered as "player" is unregistered and dropped, so the player car is
        // created from OpponentsView.Car.
        _car = CarDragRace.holder.Resolve("player");
        if (_car)
        {
            CarDragRace.holder.Unregister(_car);
            _car = null;
        }

        if (null == _car) {
            _car = CreateCar(OpponentsView.Car.Name, "player", -1);
            _car.DisableShading = true;
            // Fast runs hide every renderer on the car.
            if (OpponentsView.Fast) {
                var renderers = new List<Renderer>(_car.GetComponentsInChildren<Renderer>());
                renderers.ForEach(x => { x.enabled = false; });
            }
        }
        else
        {
            _car.rigidbody.velocity = Vector3.zero;
            _car.rigidbody.drag = 0;
            _car.rigidbody.angularVelocity = Vector3.zero;
            _car.rigidbody.angularDrag = 0;
            _car.transform.position = Vector3.up;
            _car.transform.forward = Vector3.forward;
            _car.carX.rpm = 800;

            _car.InitCarX();
            _cars.Add(_car);
        }

        CarUpgradeData carUpgradeData = _car.GetComponent<CarUpgradeData>();

        carUpgradeData.upgrades = OpponentsView.UpgradeList;
        // Opponents get the view's quota applied, and players get its boosters.
        if (!OpponentsView.IsPlayer)
        {
            carUpgradeData.isOpponent = true;
            carUpgradeData.Quota = OpponentsView.Quota;
            carUpgradeData.ApplyOpponent();
        }
        else
        {
            carUpgradeData.boosters = OpponentsView.BoostersList;
            carUpgradeData.ApplyPlayer();
        }

        // Switches the car to CarX position integration and puts its FakeCarPhysic into test-race
        // mode.
        _car.carX.positionIntegration = true;
        FakeCarPhysic physic = _car.GetComponent<FakeCarPhysic>();
        physic.IsTestRace = true;

        _finished = false;
    }

    /// <summary>
    /// In Fast mode, runs whole physics steps back to back: PhysicsUpdate followed by every
    /// registered PhysicsHandler.FixedUpdate, until the race finishes or the job is cancelled.
    /// performaceCalculate raises the limit so the run is not split across frames, and it logs the
    /// duration.
    /// </summary>
    IEnumerator AsyncJob(float timeLimit)
	{
        PhysicsHandler.EmptyFixedUpdate = false;
		float timeStampBegin = Time.realtimeSinceStartup;
        if (performaceCalculate)
        {
            timeLimit = 10000000;
        }

        bool interrupted = false;

        while (_asyncJobWorking && !_finished)
		{
			// Cap on the run: once the count read before the increment passes 6000, the race is
			// forced to finish.
			if(_times++ > 6000)
			{
				_finished = true;
			}
			PhysicsUpdate();

			int Count = PhysicsHandler.PhysicsHandlers.Count;
			bool shouldCleanup = false;
			// The count is read before the loop, and null handlers are only flagged. They are
			// removed after the loop so that the indexes stay valid while iterating, and the loop
			// breaks as soon as a handler finishes the race.
			for(int i = 0; i < Count; ++i)
			{
				if (_finished)
					break;

				PhysicsHandler handler = PhysicsHandler.PhysicsHandlers[i];
				
				if(handler != null)
				{
					handler.FixedUpdate();
				}
				else
				{
					shouldCleanup = true;
				}
			}
			
			if(shouldCleanup)
			{
				PhysicsHandler.PhysicsHandlers.RemoveAll(x => x == null);
			}

		    // Out of budget: EmptyFixedUpdate is raised across the yielded frame and cleared on
		    // resume, and the clock restarts. With processingTime 0.035, about 35 ms of steps run
		    // per frame.
		    if (Time.realtimeSinceStartup - timeStampBegin > timeLimit)
		    {
                PhysicsHandler.EmptyFixedUpdate = true;
                interrupted = true;

                yield return null;

                PhysicsHandler.EmptyFixedUpdate = false;
                timeStampBegin = Time.realtimeSinceStartup;
		    }
		}

        if (performaceCalculate)
        {
            Debug.Log(string.Format("PerformaceCalculate {0} interuppted {1}", (Time.realtimeSinceStartup-timeStampBegin), interrupted));
        }

        PhysicsHandler.EmptyFixedUpdate = false;
	}

    
    /// <summary>
    /// The very first call only advances _times. After that, only non-Fast views are stepped here,
    /// because Fast runs are stepped by AsyncJob.
    /// </summary>
    void FixedUpdate() {
        if (_exit) {
            return;
        }

        if (_times == 0) {
            ++_times;
            return;
        }

        if (OpponentsView != null && !OpponentsView.Fast)
        {
            // update cars here
            PhysicsUpdate();
        }
    }

	/// <summary>
	/// Waits until any previous job has released the flag, claims it, and waits one more frame. It
	/// then starts AsyncJob with processingTime for simulator views and an effectively unlimited
	/// 1e6 seconds for others.
	/// </summary>
	IEnumerator StartAsync()
	{
		if(OpponentsView.Fast == false)
			yield break;
		
		while(_asyncJobWorking)
		{
			yield return null;
		}
		
        _asyncJobWorking = true;

		yield return null;

		StartCoroutine(AsyncJob(Race.IsSimulator(OpponentsView) ? processingTime : 1e6f));
	}

    RaceStats _stats;

    /// <summary>
    /// Works in two phases: the Update that sees _finished sets _exit, and the next Update collects
    /// results and tears the race down.
    /// </summary>
    void Update() {
        if (_exit) {
            _exit = false;

            var player = dependency.DependencyInjectionExt.ResolveObject<AiDrag>( this, "player", true);

            if (null != player)
            {
                float time = _stats.GetRaceTime("player");
                var carStats = _stats.GetCarStats("player");
                
                Opponents.Stats stats = new Opponents.Stats();
                stats.Time = time;
                stats.Speed = (float)player.FinishSpeed;
                stats.Accel = (float)player.FinishAccel;
                stats.Accel2 = (float)player.FinishAccel2;
                stats.SpeedByTime = player.speedByTime;
                stats.raceFail = !carStats.success;

                // When the view does not consume the stats, they are cached on the car's race
                // data. A failed run only sets the fail flag for the raced distance, and every
                // other distance gets the player's recorded time for it.
                if (!OpponentsView.ProcessRaceStats(stats)) {
                    if (!carStats.success) {
                        OpponentsView.Car.RaceData[OpponentsView.Distance].opponentStatsWithFails = true;
                    } else {
                        OpponentsView.Car.RaceData[OpponentsView.Distance].raceCache.Add(new Opponents.QuotaStat(OpponentsView.Quota, stats));
                    }

                    for (int i = 0; i < Opponents.Distance.Lengths.Length; ++i) {
                        if (i != OpponentsView.Distance) {
                            OpponentsView.Car.RaceData[i].raceCache.Add(new Opponents.QuotaStat(player.RaceTimes[i]));
                        }
                    }
                }

                _stats.Reset();
            }

            if (null != player)
                player.Reset();

            // Iterates over a copy of the current stages, then empties the manager's list after
            // each stage is reset and deactivated.
            foreach (var stage in new List<StageBase>(StagesManager.CurrentStages())) {
                foreach (var c in stage.controllers)
                {
                    c.Reset();
                }
                stage.Deactivate();
            }
            StagesManager.CurrentStages().Clear();

            OpponentsView.OnRaceOver();

            CarDragRace.holder.Unregister(_car);
            Destroy(_car.gameObject);
            _car = null;

            // Ending the job flag stops a running AsyncJob. Reset clears the car list, and
            // OpponentsView is cleared last because OnRaceOver above still reads it.
            _asyncJobWorking = false;
            Reset();

            PhysicsHandler.EmptyFixedUpdate = true;

            OpponentsView = null;
            return;
        }

        if (_finished) {
            _exit = true;
        }
    }

    /// <summary>
    /// Order matters: per-car minHeight and srpoints are reset before the CarX pre, fixed and post
    /// ticks. Wheel contact is read only after the step completes.
    /// </summary>
    void PhysicsUpdate()
	{
        foreach (CarDragRace car in _cars)
        {
            car.minHeight = 100;
            car.srpoints.Clear();
        }
        CarX.Simulator.instance.UpdateWheels();

        CarX.Simulator.instance.PreFixedTickUpdate();
        CarX.Simulator.instance.FixedTickUpdate();
        CarX.Simulator.instance.PostFixedTickUpdate();

        foreach (CarDragRace car in _cars)
        {
            car.wheelsWithCollision = car.carX.WheelsOnRoad();
        }
	}

	/// <summary>
	/// Spreads the cars evenly over the configured start tracks in consecutive groups. For example,
	/// 3 cars and 2 tracks give a group size of ceil(1.5) = 2: cars 0 and 1 get _startTracks[0],
	/// and car 2 gets _startTracks[1].
	/// </summary>
	int[] SelectStartPoints()
	{
		List<int> result = new List<int>();
		int groupSize = Mathf.Max(1, Mathf.CeilToInt(_cars.Count / (float)_startTracks.Length));
		for(int i = 0; i < _cars.Count; ++i)
		{
			int index = Mathf.FloorToInt((float)(i / groupSize));
			result.Add(_startTracks[index]);
		}
						
		return result.ToArray();
	}

	void Awake () 
	{
        _instance = this;

        dependency.DependencyInjectionExt.RegisterDependency<RaceLite>( this);

        _stats = GetComponent<RaceStats>();
		Reset();
        
		// Both processors end the race by raising _finished; the accident processor also logs an
		// error.
		StagesManager.SetupProcessor((CarDragRace car, StageBase.StageEvent sevent) =>
		{
			_finished = true;
			return false;
		}, StageBase.StageEvent.RaceOver);

		StagesManager.SetupProcessor((CarDragRace car, StageBase.StageEvent sevent) =>
		{
			_finished = true;
			Debug.LogError("CarAccident");
			return false;
		}, StageBase.StageEvent.CarAcciedent);
	}
    
	void Start()
	{
		StartRace();
	}

	/// <summary>
	/// offset is zero or negative and counts cars already placed on this track. For example, offset
	/// -1 on a 400-long race gives -1 * 5 / 400 = -0.0125 along the spline. A marker fixes the pose
	/// directly; otherwise the car is snapped to the closest track point.
	/// </summary>
	void PlaceCarOnStart(CarDragRace car, int trackN, int offset = 0, Transform startMarker = null)
	{
		CachedSpline.SplinePosition position = _track.StartPosition(trackN).Duplicate();
	
		// calc offset in global space
		float globalOffset = offset * StartOffsetDistance / _track.GetRaceLength();

		position.globalPosition += globalOffset; position.position += globalOffset;

		car.startedAt = new CarDragRace.StartedAt() { track = trackN, position = position.globalPosition };

		Tuple<int, CachedSpline.SplinePosition, float> from;
		if(startMarker != null)
		{
			car.SetPosition(startMarker.position, startMarker.forward);
			
			from = _track.GetTrack(startMarker.position, -1, false);

			float distanceSide;
			Vector3 closestPoint, worldForward;
			var position1 = _track.GetTrackInfo(startMarker.position, trackN, out distanceSide, out closestPoint, out worldForward, position);
		
			car.desiredTrack.primary.Set(trackN, position1, distanceSide);
			car.desiredTrack.from.Set(from._1, from._2, from._3);
		}
		else
		{
			Vector3 closestPoint, worldForward;
			CachedSpline.SplinePosition position2 = new CachedSpline.SplinePosition();
			_track.GetTrackInfo(position.globalPosition, trackN, out closestPoint, out worldForward, position2);
			
			car.SetPosition(closestPoint, worldForward);
		
			car.desiredTrack.from.Set(trackN, position2, 0);
			car.desiredTrack.primary.Set(trackN, position2, 0);
		}

        car.ApplyCarDesc();
	}

    /// <summary>
    /// Calls SetupFinish, so OpponentsView must already be set.
    /// </summary>
    public void Reset() {
        SetupFinish();
        _car = null;
		_times = 0;
        _exit = false;
        _finished = false;
        _cars.Clear();
    }

    public bool performaceCalculate;

	public void StartRace()
	{
        SetupFinish();
        // Cars must exist before SelectStartPoints, which sizes its result by _cars.Count.
        CreateCars();

		int[] startTracks = SelectStartPoints();

        var materials = new List<Tuple<PhysicMaterial, CarX.IMaterial>>();
		foreach(PhysicMaterial raceMaterial in _raceMaterials)
		{
            GameObject go = new GameObject(raceMaterial.name);
            CarX.Material mat = go.AddComponent<CarX.Material>();
			go.transform.parent = this.transform;

            // Names are matched case-insensitively. A material with an unknown name is logged and
            // skipped, but its GameObject has already been created under this object.
            if (raceMaterial.name.ToLower() == "grass") mat.surfaceType = CarX.SurfaceType.Grass;
			else if(raceMaterial.name.ToLower() == "sand") mat.surfaceType = CarX.SurfaceType.Sand;
            else if (raceMaterial.name.ToLower() == "asphalt") mat.surfaceType = CarX.SurfaceType.Asphalt;
            else if (raceMaterial.name.ToLower() == "snow") mat.surfaceType = CarX.SurfaceType.Snow;
            else if (raceMaterial.name.ToLower() == "ice") mat.surfaceType = CarX.SurfaceType.Ice;
            else if (raceMaterial.name.ToLower() == "earth") mat.surfaceType = CarX.SurfaceType.Earth;
            else { Debug.Log("Unknown physic material type"); continue; }

            mat.friction = raceMaterial.staticFriction;
            mat.rollFriction = raceMaterial.dynamicFriction;

            materials.Add(Tuple.Create(raceMaterial, (CarX.IMaterial)mat));
        }

		StartMarker startMarker = dependency.DependencyInjectionExt.ResolveType<StartMarker>(this);
		
		int[] localOffsets = new int[_track.tracks.Length];
		for(int carN = 0; carN < _cars.Count; ++carN)
		{
			int valueAtCarN = startTracks[carN];
            // A marker registered under the start track's number takes precedence over the general
            // one. A car whose index exceeds that marker's list is placed on the spline instead.
            StartMarker localMarker = dependency.DependencyInjectionExt.ResolveType<StartMarker>(this, valueAtCarN.ToString(), true);
			var currentMarker = localMarker != null ? localMarker : startMarker;
			Transform marker = currentMarker.markers.Count <= carN ? null : currentMarker.markers[carN];
			PlaceCarOnStart(_cars[carN], valueAtCarN, localOffsets[valueAtCarN], marker);
			// Each further car on the same track starts one StartOffsetDistance further back.
			localOffsets[valueAtCarN]--;

            _cars[carN].roadMaterials = materials;
		}

		_stage.activate();
		// One physics step settles the placed cars before the asynchronous stepping begins.
		PhysicsUpdate();
		
		StartCoroutine(StartAsync());
	}
}
