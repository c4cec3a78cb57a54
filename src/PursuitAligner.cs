/*
 * Steers a car's throttle and brake so it settles at a set gap from a target car or traffic agent.
 * Each Update runs one step of a three-mode machine on the gap from Delta. PURSUIT waits until the
 * gap reaches desiredDistance minus brakingDistance. BRAKING lowers the target speed toward the
 * target's own speed while FixedUpdate adds braking force. ALIGN holds the gap with proportional
 * throttle and brake.
 */
using UnityEngine;
using dependency;

public class PursuitAligner : GearSwitch
{
    public enum Mode
    {
        PURSUIT,
        BRAKING,
        ALIGN,
    }

    public Mode mode;
    public AnimationCurve brakes;
    public float desiredDistance = 10;
    TrafficAgent targetTraffic;
    CarDragRace targetCar;
    IObstacle targetObstacle;
    TrackControl trackControl;
    public float brakingDistance = 50;
    public string alignToCar = string.Empty;
    public string alignToTrafficTarget = string.Empty;
    float speedAtBrakingStart;
    float overSpeed = 0;
    public float brakesAlignCoeff = 10;
    public CachedSpline desiredTrack;

    public TrafficAgent Target
    {
        set
        {
            targetTraffic = value;
        }
    }
    Vector3 targetVelocity
    {
        get
        {
            if (targetTraffic != null)
                return targetTraffic.velocity;
            if (targetCar)
                return targetCar.rigidbody.velocity;
            return Vector3.zero;
        }
    }

    /// <summary>
    /// On activation, the target comes from alignToCar first; otherwise it is a traffic agent set
    /// through Target or resolved by name. Deactivation drops both targets.
    /// </summary>
    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
        {
            if (alignToCar != string.Empty)
            {
                targetCar = CarDragRace.holder.Resolve(alignToCar);
                targetObstacle = targetCar.obstacle;
            }
            else if (targetTraffic != null || alignToTrafficTarget != string.Empty)
            {
                if (targetTraffic == null)
                    this.ResolveObject<TrafficAgent>(out targetTraffic, alignToTrafficTarget);
                targetObstacle = targetTraffic;
            }
            trackControl = TrackControl.Instance;
            if (desiredTrack)
                car.SetTrackId(trackControl.FindTrack(desiredTrack));
        }
        else
        {
            targetTraffic = null;
            targetCar = null;
        }
    }

	/// <summary>
	/// The target's distance to finish minus this car's, both taken from the track control.
	/// </summary>
	private float Delta()
	{
		float dist = trackControl.DistanceToFinish(car.obstacle);
		float dist2 = trackControl.DistanceToFinish(targetObstacle);
        float delta = dist2 - dist;
        return delta;
	}

    void Pursuit()
    {
        var delta = Delta();
        speedAtBrakingStart = car.rigidbody.velocity.magnitude;
        // With the defaults 10 and 50, braking starts once the gap reaches -40.
        // speedAtBrakingStart is refreshed on every pursuit frame, so it holds the speed from the
        // last one.
        float dist = desiredDistance - brakingDistance;
        if (delta >= dist)
            mode = Mode.BRAKING;
    }

    void FixedUpdate()
    {
        if (mode == Mode.BRAKING && overSpeed >= Mathf.Epsilon)
        {
            // The brake curve output is multiplied by mass, so the curve reads as a deceleration
            // for the current overspeed.
            car.rigidbody.AddForce(car.transform.forward * (-brakes.Evaluate(overSpeed) * car.rigidbody.mass));
        }
    }

	void Braking()
	{
		float finishDelta = Delta();
		if (finishDelta >= desiredDistance)
		{
            mode = Mode.ALIGN;
            car.carX.brake = 0;
			proxy.OnPress(EventIds.HAND_BRAKE, false, 0);
		}
		else
		{
            // Progress runs from 1 at the braking start to 0 at desiredDistance. With the
            // defaults, a gap of -15 gives 0.5, halfway between the target's speed and the start
            // speed.
            var progress = -(finishDelta - desiredDistance) / brakingDistance;
            
            float targetSpeed = Mathf.Lerp(targetVelocity.magnitude, speedAtBrakingStart, progress);

			float mySpeed = car.rigidbody.velocity.magnitude;

			overSpeed = mySpeed - targetSpeed;

			// Full throttle at or below the target speed, none from 1 above it, which is also
			// where brake reaches full.
			car.carX.accelerate = Mathf.Lerp(0, 1, -overSpeed + 1);
            float brake = Mathf.Clamp(overSpeed/1, 0, 1);
            car.carX.brake = brake;
		}
	}
	
	void Align()
	{
		float finishDelta = Delta();
		// Brake grows by one per brakesAlignCoeff beyond desiredDistance, and throttle grows by
		// one per 2 below it. With the defaults, a gap of 15 gives brake 0.5 and a gap of 8 gives
		// throttle 1.
		float brake = Mathf.Clamp((finishDelta - desiredDistance)/brakesAlignCoeff, 0, 1);
		float accelerate = Mathf.Clamp((desiredDistance - finishDelta) / 2, 0, 1);
		
		
		car.carX.brake = brake;
		car.carX.accelerate = accelerate;
	}
	
	// Update is called once per frame
	void Update()
	{
		// A target car may have no obstacle yet; the step is skipped until it has one.
		if (targetObstacle == null && targetCar != null)
		{
            targetObstacle = targetCar.obstacle;
            if (targetObstacle == null)
                return;
		}

        // Reset each frame so only a BRAKING step leaves a nonzero value for FixedUpdate.
        overSpeed = 0;
        switch (mode)
		{
		    case Mode.PURSUIT:
                Pursuit();
			    break;
		    case Mode.BRAKING:
                Braking();
			    break;
		    case Mode.ALIGN:
                Align();
			    break;
		}
	}
}
