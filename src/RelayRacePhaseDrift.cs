/*
 * Drift phase: turns on drift steering, full throttle and no brake, disables the speed limiter for
 * the duration and starts wheel effects. The player must keep pressing the drift control; each
 * press restarts an error timer, and if tapPeriod passes without one, drift mode is switched off
 * and real steering is forced for tapPeriod. Deactivate restores steering, limiter and pedals and
 * stops the effects.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable] public class RelayRacePhaseDrift : RelayRacePhaseDrag
{
    #region Fields

	public float tapPeriod = 0; 
	float errorElapsed;

    EventsProxy proxy;

    [SerializeField]
	private WheelsFx effects;

    private List<FxContainer> rearrangeFxs;

	TrackSteering steering;
	SpeedLimiter limiter;

    #endregion

    #region Methods

    public override void Activate (CarDragRace car, RelayRaceController.Phase descr)
    {
		base.Activate (car, descr);
		steering = car.GetController<TrackSteering>();
		limiter = car.GetController<SpeedLimiter>();

        steering.SetDriftMode(true);

		if(limiter) limiter.enabled = false;
		car.carX.brake = 0;
		car.carX.accelerate = 1;

		if(car.isPlayerCar)
		{
            proxy = EventsProxy.holder.Resolve(car.driverName);        
            proxy.Add(EventIds.DRIFT, OnPress);
		}

        // Returned containers are kept so Deactivate can stop them.
        rearrangeFxs = effects.Activate(car);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        steering.SetDriftMode(false);
		steering.ForcedRealSteerTimer = 0;
        if(limiter) limiter.enabled = true;
        car.carX.handbrake = 0;
		car.carX.clutch = 0;

		if(car.isPlayerCar && proxy != null) 
		{
        	proxy.Remove(EventIds.DRIFT, OnPress);
        }

        if (rearrangeFxs != null)
            rearrangeFxs.ForEach(x => x.Stop());
    }

    private void OnPress(EventIds id, bool isDown, float pressure)
    {
        if(isDown)
        {
	        errorElapsed = 0;
			steering.ForcedRealSteerTimer = 0;
            steering.SetDriftMode(true);
        }
    }
	
    public override void OnUpdate()
    {
    	if(!car.isPlayerCar) return;

    	// Counts unscaled time but only while the game is not paused. With tapPeriod 0 the check
    	// below passes on every update.
    	errorElapsed += (Time.timeScale > 0) ? Time.unscaledDeltaTime : 0;

		if(errorElapsed >= tapPeriod)
		{
			steering.ForcedRealSteerTimer = tapPeriod;
            steering.SetDriftMode(false);
		}
    }

    #endregion
}
