/*
 * Drives the controlled car after the car resolved as "opponent1", closing the gap until it is
 * within shooting distance and then holding that gap by matching the pursued car's desired speed.
 * The race start launches the car at a set speed and measures the starting gap. It also starts a
 * slow-motion pause that ends with the switcher moving, a re-measure of the starting gap and, when
 * a camera is set, a hand-off to the bullet bar's camera. Each physics step reads the gap along
 * the pursued car's desired track and chooses throttle, an extra pushing force, speed matching or
 * braking, keeping prevDist as the previous step's gap.
 */
using UnityEngine;
using System.Collections;

public class Pursuit : QteInputController 
{
	/// <summary>
	/// Resolved in SetActive(true); OnRaceStart and Distance2Desired read it, so activation must
	/// come before the race start.
	/// </summary>
	CarDragRace pursued;
	public float speed;
	public FixedCamera camera2setup;
	public float additionalForce = 15000;
	public float additionalForceStart = 15000;
	public float shootDist = 1;
	public float startShootDistCompensation = 3;
	public AnimationCurve overComeBrakes;
	public float startShootCamera = 4;
	public float brakeTuning = 1;
	public SmoothSwitch switcher;
	public float switchAfter = 0.5f;
	public float initialPause = 2.0f;
	BulletBar bullets;
	float startDist;
	float prevDist;
	/// <summary>
	/// Push force used while the car is too slow to reach shooting range; it starts at
	/// additionalForceStart and is raised to additionalForce the first time the car gets near
	/// enough.
	/// </summary>
	float additionalForceCurr;
	// 1mile == 1600m;
	// 1kmh == 0.27(7)m/s
	// 1mph == 0.44704m/s
	static float mphToMetersPerSecond = 0.44704f;

	public GUIText debugText;
	public float debugTextDuration;
	float debugTextCounter;

	/// <summary>
	/// Extra margin added to shootDist until the car first comes closer than shootDist, after which
	/// it stays zero for the rest of the race.
	/// </summary>
	float currShootDistCompensation;

	private FixedCamera.CamPOIInfo DefaultCam()
	{
		return bullets.CameraInfo();
	}
	
	private void OnCamSettings(FixedCamera.CamPOIInfo info)
	{
		camera2setup.SetSecondPOI(info);
	}

	private void OnRearrangeFinish()
	{
		bullets.SetHudState(true);
	}

	private void OnRearrangeStart()
	{
		bullets.SetHudState(false);
	}

	public override void OnRaceStart ()
	{
		additionalForceCurr = additionalForceStart;

		base.OnRaceStart ();
		if (switcher == null) switcher = gameObject.GetComponent<SmoothSwitch>();
		
		if (qte != null)
		{
			qte.SetCameraListeners(OnCamSettings, DefaultCam, qte.RRCamera);
			qte.InitCamHolder(new QteManager.QteCamHolder(car.transform, pursued.transform));
			qte.SetRearrangeListeners(OnRearrangeStart, OnRearrangeFinish);
		}

		// The speed field is in mph. For example, 60 mph gives 26.8 m/s along the car's forward
		// axis.
		car.rigidbody.velocity = car.transform.forward * speed * mphToMetersPerSecond;

		car.carX.gear = 4;

		bullets = car.GetController<BulletBar>();
		// Both start at the launch gap so the first FixedUpdate sees no closing distance;
		// GetStartShoot later replaces startDist.
		startDist = prevDist = Distance2Desired();

		currShootDistCompensation = startShootDistCompensation;


		if (camera2setup != null)
		{
			camera2setup.SetSecondPOI(new FixedCamera.CamPOIInfo(bullets.defaultPP, 
			                                                     0, 0, 
			                                                     pursued.transform, 
			                                                     0, 0, 
			                                                     car.transform,
			                                                     null, 
			                                                     null));

			StartCoroutine(SetShootCam(startShootCamera));
		}

		// Re-measures the starting gap 0.1 s in, after the launch velocity has moved the car.
		StartCoroutine(GetStartShoot(0.1f));
		StartCoroutine(SetSwitcher(initialPause, switchAfter));
	}

	public float TargetReachedParam()
	{
		// Progress toward shooting range, 0 at the start gap and 1 at shootDist. For example,
		// startDist 20, shootDist 1 and prevDist 10.5 give 1 - 9.5 / 19 = 0.5.
		return Mathf.Clamp(1.0f - (prevDist - shootDist) / (startDist - shootDist), 0, 1.0f);
	}

	/// <summary>
	/// The first wait is scaled by the same 0.02 factor passed to SloMoManager, and the second
	/// covers the rest of timeout. With pause 2 and timeout 0.5, the waits are 0.04 and 0.46 s
	/// before the HUD returns and the switcher moves.
	/// </summary>
	IEnumerator SetSwitcher(float pause, float timeout)
	{
		bullets.SetHudState(false);
		SloMoManager.Set(this, 0.02f);
		yield return new WaitForSeconds(0.02f * pause);
		SloMoManager.Reset(this);
		yield return new WaitForSeconds(timeout - 0.02f * pause);
		bullets.SetHudState(true);
		switcher.Move();
	}

