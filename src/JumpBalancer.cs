using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CarX;

/// <summary>
/// Detects when the car leaves the ground and manages flight and landing. While airborne it pulls
/// the car down each physics step, applies a curve-driven pitch torque and eases off the throttle;
/// on landing it restores full throttle and starts a camera reaction. Jump and aero trigger volumes
/// adjust a counter that switches extra downforce on or off, and changes made in the air wait until
/// landing. Start must run first to cache the base aero values and register the trigger callbacks.
/// </summary>
public class JumpBalancer : CarController {
	#region public fields
	public AnimationCurve balancer;
	public AnimationCurve torque;
	public AnimationCurve jumpFade;
	public AnimationCurve cameraReactionOnLanding;
	public AnimationCurve cameraDistanceReactionOnLanding;
	public float reactionCoeff = 0.1f;
	public float reactionBound = 2f;
	public float reactionDistanceBound = 2f;
	public float jumpTreshold = 0.2f;
	public float threshold = 0.3f;
	public float coeff = 1f;
	public float gasInJump = 0.3f;
	public bool downforced = true;
	public float AdditionalAeroForce = 100f;
	public float maxFallSpeed = 3f;
	#endregion

	#region private variables
	private bool inJump;
	private float timeNoContact = 0f;
	public int whellsOnGround;
	public float skipTime;

	private float mass;
	private float rearAeroForce;
	private float frontAeroForce;
	private float accumulatedFallSpeed = 0f;
	private int jumperLayer;
	private int aeroDownforceLayer;
	private float lastGroundRpm;
	private FixedCamera camera2control = null;
	private float fallSpeedPrev = 0f;
	private float fallSpeedPrevPrev = 0f;
	private FixedCamera.AmplifiedValue landingHeight = null;
	private FixedCamera.AmplifiedValue landingDistance = null;
	private bool prevForceState = false;
	/// <summary>
	/// currentForceState starts at 1 when downforced and goes down one per jump trigger entered and
	/// up one per aero trigger; any value above zero means extra downforce. desiredForceState
	/// follows the same count even in the air.
	/// </summary>
	private int currentForceState = 0;
	private int desiredForceState = 0;
	private float startTime = 0;
	#endregion

	#region private methods
	void Start() {
		camera2control = FixedCamera.holder.Resolve(carName);
		if (camera2control != null) {
			landingHeight = new FixedCamera.AmplifiedValue(cameraReactionOnLanding, false);
			landingDistance = new FixedCamera.AmplifiedValue(cameraDistanceReactionOnLanding, false);
		}
		timeNoContact = 0f;
		CarX.CarDesc carDesc;
		car.carX.GetCarDesc(out carDesc);
		mass = carDesc.weight.mass;
		frontAeroForce = carDesc.aero.frontDownforce;
		rearAeroForce = carDesc.aero.rearDownforce;
		jumperLayer = LayerMask.NameToLayer("JumpTrigger");
		aeroDownforceLayer = LayerMask.NameToLayer("AeroDownforce");
		car.SetupTriggerReaction(OnEnterTrigger, OnExitTrigger);
		desiredForceState = currentForceState = downforced ? 1 : 0;
		SetDownforce();
	}

	void OnDestroy() {
		car.UnsetupTriggerReaction(OnEnterTrigger, OnExitTrigger);
	}

	/// <summary>
	/// Applies only when the on/off state flips. prevForceState starts false, so with downforced
	/// off the call from Start changes nothing and the base aero values stay.
	/// </summary>
	void SetDownforce() {
		bool forceState = currentForceState > 0;
		if( prevForceState != forceState ) {
			CarX.CarDesc carDesc;
			car.carX.GetCarDesc(out carDesc);
			carDesc.aero.frontDownforce = frontAeroForce + (forceState ? AdditionalAeroForce : 0f);
			carDesc.aero.rearDownforce = rearAeroForce + (forceState ? AdditionalAeroForce : 0f);
			car.carX.SetCarDesc(carDesc, true);
			car.carX.ApplyCarDesc();
			prevForceState = forceState;
		}
	}

	void OnEnterTrigger(Collider trigger) {
		int delta = 0;
		if (trigger.gameObject.layer == jumperLayer) { // jump trigger
			delta = -1;
		} else if (trigger.gameObject.layer == aeroDownforceLayer) { //aero trigger
			delta = 1;
		}
		// In the air only the desired count moves, so downforce cannot toggle mid-jump; Update
		// copies it across at landing. Example: a downforced car on the ground enters a jump
		// trigger, the count goes from 1 to 0 and the extra force is removed.
		desiredForceState += delta;
		if(!inJump) {
			currentForceState += delta;
		}
		SetDownforce();
	}

