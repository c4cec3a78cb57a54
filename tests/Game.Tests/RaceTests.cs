using System;
using System.Collections.Generic;
using System.IO;
using CarX;
using UnityEngine;
using Xunit;

public class RaceTests : IDisposable
{
    // Prototypes (cars, screens) sit under an inactive holder, as prefabs do.
    readonly GameObject prefabs = new GameObject("RaceTestsPrefabs");
    readonly List<GameObject> made = new List<GameObject>();
    readonly List<string> handed = new List<string>();

    public RaceTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        DropSettings();
        prefabs.SetActive(false);
        Frames.FrameTime = Time.fixedDeltaTime;
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            if (go)
                UnityEngine.Object.DestroyImmediate(go);
        UnityEngine.Object.DestroyImmediate(prefabs);
        foreach (string path in handed)
            Resources.Hand(path, null);
        if (GameObject.Find("__GameAssetLoader"))
            UnityEngine.Object.DestroyImmediate(GameObject.Find("__GameAssetLoader"));
        DropSettings();
        Time.timeScale = 1f;
    }

    static void DropSettings()
    {
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.transform.parent = parent;
        if (parent == null)
            made.Add(go);
        return go;
    }

    T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    // A race car prefab as the race loads it by model name: body, CarX car and tachometer.
    void CarPrefab(string model)
    {
        GameObject go = Make(model, prefabs.transform);
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<CARXCar>();
        go.AddComponent<CarUpgradeData>();
        var car = go.AddComponent<CarDragRace>();
        car.setFrontPoint(Make("front", go.transform).transform);
        car.frontPoint.localPosition = new Vector3(0f, 0f, 2f);
        car.setWheelsLocators(Make("fl", go.transform).transform, Make("fr", go.transform).transform, Make("rl", go.transform).transform, Make("rr", go.transform).transform);
        go.AddComponent<CarRpmInterpolator>();
        string path = "CarDragRace/" + model;
        Resources.Hand(path, go);
        handed.Add(path);
    }

    // A straight lane along x at the given z.
    CachedSpline Lane(Transform parent, float z, float length)
    {
        var lane = Make("lane", parent);
        for (int i = 0; i <= 4; i++)
            Make("node", lane.transform).transform.position = new Vector3(length * i / 4f, 0f, z);
        var cached = lane.AddComponent<CachedSpline>();
        cached.spline = lane.AddComponent<Spline>();
        return cached;
    }

    // Two lanes along x, the start marker at 20 and the end marker at the finish.
    void Track(float length)
    {
        var root = Make("track");
        root.AddComponent<TrackProgress>();
        Make("start").transform.position = new Vector3(20f, 0f, 2f);
        GameObject.Find("start").AddComponent<StartMarker>();
        Make("end", root.transform).transform.position = new Vector3(length, 0f, 0f);
        root.transform.Find("end").gameObject.AddComponent<EndMarker>();
        var track = root.AddComponent<TrackControl>();
        // Its own Start would take the distance from the level's settings; the tests give it.
        track.enabled = false;
        track.tracks = new[] { Lane(root.transform, 0f, length + 100f), Lane(root.transform, 4f, length + 100f) };
        track.InitRaceDistance(length);
    }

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

    // A car of the race, made from its prefab, off the start line with the throttle down.
    CarDragRace RacingCar(string model, string driver)
    {
        CarPrefab(model);
        if (!TrackControl.Instance)
            Track(400f);
        Make("race").AddComponent<RaceStep>();
        var car = UnityEngine.Object.Instantiate(prefabs.transform.Find(model).gameObject).GetComponent<CarDragRace>();
        made.Add(car.gameObject);
        car.driverName = driver;
        CarDragRace.holder.Register(car, driver);
        car.InitCarX();
        return car;
    }

    [Fact]
    public void ShiftsMadeAtTheTachometersOptimumAreGradedPerfectAsTheRpmClimbs()
    {
        CarDragRace car = RacingCar("hatch", "player");
        CarRpmInterpolator tacho = car.rpmInterpolator;
        Frames.Step();
        car.onStart = false;
        car.carX.brake = 0f;
        car.carX.accelerate = 1f;
        ((Car)car.carX).autoClutch = true;
        var grades = new List<Grade>();
        for (int i = 0; i < 3000 && car.carX.gear < 3; i++)
        {
            Frames.Step();
            Grade grade = tacho.UpdateAndGetShiftGrade();
            if (!car.carX.isShifting && tacho.rpm > tacho.optimal - CarRpmInterpolator.GREEN_ZONE * 0.25f)
            {
                grades.Add(grade);
                car.carX.GearUp();
            }
        }
        Assert.Equal(new[] { Grade.PERFECT, Grade.PERFECT }, grades);
    }

    // A lane curving left on a circle of the given radius, from the origin heading along x, a node every 10 degrees.
    CachedSpline Arc(Transform parent, float radius, float degrees)
    {
        var lane = Make("arc", parent);
        for (float d = 0f; d <= degrees; d += 10f)
        {
            float a = d * Mathf.Deg2Rad;
            Make("node", lane.transform).transform.position = new Vector3(radius * Mathf.Sin(a), 0f, radius * (1f - Mathf.Cos(a)));
        }
        var cached = lane.AddComponent<CachedSpline>();
        cached.spline = lane.AddComponent<Spline>();
        return cached;
    }

    [Fact]
    public void ADriftingCarSlidesAlongTheCurveWithItsBodyTurnedAndNoAccident()
    {
        var root = Make("track");
        root.AddComponent<TrackProgress>();
        Make("start").AddComponent<StartMarker>();
        Make("end", root.transform).AddComponent<EndMarker>();
        var track = root.AddComponent<TrackControl>();
        track.enabled = false;
        track.tracks = new[] { Arc(root.transform, 150f, 180f) };
        track.InitRaceDistance(300f);
        CarDragRace car = RacingCar("hatch", "player");
        car.SetPosition(Vector3.zero, Vector3.right);
        car.SetTrackId(0);
        car.onStart = false;
        car.carX.brake = 0f;
        car.carX.gear = 3;
        car.carX.accelerate = 1f;
        ((Car)car.carX).autoClutch = true;
        car.rigidbody.velocity = 30f * Vector3.right;

        var steering = Add<TrackSteering>("steering", null);
        steering.carName = "player";
        steering.checkSpeed = true;
        steering.poiOffset = new AnimationCurve(new Keyframe(0f, 10f));
        steering.poiOffsetForced = steering.poiOffset;
        steering.additionalSteeringSpeed = new AnimationCurve(new Keyframe(0f, 0f));
        steering.retreatRemoval = new AnimationCurve(new Keyframe(0f, 5f));
        steering.SetActive(true);
        steering.SetDriftMode(true);

        // Four seconds of the drift: the body swings off the travel, the car keeps on the lane round the curve.
        float slip = 0f;
        for (int i = 0; i < 200; i++)
        {
            Frames.Step();
            slip = Mathf.Max(slip, Vector3.Angle(car.transform.forward, car.rigidbody.velocity));
        }
        Assert.False(steering.IsFinished());
        Assert.True(slip > 30f);
        Assert.InRange(steering.Position(), 0.15f, 0.3f);
        Assert.InRange((car.transform.position - new Vector3(0f, 0f, 150f)).magnitude, 147f, 153f);
        Assert.True(car.rigidbody.velocity.magnitude > 15f);
    }
}