	IEnumerator SetShootCam(float timeout)
	{
		yield return new WaitForSeconds(timeout);		
		camera2setup.SetSecondPOI(bullets.CameraInfo());
	}

	IEnumerator GetStartShoot(float timeout)
	{
		yield return new WaitForSeconds(timeout);
		startDist = Distance2Desired();
	}

	public override void SetActive(bool state)
	{
		base.SetActive(state);
		
		if(state)
		{
			pursued = CarDragRace.holder.Resolve("opponent1");
			car.SetAutoGear(this);
		}
		else
		{
			car.RemoveAutoGear(this);
		}
	}

	void SetDebugText(string text)
	{
		if(debugText != null)
		{
			debugText.text = text;
			debugTextCounter = debugTextDuration;
		}
	}

	float RRTimeScale(RearrangeInfo r)
	{
		return r.timeScale;
	}

	RouteChange RRRoute(RearrangeInfo r)
	{
		return r.rearrange;
	}

	bool RI2State(RearrangeInfo r)
	{
		return r.activated;
	}

	/// <summary>
	/// The spline positions are multiplied by the track length to give distance, and both are taken
	/// on the pursued car's desired track. For example, obstacle 0.52, car 0.50, length 1000 and
	/// DirectionMul 1 give a gap of 20, positive while the pursued car is ahead.
	/// </summary>
	float Distance2Desired()
	{
		float trackLength = track.Track(pursued.desiredTrack.trackId).Length;
		float objDistance = pursued.obstacle.Position();
		CachedSpline.SplinePosition pos = track.Track(pursued.desiredTrack.trackId).GetPositionOnSpline(car.transform.position);
		
		return (objDistance - pos.globalPosition ) * track.DirectionMul * trackLength;
	}

	void FixedUpdate()
	{
		// Computed before the compensation can be cleared below, so clearing it takes effect from
		// the next step.
		var currentShootDist = shootDist + currShootDistCompensation;

		var iStep = Time.fixedDeltaTime;
		if(isFinished) return;

		if (debugTextCounter > 0)
		{
			debugTextCounter -= iStep; 
			if (debugTextCounter < 0)
			{
				debugText.text = string.Empty;
			}
		}
		
		float currDist = Distance2Desired();

		if (currDist < shootDist)
		{
			currShootDistCompensation = 0;
		}
		
		if(currDist < currentShootDist) //near enough
		{
			additionalForceCurr = additionalForce;
			
			SpeedAligner.SetSpeed(car, pursued.desiredSpeed);
		}
		else
		{
			// Full throttle whenever the gap is 1 or more, easing off only inside that last unit.
			car.carX.accelerate = Mathf.Clamp(currDist , 0, 1);
		}
		
		// A running gap timer overrides everything else: brake at gapValue with no throttle, and
		// gapValue drops to zero once the timer runs out.
		if(gapTime > Mathf.Epsilon) 
		{
			gapTime -= iStep;
			if(gapTime <= Mathf.Epsilon) gapValue = 0;
			car.carX.brake = gapValue;
			car.carX.accelerate = 0.0f;
		}
		else
		{
			float dist = prevDist - currDist;
			// currDist / dist * iStep estimates the time to close the gap at the current rate.
			// With currDist 10, dist 0.1 and iStep 0.02 this gives 2 s, so if TimeBeforeShoot is
			// 1.5 the brakes are released and the car is pushed. Not closing at all counts as too
			// slow as well.
			if(currDist > currentShootDist)
			{
				//currDist / dist == time before reach desired positing
				if( dist < Mathf.Epsilon || bullets.TimeBeforeShoot() < currDist / dist * iStep) //if too slow   
				{
					//Disable brakes
					car.carX.brake = 0;
					//Slowly increase speed
					car.rigidbody.AddForce(car.transform.forward * additionalForceCurr);
					prevDist = currDist;
    				return;
				}
				
				
			}


			//switch all
			if (!pursued.forcedRearrange)
			{
				//but we have strong desire to shoot so we must stay close
				float speed = car.carX.speedKMH;
				// Braking scales with how much faster than the pursued car this car is, per 10
				// km/h. A car that is not faster gets mul 0 and no brake.
				float mul =  Mathf.Clamp((speed - pursued.carX.speedKMH) / 10, 0, 100);
				
				// The brake fades out as the gap grows and is zero from 4 × currentShootDist
				// onward. For example, currentShootDist 4, currDist 8 and mul 0.5 give (−2 + 4) ×
				// 0.5 = 1.
				car.carX.brake = Mathf.Clamp((-currDist  / 4 + currentShootDist)  * mul, 0, 1);
			}

		}

		prevDist = currDist;
	}
}
