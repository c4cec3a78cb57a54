/*
 * Car controller for the warm-up phase: while active it turns GAS presses into engine throttle and
 * feeds engine revs to haptics.
 */
using UnityEngine;

public class WarmUp : CarController {
    bool isGasPressed = false;
    float pressure;
    public float accelUpSpeed = 1.5f;
    public float accelDownSpeed = 0.5f;

    public override void OnWarmUp()
    {
        base.OnWarmUp();

        // Drops any held gas state so that a press from before warm-up does not carry over.
        isGasPressed = false;
    }

    public override void SetActive(bool state)
    {
        base.SetActive(state);

        if (state) {
            proxy.Add(EventIds.GAS, OnGaz);
            HapticIntegration.UpateStage(HapticIntegration.RacingStage.STAGE_POWER);
        } else {
            HapticIntegration.SetEvent(HapticIntegration.GameEvent.Warmup, false, 0);

            if (registerStats)
                stats.OnWarmComplete(car);

            proxy.Remove(EventIds.GAS, OnGaz);
        }

        if (car != null)
            car.SetForceTyreSound(state);
    }

    void Update()
    {
        if (car != null) {
            // Throttle is pressure squared while held, so pressure 0.5 gives 0.25.
            car.carX.accelerate = !isGasPressed ? 0 : pressure*pressure;

            // The haptic level is rpm over the rev limiter; for example, 3500 of 7000 gives 0.5.
            HapticIntegration.SetEvent(HapticIntegration.GameEvent.Warmup, true, car.carX.rpm/car.carX.engineRevLimiter);
        }
    }

    void OnGaz(EventIds id, bool isDown, float pressure)
    {
        isGasPressed = isDown;
        this.pressure = pressure;
    }
}