	void OnExitTrigger(Collider trigger) {
		int delta = 0;
		if (trigger.gameObject.layer == jumperLayer) { // jump trigger
			delta = 1;
		} else if (trigger.gameObject.layer == aeroDownforceLayer) { //aero trigger
			delta = -1;
		}
		desiredForceState += delta;
		if( !inJump ) {
			currentForceState += delta;
		}
		SetDownforce();
	}

	IEnumerator JumpAligner() {
		// Every 0.1 s while airborne, moves the car to the track segment found at its position,
		// until the controller finishes.
		while (!isFinished) {
			if (inJump) {
				var trackPosition = track.GetTrack(car.transform.position, car.desiredTrack.trackId, false);
				car.SetTrackId(trackPosition._1, trackPosition._2, trackPosition._3);
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	void FixedUpdate() {
        if (inJump)
        {
            fallSpeedPrevPrev = fallSpeedPrev;
            fallSpeedPrev = -Vector3.Dot(car.rigidbody.velocity, Vector3.up);
            CarX.CarDesc carDesc;
            car.carX.GetCarDesc(out carDesc);
            if (!raceFinished && !isFinished)
            {
                // Lerp clamps its factor to 0..1. At the RPM last held on the ground the throttle
                // is -1, at half that RPM it is 0, and at zero RPM it is 1.
                car.carX.accelerate = Mathf.Lerp(1, -1, car.rpm / lastGroundRpm);
            }
            var fall = ((jumpFade.Evaluate(car.JumpDuration) + accumulatedFallSpeed) * Time.fixedDeltaTime);
            var rb = car.rigidbody;
            var pos = rb.position;
            // The downward shift per step is capped at car.minHeight.
            pos.y -= Mathf.Min(car.minHeight, fall);
            rb.position = pos;
			// The right axis is flattened to horizontal, and angular velocity about it gives the
			// pitch spin. Spins slower than threshold get no torque and end the step here.
			Vector3 vDirection = car.transform.right;
			vDirection.y = 0;
			var speed = Vector3.Dot(rb.angularVelocity, vDirection);
			if (Mathf.Abs(speed) < threshold)
				return;

            rb.AddRelativeTorque(Vector3.right * torque.Evaluate(speed) * mass * coeff);
        }else
        {
            lastGroundRpm = car.rpm;
        }
	}

	void PredictLandingPoint() {
		Vector3 direction;
		track.GetTrackDirection(car.obstacle.Position(), car.obstacle.TrackId(), out direction);
	}

    private void SetCamera()
    {
        if (camera2control && Time.time > startTime + 1f)
        {
            // Uses the larger downward speed of the last two physics steps as the landing
            // strength. startTime limits the reaction to at most once per second.
            float fallSpeed = Mathf.Max(fallSpeedPrevPrev, fallSpeedPrev);
            landingHeight.Restart(fallSpeed * reactionCoeff, 1f, reactionBound);
            landingDistance.Restart(fallSpeed * reactionCoeff, 1f, reactionDistanceBound);
            camera2control.SetHO(landingHeight);
            camera2control.SetDO(landingDistance);
            
        	startTime = Time.time;
        }
    }

	void Update() {
		if(skipTime > 0) {
			skipTime -= Time.deltaTime;
			return;
		}
		// Landed means more wheels touching than whellsOnGround, or minHeight below Mathf.Epsilon.
		// A positive skipTime suspends all detection until it counts down.
		if (car.wheelsWithCollision > whellsOnGround || car.minHeight < Mathf.Epsilon) { //landed
			if (inJump) {
				if (desiredForceState != currentForceState) {
					currentForceState = desiredForceState;
					SetDownforce();
				}
				car.JumpEnded();
				if (!isFinished && !raceFinished) {
					car.carX.accelerate = 1;
                }
                inJump = false;
                SetCamera();
                fallSpeedPrevPrev = fallSpeedPrev = 0;
            }
			timeNoContact = 0;
		} 
		else { 
			timeNoContact += Time.deltaTime;
			// A jump starts only after contact has been lost for longer than jumpTreshold; with
			// 0.2, a 0.1 s bump does not count.
			if (timeNoContact > jumpTreshold && !inJump) { //in air
                accumulatedFallSpeed = 0f;
                car.JumpStarted();
				inJump = true;
                fallSpeedPrevPrev = fallSpeedPrev = 0;
            }
		}
	}
	#endregion
}
