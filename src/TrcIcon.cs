/*
 * Switches between an idle and an active traction icon depending on whether either watched wheel
 * exceeds a slip threshold, and forwards the same state to HapticIntegration. OnEnable picks the
 * two wheels once from the car's drive type.
 */
using UnityEngine;

public class TrcIcon : MonoBehaviour
{
    public string playerName = "player";
    public UISprite icon;
    public UISprite iconActive;
    private CarDragRace playerCar;
    private CarX.IWheel wheel1, wheel2;
    private float factor = 3.8f;

    void OnEnable()
    {
        playerCar = CarDragRace.holder.Resolve(playerName);
        if (playerCar.carX.gearType == CarX.GearType.Rear)
        {
            wheel1 = playerCar.carX.GetWheel(CarX.WheelIndex.RearLeft);
            wheel2 = playerCar.carX.GetWheel(CarX.WheelIndex.RearRight);
        }
        else if (playerCar.carX.gearType == CarX.GearType.Front)
        {
            wheel1 = playerCar.carX.GetWheel(CarX.WheelIndex.FrontLeft);
            wheel2 = playerCar.carX.GetWheel(CarX.WheelIndex.FrontRight);
        }
        else
        {
            // Any other drive type watches one front and one rear wheel, both on the left.
            wheel1 = playerCar.carX.GetWheel(CarX.WheelIndex.FrontLeft);
            wheel2 = playerCar.carX.GetWheel(CarX.WheelIndex.RearLeft);
        }

        icon.enabled = true;
        iconActive.enabled = false;
    }
    
    void Update()
    {
        if (wheel1 != null && wheel2 != null)
        {
            // Takes the larger value of w minus w0 across the two wheels. Above 3.8, the icon
            // turns active unless a shift is under way.
            float maxSpeed = Mathf.Max(wheel1.w - wheel1.w0, wheel2.w - wheel2.w0);
            bool active = (factor < maxSpeed) && !playerCar.carX.isShifting;
            icon.enabled = !active;
            iconActive.enabled = active;

            if (!playerCar.onStart)
            {
                // Slip events are skipped while onStart is set. The third argument is negative
                // while active: a difference of 5 gives -1.2.
                HapticIntegration.SetEvent(HapticIntegration.GameEvent.Slip, active, factor - maxSpeed);
            }

            HapticIntegration.UpdateVehicleSpining(active);
        }
    }
}
