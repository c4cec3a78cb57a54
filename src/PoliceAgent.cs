/*
 * Drives a police car that chases a target car, the outlaw, across the lanes of a multi-lane
 * track. StartPursuit spawns it on a spline a set distance behind the outlaw, gives it a starting
 * speed and gear, and starts the coroutines; it also sets the outlaw, track control and owner
 * fields that the per-frame Update needs. Update runs a small state machine: PURSUIT applies the
 * chosen Pattern, BRAKING holds fixed pedal inputs until the car falls behind, and ALIGN_SPEED
 * copies the outlaw's velocity. Every lane change goes through SetTrack, which keeps the car's
 * Obstacles registration matched to prevTrack. Lane adjacency comes from the neigbours list, where
 * neighbouring indices are neighbouring lanes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CarX;
using dependency;

using System;
using System.Linq;

public class PoliceAgent : CarController
{
    /// <summary>
    /// BlockLine has the same underlying value as ShutForward, so a switch over Pattern treats the
    /// two as one case.
    /// </summary>
    public enum Pattern
    {
        ShutForward,
        ShutSide,
        SideCollision,
        ShutSideForcedSpeed,
        BlockLine = ShutForward,
    }
    public enum State
    {
        PURSUIT,
        BRAKING,
        ALIGN_SPEED,
    }


    /// <summary>
    /// Spawn gap in metres behind the outlaw. CheckFail also uses it: with 20, the pursuit fails
    /// once the police car is more than 30 behind.
    /// </summary>
    public float backDistance = 20.0f;
    /// <summary>
    /// While braking, the pursuit is reported as failed once the outlaw is more than this far
    /// ahead.
    /// </summary>
    public float switchOffDist = 15.0f;
    /// <summary>
    /// ShutForward starts braking once the police car is more than this far ahead of the outlaw.
    /// </summary>
    public float brakingAt = 20.0f;
    /// <summary>
    /// The side patterns only shift lanes while Delta exceeds this. With -1 they still shift while
    /// up to one unit behind.
    /// </summary>
    public float blockSideAt = -1.0f;

    public float accAtBraking = 0.3f;
    public float brakesValue = 0.7f;

    public float failTimer = 10.0f;

    /// <summary>
    /// Minimum safe time ahead on a lane before RunFailure or Rearrange accepts it. Three quarters
    /// of it is the time a traffic car is asked to clear.
    /// </summary>
    public float movingTrafficTimeDistance = 2.0f;

    public float sideDistance = 4.0f;
    public float sideDistance4Collider = 4.0f;


    /// <summary>
    /// Delta beyond which the car switches to layer2 and its stuffing is enabled.
    /// </summary>
    public float enableCollisionAt;

    /// <summary>
    /// Maps the outlaw's speed in mph to the police car's spawn speed in mph.
    /// </summary>
    public AnimationCurve initialSpeedMPH;

    public bool tryMoveTraffic = true;

    public float decisionDeltaTime = 0.1f;

    public float deltaTimeAfterRearrangeInBrake = 0.2f;

    List<StuffingInstance> stuffing;

    public string iconName = "PoliceIcon";


    /// <summary>
    /// Track ids ordered across the road. CollideInfo and Rearrange work on indices into this list,
    /// not on track ids.
    /// </summary>
    List<int> neigbours = new List<int>();
    public string outlawName;

    /// <summary>
    /// True from StartPursuit until Pursuit first reveals the car.
    /// </summary>
    bool initVisibility;
    

    float randomShutSideForcedSpeed;

    private Pattern mode;
    private State state;
    private TrackControl trackControl;
    private CarDragRace outlow;
    PoliceGenerator owner;
    int layer1;
    int layer2;

    /// <summary>
    /// Track the car is registered on in Obstacles, or -1 when it is on none.
    /// </summary>
    int prevTrack = -1;

    SnappedIcon icon;
    bool iconEnabled;



    public enum CollideAction
    {
        Inactive,
        MoveToTarget,
        Collided,
    }

    /// <summary>
    /// fromTrack, outlowTrack and outlowNextTrack are neigbours indices. outlowNextTrack is -1 when
    /// no lane lies beyond the outlaw.
    /// </summary>
    struct CollideActionInfo
    {
        public CollideAction collideAction;
        public int fromTrack;
        public int outlowTrack;
        public int outlowNextTrack;

        /// <summary>
        /// Counts down once per frame in CollideBehaviour. While it is positive, an active action
        /// is left alone.
        /// </summary>
        public float timer;
    }


    CollideActionInfo collideInfo;
    bool inCollideAction { get { return collideInfo.collideAction != CollideAction.Inactive; } }


    /// <summary>
    /// Turns the stuffing off and marks it forced until Pursuit reveals the car. It also clones the
    /// HUD icon under the same parent and keeps the clone hidden.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        stuffing = ObjectExtensions.GetAllChildrenByType<StuffingInstance>(car.gameObject);

        foreach (var i in stuffing)
        {
            i.enabled = false;
            i.forced = true;
        }

        var hudPart = DependencyInjectionExt.ResolveType<HudParts.HudUIPart>(this, iconName);

        var icon = hudPart.part.GetComponent<SnappedIcon>();
        if (icon)
        {
            this.icon = GameObject.Instantiate(icon.gameObject).GetComponent<SnappedIcon>();
            this.icon.transform.parent = icon.transform.parent;
            this.icon.transform.localScale = Vector3.one;
            this.icon.gameObject.SetActive(false);
        }
    }



	/// <summary>
	/// Collision callbacks only start at race start, so contacts before that never reach
	/// OnCollision.
	/// </summary>
	public override void OnRaceStart () 
    {
        base.OnRaceStart();

        car.SetupCollisionReaction(OnCollision);
	}

    /// <summary>
    /// Each loop step waits decisionDeltaTime, or a shorter wait after a successful rearrange while
    /// braking, and adds the wait to time. When failTimer runs out it forces braking whatever the
    /// state.
    /// </summary>
    IEnumerator RunFailure()
    {

        float time = 0.0f;

        while (time < failTimer)
        {
            if (mode == Pattern.ShutForward && state == State.BRAKING)
            {
                // Rearrange(0) keeps pulling the car into the outlaw's lane while it brakes in
                // front of it.
                if (Rearrange(0))
                {
                    yield return new WaitForSeconds(deltaTimeAfterRearrangeInBrake);
                    time += deltaTimeAfterRearrangeInBrake;
                    continue;
                }

            }
            else
            {

                var safeTime = Obstacles.Instance.GetSafeTime(car.obstacle, car.desiredTrack.trackId);
                // _1 is the safe time on the current lane and _3 is the nearest obstacle. A
                // traffic car is first asked to move away, and the code looks for another lane
                // only if that fails or is not allowed.
                if (safeTime._1 < movingTrafficTimeDistance)
                {
                    var tr = safeTime._3.Owner().GetComponent<TrafficAgent>();

                    if (tr == null || !tryMoveTraffic || !tr.MoveAway(outlow, movingTrafficTimeDistance * 0.75f))
                    {
                        var maxSafe = safeTime._1;
                        var safeTrack = car.desiredTrack.trackId;
                        // Epsilon is taken off so that a lane with equal severity does not win. A
                        // candidate needs a longer safe time, no obstacle, or a strictly lower
                        // severity.
                        var severity = safeTime._3.Severity() - Mathf.Epsilon;


                        foreach (var tt in trackControl.AvailableTracks(car.desiredTrack.trackId, car))
                        {
                            if (tt.available)
                            {
                                safeTime = Obstacles.Instance.GetSafeTime(car.obstacle, tt.trackId);



                                if (safeTime._1 > maxSafe || safeTime._3 == null || safeTime._3.Severity() < severity)
                                {
                                    maxSafe = safeTime._1;
                                    safeTrack = tt.trackId;

                                    // A lane with no obstacle sets the bar to 0, so later lanes
                                    // must beat it on safe time.
                                    severity = safeTime._3 == null? 0.0f : safeTime._3.Severity() - Mathf.Epsilon;
                                }
                            }
                        }

                        if (safeTrack != car.desiredTrack.trackId)
                        {

                            SetTrack(safeTrack, mode.ToString() + " + move from obstacle to  " + safeTrack);
                        }
                    }

                }
            }


            time += decisionDeltaTime;
            yield return new WaitForSeconds(decisionDeltaTime);
        }

        StartBraking();

    }

    /// <summary>
    /// Runs every frame for SideCollision. When the police and outlaw lanes are adjacent indices,
    /// the car steers into the outlaw's lane and marks MoveToTarget for 1 s. outlowNextTrack is the
    /// lane on the far side of the outlaw. For example, police at 2 and outlaw at 1 give 0. Police
    /// at 1 and outlaw at 0 give -1, and past the list end it is also set to -1.
    /// </summary>
    IEnumerator CollideBehaviour()
    {
        while (true)
        {

            // Once the timer has run out, or no action is active, the state resets to Inactive and
            // the lanes are checked again.
            if(collideInfo.timer > 0.0f)
            {
                collideInfo.timer -= Time.deltaTime;
                if (inCollideAction)
                {
                    yield return null;
                    continue;
                }
            }

            collideInfo.collideAction = CollideAction.Inactive;

            var policeTrack = Find(car.desiredTrack.trackId);
            var outlowTrack = Find(outlow.desiredTrack.trackId);

            if (policeTrack > -1 && outlowTrack > -1 && Mathf.Abs(policeTrack - outlowTrack) == 1)
            {
                collideInfo.fromTrack = policeTrack;
                collideInfo.outlowTrack = outlowTrack;
                collideInfo.outlowNextTrack = outlowTrack - (policeTrack - outlowTrack);

                if(collideInfo.outlowNextTrack >= neigbours.Count)
                {
                    collideInfo.outlowNextTrack = -1;
                }


                collideInfo.collideAction = CollideAction.MoveToTarget;
                collideInfo.timer = 1.0f;

                car.SetTrackId(neigbours[outlowTrack]);


            }
            else
            {
                // With no adjacent lanes it checks again after 0.2 s and then one more frame.
                yield return new WaitForSeconds(0.2f);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Only contact with the outlaw's rigidbody counts. During MoveToTarget, an outlaw still in his
    /// lane or the police lane is pushed one lane further. The police car then goes back to its
    /// starting lane and holds Collided for 1 s.
    /// </summary>
    void OnCollision(Collision c)
    {
        if(c.contacts[0].otherCollider.attachedRigidbody != outlow.rigidbody)
        {
            return;
        }

        if(collideInfo.collideAction == CollideAction.MoveToTarget)
        {
            if(collideInfo.outlowNextTrack != -1)
            {
                if(outlow.desiredTrack.trackId == neigbours[collideInfo.outlowTrack] || outlow.desiredTrack.trackId == neigbours[collideInfo.fromTrack])
                {
                    outlow.SetTrackId(neigbours[collideInfo.outlowNextTrack]);
                }
            }

            car.SetTrackId(neigbours[collideInfo.fromTrack]);

            collideInfo.collideAction = CollideAction.Collided;
            collideInfo.timer = 1.0f;
        }


    }


    /// <summary>
    /// Fixed throttle and brake values are set once. Update then only checks the distance in
    /// Braking.
    /// </summary>
    void StartBraking()
    {
        state = State.BRAKING;

        car.carX.accelerate = accAtBraking;
        car.carX.brake = brakesValue;
    }

    public void OnMainFail()
    {
        StartBraking();
    }

    /// <summary>
    /// RemoveObstacle disables all stuffing, so the earlier enabled state is read first and
    /// restored after the car is registered on the new track.
    /// </summary>
    void SetTrack(int track, string message)
    {
        car.SetTrackId(track);
        bool stuffingEnabled = stuffing.Any(s => s.enabled);
        RemoveObstacle();
        Obstacles.OnEnter(car.obstacle, track);
        foreach (var s in stuffing)
        {
            s.enabled = stuffingEnabled;
        }
    
        prevTrack = track;
    }

    void RemoveObstacle()
    {
        for(int i = 0; i < stuffing.Count(); i++)
        {
            stuffing[i].enabled = false;
        }

        if (prevTrack != -1)
        {
            Obstacles.OnLeave(car.obstacle, prevTrack);
        }
        prevTrack = -1;
    }



    /// <summary>
    /// The neighbour list is copied, so later changes by the caller do not affect this car.
    /// </summary>
    public void StartPursuit(CarDragRace outlow, int trackId, TrackControl trackControl, PoliceGenerator generator, Pattern mode, int layer1, int layer2, List<int> neigbours)
    {
        this.layer1 = layer1;
        this.layer2 = layer2;
        this.mode = mode;
        this.trackControl = trackControl;
        this.outlow = outlow;

        this.neigbours = new List<int>(neigbours);

        car.gameObject.layer = layer1;
        initVisibility = true;

        owner = generator;

        CachedSpline spline = trackControl.Track(trackId);

        float localPosition = spline.GetPositionOnSpline(outlow.transform.position).globalPosition;



        // The spline position is normalised, so backDistance is divided by the spline length. For
        // example, 20 m on a 2000 m spline with DirectionMul 1 moves the spawn point 0.01 back
        // against the travel direction.
        localPosition = localPosition -  backDistance / spline.Length * trackControl.DirectionMul;

        Vector3 position;
        Vector3 tangent;
        spline.GetPositionOnSpline(localPosition, out position, out tangent);

        car.SetPosition(position, tangent);

        float speedInMetersPerSecond = initialSpeedMPH.Evaluate(outlow.carX.speedMPH) * CarDragRace.mphToMetersPerSecond;

        car.rigidbody.velocity = tangent * speedInMetersPerSecond;

        // The car starts one gear above the outlaw.
        car.carX.gear = outlow.carX.gear + 1;

        SetTrack(trackId, mode.ToString() + " + created at " + trackId);
        state = State.PURSUIT;

        StartCoroutine(RunFailure());

        if (mode == Pattern.SideCollision)
        {
            StartCoroutine(CollideBehaviour());
        }

        // Delta in the 8–16 range at which ShutSideForcedSpeed switches to matching the outlaw's
        // velocity.
        randomShutSideForcedSpeed = UnityEngine.Random.Range(8.0f, 16.0f);

        if (icon)
        {
            iconEnabled = true;
            icon.gameObject.SetActive(true);
        }



    }

    /// <summary>
    /// Positive when the police car is ahead. With the outlaw 500 from the finish and the police
    /// car 480, the result is 20.
    /// </summary>
    float Delta()
    {
        var me = trackControl.DistanceToFinish(car.obstacle);
        var enemy = trackControl.DistanceToFinish(outlow.obstacle);

        return enemy - me; 
    }


    int Find(int track)
    {
        for(int i = 0; i < neigbours.Count; i++)
        {
            if(neigbours[i] == track)
            {
                return i;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Steps one lane toward the outlaw until the lane gap equals offset, and returns true once it
    /// does. The step is taken only if the target lane's safe time exceeds
    /// movingTrafficTimeDistance. When both lanes are the same, the step goes to a higher index. At
    /// the list end it falls back to outlawIndex - 1. For example, with 3 lanes, both cars at 2 and
    /// offset 1, the car moves to index 1 and the call returns true.
    /// </summary>
    bool Rearrange(int offset)
    {
        int policeIndex = Find(car.desiredTrack.trackId);
        int outlawIndex = Find(outlow.desiredTrack.trackId);

        // If neither track is in neigbours, both indices are -1, and offset 0 counts as reached.
        if (offset == Mathf.Abs(policeIndex - outlawIndex))
        {
            return true;
        }

        if (policeIndex > -1 && outlawIndex > -1)
        {
            var idx = policeIndex <= outlawIndex ? policeIndex + 1 : policeIndex - 1;

            if(idx >= neigbours.Count)
            {
                if (outlawIndex == 0)
                {
                    return true;
                }

                idx = outlawIndex - 1;
            }

            var track = neigbours[idx];

                var time = Obstacles.Instance.GetSafeTime(car.obstacle, track);
                if (movingTrafficTimeDistance < time._1)
                {
                    SetTrack(track, "move to player to " + track);

                    if (offset == Mathf.Abs(idx - outlawIndex))
                    {
                        return true;
                    }
                }
            
        }

        return false;
    }

    void Pursuit()
    {
        var delta = Delta();

        // Reveals the car only once, when it first gets far enough ahead: it switches layer,
        // enables the stuffing and hides the HUD icon.
        if (initVisibility && delta > enableCollisionAt)
        {
            if (layer1 != layer2)
            {
                car.gameObject.layer = layer2;
            }

            for (int i = 0; i < stuffing.Count; i++)
            {
                stuffing[i].enabled = true;
            }

            initVisibility = false;

            if (iconEnabled)
            {
                icon.gameObject.SetActive(false);
                iconEnabled = false;
            }
        }

        if (CheckFail(delta))
        {
            return;
        }

        switch (mode)
        {
            case Pattern.ShutForward:
                {
                    if (delta > brakingAt)
                    {
                        // Braking starts only once the car is in the outlaw's lane or has just
                        // moved into it.
                        if (car.desiredTrack.trackId == outlow.desiredTrack.trackId || Rearrange(0))
                        {
                            StartBraking();
                        }
                    }
                }
                break;
            case Pattern.ShutSide:
                {
                    ShutSideProcess(delta, sideDistance);

                }
                break;
            case Pattern.SideCollision:
                {
                    ShutSideProcess(delta, sideDistance4Collider);
                }
                break;
            case Pattern.ShutSideForcedSpeed:
                {
                    ShutSideProcess(delta, sideDistance4Collider);

                    if (delta > randomShutSideForcedSpeed)
                    {
                        state = State.ALIGN_SPEED;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// -dist equals delta, so brake = (delta/4 + sideDistance) × speed adjust, clamped to 0–1. If
    /// the police car is not faster, the adjust is 0 and there is no brake. At delta 4,
    /// sideDistance 4 and 20 km/h faster, (1+4)×2 = 10 clamps to 1. The brake drops to 0 at delta
    /// -16.
    /// </summary>
    void ShutSideProcess(float delta, float sideDistance)
    {
        if(!inCollideAction && delta > blockSideAt)
        {
            Rearrange(1);
        }

        var dist = -delta;

        var spd = car.carX.speedKMH;
        var mySpeedAdjust = Mathf.Clamp((spd - outlow.carX.speedKMH) / 10.0f, 0.0f, 100.0f);

        car.carX.brake = Mathf.Clamp(((-dist / 4.0f) + sideDistance) * mySpeedAdjust, 0.0f, 1.0f);
    }

    void Braking()
    {
        if (-Delta() > switchOffDist)
        {
            owner.OnFail(this);
            RemoveObstacle();
        }

    }

    bool CheckFail(float delta)
    {
        if (-delta > backDistance * 1.5f)
        {
            owner.OnFail(this);
            RemoveObstacle();
            return true;
        }

        return false;
    }

    /// <summary>
    /// The icon hides once the outlaw is less than 2 ahead on z. Otherwise the lateral offset is
    /// scaled by distance: an x gap of 3 at z 11.5 gives 3/80 = 0.0375, clamped to ±1.
    /// </summary>
    void Update()
    {
        if (iconEnabled)
        {
            var outlowPos = outlow.transform.position;
            var policeCarPos = car.transform.position;

            var z = outlowPos.z - policeCarPos.z;

            if(z < 2.0f)
            {
                iconEnabled = false;
                icon.gameObject.SetActive(false);
            }
            else { 
                var relPos = (policeCarPos.x - outlowPos.x) / (8.0f * (z - 1.5f));
                icon.RelativePosition = Mathf.Clamp(relPos, -1.0f, 1.0f);
            }
        }

        switch (state)
        {
            case State.PURSUIT:
                {
                    Pursuit();
                    break;
                }
            case State.BRAKING:
                {
                    Braking();
                    break;
                }

            case State.ALIGN_SPEED:
                {
                    // Copying the velocity every frame keeps the car locked beside the outlaw.
                    // Falling too far behind still ends the pursuit.
                    car.rigidbody.velocity = outlow.rigidbody.velocity;
                    CheckFail(Delta());
                }
                break;

        }
    }

}
