/*
 * Runs CarX cars frame by frame and checks the old tachometer easing, WheelSpin's rim texture
 * blending, and a ray tracer that puts the road on a flat plane. Each car comes with its own race
 * object whose RaceStep runs the simulator's fixed-step sequence. Every object made is destroyed
 * in Dispose, which also restores Frames.FrameTime for the test that changes it.
 */
using System;
using System.Collections.Generic;
using CarX;
using UnityEngine;
using Xunit;

public class CarPhysicsTests : IDisposable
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

    readonly float frameTime = Frames.FrameTime;
    readonly List<GameObject> made = new List<GameObject>();

    /// <summary>
    /// A Rigidbody is added only on request; the rolling-back test needs one to set the car's
    /// velocity.
    /// </summary>
    CARXCar MakeCar(bool withBody = false)
    {
        var race = new GameObject("race");
        race.AddComponent<RaceStep>();
        made.Add(race);
        var go = new GameObject("car");
        made.Add(go);
        if (withBody)
            go.AddComponent<Rigidbody>();
        return go.AddComponent<CARXCar>();
    }

    // A rear wheel with a WheelSpin and a rim to draw, as the customization sets up a racing car.
    MeshRenderer MakeSpinningWheel(CARXCar car)
    {
        var camera = new GameObject("camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        made.Add(camera);
        var wheel = new GameObject("wheel_rl");
        wheel.transform.parent = car.transform;
        // The accessor ties this object to CarX's rear-left wheel, the one SpinDegrees reads.
        wheel.AddComponent<CARXWheelAccessor>().index = WheelIndex.RearLeft;
        var rim = new GameObject("rim").AddComponent<MeshRenderer>();
        rim.transform.parent = wheel.transform;
        wheel.AddComponent<WheelSpin>();
        return rim;
    }

    /// <summary>
    /// The wheel's angular speed w times 0.033, turned from radians to degrees. With w at 10 that
    /// is about 18.9, still under the 20 where the second band starts.
    /// </summary>
    static float SpinDegrees(CARXCar car) => car.GetWheel(WheelIndex.RearLeft).w * 0.033f * Mathf.Rad2Deg;

    static Vector4 Get(MeshRenderer rim, string name)
    {
        var block = new MaterialPropertyBlock();
        rim.GetPropertyBlock(block);
        return block.GetVector(name);
    }

    public void Dispose()
    {
        Frames.FrameTime = frameTime;
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
    }

    [Fact]
    public void RpmInterpolatorOldEasesTowardTheEngineWithAGainThatGrowsEachStepAndRestartsOnAShift()
    {
        // The frame time is set to the fixed step so that the frame and the dt used in the
        // expectations match.
        Frames.FrameTime = Time.fixedDeltaTime;
        CARXCar car = MakeCar();
        car.gear = 0;
        car.accelerate = 1f;
        var tacho = car.gameObject.AddComponent<CarRpmInterpolatorOld>();
        float dt = Time.fixedDeltaTime;

        Frames.Step();
        Assert.True(car.rpm > car.engineIdleRPM);
        // On the first step the gain of 10 per second times dt applies from idle. With dt at 0.02,
        // the tachometer covers a fifth of the gap to the engine's rpm.
        Assert.Equal(car.engineIdleRPM + (car.rpm - car.engineIdleRPM) * 10f * dt, tacho.RPM, 0.01f);
        float last = tacho.RPM;
        Frames.Step();
        Assert.Equal(last + (car.rpm - last) * 10.2f * dt, tacho.RPM, 0.01f);

        // After more steps a shift brings the gain back from its grown value to 10.
        Frames.Run(5);
        car.GearUp();
        last = tacho.RPM;
        Frames.Step();
        Assert.True(car.isShifting);
        Assert.Equal(last + (car.rpm - last) * 10f * dt, tacho.RPM, 0.01f);
    }

    [Fact]
    public void RpmInterpolatorOldSnapsOnceItsGainReachesOneAndShowsTheRawRpmFromTheRedLine()
    {
        CARXCar car = MakeCar();
        car.gear = 0;
        car.accelerate = 1f;
        var snapping = car.gameObject.AddComponent<CarRpmInterpolatorOld>();
        // With dt at 0.02, a gain of 100 gives 2, past one, so this tachometer shows the engine's
        // rpm at once.
        snapping._speed = 100f;
        var easing = car.gameObject.AddComponent<CarRpmInterpolatorOld>();

        Frames.Step();
        Assert.Equal(car.rpm, snapping.RPM, 0.01f);
        Assert.InRange(easing.RPM, car.engineIdleRPM + 1f, car.rpm - 1f);
        // Below the red line the tachometer shows the eased value; at the red line it shows the
        // raw rpm.
        easing.RedLineRpm = car.rpm + 1f;
        Assert.Equal(easing.RPM, easing.TahometerRPM);
        easing.RedLineRpm = car.rpm;
        Assert.Equal(car.rpm, easing.TahometerRPM);
    }

    [Fact]
    public void WheelSpinBlendsTheTextureCellsOfTheBandOfItsWheelsSpin()
    {
        CARXCar car = MakeCar();
        MeshRenderer rim = MakeSpinningWheel(car);

        Frames.Step();
        // At rest the first band is shown, with full weight on its cells.
        Assert.Equal(new Vector4(0f, 0f, 0.5f, 0f), Get(rim, "_WheelsOffset"));
        Assert.Equal(new Vector4(1f, 1f, 1f, 1f), Get(rim, "_WheelsFactor1"));

        car.accelerate = 1f;
        for (int i = 0; i < 300 && SpinDegrees(car) < 20f; i++)
            Frames.Step();
        float spin = SpinDegrees(car);
        Assert.InRange(spin, 20f, 60f);
        Assert.Equal(new Vector4(0.5f, 0f, 0f, -0.5f), Get(rim, "_WheelsOffset"));
        // Between 20 and 60 degrees the next cells blend in by (spin - 20) / 40. A spin of 30
        // gives them 0.25 and the first cells 0.75.
        Assert.Equal((spin - 20f) / 40f, Get(rim, "_WheelsFactor2").x, 1e-4f);
        Assert.Equal(1f - (spin - 20f) / 40f, Get(rim, "_WheelsFactor1").x, 1e-4f);
    }

    [Fact]
    public void WheelSpinShowsTheLastCellsFlatOutAndANegativeBlendRollingBack()
    {
        CARXCar car = MakeCar(withBody: true);
        MeshRenderer rim = MakeSpinningWheel(car);
        car.accelerate = 1f;
        for (int i = 0; i < 1000 && SpinDegrees(car) < 100f; i++)
            Frames.Step();
        // Past 100 degrees the last cells show at full weight.
        Assert.Equal(new Vector4(0.5f, -0.5f, 0.5f, -0.5f), Get(rim, "_WheelsOffset"));
        Assert.Equal(new Vector4(1f, 1f, 1f, 1f), Get(rim, "_WheelsFactor2"));

        car.accelerate = 0f;
        car.GetComponent<Rigidbody>().velocity = -3f * car.transform.forward;
        Frames.Step();
        float spin = SpinDegrees(car);
        Assert.True(spin < 0f);
        Assert.Equal(new Vector4(0f, 0f, 0.5f, 0f), Get(rim, "_WheelsOffset"));
        // Rolling back gives a negative spin, the first band again and a blend of spin / 20, so a
        // spin of -4 gives -0.2.
        Assert.Equal(spin / 20f, Get(rim, "_WheelsFactor2").x, 1e-4f);
    }

    [Fact]
    public void FastRayTracerHoldsTheCarOnItsPlane()
    {
        // The tracer type is reached by name through reflection. Its argument 0.5 is the height of
        // the plane, as the checks below show.
        var tracer = (IRayTracer)Activator.CreateInstance(typeof(WheelSpin).Assembly.GetType("carx_layer.FastRayTracer"), 0.5f);
        CARXCar car = MakeCar();
        car.SetRayTracer(tracer);
        car.transform.position = new Vector3(0f, 0.6f, 0f);
        Frames.Step();
        Assert.Equal(4, car.WheelsOnRoad());
        Assert.Equal(0.5f, car.transform.position.y, 1e-4f);

        car.transform.position = new Vector3(0f, 2f, 0f);
        Frames.Step();
        Assert.Equal(0, car.WheelsOnRoad());

        Assert.True(tracer.RayTrace(new Vector3_d(new Vector3(1f, 2.5f, 3f)), new Vector3_d(new Vector3(5f, -5.5f, 7f)), Vector3.zero, 0.3f, WheelIndex.FrontLeft, out RayTraceInfo hit));
        // The segment falls 8, from 2.5 to -5.5, and reaches 0.5 a quarter of the way along, so x
        // goes from 1 to 2 and z from 3 to 4. The normal points straight up.
        Assert.Equal(new Vector3(2f, 0.5f, 4f), hit.target);
        Assert.Equal(Vector3.up, hit.normal);
        // A segment lying in the plane gives no hit.
        Assert.False(tracer.RayTrace(new Vector3_d(new Vector3(0f, 0.5f, 0f)), new Vector3_d(new Vector3(1f, 0.5f, 0f)), Vector3.zero, 0.3f, WheelIndex.FrontLeft, out hit));
    }
}
