using System.Collections.Generic;
using UnityEngine;
using dependency;

/// <summary>
/// Ends one car's leg of the relay. When the player has no spare car left, the stage finishes at
/// once. Otherwise the player waits out delay behind a countdown light with LAUNCH disabled, then
/// holds the car on the brakes until launch is pressed, which hands over to the next car. An early
/// press is a false start. An opponent car is handed over as soon as delay has elapsed.
/// </summary>
public class RelayRaceEndPhase : RelayRacePhaseDrag {
	public RaceStats stats;	
	
	GoHud goHud;
	public GameObject finishCamera;

	public float delay = 3;
	float elapsed = 0;

	EventsProxy proxy;

	Svetofor svetofor;

	bool stopped = false;

	bool finished = false;
	
	public override void Activate (CarDragRace cr, RelayRaceController.Phase descr)
	{
		base.Activate (cr, descr);

		elapsed = 0;
		stopped = false;
		finished = false;

		if(car.isPlayerCar) 
		{
			if(stage.NumOfSpareCar(car.isPlayerCar) == 0)
			{
				// Finishing path: controls are cleared, the car is registered as "player", the
				// finish camera is shown and the stage follower is hidden. finished stops OnUpdate
				// from running.
				stage.StopCar(cr);
				
				race.enabledControls.Clear();
				
				stage.Finished();
				finished = true;
				CarDragRace.holder.Register(cr, "player");
				
				finishCamera.SetActive(true);
				
				var follower = stage.StageFollower(cr);
				if(follower) follower.gameObject.SetActive(false);
				
				return;
			}
			else 
			{
				finishCamera.SetActive(false);

				proxy = EventsProxy.holder.Resolve(cr.driverName);
				proxy.Add(EventIds.LAUNCH, OnLaunch);

				// LAUNCH stays disabled until delay elapses, when OnUpdate adds it back.
				race.enabledControls.Remove(Race.Controls.LAUNCH);
			}
		}

		

	}

	public override void Deactivate()
	{
		if(proxy) proxy.Remove(EventIds.LAUNCH, OnLaunch);
		base.Deactivate();
	} 


	public override void OnUpdate ()
	{
		if(finished) return;
		elapsed += Time.deltaTime;
		if(elapsed >= delay)
		{
			if(!car.isPlayerCar) 
			{
				stage.StopCar(car);
				stage.StartNextCar(car.isPlayerCar);
			}
			else if(!stopped)
			{
				// Runs once thanks to stopped. The speed limiter is removed and the car is held
				// with brake and handbrake until launch is pressed.
				race.enabledControls.Add(Race.Controls.LAUNCH);
				stopped = true;

				car.DelController<SpeedLimiter>();

				car.carX.accelerate = 0;
				car.carX.brake = 1;
				car.carX.handbrake = 1;
			}
		}

		if(car.isPlayerCar) 
		{
			if(!svetofor)
			{
				// Retried every update until found; the countdown gets only the time still
				// remaining.
				this.ResolveObject(out svetofor, "3d", true);
				if(svetofor)
				{
					svetofor.StartCounting(delay - elapsed);
				}
			}



			if(goHud == null && elapsed >= delay)
			{
				this.ResolveObject(out goHud, "Go", false);
				goHud.gameObject.SetActive(true);
			}
		}
	}
	
	void OnLaunch (EventIds id, bool isDown, float pressure)
	{
		if(isDown) 
		{
			// A press before delay is a false start. The red light and stats are recorded only
			// when the light was found, but the stage finishes with true in either case.
			if(elapsed < delay)
			{
				if(svetofor)
				{
					svetofor.RedLight();

					stats = RaceStats.Instance;
					stats.GetCarStats(car).falseStart = true;
					car.isFalseStart = true;

					race.enabledControls.Remove(Race.Controls.LAUNCH);
				}

				stage.Finished(true);
			}
			else 
			{
				stage.StopCar(car);
				stage.StartNextCar(car.isPlayerCar);
			}

			if(goHud != null) goHud.gameObject.SetActive(false);
		}
	}
}
