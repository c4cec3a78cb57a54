/*
 * Watches a car's collisions and traffic triggers and turns them into race events, track changes,
 * camera offsets and crash handling, with the reactions chosen by Mode when OnRaceStart runs.
 * OnRaceStart resolves layer numbers, starts UpdateTrack, which keeps the car registered with
 * Obstacles on its current track, and subscribes OnCollision. OnCollision filters contacts and
 * hands a velocity-change verdict to the AI or player reaction. In AI_REARRANGE mode the
 * CheckTrack loop polls Obstacles for safe time and either moves the car to a neighbour track or
 * brakes, while stay handlers record side contacts that block rearranging and fill the colliders
 * list polled by GoFromCollisionCheck. For the player, OnTrafficTrigger starts near-miss checks,
 * and a traffic hit cancels them through the shared collisionWithTraffic flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollisionAvoid : CarController
{
    public enum Mode
    {
        NONE,
        AI_REARRANGE,
        CONTROLED_BY_PLAYER,
        ONLY_COLLISION_CHECK,
        ONLY_COLLISION_CHECK_PLAYER
    }

    /// <summary>
    /// Velocity change, between the value saved in Update and the value at the contact, above which
    /// OnCollision reports overThreshold; for car-layer opponents it is multiplied by
    /// opponentThresholdFactor.
    /// </summary>
    public float collisionVelocityThreshold = 10f;

    public float opponentThresholdFactor = 1f;

    public float resetThresholdInMeters = 50;

    public Mode mode = Mode.NONE;

    /// <summary>
    /// Track id the car is registered on with Obstacles; -1 means none, and UpdateTrack and
    /// CheckTrack treat it as no track.
    /// </summary>
    int asObstacleTrack = -1;

    /// <summary>
    /// Layers whose contacts OnCollision ignores, filled in OnRaceStart; road contacts are handled
    /// before this check.
    /// </summary>
    List<int> ignoreLayers = new List<int>();
    int trafficLayer;
    int collidedTrafficLayer;
    List<int> carsLayer = new List<int>();
    int roadLayer;

    /// <summary>
    /// Mode-specific handler that OnCollision calls last; it is set only through SetupCollision.
    /// </summary>
    CollisionReactionD reactionOn;
    /// <summary>
    /// Optional collision-stay handler, kept so the same delegate can be passed when unsubscribing.
    /// </summary>
    Action<Collision> reactionOnContinues;

    public float goBackAfterCollision = 1f;
    public float saveVelocityAfterJump = .1f;
    public bool crashOnAnyCollision = false;
    /// <summary>
    /// Set by any non-road contact to end a running SaveVelocity; cleared on each road contact
    /// before a new one starts.
    /// </summary>
    private bool stopVelocitySave = false;
    /// <summary>
    /// True while AfterCollisionCheck runs, so only one such check is active at a time.
    /// </summary>
    bool InAccidentCheck = false;

    /// <summary>
    /// Velocity captured in each Update; OnCollision subtracts it from the post-contact velocity.
    /// </summary>
    Vector3 prevVelocity;

    /// <summary>
    /// Safe time below which CheckTrack treats the situation as dangerous and tries other tracks;
    /// ChooseObstacle also scales its scores by it.
    /// </summary>
    public float rearrangeDelta = 3f;
    /// <summary>
    /// When no better track is found and safe time is under this, CheckTrack applies full brake.
    /// </summary>
    public float brakeDelta = 1f;
    public float timedeltaAfterNewTrack = 1f;
    public float decisionTimeShift = 0.5f;
    public GUIText text;
    public bool useBrakes = true;
    public string setLayer = string.Empty;

    // Не даёт вернуть автомобиль в трассу со смещением, если недавно
    // было столкновение слева- или справа-автомобиля
    public float rearrangeForbiddenWhileAfterCollision = 0.1f;

    /// <summary>
    /// Remembers a side contact; Available turns true once more than delta seconds of real time
    /// have passed since timestamp, so a default value is available almost at once.
    /// </summary>
    struct CollidedOpponent
    {
        internal GameObject obj;
        internal float timestamp;
        internal float delta;
        internal bool Available()
        {
            return Time.realtimeSinceStartup - timestamp > delta;
        }
    }

    /// <summary>
    /// Side contacts written by OnAICollisionStay; while one is not Available, CheckTrack drops
    /// that side from the rearrange filter.
    /// </summary>
    CollidedOpponent collidedLeft;
    CollidedOpponent collidedRight;

    // Camera reactions on collisions
    public AnimationCurve angleOffsetOnCollision;
    public float angleOffsetCoeff;
    public float angleDurationCoeff = 1f;
    public float angleBound = 30;

    public AnimationCurve heightOffsetOnCollision;
    public float heightOffsetCoeff;
    public float heightDurationCoeff = 1f;
    public float heightBound = 2f;

    public AnimationCurve distanceOffsetOnCollision;
    public float distanceOffsetCoeff;
    public float distanceDurationCoeff = 1f;
    public float distanceBound = 5;

    /// <summary>
    /// Curve-driven camera offsets restarted by CheckCollisionReaction; created only when
    /// InitControlledCamera finds a camera.
    /// </summary>
    private FixedCamera.AmplifiedValue collisionAngle;
    private FixedCamera.AmplifiedValue collisionHeight;
    private FixedCamera.AmplifiedValue collisionDistance;

    private FixedCamera camera2control;

    /// <summary>
    /// overT is the threshold verdict, relativeSpeed the velocity change, opponent marks the car
    /// layers, trafficCollision the traffic flag.
    /// </summary>
    delegate void CollisionReactionD(Collision c, bool overT, float relativeSpeed, bool opponent, bool trafficCollision);
    /// <summary>
    /// Set by traffic contacts and cleared when a new traffic trigger is entered; CheckNearMiss
    /// reads it at the end to drop a near miss that turned into a hit.
    /// </summary>
    bool collisionWithTraffic = false;
    /// <summary>
    /// Maps the dot product of the car's and the traffic object's forward directions (-1 to 1) to
    /// the distance within which a near miss counts.
    /// </summary>
    public AnimationCurve triggerActivationDistance;
    public float collisionCheckAfterTrigger = .3f;
    /// <summary>
    /// Created once by Crash; while it is set, further Crash calls do nothing.
    /// </summary>
    CrashController _crashControllerInstance;

    /// <summary>
    /// Must run before any collision handling, because it resolves the layer numbers every handler
    /// compares against and subscribes the handlers by mode. ONLY_COLLISION_CHECK_PLAYER gets no
    /// stay handler, so in that mode contacts are never added to colliders.
    /// </summary>
    public override void OnRaceStart()
    {
        roadLayer = LayerMask.NameToLayer("RoadCollision");
        trafficLayer = LayerMask.NameToLayer("Traffic");
        collidedTrafficLayer = LayerMask.NameToLayer("TrafficAfterCollision");
        carsLayer.Add(LayerMask.NameToLayer("Cars"));
        carsLayer.Add(LayerMask.NameToLayer("CarNoTrafficCollision"));
        ignoreLayers = new List<int>()
        {
            roadLayer,
            LayerMask.NameToLayer("Spingboard")
        };
        // Runs in every mode, NONE included, so the Obstacles registration is always kept current.
        StartCoroutine(UpdateTrack());
        switch (mode)
        {
            case Mode.NONE:
                break;
            case Mode.AI_REARRANGE:
                StartCoroutine(CheckTrack());
                SetupCollision(OnAICollision, OnAICollisionStay);
                break;
            case Mode.CONTROLED_BY_PLAYER:
                // Only the player mode also listens to traffic triggers for near-miss detection.
                TriggerExt.SetupTriggerReaction(car, OnTrafficTrigger);
                SetupCollision(OnPlayerCollision, OnPlayerCollisionStay);
                break;
            case Mode.ONLY_COLLISION_CHECK:
                SetupCollision(OnAICollision, OnAICollisionStay);
                break;
            case Mode.ONLY_COLLISION_CHECK_PLAYER:
                SetupCollision(OnPlayerCollision);
                break;
        }
        InitControlledCamera();
    }

    /// <summary>
    /// Deactivating unsubscribes the collision handlers; activating again does not subscribe them
    /// here.
    /// </summary>
    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (!state)
        {
            TriggerExt.UnsetupCollisionReaction(car, OnCollision, reactionOnContinues);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // The car may already be destroyed, hence the Unity null check before unsubscribing.
        if (car)
        {
            TriggerExt.UnsetupCollisionReaction(car, OnCollision, reactionOnContinues);
        }
    }

    /// <summary>
    /// Stores both handlers before subscribing so that SetActive and OnDestroy can later
    /// unsubscribe with the same stay delegate.
    /// </summary>
    void SetupCollision(CollisionReactionD reaction, Action<Collision> reactionOnContinues = null)
    {
        reactionOn = reaction;
        this.reactionOnContinues = reactionOnContinues;
        TriggerExt.SetupCollisionReaction(car, OnCollision, this.reactionOnContinues);
    }
    bool CarLayer(Collision cmp)
    {
        return carsLayer.Contains(cmp.gameObject.layer);
    }                        

    /// <summary>
    /// Order matters: road contacts only start velocity saving, ignored layers stop here,
    /// crashOnAnyCollision reports an accident at once, and only after that are opponent, threshold
    /// and traffic worked out. Only the first contact point is examined.
    /// </summary>
    void OnCollision(Collision collision)
    {
        if (!enabled || car.crashed)
            return;
        var other = collision.contacts[0].otherCollider;
        if (other.gameObject.layer == roadLayer)
        {
            // Landing on the road keeps the horizontal velocity for saveVelocityAfterJump seconds.
            stopVelocitySave = false;
            StartCoroutine(SaveVelocity(car.rigidbody.velocity, saveVelocityAfterJump));
            return;
        }
        if (ignoreLayers.Contains(other.gameObject.layer))
        {
            return;
        }
        if (crashOnAnyCollision)
        {
            StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
            return;
        }
        // Any real contact stops a running SaveVelocity.
        stopVelocitySave = true;
        var opponent = CarLayer(collision);
        var threshold = collisionVelocityThreshold;
        if (opponent)
        {
            // With the defaults of 10 and 1 the threshold stays 10; a factor of 0.5 would make a
            // car-on-car change of 5 count as over threshold.
            threshold *= opponentThresholdFactor;
        }
        // Counts as traffic when the other object is on the Traffic layer or this object is on
        // TrafficAfterCollision. The flag is only set true here, so the value passed on can come
        // from an earlier traffic contact.
        var traffic = other.gameObject.layer == trafficLayer || gameObject.layer == collidedTrafficLayer;
        if (traffic)
        {
            collisionWithTraffic = true;
        }
        if (!InAccidentCheck)
        {
            StartCoroutine(AfterCollisionCheck());
        }

        TrackSteering.OnCarCollision(collision, other, opponent, collisionWithTraffic);
        // A change from (20,0,0) to (8,0,5), for example, gives a magnitude of 13, which is over
        // the default threshold of 10.
        var deltaV = (car.rigidbody.velocity - prevVelocity).magnitude;
        reactionOn(collision, deltaV > threshold, deltaV, opponent, collisionWithTraffic);
    }

    /// <summary>
    /// Checks once a second for up to three seconds. As soon as the car has crashed, has dropped
    /// under 5 in speedMPS or is moving backwards against its facing, it reports an accident unless
    /// the car already crashed, then stops.
    /// </summary>
    IEnumerator AfterCollisionCheck()
    {
        InAccidentCheck = true;
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForSeconds(1f);
            if (car.crashed || car.carX.speedMPS < 5f || Vector3.Dot(car.carX.velocity, car.transform.forward) < 0f)
            {
                if (!car.crashed)
                {
                    StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
                }
                break;
            }

        }
        InAccidentCheck = false;
    }

    /// <summary>
    /// On each physics step it overwrites the x and z of the velocity with the saved values and
    /// keeps the vertical part. This lasts until time runs out or stopVelocitySave is set; with
    /// time 0.1 and a 0.02 s fixed step that is about five steps.
    /// </summary>
    IEnumerator SaveVelocity(Vector3 velocity, float time)
    {
        while (time > 0 && !stopVelocitySave)
        {
            var cvel = car.rigidbody.velocity;
            cvel.x = velocity.x;
            cvel.z = velocity.z;
            car.rigidbody.velocity = cvel;
            time -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Every 0.2 s it asks the track for the id at a point 0.3 s ahead along the velocity, passing
    /// the current id. On a change it leaves the old Obstacles track before entering the new one,
    /// and makes no call for -1.
    /// </summary>
    IEnumerator UpdateTrack()
    {
        while (!isFinished)
        {
            var newTrack = track.GetTrack(car.transform.position + car.rigidbody.velocity * 0.3f, asObstacleTrack);
            if (newTrack._1 != asObstacleTrack)
            {
                if (asObstacleTrack != -1)
                    Obstacles.OnLeave(car.obstacle, asObstacleTrack);
                asObstacleTrack = newTrack._1;
                if (asObstacleTrack != -1)
                    Obstacles.OnEnter(car.obstacle, asObstacleTrack);
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    private void Update()
    {
        // Taken per frame, so this is the velocity at the last frame, not at the last physics
        // step.
        prevVelocity = car.rigidbody.velocity;
    }

    /// <summary>
    /// Пока в этой трассе есть AI-машина, это уже не учитываем, и в отличие от
    /// коллайдера на машине, можем близковато проскакивать к препятствию.
    /// </summary>
    T ChooseObstacle<T>(T o1, T o2) where T : Tuple<float, Obstacles.ObstacleDirection, IObstacle, bool>
    {
        // Фильтр для камикадзе-GGT. (За ООР они не выезжают, но подходят близко)
        const float forbidGGT_OOR = 3f;
        // Items are read as (safe time, direction, obstacle, flag). When both safe times exceed 3,
        // a tie on the fourth item is broken at random; otherwise the one with it false wins.
        if (o1._1 > forbidGGT_OOR && o2._1 > forbidGGT_OOR) {
            if (o1._4 == o2._4) return UnityEngine.Random.Range(0, 2) == 0 ? o1 : o2;
            // Против GGT-машины едем только, если там очень долго пустое место
            return o1._4 ? o2 : o1;
        }
        // Сначала выбираем того, при ком будет конфликт. Другой может попытаться влезть
        T secondLine, mostEarly;
        // Otherwise the earlier one is the conflict, and a later one with safe time above
        // rearrangeDelta is returned outright.
        if (o1._1 <= o2._1) { mostEarly = o1; secondLine = o2; }
        else               { mostEarly = o2; secondLine = o1; }
        // Прикинули. Если второй совсем далеко - он нам явно не опасен.
        if (secondLine._1 > rearrangeDelta)
            return secondLine;

        // Лучше хорошее время на этой трассе, чем плохое время на той
        float first = (2f - mostEarly._1 / rearrangeDelta) * mostEarly._3.Severity();
        // The score falls as safe time rises and grows with Severity, and the lower score wins.
        // With rearrangeDelta 3, safe times 1 and 2.5 and both severities 1 give 1.67 and 1.17, so
        // the later one is chosen.
        float second = (2f - secondLine._1 / rearrangeDelta) * secondLine._3.Severity();
        return first < second ? mostEarly : secondLine;
    }

    /// <summary>
    /// AI loop that runs until the race finishes. It waits 0.3 s and optionally moves the car to
    /// setLayer. Each pass then reads the safe time of the desired track; when that is under
    /// rearrangeDelta, it compares neighbour tracks through ChooseObstacle and either switches
    /// track or brakes.
    /// </summary>
    IEnumerator CheckTrack()
    {
        yield return new WaitForSeconds(0.3f);
        if (setLayer.Length > 0)
        {
            car.gameObject.layer = LayerMask.NameToLayer(setLayer);
        }

        var steering = car.GetController<TrackSteering>();

        var usingBrakes = 0;
        while (!isFinished)
        {
            float brake = 0f;
            // Without a registered track nothing is decided; it retries every 0.1 s.
            if (asObstacleTrack == -1)
            {
                Debug.Log("Invalid car track");
                yield return new WaitForSeconds(0.1f);
                continue;
            }
            else
            {
                if (text)
                    text.text = asObstacleTrack + " / " + car.desiredTrack.trackId;
            }

            // Decisions are skipped while jumping or drifting, rechecked each physics step.
            if (car.InJump || (null != steering && steering.driftMode))
            {
                // неправильно обрабатывать разворот здесь
                yield return new WaitForFixedUpdate();
                continue;
            }

            // Safe time is read for the desired track, while neighbours are searched around the
            // registered one.
            var maxSafe = Obstacles.Instance.GetSafeTime(car.obstacle, car.desiredTrack.trackId);
            bool dangerSituation = maxSafe._1 < rearrangeDelta;
            if (dangerSituation)
            {
                var safeTrack = asObstacleTrack;

                // Разрешаем менять трассу только, если в opposite-трассе hard - обгоняемый
                // AI не перестроится навстречу, что бы не натворить.
                int filter = (int)TrackControl.Arrangement.Both;
                // The filter starts as Both, and XOR drops a side while a contact on that side is
                // still recent.
                if (!collidedLeft.Available()) { Debug.Log("Left rearrange forbidden"); filter ^= (int)TrackControl.Arrangement.Left; }
                if (!collidedRight.Available()) { Debug.Log("Right rearrange forbidden"); filter ^= (int)TrackControl.Arrangement.Right; }

                var checkTracks = track.AvailableTracks(asObstacleTrack, car, (TrackControl.Arrangement)filter, 1f, 0.3f, 1f);

                foreach (var t in checkTracks)
                {
                    if (!t.available)
                        continue;
                    // Neighbour safe times are read decisionTimeShift ahead. ChooseObstacle
                    // returns one of its arguments, so reference equality tells whether the
                    // neighbour won, and the winner becomes the reference for the next neighbour.
                    var mostSafe = ChooseObstacle(maxSafe, Obstacles.Instance.GetSafeTime(car.obstacle, t.trackId, decisionTimeShift));
                    if (object.ReferenceEquals(maxSafe, mostSafe)) continue;
                    maxSafe = mostSafe;
                    safeTrack = t.trackId;
                }

                if (safeTrack != asObstacleTrack)
                {
                    dangerSituation = false;
                    if (text)
                        text.text = asObstacleTrack + " / " + safeTrack;
                    car.SetTrackId(safeTrack);
                    // After a switch, a pending brake count is used up and the loop waits
                    // timedeltaAfterNewTrack before deciding again.
                    if (usingBrakes > 0)
                    {
                        usingBrakes--;
                        car.carX.brake = brake;
                    }
                    yield return new WaitForSeconds(timedeltaAfterNewTrack);
                    continue;
                }
                else if (useBrakes && maxSafe._1 < brakeDelta)
                {
                    // usingBrakes of 2 means brake is written on this pass and the next. On the
                    // next pass the value is 0 again unless braking is still needed, so the brake
                    // is released.
                    brake = 1f;
                    usingBrakes = 2;
                }
            }

            if (usingBrakes > 0)
            {
                usingBrakes--;
                car.carX.brake = brake;
            }

            // A dangerous situation is rechecked every frame, otherwise every 0.05 s.
            if (dangerSituation)
            {
                yield return null;
            }
            else
            {
                yield return new WaitForSeconds(0.05f);
            }
        }
    }

    /// <summary>
    /// Contacts with rigidbodies under 500 mass are ignored. Above threshold an accident is
    /// reported; otherwise the car tries to move away from the contact.
    /// </summary>
    void OnAICollision(Collision collision, bool overThreshold, float relativeSpeed, bool opponent, bool trafficCollision)
    {
        if (collision.rigidbody != null && collision.rigidbody.mass < 500f)
            return;
        if (overThreshold)
        {
            StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
        }
        else
            // Для случаев, когда не отфильтровались rigidbody = null
            StartCoroutine(GoFromCollisionCheck(collision.collider));
            
    }

    /// <summary>
    /// For car-layer contacts, a positive y of the cross product between the direction to the other
    /// car and this forward means the other car is on the left. Each stay refreshes the timestamp,
    /// so that side stays blocked for rearrangeForbiddenWhileAfterCollision after the last contact.
    /// While GoFromCollisionCheck runs, the collider is also recorded.
    /// </summary>
    void OnAICollisionStay(Collision collision)
    {
        if (CarLayer(collision))
        {
            // Distinguish collision on left & right
            var coplanar = collision.gameObject.transform.position - car.transform.position;
            var isLeft = Vector3.Cross(coplanar.normalized, transform.forward).y > 0;
            if (isLeft)
            {
                collidedLeft.obj = collision.gameObject;
                collidedLeft.timestamp = Time.realtimeSinceStartup;
                collidedLeft.delta = rearrangeForbiddenWhileAfterCollision;
            }
            else
            {
                collidedRight.obj = collision.gameObject;
                collidedRight.timestamp = Time.realtimeSinceStartup;
                collidedRight.delta = rearrangeForbiddenWhileAfterCollision;
            }

            if (inCollisionCheck)
            {
                colliders.Add(collision.collider);
            }
        }
    }

    /// <summary>
    /// Looks up the camera registered under carName when none is set; the offset values exist only
    /// if a camera is found, and OnPlayerCollision checks camera2control first.
    /// </summary>
    void InitControlledCamera()
    {
        if (!camera2control)
        {
            camera2control = FixedCamera.holder.Resolve(carName);
        }
        if (null != camera2control)
        {
            collisionAngle = new FixedCamera.AmplifiedValue(angleOffsetOnCollision);
            collisionHeight = new FixedCamera.AmplifiedValue(heightOffsetOnCollision);
            collisionDistance = new FixedCamera.AmplifiedValue(distanceOffsetOnCollision);
        }
    }

    /// <summary>
    /// Takes the velocity lost since prevVelocity, waiting one physics step if nothing has changed
    /// yet. Its forward part drives the height and distance offsets and its sideways part the angle
    /// offset, each bounded, and all three go to the camera. For example, losing 10 forward
    /// restarts the height curve with 10 × heightOffsetCoeff.
    /// </summary>
    IEnumerator CheckCollisionReaction(Vector3 velocityBefore)
    {
        var delta = velocityBefore - car.rigidbody.velocity;
        // Collision has not started yet
        if (delta.magnitude < Mathf.Epsilon)
        {
            yield return new WaitForFixedUpdate();
            delta = velocityBefore - car.rigidbody.velocity;
        }
        // On forward
        var fwdCoeff = Vector3.Dot(delta, car.transform.forward);
        collisionHeight.Restart(fwdCoeff * heightOffsetCoeff, heightDurationCoeff, heightBound);
        collisionDistance.Restart(fwdCoeff * distanceOffsetCoeff, distanceDurationCoeff, distanceBound);
        // On right
        var rightCoeff = Vector3.Dot(delta, car.transform.right);
        collisionAngle.Restart(rightCoeff * angleOffsetCoeff, angleDurationCoeff, angleBound);

        // For non-collided velocity it will remain zero, so we'll just see high/horizonal camera
        camera2control.SetDO(collisionDistance);
        camera2control.SetHO(collisionHeight);
        camera2control.SetAO(collisionAngle);
    }

    /// <summary>
    /// Only one run at a time, guarded by inCollisionCheck. It waits 0.6 to 1.4 times
    /// goBackAfterCollision, while the stay handlers fill colliders each step and the list is
    /// cleared after each check. If the opponent is missing for more than 0.05 s, the contact
    /// counts as over and the run ends early; if contact persists, the car moves to an available
    /// track on the side away from the opponent.
    /// </summary>
    IEnumerator GoFromCollisionCheck(Collider opponent)
    {
        if (inCollisionCheck)
            yield break;

        Debug.LogWarning("Go from collision check start");
        inCollisionCheck = true;
        float timer = 0f, timeNoCollision = 0f;
        var waitTime = UnityEngine.Random.Range(0.6f, 1.4f) * goBackAfterCollision;
        while (timer < waitTime)
        {
            yield return new WaitForFixedUpdate();
            timer += Time.fixedDeltaTime;
            timeNoCollision += Time.fixedDeltaTime;
            if (colliders.Contains(opponent))
            {
                timeNoCollision = 0f;
            }
            colliders.Clear();
            
            // Когда два автомобиля заехали друг на друга, надо быстрее разъезжаться
            if (timeNoCollision > 0.05f)
            {
                Debug.LogWarning("Collision ended becouse no collider");
                inCollisionCheck = false;
                yield break;
            }
        }

        Debug.LogWarning("Go back action");
        var toCollider = opponent.gameObject.transform.position - car.transform.position;
        var available = track.AvailableTracks(car.desiredTrack.trackId, car, TrackControl.Arrangement.Both, 1f, 0.5f, 1f);
        foreach (var t in available)
        {
            if (!t.available) continue;
            float signedDist;
            Vector3 onTrackPos, onTrackTan;
            // Id трасс всегда совпадает с их индексом в списке
            var splinePos = track.Track(t.trackId).GetPositionOnSpline(
                    car.transform.position, out signedDist, out onTrackPos, out onTrackTan);
            // Если найденная трасса есть с противоположной стороны от нашей (по отношению к машине, с которой столкнулись)
            if (Vector3.Dot(toCollider, onTrackPos - car.transform.position) < 0f) {
                var trackInfo = Obstacles.Instance.GetSafeTime(car.obstacle, t.trackId, 0f);
                // A track with under 2 s of safe time is not switched to; otherwise the spline
                // position just found is kept.
                if (trackInfo._1 < 2f) { // GGT
                    yield return StartCoroutine(GoFromCollisionCheck(opponent));
                }
                else {
                    car.SetTrackId(t.trackId, splinePos, signedDist);
                    Debug.LogWarning("Go back action - Ok");
                }
                // Only the first available track on the far side is considered.
                break;
            }
        }
        inCollisionCheck = false;
    }

    /// <summary>
    /// While still touching the traffic collider recorded by OnPlayerCollision, it keeps calling
    /// ActivateThrowAway with the direction stored then.
    /// </summary>
    void OnPlayerCollisionStay(Collision collision)
    {
        if (collidedTraffic.collider != null && collision.collider == collidedTraffic.collider &&
            collidedTraffic.agent != null)
        {
            collidedTraffic.agent.ActivateThrowAway(collidedTraffic.initialDirection);
        }
        if (inCollisionCheck)
        {
            colliders.Add(collision.collider);
        }
    }

    /// <summary>
    /// Ignored after the finish. The move-away check and the camera reaction start for every
    /// contact, before the mass filter stops light bodies. Over threshold crashes and reports an
    /// accident; otherwise a traffic contact is recorded for the stay handler.
    /// </summary>
    void OnPlayerCollision(Collision collision, bool overThreshold, float relativeSpeed, bool opponent, bool trafficCollision)
    {
        if (isFinished)
            return;
        StartCoroutine(GoFromCollisionCheck(collision.collider));
        var otherRigidbody = collision.collider.gameObject.GetComponent<Rigidbody>();
        if (null != camera2control)
        {
            StartCoroutine(CheckCollisionReaction(prevVelocity));
        }
        if (null != otherRigidbody && otherRigidbody.mass < 500f)
        {
            return;
        }

        if (overThreshold)
        {
            Crash(collision);
            StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
        }
        else if (trafficCollision)
        {
            collidedTraffic.collider = collision.collider;
            collidedTraffic.agent = collision.collider.gameObject.GetComponent<TrafficAgent>();
            // Stores PseudoScalarXZ of the car's and the traffic object's forward directions,
            // taken at the moment of impact.
            collidedTraffic.initialDirection = car.transform.forward.PseudoScalarXZ(collision.collider.transform.forward);
        }
    }

    /// <summary>
    /// Last traffic contact of the player; collider and agent may be null, which
    /// OnPlayerCollisionStay checks.
    /// </summary>
    struct CollidedTraffic
    {
        public Collider collider;
        public TrafficAgent agent;
        public float initialDirection;
    }

    // Коллайдер на CarController.transform уже ничего не отлавливал,
    // поэтому приходится дублировать отлов внутри CarCollisinTrigger. Не очень приятно.
    CollidedTraffic collidedTraffic;

    /// <summary>
    /// A traffic collider not already in inCheck starts one near-miss check; clearing
    /// collisionWithTraffic here lets a later traffic hit cancel it.
    /// </summary>
    void OnTrafficTrigger(Collider c)
    {
        if (c.gameObject.layer == trafficLayer && !inCheck.Contains(c))
        {
            collisionWithTraffic = false;
            inCheck.Add(c);
            if (!car.crashed)
                StartCoroutine(CheckNearMiss(c));
        }
    }

    /// <summary>
    /// In the XZ plane it measures the car's offset along the object's right axis, and more than 3
    /// fails. Otherwise Distance2 is compared with the square of the curve value for the forward
    /// dot product, so a range of 4 passes below 16.
    /// </summary>
    bool CheckTrigger(Transform tr)
    {
        var fwd = tr.forward;
        var right = tr.right;
        var pos = tr.position;
        var cpos = car.transform.position;
        // Параллельные прямые
        var rightPos = right.x * pos.x + right.z * pos.z;
        var offset = right.x * cpos.x + right.z * cpos.z - rightPos;
        if (Mathf.Abs(offset) > 3f)
            return false;
        var range = triggerActivationDistance.Evaluate(Vector3.Dot(car.transform.forward, fwd));
        return ObjectExtensions.Distance2(pos, cpos) < range * range;
    }

    /// <summary>
    /// True once the object is behind a point 5 ahead of the car along its forward. It then walks
    /// up the parents to the first TrafficAgent and starts its pass sound if one is found.
    /// </summary>
    bool CheckPass(Collider c, Transform tr)
    {
        if (Vector3.Dot(tr.position - (car.transform.position + car.transform.forward * 5f),
            car.transform.forward) < 0f)
        {
            Transform opponent = tr;
            TrafficAgent agent = null;
            for (; opponent && !agent; agent = opponent.GetComponent<TrafficAgent>(), opponent = opponent.transform.parent)
            {}
            if (agent)
            {
                car.csound.StartPass(agent.GetPassSound(car.transform));
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Polls each physics step until both proximity and pass have been seen or
    /// collisionCheckAfterTrigger runs out, then waits out the rest of the window. A near miss is
    /// reported only if proximity was seen and no traffic hit set collisionWithTraffic, and the
    /// collider is then freed for new checks.
    /// </summary>
    IEnumerator CheckNearMiss(Collider c, bool trigged = false)
    {
        var tr = c.transform;
        var checkTime = collisionCheckAfterTrigger;
        var passSound = false;
        // Если по прошествии collisionCheckAfterTrigger секунд не будет зарегистирирована коллизия, то считаем, что NearMiss имел место быть
        while ((!trigged || !passSound) && checkTime > 0)
        {
            trigged = trigged || CheckTrigger(tr);
            passSound = passSound || CheckPass(c, tr);
            checkTime -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        if (checkTime > 0)
        {
            yield return new WaitForSeconds(checkTime);
        }
        if (!collisionWithTraffic)
        {
            if (trigged)
            {
                StagesManager.ProcessEvent(StageBase.StageEvent.NearMiss, car);
                car.csound.OnNearMiss();
            }
        }
        inCheck.Remove(c);
    }

    /// <summary>
    /// True while GoFromCollisionCheck runs; it also tells the stay handlers to record contacts.
    /// </summary>
    bool inCollisionCheck = false;

    /// <summary>
    /// Colliders touched since the last check, filled by the stay handlers and cleared each physics
    /// step by GoFromCollisionCheck.
    /// </summary>
    List<Collider> colliders = new List<Collider>();

    int workerId = 0;

    /// <summary>
    /// Each start bumps workerId, so only the latest run removes the auto gear after 4 s.
    /// </summary>
    IEnumerator GearAfterCollision()
    {
        var currId = ++workerId;
        car.SetAutoGear(this);

        yield return new WaitForSeconds(4f);
        if (currId == workerId) {
            car.RemoveAutoGear(this);
        }
    }

    /// <summary>
    /// Traffic colliders with a near-miss check running, so no collider is checked twice at once.
    /// </summary>
    List<Collider> inCheck = new List<Collider>();

    void Start()
    {
        ResolveDependencies();
    }

    /// <summary>
    /// Only the first call creates the crash controller, turning off nitro and passing the
    /// collision, car, name and optional camera.
    /// </summary>
    public void Crash(Collision collision, FixedCamera controller = null)
    {
        if (_crashControllerInstance == null)
        {
            car._ApplyNitro(false);

            _crashControllerInstance = CrashController.Create();
            _crashControllerInstance.playerName = carName; // for replays
            _crashControllerInstance.Collision = collision;
            _crashControllerInstance.Car = car;
            if (controller != null)
            {
                _crashControllerInstance.CameraController = controller;
            }
        }
    }
}
