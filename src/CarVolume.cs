/*
 * Reports a car as finished once a collider with a CarDragRace whose driverName equals carName
 * enters the volume. Activation clears the flag and registers the trigger callback.
 */
using UnityEngine;

public class CarVolume : CarController
{
    public Collider volume;

    private bool triggered = false;

    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
        {
            triggered = false;
            volume.SetupTriggerReaction(OnTrigger);
        }
        else
            volume.UnsetupTriggerReaction(OnTrigger);
    }

    void OnTrigger(Collider coll)
    {
        var car = coll.GetComponent<CarDragRace>();

        if (car != null &&
            car.driverName == carName)
        {
            triggered = true;
        }
    }

    public override bool CheckFinished(TrackControl track, out bool succedded)
    {
        // The base check runs, but its result is replaced by the trigger flag.
        base.CheckFinished(track, out succedded);
        succedded = triggered;

        return succedded;
    }
}
