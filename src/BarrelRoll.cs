/*
 * Gives an airborne car an assisted barrel roll. Time spent with at most two wheels in contact
 * counts as a jump; the code then measures how far the car is from the track midpoint and starts
 * the roll only if it is high enough, tilted sideways and fast enough. During the roll it kicks
 * roll torque, then damps spin, pulls the car toward the track middle and turns it toward track
 * forward. Dropping below the height or leaving the jump stops the roll.
 */
using UnityEngine;

public class BarrelRoll : CarController
{
    float jumpElapsed = 0;
    bool inJump {
        // jumpStartTimeout stays 0, so any accumulated airtime counts as a jump.
        get { return jumpElapsed > jumpStartTimeout; }
    }
    float jumpStartTimeout = 0;

    bool started = false; 
    public bool inBarrel { 
        get { return started; }
    }

    Vector3 rotation;
    float rotationDir;
    bool isFirstBarrel;

    public float minSpeedKMH = 50f;         // минимальная рекомендуемая скорость для запуска бочки
    float minHeight = 1f;                   // минимальная высота над землей для запуска бочки
    float needStartRotation = 5f;

    public override void FixedUpdateImpl()
    {
        if (!car) return;

        // More than two wheels touching resets the timer, ending the jump at once.
        if (car.wheelsWithCollision <= 2) {
            jumpElapsed += Time.deltaTime;
        } else {
            jumpElapsed = 0;
        }
        
        if (inJump)
        {
            // Set barrel start/stop status
            Vector3 midPointOnTrack;
            float trackHeight;
            Vector3 forwardOnTrack;
            track.GetTrackInfo(car.transform.position, car.desiredTrack.trackId, out trackHeight, out midPointOnTrack, out forwardOnTrack);
            var height = car.transform.position.Distance2(midPointOnTrack);
            if (height >= minHeight && !started) {
                StartBarrel();
            } else if (height < minHeight && started) {
                StopBarrel();
            }

            // Stablilize barrel, start rotateing jump
            if (started)
            {
                rotation = car.transform.rotation.eulerAngles;
                float startRotation = 360 - needStartRotation;
                // The kick runs only while the first roll phase lasts and the tilt lies between 5
                // and 355 degrees.
                if (isFirstBarrel && rotation.z > needStartRotation && rotation.z < startRotation)
                {   
                    // begin barrel roll
                    float startDeviation;
                    if (rotationDir>0)
                        startDeviation = rotation.z;
                    else
                        startDeviation = 360 - rotation.z;
                    // The kick fades as the car leans further: with rotationDir 1 and z 90, rate
                    // is 1-90/360 = 0.75; with rotationDir -1 and z 270, the deviation is also 90.
                    float rate = 1-startDeviation/360f;
                    Vector3 barrelStartTorque = rotationDir * car.transform.forward * rate;
                    car.rigidbody.AddTorque(barrelStartTorque, ForceMode.VelocityChange);
                } 
                else 
                {   
                    // classic barrel roll, stabilizing rotation
                    isFirstBarrel = false;
                    Vector3 angularVelocity = car.rigidbody.angularVelocity;
                    var rate = 5f; 
                    angularVelocity.x *= Time.deltaTime * rate;
                    angularVelocity.y *= Time.deltaTime * rate;
                    // The angle is folded to 0..180, so z 350 gives 10 and roll damping grows with
                    // lean.
                    var z = rotation.z < 180 ? rotation.z : 360 - rotation.z;
                    angularVelocity.z *= Time.deltaTime * z;
                    car.rigidbody.AddTorque(-angularVelocity, ForceMode.VelocityChange);
                }

                // adjust car to track on mid
                Vector3 p1 = midPointOnTrack;
                // Zeroing y keeps the pull horizontal; multiplying by mass makes acceleration
                // equal the offset.
                p1.y = 0;
                Vector3 p0 = car.transform.position;
                p0.y = 0;
                var p = (p1 - p0);
                car.rigidbody.AddForce(p * car.rigidbody.mass, ForceMode.Force);

                // stabilize forward rotation
                Vector3 up = forwardOnTrack;
                up.y = 0;
                Vector3 forward = car.transform.forward;
                forward.y = 0;
                Vector3 t = (up - forward);
                // Only the y part survives, so this is a yaw torque about the vertical axis.
                t.x = 0;
                t.z = 0;
                car.rigidbody.AddTorque(t * car.rigidbody.mass, ForceMode.Force);            
            }

        } else {
            if (started) {
                StopBarrel();
            }
        }
    }

    void StartBarrel()
    {   
        if (started) return;

        rotation = car.transform.rotation.eulerAngles;
        bool isSideJump = rotation.z > needStartRotation && rotation.z < 360 - needStartRotation;
        if (isSideJump && car.carX.speedKMH >= minSpeedKMH)
        {
            enabled = true;
            started = true;
            isFirstBarrel = true;
            // Tilt below 180 degrees rolls with +1, above with -1.
            rotationDir = rotation.z < 180 ? 1 : -1;
        }
    }

    void StopBarrel()
    {
        if (started)
        {
            started = false;
        }
    }
}
