using UnityEngine;

/// <summary>
/// Holds a car at or under fixedSpeedMPH: the throttle eases off near the limit, and with
/// forcedBrake the car brakes by the brakes curve of how far over the limit it is (as a share of
/// the limit).
/// </summary>
public class SpeedLimiter : CarController
{
    public float fixedSpeedMPH = 100f;
    public bool forcedBrake;
    public AnimationCurve brakes = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    public override void FixedUpdateImpl()
    {
        if (car == null || !isActive)
            return;
        SpeedAligner.SetSpeed(car, fixedSpeedMPH);
        if (forcedBrake)
        {
            float over = car.carX.speedMPH - fixedSpeedMPH;
            car.carX.brake = over > 0f && fixedSpeedMPH > 0f ? brakes.Evaluate(over / fixedSpeedMPH) : 0f;
        }
    }
}
