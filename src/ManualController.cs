/*
 * Lets a player drive the car directly. At race start it switches to a manual gearbox with drift
 * mode and a fixed mass of 1000. Each frame it then maps the Space, Up, Left and Right keys onto
 * handbrake with clutch, throttle and steering.
 */
using UnityEngine;
using CarX;

public class ManualController : CarController
{
    public override void SetActive(bool state)
    {
        base.SetActive(state);
    }
    
    public override void OnRaceStart()
    {
        base.OnRaceStart();
        car.carX.gearType = GearType.Manual;
        car.carX.gearShifting = GearShiftType.Manual;
        car.carX.driftMode = true;
        // Mass is overwritten for every car using this controller.
        car.rigidbody.mass = 1000;
    }

    void Update()
    {
        if (car != null)
        {
            
            // Handbrake and clutch are both full while Space is held and both released otherwise.
            if (Joystick.GetKey(KeyCode.Space))
            {
                car.carX.handbrake = 1f;
                car.carX.clutch = 1f;
            }
            else
            {
                car.carX.handbrake = 0f;
                car.carX.clutch = 0f;
            }
            
            if (Joystick.GetKey(KeyCode.UpArrow))
            {
                car.carX.accelerate = 1;
            }
            else
            {
                car.carX.accelerate = 0;
            }
            
            // Right steers to -1 and Left to +1, and Right wins when both are held.
            if (Joystick.GetKey(KeyCode.RightArrow))
            {
                car.carX.SetSteer(-1);
            }
            else if (Joystick.GetKey(KeyCode.LeftArrow))
            {
                car.carX.SetSteer(1);
            }
            else
            {
                car.carX.SetSteer(0);
            }
            
            // The stick steer comes after the keyboard steer and replaces it only while the stick
            // is deflected.
            float stickSteer = Joystick.GetAxis(UIAxesList.AxesName.LeftStickHorizontal, Joystick.JoysicId.Joysic1, Joystick.JoysticType.All);
            if (stickSteer != 0f)
                car.carX.SetSteer(stickSteer);
        }
    }
}
