using UnityEngine;

using CarX;

/// <summary>
/// Holds the throttle fully open every frame and lets the handbrake button drive the CarX handbrake
/// directly, after raising the car's mass to 1000 at race start. SetActive wires the gas and
/// handbrake buttons to the event proxy on activation and unwires them on deactivation.
/// </summary>
public class DriftController : CarController
{
    public override void SetActive(bool state)
    {
        base.SetActive(state);

        if(state == true)
        {
            proxy.Add(EventIds.GAS, new EventsProxy.OnPressDelegate(OnGaz));
            proxy.Add(EventIds.HAND_BRAKE, new EventsProxy.OnPressDelegate(OnHandBrake));
        }
        else
        {
            // Removing with a freshly built delegate still matches the one added earlier, because
            // delegates compare equal by target and method.
            proxy.Remove(EventIds.GAS, new EventsProxy.OnPressDelegate(OnGaz));
            proxy.Remove(EventIds.HAND_BRAKE, new EventsProxy.OnPressDelegate(OnHandBrake));
        }
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();

        CarDesc desc = new CarDesc();
        car.carX.GetCarDesc(out desc);
        desc.weight.mass = 1000f;
        car.carX.SetCarDesc(desc, true);
    }

    void OnHandBrake(EventIds id, bool isPressed, float pressure)
    {
        if (isPressed)
        {
            car.carX.handbrake = 1f;
        }
        else
        {
            car.carX.handbrake = 0f;
        }
    }

    void OnGaz(EventIds id, bool isDown, float pressure)
    {
    }

    private void Update()
    {
        if (car != null)
        {
            car.carX.accelerate = 1f;
        }
    }

}
