/*
 * Drives a traffic car along a CachedSpline by advancing a normalized position pos, with 0 and 1
 * as the ends, at splineSpeed scaled by speedCoeff. speedCoeff eases toward 0 while something is
 * close ahead and back toward 1 otherwise. Route changes and MoveAway move the car onto another
 * spline along a BezierRearrange curve, and the registered obstacle track is switched at the
 * curve's midpoint. The car registers itself with Obstacles under a track id. It only takes a
 * pooled visual and becomes active while pos lies inside a visible range. All route state lives in
 * a TrafficDump struct so Dump and Restore can snapshot and roll back the agent. DoStart must run
 * before UpdateAgent and leaves the object inactive.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class TrafficAgent : MonoBehaviour, IObstacle
{
    /// <summary>
    /// Holds every per-run route field. The private and public properties below only read and write
    /// this struct, so a snapshot captures them all at once.
    /// </summary>
    internal struct TrafficDump
    {
        internal Boolean isActive;

        internal CachedSpline theWay;
        internal RouteChange routeChange;
        internal List<RouteChange> nextChanges;
        internal float speed;
        internal float timeOffset;
        internal TrackDirection direction;
        internal float pos;
        internal float obstaclePos;
        internal int currentTrack;
        internal float oncomingTargetTimer;
        internal BezierRearrange rearrange;
        internal bool rotateAfterRearrange;
        internal bool splineChanged;
        internal float positionBefore;
        internal float positionAfter;

        /// <summary>
        /// Copying the struct copies the fields, but the list and the curve are references. They
        /// get fresh copies so that later changes to the agent cannot alter the snapshot.
        /// </summary>
        internal TrafficDump Dump(Boolean isActive) {
            TrafficDump dump = this;
            dump.nextChanges = new List<RouteChange>(nextChanges);
            dump.rearrange = rearrange == null ? null : new BezierRearrange(rearrange);
            dump.isActive = isActive;
            return dump;
        }
    }

    private TrafficDump dump;

    internal TrafficDump Dump() {
        return dump.Dump(this.gameObject.activeSelf);
    }

    internal void Restore(TrafficDump source) {
        // The pooled visual and any running rearrange obstacle are released first, because the
        // restored state may place the agent elsewhere.
        this.ReleaseVisual();
        
        this.rearrangeObstacle.StopObstacle();
        
        this.dump.theWay = source.theWay;
        this.dump.routeChange = source.routeChange;
        this.dump.nextChanges = new List<RouteChange>(source.nextChanges);
        this.dump.speed = source.speed;
        this.dump.timeOffset = source.timeOffset;
        this.dump.direction = source.direction;
        this.dump.pos = source.pos;
        this.dump.obstaclePos = source.pos;
        this.dump.currentTrack = source.currentTrack;
        this.dump.oncomingTargetTimer = source.oncomingTargetTimer;
        this.dump.rearrange = source.rearrange == null ? null : new BezierRearrange(source.rearrange);
        this.dump.rotateAfterRearrange = source.rotateAfterRearrange;
        this.dump.splineChanged = source.splineChanged;
        this.dump.positionBefore = source.positionBefore;
        this.dump.positionAfter = source.positionAfter;
        
        // Activation and deactivation run OnEnable and OnDisable, which re-register or unregister
        // the obstacle track.
        this.gameObject.SetActive(source.isActive);
    }


    public CachedSpline theWay
    {
        get { return this.dump.theWay; }
        set { this.dump.theWay = value; }
    }

    public RouteChange routeChange
    {
        get { return this.dump.routeChange; }
        set { this.dump.routeChange = value; }
    }

    public List<RouteChange> nextChanges 
    { 
        get { return this.dump.nextChanges; }
        set { this.dump.nextChanges = value; }
    }

    public float speed 
    { 
        get { return this.dump.speed; }
        set { this.dump.speed = value; }
    }
    public float timeOffset 
    {
        get { return this.dump.timeOffset; }
        set { this.dump.timeOffset = value; }
    }


    public TrackDirection direction
    {
        get { return this.dump.direction; }
        set { this.dump.direction = value;}
    }

    private float pos
    {
        get { return this.dump.pos; }
        set { this.dump.pos = value; }
    }
    private float obstaclePos
    {
        get { return this.dump.obstaclePos; }
        set { this.dump.obstaclePos = value; }
    }
    private int currentTrack 
    {
        get { return this.dump.currentTrack; }
        set { this.dump.currentTrack = value;}
    }
    private float oncomingTargetTimer
    {
        get { return this.dump.oncomingTargetTimer; }
        set { this.dump.oncomingTargetTimer = value; }
    }



    public List<CarSound.AudioClipExt> GetPassSound(Transform opponent)
    {
        return sounds.GetPassSound(opponent);
    }
    
    public float Speed
    {
        get
        {
            // An attached SpeedControl may adjust the configured world speed. Otherwise the raw
            // speed is used.
            return ((controller != null)? controller.UpdateSpeed(speed) : speed);
        }
    }

    /// <summary>
    /// Hides Component.transform with the transform cached in Awake. Other code in this class, such
    /// as the sound parenting, goes through it.
    /// </summary>
    public Transform transform
    {
        get
        {
            return myTransform;
        }
    }

    public float splineSpeed
    {
        get
        {
            // This is the fraction of the spline covered per second. With a controller it is
            // recomputed on each read; otherwise it returns the value stored by SetSplineSpeed.
            return ((controller != null) ? controller.GetSplineSpeed(speed, theWay, direction) : _splineSpeed);
        }
        set
        {
            _splineSpeed = value;
        }
    }

    private BezierRearrange rearrange
    {
        get { return this.dump.rearrange; }
        set { this.dump.rearrange = value; }
    }
    private bool rotateAfterRearrange
    {
        get { return this.dump.rotateAfterRearrange; }
        set { this.dump.rotateAfterRearrange = value; }
    }
    private bool splineChanged
    {
        get { return this.dump.splineChanged; }
        set { this.dump.splineChanged = value; }
    }
    private float positionBefore
    {
        get { return this.dump.positionBefore; }
        set { this.dump.positionBefore = value; }
    }
    private float positionAfter
    {
        get { return this.dump.positionAfter; }
        set { this.dump.positionAfter = value; }
    }

    public float Pos
    {
        get { return pos; }
    }

    public TrafficGenerator generator;
    public TrafficAgentSubPart subPart;
    /// <summary>
    /// The pooled visual attached while visible. waitForLoad stays true until its data reports
    /// Loaded.
    /// </summary>
    private TrafficPool.Pool.Instance instance;
    private bool waitForLoad;

    public Transform pillar1;
    public Transform pillar2;
    private bool pillarConnection;
    /// <summary>
    /// The pillar gap as a fraction of the spline length, negated for reverse travel.
    /// </summary>
    private float pillarsDist;
    /// <summary>
    /// The offset from pillar1 to its parent, in the parent's local frame. It is used to put the
    /// body where pillar1 sits on the spline.
    /// </summary>
    private Vector3 toCenterFromPillar;

    public string trafficId;
    public TrafficSounds sounds;

    /// <summary>
    /// Stops a forced DoStart from cloning the sounds or creating a second rearrange obstacle.
    /// </summary>
    private bool componentsAlreadyInstantianted = false;

    public float severity = 1f;
    public static float ForceOther = 400f;

    public float oncomingTargetDelay = 1f;
    public static float ExpForceOther = 2000;
    public float collisionVelocityThreshold = 3f;

    public float throwingDuration = 0.2f;
    public float throwingTorgue = 25f;
    public bool unstopable = false;
    /// <summary>
    /// The sign of the spin torque applied in FixedUpdate.
    /// </summary>
    private float throwingDir = 1f;
    #region Private Variables
    
    private Transform myTransform;
    private float _splineSpeed;
    /// <summary>
    /// The index of the regular track whose spline is theWay, or -1 when theWay is not a regular
    /// track.
    /// </summary>
    private int realTrack;
    /// <summary>
    /// The track id currently registered with Obstacles, or -1 when none is registered.
    /// </summary>
    private int currentObstacleTrack = -1;
    private bool collided = false;
    public SpeedControl controller;
    private float obstacleSize;
    private float throwingTime = 0f;

    private RouteChange.RouteChangeInfo rInf;
    private List<GameObject> subItems = new List<GameObject>();

    private MovingPlatform movingPlatform;
    private float forceTimestamp = 0f;
    private bool started = false;
    private Vector3 _velocity = Vector3.zero;
    private bool visibilityState = false;
    /// <summary>
    /// A speed multiplier clamped to 0–1 in UpdateAgent. It is also used when reporting Velocity.
    /// </summary>
    private float speedCoeff = 1f;
    private bool obstacleOntheWay = false;
    /// <summary>
    /// The traffic-track index found by UpdateTrack for the current spline, or -1.
    /// </summary>
    private int trafficTrack = -1;
    /// <summary>
    /// The track that was registered at OnDisable, so that OnEnable can restore it.
    /// </summary>
    private int beforeDisable = -1;
    /// <summary>
    /// A pending Obstacles switch from switchFrom to switchTo, applied by performSwitch.
    /// </summary>
    private bool delayedSwitch;
    private int switchFrom;
    private int switchTo;
    /// <summary>
    /// A child obstacle that is started while a rearrange curve runs and stopped when the curve
    /// ends.
    /// </summary>
    private DynamicObstacle rearrangeObstacle;
    #endregion

    public bool forceStop = false;

    public TrafficAgent()
    {
    }

    public TrackControl track;

    public Transform spawnPoint;

    public Vector3 velocity
    {
        get
        {
            return _velocity;
        }
    }

    public void ActivateThrowAway(float direction)
    {
        if (!unstopable)
        {
            throwingTime = throwingDuration;
            // Any direction of zero or more gives a torque sign of -1, and a negative direction
            // gives +1.
            throwingDir = direction >= 0f ? -1f : 1f;
        }
    }

    private Vector3 HidenVelocity(GameObject other)
    {
        TrafficAgent t = other.GetComponent<TrafficAgent>();
        // Another agent's spline-driven velocity, or zero for any other object.
        return !t ? Vector3.zero : t.velocity;
    }

    public void CrashForceApplied()
    {
        // Pushes the timestamp forward so ApplyForce waits 0.5 s before this agent applies its own
        // impulse.
        forceTimestamp = Time.realtimeSinceStartup;
    }

    private bool ApplyForce()
    {
        // Forces are only applied once the agent has collided, and at most once per 0.5 s of real
        // time.
        if (collided && Time.realtimeSinceStartup - forceTimestamp > 0.5f)
        {
            forceTimestamp = Time.realtimeSinceStartup;
            return true;
        }

        return false;
    }

    void OnCollisionEnter(Collision c)
    {
	    GameObject go = c.contacts[0].otherCollider.gameObject;
        // Unity's relative velocity is corrected by the scripted velocities of both agents, which
        // are stored in _velocity.
        Vector3 relativeVelocity = c.relativeVelocity - velocity + HidenVelocity(go);
        // Only the first hit whose speed along the contact normal exceeds the threshold turns the
        // car into a physics body. With a threshold of 3, a normal speed of 2 keeps it on the
        // spline.
        if (!collided && Mathf.Abs(Vector3.Dot(relativeVelocity, c.contacts[0].normal)) > collisionVelocityThreshold)
        {
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            GetComponent<Rigidbody>().isKinematic = false;

            gameObject.layer = LayerMask.NameToLayer("TrafficAfterCollision");
            collided = true;
            // Together with collided, this freezes UpdateAgent at its first check.
            speedCoeff = 0f;
        }
        if (go.GetComponent<Rigidbody>() != null && ApplyForce())
        {
            // The impulse opposes the relative velocity and is scaled by the static ForceOther.
            // The explosion centre is jittered by a random unit-sphere offset.
            GetComponent<Rigidbody>().AddForceAtPosition(-relativeVelocity * ForceOther, c.contacts[0].point, ForceMode.Impulse);
            GetComponent<Rigidbody>().AddExplosionForce(relativeVelocity.magnitude * ExpForceOther, c.contacts[0].point + UnityEngine.Random.insideUnitSphere, 3f);
        }
    }

    IEnumerator RemoveTraffic()
    {
        // After 1 s, the agent is checked every 0.3 s. It is deactivated once Magnitude2 of its
        // offset from the main camera exceeds 50 and it lies behind the camera.
        yield return new WaitForSeconds(1f);
        float dist2 = 50;
        while (true)
        {
            if (Camera.main)
            {
                Vector3 cpos = Camera.main.transform.position;
				Vector3 dir2cam = myTransform.localPosition - cpos;
                if (dir2cam.Magnitude2() > dist2 && Vector3.Dot(Camera.main.transform.forward, dir2cam) < 0f)
                {
                    gameObject.SetActive(false);
                    break;
                }
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    void GetNextChange()
    {
        // nextChanges is reversed in DoStart, so popping from the end yields changes in their
        // original order. An empty list leaves routeChange as it was.
        if (nextChanges.Count > 0)
        {
            routeChange = nextChanges[nextChanges.Count - 1];
            nextChanges.RemoveAt(nextChanges.Count - 1);
            rInf = routeChange.InitAgent();
        }
    }

    void Start()
    {
        DoStart();
    }

    void MoveToTrack(int track)
    {
        // Unregistering first means at most one track id is registered at a time. Clearing
        // beforeDisable stops OnEnable from re-adding a stale id.
        RemoveFromTrack();
        beforeDisable = -1;
        currentObstacleTrack = track;
        if (currentObstacleTrack != -1)
        {
            Obstacles.OnEnter(this, currentObstacleTrack);
        }
    }
    void RemoveFromTrack()
    {
        if (currentObstacleTrack != -1)
        {
            Obstacles.OnLeave(this, currentObstacleTrack);
            currentObstacleTrack = -1;
        }
    }

    void InitPillars()
    {
        // Pillars need both transforms. The gap needs theWay to be set.
        pillarConnection = pillar1 != null && pillar2 != null;
        if (pillarConnection)
        {
            toCenterFromPillar = Quaternion.Inverse(pillar1.parent.rotation) * (pillar1.parent.position - pillar1.position);
            // For example, pillars 6 units apart on a 300-unit spline give a gap of 0.02.
            pillarsDist = (pillar1.position - pillar2.position).magnitude / theWay.Length;
        }
        if (direction == TrackDirection.REVERSE)
        {
            pillarsDist *= -1;
        }
    }

    public void DoStart(bool force = false)
    {
        // The first call initialises the agent, and later calls return unless force is true.
        if (!force && started) return;

        if (!componentsAlreadyInstantianted)
        {
            if (sounds)
            {
                // The sounds prefab is cloned so each agent owns a copy placed at its origin.
                sounds = (Instantiate(sounds.gameObject) as GameObject).GetComponent<TrafficSounds>();
                sounds.transform.parent = transform;
                sounds.transform.localPosition = Vector3.zero;
                sounds.transform.localRotation = Quaternion.identity;
            }

            rearrangeObstacle = (new GameObject("rearrangeObstacle")).AddComponent<DynamicObstacle>();
            rearrangeObstacle.transform.parent = myTransform;
            rearrangeObstacle.transform.localPosition = Vector3.zero;

            componentsAlreadyInstantianted = true;
        }

        visibilityState = false;

        started = true;
        GetComponent<Rigidbody>().isKinematic = true;

        // subItems collects the currently active children and is appended to on each run.
        foreach (Transform t in myTransform)
        {
            if (t.gameObject.activeSelf)
                subItems.Add(t.gameObject);
        }

        movingPlatform = gameObject.GetComponent<MovingPlatform>();

        if (nextChanges == null)
        {
            nextChanges = new List<RouteChange>();
        }

        // Reversed so that GetNextChange can pop from the end.
        nextChanges.Reverse();

        if (routeChange == null)
        {
            GetNextChange();
        }
        else
        {
            rInf = routeChange.InitAgent();
        }
        collided = false;

        if (GetComponent<Rigidbody>() == null)
        {
            Debug.LogError("No collider in agent: " + name);
            gameObject.SetActive(false);
            return;
        }
        if (GetComponent<Rigidbody>().GetComponent<Collider>() != null)
        {
            // obstacleSize is the width of the collider's world bounds along x, and Size() turns
            // it into a track fraction.
            obstacleSize = GetComponent<Rigidbody>().GetComponent<Collider>().bounds.size.x;
        }
        currentTrack = -1;
        oncomingTargetTimer = 0f;

        // Without a spline the agent stays disabled and no coroutines are started.
        if (theWay == null)
        {
            gameObject.SetActive(false);
            return;
        }

        InitPillars();

        SetSplineSpeed();  

        if (direction == TrackDirection.FORWARD)
        {
            // Forward travel starts at the spline start. Reverse travel starts at the end, with
            // the car turned round.
            pos = 0f;
        }
        else
        {
            pos = 1f;
            myTransform.Rotate(Vector3.up, 180);
        }

        realTrack = track.FindTrack(theWay);
        if (spawnPoint != null)
        {
            // A spawn point overrides the start with its projection onto the spline.
            pos = theWay.GetPositionOnSpline(spawnPoint.position).globalPosition;
        }
        // Shifts the start back by the distance travelled in timeOffset seconds. For example, from
        // 0.5 with splineSpeed 0.01 and timeOffset 5, the car starts at 0.45.
        pos += -timeOffset * splineSpeed;

        SetPosition();

        if (realTrack != -1)
        {
            // On a regular track the agent registers now. Otherwise UpdateTrack keeps looking for
            // a track.
            currentTrack = realTrack;
            MoveToTrack(currentTrack);
        }
        else
        {
            // The coroutines run on the TrackControl so they keep going while this GameObject is
            // inactive.
            track.StartCoroutine(UpdateTrack());
        }

        if (!unstopable)
        {
            track.StartCoroutine(CheckSafeDistance());
        }

        // The object stays hidden until NeedProcess finds pos inside a visible range.
        gameObject.SetActive(false);
    }

    private void SetSplineSpeed()
    {
        // Converts world speed into a spline fraction per second. For example, 20 units/s on a
        // 400-unit spline gives 0.05, which is negated for reverse travel.
        float a = Speed/theWay.Length;
        if (pillarConnection)
        {
            pillarsDist = (pillar1.position - pillar2.position).magnitude/theWay.Length;
        }
        if (direction == TrackDirection.REVERSE)
        {
            a *= -1f;
            pillarsDist *= -1;
        }
        splineSpeed = a;
    }

    /// <summary>
    /// Places the car at pos, facing its direction of travel.
    /// </summary>
    private void SetPosition() {
        Vector3 position, direction;
        theWay.GetPositionOnSpline(pos, out position, out direction);

        myTransform.localPosition = position;
        myTransform.localRotation = Quaternion.LookRotation(this.direction == TrackDirection.FORWARD ? direction : -direction);
    }

    private void UpdateAgent(float deltaTime)
    {
        Vector3 playerVect;
        Vector3 newPosition = Vector3.zero;
        Vector3 position = theWay.GetPositionOnSpline(pos);
        Vector3 position2 = theWay.GetPositionOnSpline(pos - pillarsDist);
        Quaternion rotation = Quaternion.identity;
        // With pillars, the heading is the chord from the point pillarsDist behind to pos, and the
        // body is offset so that pillar1 lies on the spline.
        if (pillarConnection)
        {
            playerVect = (position - position2).normalized;
            rotation = Quaternion.LookRotation(playerVect);
            newPosition = position + rotation * toCenterFromPillar;
        }
        else
        {
            Vector3 p, direction;
            theWay.GetPositionOnSpline(pos, out p, out direction);
            newPosition = p;
            playerVect = this.direction == TrackDirection.FORWARD ? direction : -direction;
            rotation = Quaternion.LookRotation(playerVect);
        }

        myTransform.localPosition = newPosition;
        myTransform.localRotation = rotation;

        // This world velocity feeds collision handling and any MovingPlatform. It is zero while
        // speedCoeff is 0.
        _velocity = playerVect * Speed * speedCoeff;
        if (movingPlatform != null)
        {
            movingPlatform.velocity = _velocity;
        }
    }

    IEnumerator UpdateTrack()
    {
        CachedSpline lastCheckedWay = null;
        // The loop runs while the spline is not a regular track, and it ends once NewTrack sets
        // realTrack or Deactivate clears track.
        while (track != null && realTrack == -1)
        {
            if (visibilityState)
            {
                // A new spline is looked up once as a traffic track and registered after the
                // regular ids, the same id scheme StaticObstacle uses.
                if (theWay != lastCheckedWay)
                {
                    lastCheckedWay = theWay;
                    trafficTrack = track.FindTrafficTrack(theWay);
                    if (trafficTrack >= 0)
                    {
                        MoveToTrack(track.TracksNum + trafficTrack);
                    }
                }
                // Without a traffic track, the agent is registered on whichever regular track lies
                // nearest its world position.
                if (trafficTrack == -1)
                {
                    var newTrack = track.GetTrack(myTransform.localPosition);
                    if (newTrack._1 != currentObstacleTrack)
                    {
                        currentTrack = newTrack._1;
                        MoveToTrack(currentTrack);
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator CheckSafeDistance()
    {
        yield return new WaitForSeconds(0.5f);
        while (track != null)
        {
            if (visibilityState && (realTrack!=-1 || trafficTrack!=-1))
            {
                // speedCoeff is held at 1 during the query, so any Velocity() read by GetSafeTime
                // gives the unslowed value.
                float speedM = speedCoeff;
                speedCoeff = 1f;
                var safeInfo = Obstacles.Instance.GetSafeTime(this, (realTrack == -1 ? currentObstacleTrack : realTrack));
                speedCoeff = speedM;
                if (sounds)
                {
                    sounds.CheckKlaxon(safeInfo, speedCoeff);
                }
                // A safe time under 2 makes UpdateAgent brake.
                if (safeInfo._1 < 2f)
                {
                    obstacleOntheWay = true;
                }
                else
                {
                    obstacleOntheWay = false;
                }
            }
            else
            {
                obstacleOntheWay = false;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void EnableHorn()
    {
        if (sounds)
        {
            sounds.EnableHorn();
        }
    }

    void Deactivate()
    {
        // Releases the visual, hides the agent, unregisters it, and clears track so both coroutine
        // loops stop. It then tells the generator and removes only this component.
        ReleaseVisual();
        gameObject.SetActive(false);

        RemoveFromTrack();

        track = null;
        if (generator)
        {
            generator.OnDelete(this);
        }
        Destroy(this);
    }

    void Awake()
    {
        // Caches the transform before any other callback uses the transform property.
        myTransform = gameObject.transform;
    }

	void FixedUpdate()
	{
	    if (throwingTime > 0f)
	    {
	        throwingTime -= Time.fixedDeltaTime;
            // The torque is scaled by mass and fades linearly to zero. With a duration of 0.2 and
            // 0.1 s left, half of throwingTorgue is applied.
            GetComponent<Rigidbody>().AddTorque(Vector3.up * throwingDir * GetComponent<Rigidbody>().mass * Mathf.Lerp(0f, throwingTorgue, throwingTime / throwingDuration));
	    }
	}

    public bool MoveAway(CarDragRace playerCar, float duration)
    {
        // Refused while a rearrange curve runs or when the agent is not on a regular track.
        if (rearrange != null)
        {
            return false;
        }
        if (realTrack != -1)
        {
            List<TrackControl.NeigbourTrack> tracksAround = track.AvailableTracks(realTrack, pos, 0f, TrackControl.Arrangement.Both);
            if (tracksAround.Count > 0)
            {
                // Starts from a random neighbour and wraps round. It takes the first available
                // track that is not the player's desired track and returns true once one is
                // chosen.
                int p = UnityEngine.Random.Range(0, tracksAround.Count);
                for (int s1 = 0; s1 < tracksAround.Count; ++s1)
                {
                    TrackControl.NeigbourTrack newTrack = tracksAround[(s1 + p)%tracksAround.Count];
                    if (newTrack.available && newTrack.trackId != playerCar.desiredTrack.trackId)
                    {
                        MoveAway(newTrack.trackId, duration);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private void SetNewWay(CachedSpline way)
    {
        var oldWay = theWay;

        theWay = way;

        if (generator)
        {
            // The generator receives the spline the agent is leaving.
            generator.OnChangeWay(this, oldWay);
        }
    }

    public void MoveAway(int trackId, float duration)
    {
        // Invisible agents do not move away.
        if (!visibilityState)
        {
            return;
        }
        SetNewWay(track.Track(trackId));
        positionBefore = pos;
        SetSplineSpeed();
        // The target is the car's projection onto the new spline plus the distance covered in
        // duration. For example, 0.3 + 0.01 × 2 = 0.32.
        pos = theWay.GetPositionOnSpline(myTransform.localPosition).globalPosition + splineSpeed*duration;
        positionAfter = pos;
        rotateAfterRearrange = false;
        splineChanged = false;
        Vector3 p;
        Vector3 dir;
        theWay.GetPositionOnSpline(pos, out p, out dir);
        rearrange = new BezierRearrange(myTransform.localPosition, myTransform.forward, p,
            (this.direction == TrackDirection.FORWARD ? dir : -dir), 0.5f, 0.5f);
        routeChange = null;
        SetSplineSpeed();
        // Passing true defers the Obstacles switch to the curve's midpoint.
        NewTrack(true);
        if (visibilityState)
        {
            rearrangeObstacle.StartObstacle(this, Severity());
        }
    }

    public void UpdateAgent(List<VisibilityManager.FromTo> ranges, float deltaTime)
    {

        // Collided agents, and positions outside 0–1, are frozen here.
        if (collided || pos > 1f || pos < 0f)
        {
            return;
        }

        if (obstacleOntheWay || forceStop)
        {
            // speedCoeff moves by deltaTime, so full braking from 1 to 0 takes one second.
            speedCoeff -= deltaTime;
        }
        else
        {
            speedCoeff += deltaTime;
        }

        speedCoeff = speedCoeff < 0f ? 0f : speedCoeff;
        speedCoeff = speedCoeff > 1f ? 1f : speedCoeff;

        float prevPos = pos;
        pos += splineSpeed * speedCoeff * deltaTime;

        if (routeChange)
        {
            TrackDirection newDirection = direction;
            CachedSpline newTheWay = theWay;
            float newPos = pos;
            // Hidden agents have a stale transform, so a far-off point is passed to Switch. After
            // a switch the car is placed on the old spline to give the curve a real start.
            Vector3 pp = visibilityState ?  myTransform.localPosition : -100000f*Vector3.one;
            TrackDirection tdir = direction;
            if (routeChange.Switch(ref newTheWay, ref newPos, ref tdir, prevPos, splineSpeed, pp, ref rInf))
            {
                direction = tdir;
                if (!visibilityState)
                {
                    UpdateAgent(deltaTime);
                    pp = myTransform.localPosition;
                }
                SetNewWay(newTheWay);
                positionBefore = prevPos;
                positionAfter = newPos;
                pos = newPos;
                // A change of direction turns the car 180° once the curve ends.
                rotateAfterRearrange = !(newDirection == direction);
                splineChanged = false;
                Vector3 destPosition;
                Vector3 destDir;
                theWay.GetPositionOnSpline(pos, out destPosition, out destDir);
                rearrange = new BezierRearrange(pp,
                    myTransform.forward, destPosition,
                    (this.direction == TrackDirection.FORWARD ? destDir : -destDir),
                    routeChange.curveParam, routeChange.curveParam2);
                routeChange = null;
                SetSplineSpeed();
                NewTrack(true);
                if (visibilityState)
                {
                    rearrangeObstacle.StartObstacle(this, Severity());
                }
            }
        }

        if (rearrange != null)
        {
            Vector3 newPosition = Vector3.zero;
            Vector3 tangent = Vector3.zero;
            // Move advances by world distance and returns false once the curve is finished.
            if (rearrange.Move(Speed * speedCoeff * deltaTime, ref newPosition, ref tangent))
            {
                myTransform.localPosition = newPosition;

                myTransform.localRotation = Quaternion.LookRotation(tangent);
                // Until halfway, pos stays at the old spline position. Past halfway, the track
                // switch runs once and pos jumps to the new spline.
                if (rearrange.Progress > 0.5f)
                {
                    if (!splineChanged)
                    {
                        splineChanged = true;
                        performSwitch();
                    }
                    var f = positionAfter; 
                    pos = f;
                    obstaclePos = f;
                }
                else
                {
                    pos = positionBefore;
                }
                // Returning here skips the end-of-spline and visibility checks while the car is on
                // the curve.
                return;
            }
            // When the curve ends, the obstacle stops, the next route change is taken, and pos
            // settles on the new spline.
            rearrangeObstacle.StopObstacle();
            rearrange = null;
            GetNextChange();
            pos = positionAfter;
            if (rotateAfterRearrange)
            {
                gameObject.transform.Rotate(Vector3.up, 180);
            }
        }


        // Reaching either end ends the run. For example, a forward car at 1.002 is deactivated.
        if (pos >= 1f || pos <= 0f)
        {
            Deactivate();
            return;
        }

        if (!NeedProcess(ranges))
        {
            // While hidden, the transform is not updated. obstaclePos still follows pos on a known
            // track, or becomes -1 on a track guessed from position.
            if (realTrack != -1 || trafficTrack != -1)
            {
                obstaclePos = pos;
            }
            else if (currentTrack != -1)
            {
                obstaclePos = -1f;
            }
            return;
        }

        UpdateAgent(deltaTime);

        if (realTrack != -1 || trafficTrack != -1)
        {
            obstaclePos = pos;
        }
        else if (currentTrack != -1)
        {
            // On a guessed track, the obstacle position is the projection of the car onto that
            // track.
            obstaclePos = track.GetPositionOnTrack(myTransform.localPosition, currentTrack).globalPosition;
        }

    }

    internal void ReleaseVisual()
    {
        if (instance != null)
        {
            // The pillars came from the pooled visual, so they are cleared with it.
            // visibilityState is reset so the next NeedProcess takes a new instance.
            this.pillar1 = null;
            this.pillar2 = null;
            this.pillarConnection = false;
            TrafficPool.Instance.ReleaseInstance(this.instance);
            this.instance = null;
            this.waitForLoad = false;
            this.visibilityState = false;
        }
    }

    private bool NeedProcess(List<VisibilityManager.FromTo> ranges)
    {
        bool processFlag = false;
        // Null ranges mean the agent is always processed.
        if (ranges == null)
        {
            processFlag = true;
        }
        else
        {
            foreach (var range in ranges)
            {
                // A range includes both of its ends. For example, with a range of 0.2–0.4, a pos
                // of 0.4 is visible.
                if (range.from <= pos && pos <= range.to)
                {
                    processFlag = true;
                }
            }
        }
        if (visibilityState != processFlag)
        {
            // A change of visibility takes or returns the pooled visual and toggles the
            // GameObject.
            if (processFlag)
            {
                if (subPart)
                {
                    instance = TrafficPool.Instance.GetInstance(subPart);
                    instance.AttachTo(myTransform);
                    waitForLoad = true;
                }
            }
            else
            {
                ReleaseVisual();
            }
            gameObject.SetActive(processFlag);
            visibilityState = processFlag;
        }

        // Polled on each call until the pooled data loads, after which the ambient and pillars are
        // set up.
        if (waitForLoad && instance.Loaded)
        {
            instance.Data.agentAmbient.enabled = true;
            instance.Data.agentAmbient.SetupNewTraffic(this);
            waitForLoad = false;
            pillar1 = instance.Data.pillar1;
            pillar2 = instance.Data.pillar2;
            InitPillars();
        }

        return processFlag;
    }

    private void performSwitch()
    {
        // Only a pending switch to a different track is applied.
        if (!delayedSwitch || switchFrom == switchTo)
        {
            return;
        }
        MoveToTrack(switchTo);
        delayedSwitch = false;
    }

    private void NewTrack(bool delaySwitch)
    {
        // Regular to regular, or none to regular, switches later. Regular to non-regular restarts
        // UpdateTrack and keeps currentTrack on the old track.
        int t = track.FindTrack(theWay);
        delayedSwitch = false;
        switchFrom = realTrack;
        switchTo = t;
        if (realTrack != -1)
        {
            if (t != -1)
            {
                currentTrack = (realTrack = t);
                delayedSwitch = true;
            }
            else
            {
                currentTrack = realTrack;
                realTrack = -1;
                track.StartCoroutine(UpdateTrack());
            }
        }
        else if (t != -1)
        {
            delayedSwitch = true;
            realTrack = t;
        }
        if (!delaySwitch)
        {
            performSwitch();
        }
    }

    void OnDisable()
    {
        // The track is remembered so that OnEnable can re-register it, which keeps the agent
        // registered only while it is active.
        beforeDisable = currentObstacleTrack;
        RemoveFromTrack();
    }
    void OnEnable()
    {
        if (beforeDisable != -1)
        {
            MoveToTrack(beforeDisable);
            beforeDisable = -1;
        }
    }
    public void ResetTrackPosition()
    {
    }
    public float Position()
    {
        return obstaclePos;
    }
    public float Velocity()
    {
        // Measured as a spline fraction per second.
        return splineSpeed*speedCoeff;
    }
    public float VelocityAt(CachedSpline spline)
    {
        // Rescales to another spline. For example, 0.01 on a 400-unit spline becomes 0.02 on a
        // 200-unit spline.
        return splineSpeed*speedCoeff*(theWay.Length/spline.Length);
    }
    public int TrackId()
    {
        return currentObstacleTrack;
    }
    public void SignalOncoming()
    {
        oncomingTargetTimer = oncomingTargetDelay;
    }

    public float Acceleration() 
	{
		return 0f;
    }
    public float Size()
    {
        // Half the collider width as a fraction of the current track. A width of 4 on a 400-unit
        // track gives 0.005, and the result is 0 with no track.
        return currentTrack == -1 ? 0f : (obstacleSize/(2f*track.Track(currentTrack).Length));
    }
    public float Severity()
    {
        return severity;
    }
    public Vector3 Position3D()
    {
        return myTransform.localPosition;
    }
    public bool IsConcurrent(IObstacle obstacle)
    {
        // Excludes its own rearrange obstacle so the agent never reacts to itself.
        return !ReferenceEquals(obstacle, this) && !ReferenceEquals(obstacle, rearrangeObstacle);
    }

    private void OnDrawGizmos()
    {
        if (rearrange != null)
        {
            rearrange.DrawSplineGizmos(10);
        }
    }

    public GameObject Owner()
    {
        return this.gameObject;
    }
}
