using UnityEngine;
using CarX;
using Race;
using Car = Race.Car;

public class EventsCheckController : CarController
{
	public GameEvents.Event gearEvent = GameEvents.Event.Last;
	public GameEvents.Event launchEvt = GameEvents.Event.Last;
	
	public int switchLimit = 1;
	int checkGear = 0;
	public int startGear = 1;
	
	int switchCount = 0;

	CarRpmInterpolator carRpm;
	
	public override void OnRaceStart()
	{
		base.OnRaceStart();

		carRpm = car.rpmInterpolator;
		
		checkGear = startGear;
			
		// With no gear event set, no shifts are reported.
		if (gearEvent == GameEvents.Event.Last)
		{
			switchLimit = 0;
		}
		
		GameEvents.Push(launchEvt, "LaunchResult", carRpm.GetActionGrade().ToString());
	}

	private void Update()
	{
		if (!car)
		{
			return;
		}
		
		int gear = car.carX.gear;
		if (gear == checkGear + 1 && switchCount < switchLimit)
		{
			// Shift events are consecutive enum values offset by the shift count, so the second
			// shift fires gearEvent+1.
			GameEvents.Push((GameEvents.Event) ((int) gearEvent + switchCount), "ShiftResult", carRpm.GetActionGrade().ToString());
			switchCount++;
			checkGear++;
		}
	}
}
