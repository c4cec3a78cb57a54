/*
 * Eases its RPM towards the car's rpm, with a catch-up rate that rises every step and resets on
 * each gear shift; TahometerRPM shows the raw rpm at or above RedLineRpm.
 */
using UnityEngine;

public class CarRpmInterpolatorOld : PhysicsHandler
{
    private CarX.Car _car;
    private float _currentSpeed;
    [SerializeField]
    public float _speed = 10f;

    public float RPM { get; private set; }
    public float RedLineRpm { get; set; }

    public float TahometerRPM
    {
        get
        {
            float rpm = _car.rpm;
            return rpm < RedLineRpm ? RPM : rpm;
        }
    }

    public override void Init()
    {
        _car = GetComponent<CarX.Car>();
        RPM = _car.engineIdleRPM;
        _currentSpeed = _speed;
    }

    public override void FixedUpdateImpl()
    {
        if (_car.isShifting)
        {
            _currentSpeed = _speed;
        }
        float delta = _currentSpeed * Time.deltaTime;
        if (delta < 1f)
        {
            // Moves a fraction delta of the gap. The rate grows by 0.2 per step, so from 10 at
            // 0.02 s it takes 200 steps to reach 50, where delta hits 1 and RPM snaps to the car's
            // rpm.
            RPM = RPM + (_car.rpm - RPM) * delta;
            _currentSpeed += 0.2f;
        }
        else
        {
            RPM = RPM + _car.rpm - RPM;
        }
    }
}
