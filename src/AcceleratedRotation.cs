/*
 * Steers a heading (AcceleratedRotation) or a float (AcceleratedValue) toward a target under
 * bounded acceleration, braking in time to stop near it. Each instance keeps its speed between
 * calls, so one instance should drive one quantity, called once per step; Calculate wraps
 * RotationSpeed to produce the next direction vector.
 */
using UnityEngine;

public class AcceleratedRotation
{
	float _angAcceleration;
	float currentSpeed;
	float thresholdSpeedComptensation;
	float thresholdAng;
	float fromSpeed, toSpeed;

    public AcceleratedRotation(float acc, float thresholdSpeedComptensation, float thresholdAng, float fromSpeed = 0f, float toSpeed = 1f)
    {
        _angAcceleration = acc;
        currentSpeed = 0;
        this.thresholdSpeedComptensation = thresholdSpeedComptensation;
        this.thresholdAng = thresholdAng;
		this.fromSpeed = fromSpeed;
		this.toSpeed = toSpeed;
    }

    public float CurrentSpeed { get { return currentSpeed; } }

	public bool RotationSpeed (Vector3 current, Vector3 desired, float timeDelta, out float speed, out bool setDesired, bool returnAsAngle = false, float currSpeed = 1f)
	{
        // Acceleration scales with currSpeed between fromSpeed and toSpeed, and Mathf.Lerp clamps
        // the fraction: with defaults 0 and 1, currSpeed 0.5 gives half of acc and anything at or
        // above 1 gives all of it.
        float accel = Mathf.Lerp(0f, _angAcceleration, (Mathf.Min(toSpeed, currSpeed) - fromSpeed) / (toSpeed - fromSpeed));
		Quaternion d = Quaternion.FromToRotation (current, desired);
		// Signed yaw from current to desired about world up; eulerAngles gives 0..360, folded
		// below into -180..180, so 350 becomes -10.
		float ang = d.eulerAngles.y;

		if (ang > 180f)
			ang -= 360f;
		else if (ang < -180f)
			ang += 360f;

		float accelOrDecel = ang < 0 ? -accel : accel;
        float predAng = ang + currentSpeed * timeDelta;
		// predDist is how far full acceleration moves in one step (a·dt²/2); if the predicted
		// angle falls within ±predDist, the target is reached this step and the kept speed resets.
		float predDist = timeDelta * timeDelta * accel * 0.5f;

		setDesired = false;
		if (-predDist <= predAng && predAng <= predDist)
		{
			setDesired = true;
			speed = returnAsAngle ? ang : ang / timeDelta;
			currentSpeed = 0f;
			return true;
		}

		if (Mathf.Abs (ang) < thresholdAng)
		{
			if (Mathf.Abs (currentSpeed) < thresholdSpeedComptensation)
			{
				setDesired = true;
                currentSpeed = 0f;
				speed = returnAsAngle ? ang : ang / timeDelta;
				return true;
			}
			accelOrDecel = currentSpeed < 0f ? accel : -accel;
		}
		else
		{
			float cs = currentSpeed;
			// Roots for the time at which braking must begin; ang and accelOrDecel share a sign,
			// so the square root argument is never negative.
			float discr = Mathf.Sqrt (cs * cs * 0.5f + ang * accelOrDecel);
			float changeSpeedTime1 = (-cs + discr) / accelOrDecel;
			float changeSpeedTime2 = (-cs - discr) / accelOrDecel;

			if (changeSpeedTime2 >= 0f && changeSpeedTime1 >= 0f)
				changeSpeedTime1 = Mathf.Min (changeSpeedTime2, changeSpeedTime1);
			else
				changeSpeedTime1 = Mathf.Max (changeSpeedTime2, changeSpeedTime1);

			// A negative root means full braking is already late, so the deceleration that ends at
			// zero speed exactly on the target is used (v² = 2·a·d); a root inside this step
			// scales the push, e.g. 0.01 s with dt 0.02 s halves it.
			if (changeSpeedTime1 < 0f)//will not achieve if start decellerating now
				accelOrDecel = -cs * cs / (2f * ang);
			else
				if (changeSpeedTime1 < Mathf.Epsilon) //should start decellerating now
					accelOrDecel = -accelOrDecel;
				else
					if (changeSpeedTime1 < timeDelta) // shoul start decellerating soon
						accelOrDecel *= changeSpeedTime1 / timeDelta;
		}
		
		// The reported speed is the mean of the speeds at both ends of the step, so speed·dt
		// matches the distance covered under constant acceleration.
		float currTimePredSpeed = currentSpeed + accelOrDecel * timeDelta;
		speed = (currentSpeed + currTimePredSpeed) * 0.5f;
		currentSpeed = currTimePredSpeed;
		return true;
	}

    public Vector3 Calculate(Vector3 current, Vector3 desired, float timeDelta)
    {
        float speed;
        bool setDesired;
        if(RotationSpeed(current, desired, timeDelta, out speed, out setDesired) && !setDesired)
        {
            // Speed is in degrees per second here, since returnAsAngle is left false.
            Quaternion rot = Quaternion.AngleAxis(speed * timeDelta, Vector3.up);
            return rot * current;
        }
        else
            return desired;
    }
}

public class AcceleratedValue
{
    float acceleration;
    float currentSpeed;
    float thresholdSpeedComptensationTime;
    float threshold;
    float value;

    public AcceleratedValue(float acc, float thresholdSpeedComptensationTime, float threshold, float value)
    {
        acceleration = acc;
        currentSpeed = 0f;
        this.thresholdSpeedComptensationTime = thresholdSpeedComptensationTime;
        this.threshold = threshold;
        this.value = value;
    }

    public float Update(float desired)
    {
        float heading = desired - value;
        float accelOrDecel = heading < 0 ? -acceleration : acceleration;

        // Inside threshold, a speed below what acceleration gains in
        // thresholdSpeedComptensationTime counts as settled: value is returned unchanged and
        // currentSpeed is kept.
        if (Mathf.Abs(heading) < threshold)
        {
            if (Mathf.Abs(currentSpeed) < acceleration * thresholdSpeedComptensationTime)
            {
                return value;
            }
            accelOrDecel = currentSpeed < 0f ? acceleration : -acceleration;
        }
        else
        {
            float cs = currentSpeed;
            float discr = Mathf.Sqrt(cs * cs * 0.5f + heading * accelOrDecel);
            float changeSpeedTime1 = (-cs + discr) / accelOrDecel;
            float changeSpeedTime2 = (-cs - discr) / accelOrDecel;

            if (changeSpeedTime2 >= 0f && changeSpeedTime1 >= 0f)
                changeSpeedTime1 = Mathf.Min(changeSpeedTime2, changeSpeedTime1);
            else
                changeSpeedTime1 = Mathf.Max(changeSpeedTime2, changeSpeedTime1);

            if (changeSpeedTime1 < -Mathf.Epsilon)//will not achieve if start decellerating now
                accelOrDecel = -cs * cs / (2f * heading);
            else
            if (changeSpeedTime1 < Mathf.Epsilon) //should start decellerating now
                accelOrDecel = -accelOrDecel;
        }

        // value moves with the speed from before this step's change; unlike RotationSpeed, the
        // push is never scaled within the step.
        value += currentSpeed * Time.deltaTime;
        float currTimePredSpeed = currentSpeed + accelOrDecel * Time.deltaTime;

        currentSpeed = currTimePredSpeed;

        return value;
    }
}
