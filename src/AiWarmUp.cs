/*
 * Holds an AI car's revs near a launch target during warm-up. OnWarmUp sets the target to the
 * optimal rpm, or in test races to the rev limiter times the start zone, minus 375; each fixed
 * step then opens throttle in proportion to the remaining gap.
 */
using UnityEngine;
using CarX;

public class AiWarmUp : CarController {

    float startRpm;

    public int fadingRpm = 500;

    bool forcedStarter = false;

    public override void OnWarmUp()
    {
        if (Race.IsTestRace()) {
            startEngine = false;
        }
        base.OnWarmUp();
        forcedStarter = false;
        CarDesc desc = new CarDesc();
        car.carX.GetCarDesc(out desc);
        startRpm = car.rpmInterpolator.optimal;
        car.carX.clutch = 1;
        if (Race.IsTestRace()) {
            if (!car.carX.isEngineWorks) {
                car.carX.starter = 1;
                forcedStarter = true;
            }
            float startZone = RaceLite.OpponentsView.StartZone();
            if (startZone > 0) {
                startRpm = car.carX.engineRevLimiter * startZone;
            }
        }
        startRpm -= 375f;
        car.carX.useTC = !Race.IsTestRace() || RaceLite.OpponentsView.UseTC();
    }

    public override void FixedUpdateImpl()
    {
        if (forcedStarter) {
            if (car.carX.isEngineWorks) {
                car.carX.starter = 0;
                forcedStarter = false;
            } else {
                return;
            }
        }
        // Example: 500 rpm below target gives full throttle, 250 below gives half, at or above
        // target gives none.
        car.carX.accelerate = Mathf.Clamp((startRpm - car.carX.rpm) / 500f, 0, 1);
    }
}
