using System;
using UnityEngine;
using System.Collections.Generic;
using CarX;
using Race;
using Car = Race.Car;

public class QteInputController : CarInputController
{
	public bool gearSwitch;
	
	public bool startTraffic = true;

	public float accAtBrakeValue;
	public bool processBrakes = true;
	public float brakeValue = 1f;
	public AnimationCurve additionalBrakeValue;


	public float startSpeed;
	public int startGear;

	public bool processTurbo;
	public AnimationCurve turboValue;

	public float fixedSpeedMPH;
	public float fixedSpeedMPHMax;

	protected float gapValue;
	protected float gapTime;

	protected QteManager qte;

	bool brakesOn;
	float brakesTimer;

	bool turboOn;
	float turboTimer;

	public override void OnRaceStart()
	{
		base.OnRaceStart();
		qte = car.GetController<QteManager>();
    
		if (registerStats && stats != null)
		{
			stats.OnStageStart(car);
		}
	}

	public override void SetActive(bool state)
	{
		base.SetActive(state);
		if (state)
		{
			proxy.Add(EventIds.HAND_BRAKE, OnBrake);
			proxy.Add(EventIds.PROGRAMMED_REARRANGE, OnAcition);
			proxy.Add(EventIds.TURBO, OnTurbo);
			proxy.Add(EventIds.DRIFT, OnAcition);
			
			car.SetAutoGear(this, gearSwitch);
			if (startTraffic)
			{
				TrafficGenerator.StartMain();
			}

			// A startGear of 0 leaves the car's current gear and velocity as they are.
			if (startGear > 0)
			{
				car.carX.gear = startGear;
				car.rigidbody.velocity = car.transform.forward * startSpeed;
			}
		}
		else
		{
			proxy.Remove(EventIds.HAND_BRAKE, OnBrake);
			proxy.Remove(EventIds.PROGRAMMED_REARRANGE, OnAcition);
			proxy.Remove(EventIds.TURBO, OnTurbo);
			proxy.Remove(EventIds.DRIFT, OnAcition);
			
			car.RemoveAutoGear(this);
			// Deactivation clears any pending QTE action.
			qte.ResetAction(null);
		}
	}

	/// <summary>
	/// Releases are dropped before the base handler runs, so the base only ever sees presses.
	/// </summary>
	internal override void OnMove(EventIds id, bool isPressed, float pressure)
	{
		if (isPressed == false)
		{
			return;
		}
		
		base.OnMove(id, isPressed, (pressure));
		if (!qte.InAction) {
			return;
		}
		if (isPressed)
		{
			gapValue = qte.Action.gapValue;
			gapTime = qte.Action.gapTime;
		}
		// LEFT maps to Controls.Left and every other id maps to Controls.Right.
		qte.ActionPerformed(((id == EventIds.LEFT) ? Race.Controls.Left : Race.Controls.Right), isPressed, (pressure));
	}
	
	internal void OnTurbo(EventIds id, bool isPressed, float pressure)
	{
		if(processTurbo) {
			
			if (isPressed)
			{
				turboOn = true;
				car.ApplyTurbo(true);
			}
			else
			{
				turboOn = false;
				turboTimer = 0f;
				car.ApplyTurbo(false);
			}	
		} else
		{
			OnAcition(id, isPressed, pressure);
		}
	}
	
	internal void OnBrake(EventIds id, bool isPressed, float pressure)
	{
		if (processBrakes)
		{
			if (isPressed)
			{
				car.carX.brake = brakeValue;
				car.carX.accelerate = accAtBrakeValue;
				brakesOn = true;
			}
			else
			{
				car.carX.brake = 0f;
				car.carX.accelerate = 1f;

				brakesOn = false;
				brakesTimer = 0f;
			}
		}
		else
		{
			OnAcition(id, isPressed, pressure);
		}
	}

	/// <summary>
	/// Extra braking pushes only while forward speed is above 5. The pushing force is 1500 scaled
	/// by the curve at the hold time, so a curve value of 0.5 gives 750.
	/// </summary>
	private void FixedUpdate()
	{
		{
			if (brakesOn)
			{
				if (Vector3.Dot(car.rigidbody.velocity, car.transform.forward) > 5)
				{
					car.rigidbody.AddForce(car.transform.forward * -1500 * additionalBrakeValue.Evaluate(brakesTimer));
				}
				brakesTimer += Time.fixedDeltaTime;
			}

			if (turboOn)
			{
				// A fixedSpeedMPHMax of 0 or less means turbo has no cap. The turbo timer advances
				// only while the car is under the cap.
				if (fixedSpeedMPHMax <= 0f || car.carX.speedMPH < fixedSpeedMPHMax)
				{
					car.rigidbody.AddForce(car.transform.forward * 1500 * turboValue.Evaluate(turboTimer));
					turboTimer += Time.fixedDeltaTime;
				}
			}
		}
		
	}

	/// <summary>
	/// Held brakes override everything else, and turbo overrides the speed hold.
	/// </summary>
	private void Update()
	{
		if (!brakesOn)
		{
			if (turboOn)
			{
				car.carX.accelerate = 1f;
				car.carX.brake = 0f;
			}
			else
			{
				if (fixedSpeedMPH > 0f)
				{
					// The speed hold brakes only when the car is more than 5 mph over the target.
					// With a target of 60, speeds of 65 and below go to SpeedAligner.
					if (car.carX.speedMPH - fixedSpeedMPH > 5f)
					{
						car.carX.accelerate = 0f;
						car.carX.brake = 1f;
					}
					else
					{
						car.carX.brake = 0f;
						SpeedAligner.SetSpeed(car, fixedSpeedMPH);
					}
				}
			}
		}
	}
	
	internal void OnAcition(EventIds id, bool isPressed, float pressure)
	{
		if (qte.InAction == false)
		{
			return;
		}
		if (isPressed)
		{
			gapValue = qte.Action.gapValue;
			gapTime = qte.Action.gapTime;
		}

		qte.ActionPerformed(Race.Event2Control(id), isPressed, pressure);
	}
	
	internal override void SetNewTrack(int newTrack, float amplification)
	{
		base.SetNewTrack(newTrack, amplification);
		if (qte.InAction)
		{
			gapValue = qte.Action.gapValue;
			gapTime = qte.Action.gapTime;
		}

		// The QTE reference is shifted by the rearrange distance, so timing stays tied to the new
		// lane position.
		float distanceChange = PerformRearrange(newTrack, this.track);
		
		if(qte) {
			qte.UpdateRearrangeRefPos(distanceChange);
		}
	}
}
