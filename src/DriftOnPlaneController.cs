using UnityEngine;

using CarX;

/// <summary>
/// Scripts a drift on flat ground as a timed sequence driven from Update. At race start the car
/// gets automatic gears, drift mode, a mass of 1000 and full throttle. Once speed reaches
/// speedDriftEnter the steer is set to 1. After timeTurn seconds, clutch and handbrake are held at
/// 1 for timeHandbrake seconds and then released.
/// </summary>
public class DriftOnPlaneController : CarController
{
    #region variables

    #region private variables

    private bool isTurned = false;
    private bool isDriftStart = false;

    #endregion private variables

    #region public variables

    //скорость при которой машина делает тернер по ровной поверхности
    public float speedDriftEnter = 100f;
    public float angleDriftStart = 15f;
    public float angleDriftOut = 45f;
    //Время, на сколько будет продолжаться хеддбрек
    public float timeHandbrake = 3f;
    //Время, на которое включается управление на машине
    public float timeTurn = 2f;

    #endregion public variables

    #endregion variables

    #region functions

    /// <summary>
    /// Makes the speed check fire once: nothing shown sets it back to true, so the sequence runs at
    /// most once per component.
    /// </summary>
    private bool isBeforTurned = true;

    public override void SetActive(bool state)
    {
        base.SetActive(state);
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();

        car.carX.gearType = GearType.Automatic;
        car.carX.gearShifting = GearShiftType.Automatic;
        car.carX.driftMode = true;
        car.rigidbody.mass = 1000f;
        car.carX.accelerate = 1f;
        car.carX.clutch = 0f;
    }

    void Update()
    {
        if (car != null)
        {
            
            if (car.carX.speedKMH >= speedDriftEnter && isBeforTurned)
            {
                isTurned = true;
                isBeforTurned = false;
                car.carX.SetSteer(1f, true);
            }

            if (isTurned == true)
            {
                // timeTurn and timeHandbrake are used up as countdowns, so their inspector values
                // are consumed and not restored for a later run.
                timeTurn -= Time.deltaTime;
                if (timeTurn <= 0f)
                {
                    isTurned = false;
                    isDriftStart = true;
                }
            }

            if (isDriftStart == true)
            {
                car.carX.clutch = 1;
                car.carX.handbrake = 1f;
                timeHandbrake -= Time.deltaTime;
                if (timeHandbrake <= 0f)
                {
                    isDriftStart = false;
                    car.carX.clutch = 0;
                    car.carX.handbrake = 0f;
                }
            }
        }

    }

    #endregion functions
}
