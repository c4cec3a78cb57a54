/*
 * AI car controller that, during warm-up, eases the throttle toward a target rpm. During the race
 * it counts how often rpm rises to or above the optimal value, restarting the count at each gear
 * change. Its shift data is looked up by carName the first time the car is activated.
 */
using CarX;
using dependency;
using UnityEngine;

public class OnlineLadderAI : CarController
{
    private enum State
    {
        Disabled,
        WarmUp,
        Race,
    }

    private NetworkModel.RaceInfo raceInfo;

    /// <summary>
    /// Slots are indexed by gear number, eight in all.
    /// </summary>
    private NetworkModel.RaceOpperation[] optimalSwitches = new NetworkModel.RaceOpperation[8];

    private int overrevsCount;
    private float optimalRpm;
    private bool inOverRev;

    private State state;

    /// <summary>
    /// raceInfo is resolved only once, on the first activation; deactivating only moves the state
    /// to Disabled, so FixedUpdateImpl stops the warm-up and race logic.
    /// </summary>
    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state && raceInfo == null)
        {
            this.ResolveObject(out raceInfo, carName, false);
        }
        if (!state)
        {
            this.state = State.Disabled;
        }
    }

    public override void OnWarmUp()
    {
        base.OnWarmUp();
        state = State.WarmUp;
        // Without resolved data the target is the interpolator's optimal rpm; otherwise it is the
        // first entry's SwitchRpm.
        optimalRpm = raceInfo == null ? car.rpmInterpolator.optimal : (float) raceInfo.Gears[0].SwitchRpm;
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();

        var rCar = car.carX;
        rCar.onGearChange += onGearChange;

        overrevsCount = 0;
        // The race phase drops the warm-up target and follows the interpolator's optimal rpm.
        optimalRpm = car.rpmInterpolator.optimal;
        inOverRev = false;
        state = State.Race;

        // Reads raceInfo.Gears only when SetActive resolved raceInfo before the race started.
        int switchIndex = 1;
        // The first pass writes Gears[1] into slot 1, and each later entry goes into the slot
        // named by the previous entry's Gear value.
        for (int i = 1; raceInfo != null && i < raceInfo.Gears.Count; ++i)
        {
            if (optimalSwitches[switchIndex] == null)
            {
                optimalSwitches[switchIndex] = raceInfo.Gears[i];
            } 
            else 
                if (optimalSwitches[switchIndex].SwitchRpm < optimalSwitches[switchIndex].SwitchRpm)
                {
                    optimalSwitches[switchIndex] = optimalSwitches[switchIndex];
                }
            switchIndex = raceInfo.Gears[i].Gear;
        }
    }

    void onGearChange(int gear)
    {
        overrevsCount = 0;
        inOverRev = false;
        optimalRpm = car.rpmInterpolator.optimal;
    }


    public override void FixedUpdateImpl()
    {
        base.FixedUpdateImpl();
        if (state == State.Race)
        {
            ProcessRace();
        }
        else if (state == State.WarmUp)
        {
            ProcessWarmUp();
        }
    }

    private void ProcessWarmUp()
    {
        // Throttle falls linearly over the last 500 rpm below the target: target 6000 at 5750 rpm
        // gives 0.5, and at or above 6000 it gives 0.
        car.carX.accelerate = Mathf.Clamp((optimalRpm - car.carX.rpm) / 500, 0, 1);
    }

    /// <summary>
    /// inOverRev makes a stay above optimal count once, however many fixed steps it lasts; the
    /// count goes up again only after rpm drops below and rises again.
    /// </summary>
    private void ProcessRace()
    {
        if (car.carX.rpm >= optimalRpm)
        {
            if (!inOverRev)
            {
                overrevsCount += 1;
            }
            inOverRev = true;
        }
        else
        {
            inOverRev = false;
        }
    }
}
