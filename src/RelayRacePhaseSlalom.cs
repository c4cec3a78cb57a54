using UnityEngine;
using System;

[Serializable]
public class RelayRacePhaseSlalom : RelayRacePhaseDrag
{
    #region Overrides

    public override void Activate(CarDragRace car, RelayRaceController.Phase descr)
    {
        base.Activate(car, descr);
        
        if (car.isPlayerCar)
        {
            car.SetAutoGear(this);
            Settings.Instance.levelData.CurrentRaceStage = LevelData.RaceType.Slalom;
            car.SuppressWaveEffect = false;
        }

        // The limiter is created only once per phase object and reused on later activations.
        if (car.GetController<SpeedLimiter>() == null)
        {
            if(!speedLimiter)
            {
                speedLimiter = new GameObject(name + "_" + car.name).AddComponent<SpeedLimiter>();
                speedLimiter.transform.parent = transform;
            }

				speedLimiter.carName = car.driverName;
				speedLimiter.raceCtrl = false;
				car.AddController(speedLimiter);
        }
		// The speed cap is set even when the car already had its own limiter, so the fixedSpeedMPH
		// set here goes to the limiter the car actually uses.
		car.GetController<SpeedLimiter>().fixedSpeedMPH = maxSpeedMph;
    }

    public override void Deactivate()
    {
        base.Deactivate();
        if (car.isPlayerCar)
            car.RemoveAutoGear(this);
    }

    public override void OnUpdate()
    {
    }

    #endregion
	
	SpeedLimiter speedLimiter;
	public float maxSpeedMph = 100;
}
