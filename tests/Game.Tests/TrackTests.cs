/*
 * Checks spline geometry, track distances, rearranges, speed limiting, the traffic pool and the
 * camera stack on objects built in code rather than loaded from a scene. Make records each
 * parentless object in `made`, and Dispose destroys them after every test, taking their children
 * with them. MakeArc and MakeLane build splines from child node objects, and MakeTrack joins two
 * lanes and the markers into a TrackControl whose race distance the test sets. The speed test
 * needs a RaceStep object so the CarX simulator advances in FixedUpdate while Frames runs the
 * player loop.
 */
using System;
using System.Collections.Generic;
using CarX;
using UnityEngine;
using Xunit;

public class TrackTests : IDisposable
{
    // Steps the CarX simulator in FixedUpdate, as the race does.
    class RaceStep : MonoBehaviour
    {
        void FixedUpdate()
        {
            Simulator.instance.UpdateWheels();
            Simulator.instance.PreFixedTickUpdate();
            Simulator.instance.FixedTickUpdate();
            Simulator.instance.PostFixedTickUpdate();
        }
    }

    /// <summary>
    /// The default radius for OnCircle, so the arc is π/2 × 50 ≈ 78.54 long.
    /// </summary>
    const float Radius = 50f;
    readonly List<GameObject> made = new List<GameObject>();

    GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = position;
        // Only roots are kept, because destroying a root also destroys its children.
        if (parent == null)
            made.Add(go);
        return go;
    }

    /// <summary>
    /// Angles run from +x toward +z in the ground plane, so 0° is (r, 0, 0) and 90° is about (0, 0,
    /// r).
    /// </summary>
    static Vector3 OnCircle(float degrees, float radius = Radius)
    {
        float a = degrees * Mathf.Deg2Rad;
        return new Vector3(radius * Mathf.Cos(a), 0f, radius * Mathf.Sin(a));
    }

    // A quarter circle turning left, a node every 15 degrees.
    Spline MakeArc()
    {
        var lane = Make("arc", Vector3.zero);
        // Seven nodes, at 0°, 15° and so on up to 90°; each one is a sixth of the arc.
        for (int d = 0; d <= 90; d += 15)
            Make("node", OnCircle(d), lane.transform);
        // The nodes exist before the Spline is added, so they are already its children when it is
        // added.
        return lane.AddComponent<Spline>();
    }

    // A straight lane along x at the given z, from fromX to 400.
    CachedSpline MakeLane(string name, float z, int fromX = 0)
    {
        var lane = Make(name, Vector3.zero);
        // From 0 this makes nodes at x 0, 100, 200, 300 and 400, so a lane parameter p sits at x =
        // 400p; the tests divide by 400 for that reason.
        for (int x = fromX; x <= 400; x += 100)
            Make("node", new Vector3(x, 0f, z), lane.transform);
        var cached = lane.AddComponent<CachedSpline>();
        cached.spline = lane.AddComponent<Spline>();
        return cached;
    }

    // Two lanes 4 apart along x; the start marker between them, the finish the race distance (200) along x.
    // setUp places what the scene holds before the race distance is set.
    TrackControl MakeTrack(float startX, out StartMarker start, Action<TrackControl> setUp = null)
    {
        var root = Make("track", Vector3.zero);
        root.AddComponent<TrackProgress>();
        // At z 2 the start lies midway between lane0 (z 0) and lane1 (z 4).
        start = Make("start", new Vector3(startX, 0f, 2f)).AddComponent<StartMarker>();
        // It is made at the origin, yet after InitRaceDistance(200) the tests expect EndMarker at
        // (200, 0, 0).
        Make("end", Vector3.zero, root.transform).AddComponent<EndMarker>();
        var track = root.AddComponent<TrackControl>();
        // Its own Start would take the distance from the level's settings; the tests give it.
        track.enabled = false;
        track.tracks = new[] { MakeLane("lane0", 0f), MakeLane("lane1", 4f) };
        // It runs before InitRaceDistance, so swapped lanes and placed rearranges are in place
        // when the distance is set.
        setUp?.Invoke(track);
        track.InitRaceDistance(200f);
        return track;
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
    }

    [Fact]
    public void SplineRunsThroughItsChildNodesByLengthAndFindsTheNearestPoint()
    {
        Spline spline = MakeArc();

        // The nodes approximate the circle, so the length is only near 78.54.
        Assert.Equal(Mathf.PI / 2f * Radius, spline.Length, 0.3f);
        // The parameter goes by length: 0.5 is halfway along the arc, at 45°.
        Assert.True((spline.GetPositionOnSpline(0.5f) - OnCircle(45f)).magnitude < 0.01f);
        Vector3 third = spline.GetPositionOnSpline(1f / 3f);
        Assert.Equal(Radius, third.magnitude, 0.05f);
        Assert.Equal(30f, Mathf.Atan2(third.z, third.x) * Mathf.Rad2Deg, 0.5f);
        // Going counterclockwise from x toward z, the tangent at 45° is (-sin 45°, 0, cos 45°).
        Assert.True((spline.GetTangentToSpline(0.5f) - new Vector3(-1f, 0f, 1f).normalized).magnitude < 0.01f);
        // A point 5 outside the arc at 60° projects to 60/90 = 2/3 of the way along.
        Assert.Equal(2f / 3f, spline.GetClosestPointParam(OnCircle(60f, 55f), 10), 0.005f);
    }

    [Fact]
    public void CachedSplineGivesTheTrackPositionAndSignedDistanceOfAPointBesideIt()
    {
        var cached = MakeArc().gameObject.AddComponent<CachedSpline>();
        cached.spline = cached.GetComponent<Spline>();
        cached.CreateCache();

        // The curve turns left, so its outside is to the right: positive.
        var pos = cached.GetPositionOnSpline(OnCircle(30f, 53f), out float signed, out Vector3 onSpline, out _);
        // The point is 53 from the centre against the arc's 50, so it is 3 outside.
        Assert.Equal(3f, signed, 0.05f);
        Assert.True((onSpline - OnCircle(30f)).magnitude < 0.2f);
        Assert.Equal(1f / 3f, pos.globalPosition, 0.005f);
        // A radius of 47 puts the point 3 inside, which gives a negative sign; pos is passed by
        // ref and moves to 60°, or 2/3.
        Assert.Equal(-3f, cached.SignedDistanceToSpline(OnCircle(60f, 47f), ref pos), 0.05f);
        Assert.Equal(2f / 3f, pos.globalPosition, 0.005f);

        // Hand-placed break points cut the curve there instead of where it bends.
        var marks = Make("marks", Vector3.zero).AddComponent<LinearApproximation>();
        marks.points = new[] { Make("mid", OnCircle(45f), marks.transform).transform };
        cached.linearPoints = marks;
        // The cache already exists, and rebuild makes it take in the new break point.
        cached.CreateCache(rebuild: true);
        Assert.Equal(2, cached.parts.Length);
        // The mark at 45° is halfway by length, so the first part ends at 0.5.
        Assert.Equal(0.5f, cached.parts[0].SegmentEnd, 0.001f);
        pos = cached.GetPositionOnSpline(OnCircle(30f, 53f));
        // 30° comes before the cut at 45°, so the point falls in the first part.
        Assert.Equal(0, pos.segment);
        Assert.Equal(-3f, cached.SignedDistanceToSpline(OnCircle(60f, 47f), ref pos), 0.05f);
        // The ref search moves pos into the second part, because 60° lies past the cut.
        Assert.Equal(1, pos.segment);
        Assert.Equal(2f / 3f, pos.globalPosition, 0.01f);
    }

    [Fact]
    public void RaceDistanceRunsFromTheStartMarkerToTheEndMarkerAndTheFinishIsAtProgressOne()
    {
        TrackControl track = MakeTrack(20f, out StartMarker start);
        Assert.Equal(new Vector3(200f, 0f, 0f), track.EndMarker);
        Assert.Equal(TrackDirection.FORWARD, track.Direction);
        // The race runs from the start at x 20 to the finish at x 200, which is 180.
        Assert.Equal(180f, track.GetRaceLength(), 0.1f);
        // The point at x 120 gives lane0 parameter 0.3, which is 80 short of the finish and
        // 100/180 ≈ 0.556 progress.
        float at120 = track.Track(0).GetPositionOnSpline(new Vector3(120f, 0f, 1f)).globalPosition;
        Assert.Equal(80f, track.DistanceToFinish(0, at120), 0.1f);
        Assert.Equal(1f - 80f / 180f, track.GetProgress(0, at120), 0.001f);
        // 0.5 is x 200, the finish itself; 0.525 is x 210, past it.
        Assert.Equal(1f, track.GetProgress(0, 0.5f), 0.001f);
        Assert.True(track.GetProgress(0, 0.525f) > 1f);
        // 50 before the finish going forward is x 150.
        Assert.Equal(150f / 400f, track.PositionByDistanceToFinish(0, 50f), 0.001f);

        // A start past the finish runs the race back along the lanes.
        start.transform.position = new Vector3(380f, 0f, 2f);
        track.InitRaceDistance(200f);
        // Now the start is past x 200, so the race runs toward smaller x, again 380 − 200 = 180
        // long.
        Assert.Equal(TrackDirection.REVERSE, track.Direction);
        Assert.Equal(180f, track.GetRaceLength(), 0.1f);
        // On lane1, 0.75 is x 300, which is 100 past the finish in reverse.
        Assert.Equal(100f, track.DistanceToFinish(1, 0.75f), 0.1f);
        // Going in reverse, 50 before the finish is x 250.
        Assert.Equal(250f / 400f, track.PositionByDistanceToFinish(1, 50f), 0.001f);
    }

    [Fact]
    public void APositionRearrangeOnTheFirstRaceLeadsFromTheLaneWhosePointIsFurtherFromTheFinish()
    {
        TrackControl track = MakeTrack(20f, out _, t =>
        {
            // lane1 opens at x 100: the point at x 90 is 110 from the finish on lane0, 100 on lane1 (its start).
            t.tracks[1] = MakeLane("opening", 4f, 100);
            var rearrange = Make("rearrange", new Vector3(90f, 0f, 2f)).AddComponent<Rearrange>();
            rearrange.from = t.tracks[0];
            rearrange.to = t.tracks[1];
        });

        // Driving lane0 across the zone (x 85 to 95) moves the car to the start of lane1.
        Assert.Equal(1, track.CheckForRearrange(0, 85f / 400f, 95f / 400f, out float shifted));
        Assert.Equal(0f, shifted, 0.001f);
        // And not back.
        Assert.Equal(-1, track.CheckForRearrange(1, 0f, 0.05f, out _));
    }

    [Fact]
    public void ASpeedControlVolumeHoldsACarAtItsLimitAndBrakesItDownWhenOver()
    {
        Make("race", Vector3.zero).AddComponent<RaceStep>();
        MakeTrack(20f, out _);
        var go = Make("car", Vector3.zero);
        // The car stays inactive while its parts and fields are set; Unity runs Awake and OnEnable
        // only once it is activated.
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<CARXCar>().gearShifting = GearShiftType.Automatic;
        var car = go.AddComponent<CarDragRace>();
        car.frontPoint = Make("front", new Vector3(0f, 0f, 2f), go.transform).transform;
        car.DisableShading = true;
        car.driverName = "limited";
        go.SetActive(true);
        CarDragRace.holder.Register(car, car.driverName);
        car.carX.accelerate = 1f;

        var volume = Make("volume", Vector3.zero);
        volume.AddComponent<BoxCollider>();
        var limit = volume.AddComponent<SpeedControlVolume>();
        limit.maxSpeedKmh = 80f;
        limit.forceBrake = true;
        // The trigger is sent by message, so no physics contact is needed.
        volume.SendMessage("OnTriggerEnter", car.collider);
        var limiter = car.GetController<SpeedLimiter>();
        // 80 km/h × 0.621 = 49.68 mph.
        Assert.Equal(80f * 0.621f, limiter.fixedSpeedMPH, 0.001f);

        Frames.RunFor(20f);
        Assert.InRange(car.carX.speedMPH, limiter.fixedSpeedMPH - 2f, limiter.fixedSpeedMPH);
        Assert.Equal(0f, car.carX.brake);

        // Half as fast again as the limit: no throttle, and the brakes by the share over the limit.
        car.rigidbody.velocity = car.transform.forward * (limiter.fixedSpeedMPH * 1.5f / 2.23694f);
        Frames.Step();
        Assert.Equal(0f, car.carX.accelerate);
        // At 1.5 times the limit the brake is about 0.5.
        Assert.Equal(car.carX.speedMPH / limiter.fixedSpeedMPH - 1f, car.carX.brake, 0.005f);
        Frames.RunFor(15f);
        Assert.InRange(car.carX.speedMPH, limiter.fixedSpeedMPH - 2f, limiter.fixedSpeedMPH + 0.5f);

        volume.SendMessage("OnTriggerExit", car.collider);
        Assert.Null(car.GetController<SpeedLimiter>());
        Assert.Equal(1f, car.carX.accelerate);
        Assert.Equal(0f, car.carX.brake);
        Frames.Step();
        // Destroy takes effect at the end of the frame, and a destroyed Unity object equals null
        // only through its == operator, which is why Assert.Null is not used here.
        Assert.True(limiter == null);
        CarDragRace.holder.Unregister(car);
    }

    [Fact]
    public void TrafficPoolLoadsAVisualAFrameLaterAndHandsAReleasedOneBackAtOnce()
    {
        var prefab = Make("truck", Vector3.zero).AddComponent<TrafficAgentSubPart>();
        var agent = Make("agent", new Vector3(5f, 0f, 0f)).transform;
        // The pool object is added to `made` so Dispose removes it with the rest.
        made.Add(TrafficPool.Instance.gameObject);

        var first = TrafficPool.Instance.GetInstance(prefab);
        first.AttachTo(agent);
        Assert.False(first.Loaded);
        Frames.Step();
        Assert.True(first.Loaded);
        TrafficAgentSubPart visual = first.Data;
        // The visual is a copy of the prefab, and it is placed on the agent.
        Assert.NotSame(prefab, visual);
        Assert.Same(agent, visual.transform.parent);
        Assert.Equal(agent.position, visual.transform.position);

        TrafficPool.Instance.ReleaseInstance(first);
        // Releasing deactivates the visual, and the next request gets the same object back with no
        // frame's wait.
        Assert.False(visual.gameObject.activeSelf);
        var second = TrafficPool.Instance.GetInstance(prefab);
        Assert.Same(visual, second.Data);

        // One released before it loaded is never made.
        var dropped = TrafficPool.Instance.GetInstance(prefab);
        TrafficPool.Instance.ReleaseInstance(dropped);
        // The released request leaves nothing to load, so LoadOnce reports no work.
        Assert.False(TrafficPool.Instance.LoadOnce());
        Assert.False(dropped.Loaded);
    }

    [Fact]
    public void CamerasStackShowsThePushedCameraAndPoppingGivesTheMainCameraBackItsPlace()
    {
        var main = Make("main", new Vector3(0f, 2f, -5f)).AddComponent<Camera>();
        main.tag = "MainCamera";
        var barrel = Make("barrel", new Vector3(10f, 1f, 0f)).AddComponent<Camera>();
        // The listener shows that the top camera's audio listener is switched on.
        barrel.gameObject.AddComponent<AudioListener>();
        var finish = Make("finish", new Vector3(200f, 3f, 8f)).AddComponent<Camera>();
        finish.fieldOfView = 30f;
        bool barrelGone = false;

        CamerasStack.Push(barrel, 0, null, () => barrelGone = true);
        Assert.Same(barrel, CamerasStack.Top());
        Assert.False(main.enabled);
        Assert.True(barrel.GetComponent<AudioListener>().enabled);

        // A virtual camera is shown through the main one, moved to its place.
        CamerasStack.Push(finish, 0, null, null, true);
        Assert.Same(main, CamerasStack.Top());
        Assert.True(main.enabled);
        Assert.False(barrel.enabled);
        Assert.Equal(finish.transform.position, main.transform.position);
        // The main camera takes the virtual camera's field of view as well as its place.
        Assert.Equal(30f, main.fieldOfView);

        CamerasStack.Pop(finish, 0);
        Assert.Same(barrel, CamerasStack.Top());
        Assert.Equal(new Vector3(0f, 2f, -5f), main.transform.position);
        // 60 is Unity's default field of view, which the main camera had before the push.
        Assert.Equal(60f, main.fieldOfView);
        CamerasStack.Pop(barrel, 0);
        // The callback passed to Push runs when that camera is popped.
        Assert.True(barrelGone);
        Assert.Same(main, CamerasStack.Top());
        Assert.True(main.enabled);
        Assert.False(barrel.enabled);
    }
}
