/*
 * When a drag-race car enters the trigger, slows it along its current track so that its speed
 * falls linearly with the remaining distance to a reference point, from its entry speed down to
 * targetSpeed. Throttle, brake and an extra backward force are set each physics step until the car
 * reaches the point.
 */
using System.Collections;
using UnityEngine;

public class ForcedBrakes : MonoBehaviour {
    
    public Transform referencePoint;
    public float targetSpeed;
    public AnimationCurve brakes;

    private TrackControl tracks;
    private void Start()
    {
        tracks = TrackControl.Instance;
    }

    void OnTriggerEnter(Collider trigger)
    {
        var cd = trigger.GetComponent<Collider>().gameObject.GetComponent<CarDragRace>();
        if (cd)
        {
            StartCoroutine(FollowCar(cd));
        }
    }

    private IEnumerator FollowCar(CarDragRace car)
    {
        var way = tracks.Track(car.desiredTrack.trackId);
        var currentPos = car.obstacle.Position();
        var desiredPos = way.GetPositionOnSpline(referencePoint.transform.position).globalPosition;

        Vector3 v = car.rigidbody.velocity;
        var speedAtBrakingStart = v.magnitude;

        var initialDist = (desiredPos - currentPos);
        
        // Positions are distances along the spline, and the loop runs while the remaining distance
        // keeps the sign of the initial one.
        while (initialDist * (desiredPos - currentPos) > Mathf.Epsilon)
        {
            yield return new WaitForFixedUpdate();

            currentPos = car.obstacle.Position();
            var relativeDist = (desiredPos - currentPos) / initialDist;
            // relativeDist runs from 1 to 0, so halfway from an entry speed of 40 down to a target
            // of 10 asks for 25.
            var desiredSpeed = Mathf.Lerp(targetSpeed, speedAtBrakingStart,  relativeDist);

            var currentSpeed = car.rigidbody.velocity.magnitude;

            var overSpeed = (currentSpeed - desiredSpeed);
            
            car.carX.accelerate = Mathf.Lerp(0f, 1f, -overSpeed);

            var brakeValue = Mathf.Clamp(overSpeed / 1f, 0f, 1f);
            
            car.carX.brake = brakeValue;
            
            // Scaling by mass makes the curve value act as a deceleration, keyed by how far the
            // car is above the desired speed.
            car.rigidbody.AddForce(-car.transform.forward * brakes.Evaluate(overSpeed) * car.rigidbody.mass);
        }
    }
}
