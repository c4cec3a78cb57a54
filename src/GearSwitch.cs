using UnityEngine;
/// <summary>
/// While active, hands automatic gear shifting to the car, registering itself with the chosen up
/// and down directions. It withdraws that registration on deactivation.
/// </summary>
public class GearSwitch : CarController
{
    public float switchThreshold;
    public bool gearDown = true;
    public bool gearUp = true;

    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
        {
            if (gearUp || gearDown)
            {
                car.SetAutoGear(this, gearUp, gearDown);
            }
        }
        else
        {
            car.RemoveAutoGear(this);
        }
    }
}
