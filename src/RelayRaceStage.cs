/*
 * Runs a relay race in which each side drives its cars one at a time. InitStage splits the race
 * cars into player and opponent queues, unregisters them all, and starts the first car of each
 * queue. StopCar retires an active car and StartNextCar brings in the next one under the shared
 * driver name "player" or "opponent1", so controllers matched by that name take it over. The stage
 * advances once Finished sets allFinished and ends on a player accident.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RelayRaceStage : RaceStage
{
    Race race;
    List<CarDragRace> playerCars = new List<CarDragRace>();
    List<CarDragRace> opponentCars = new List<CarDragRace>();
    /// <summary>
    /// Cars currently driving, keyed by driver name; OnEvent ignores events for any other car.
    /// </summary>
    Dictionary<string, CarDragRace> activeCars = new Dictionary<string, CarDragRace>();
    bool allFinished = false;
    /// <summary>
    /// Controllers are generated once for the first opponent car; later opponents reuse them
    /// through the same driver name.
    /// </summary>
    bool opponentsControllers = false;
    public float finishDelay = 2f;
	
	protected override void InitStage()
    {
        dependency.DependencyInjectionExt.RegisterDependency<RelayRaceStage>(this);
		
        race = Race.Instance;
		track = TrackControl.Instance;
        playerCars.Clear();
        opponentCars.Clear();
        foreach (var car in race.cars)
        {
            if (car.isPlayerCar) playerCars.Add(car);
            else opponentCars.Add(car);
            CarDragRace.holder.Unregister(car);
            car.driverName = car.isPlayerCar ? "player" : "opponent1";
        }
		
        allFinished = false;
        opponentsControllers = false;
        StartNextCar(true);
        StartNextCar(false);
    }
    void OnDestroy()
    {
        dependency.DependencyInjectionExt.UnregisterDependency<RelayRaceStage>(this);
    }

    public int NumOfSpareCar(bool isPlayerCar)
    {
        return isPlayerCar ? playerCars.Count : opponentCars.Count;
    }

    /// <summary>
    /// Clones the car's TrackSteering as an inactive, kept-alive copy in drift mode, then finishes
    /// and deactivates the controllers bound to the driver name. The clone is activated outside
    /// controllers at the same track position and destroyed after 10 seconds. The car is braked,
    /// its engine is shut down, and it is unregistered.
    /// </summary>
    public void StopCar(CarDragRace car, bool success = false)
    {
        // copy car control to another object
        var origin = car.GetController<TrackSteering>();
        var prototype = Instantiate<TrackSteering>(origin);
        prototype.keepAlive = true;
        prototype.SetDriftMode(true);
        prototype.SetActive(false);

        //remove control
        car.DelController<SpeedLimiter>();

        //finish race:
        foreach (var ctrl in controllers)
        {
            if (ctrl.carName == car.driverName)
            {
                if(!ctrl.KeepAlive())
                    ctrl.Finished(success, 0);
                else 
                    ctrl.RaceFinished();
                ctrl.SetActive(false);
            }
        }

        prototype.SetActive(true);
        controllers.Remove(prototype);
        prototype.stats = null;

        // transfer control to cloned object
        prototype.positionOnTrack = origin.positionOnTrack;

        Object.DestroyObject(prototype.gameObject, 10f);
        
        // unregister
        car.carX.brake = 1f;
        car.carX.handbrake = 1f;
        car.carX.ShutdownEngine();
        CarDragRace.holder.Unregister(car);
        activeCars.Remove(car.driverName);
    }

    /// <summary>
    /// Returns null when the queue is empty; otherwise dequeues the first car, registers it, and
    /// toggles and restarts every controller whose carName matches its driver name.
    /// </summary>
    public CarDragRace StartNextCar(bool isPlayerCar, bool rpmHack = false)
    {
        var cars = isPlayerCar ? playerCars : opponentCars;
        if (cars.Count == 0) 
        { 
            return null;  
        }
        var car = cars[0];
        cars.RemoveAt(0);
        CarDragRace.holder.Register(car, car.driverName);
        activeCars.Set(car.driverName, car);

        if (!isPlayerCar && !opponentsControllers)
        {
            GenerateControllersForCar(car);
            opponentsControllers = true;
        }
        foreach (var ctrl in controllers)
        {
            if (ctrl.carName == car.driverName)
            {
                ctrl.SetActive(false);
                ctrl.SetActive(true);
            }
        }
        foreach (var ctrl in controllers)
        {
            if (ctrl.carName == car.driverName)
            {
                ctrl.OnRaceStart();
            }
        }
        // For a player car, the follower is disabled, reset toward the next queued opponent when
        // it is a CameraControllerFollower, and re-enabled; the screen controller object is
        // toggled in the same way.
        if (isPlayerCar)
        {
            var follower = StageFollower(car);
            follower.gameObject.SetActive(false);
            if (opponentCars.Count > 0)
            {
                var f = follower as CameraControllerFollower;
                if (f != null)
                {
                    f.Reset(opponentCars[0]);
                }
            }
            follower.gameObject.SetActive(true);
            ScreenController.instance.gameObject.SetActive(false);
            ScreenController.instance.gameObject.SetActive(true);
        }
        // With rpmHack, the car starts in gear 1 with rpm set to its interpolator's optimal value.
        if (rpmHack)
        {
            car.carX.gear = 1;
            car.carX.rpm = car.rpmInterpolator.optimal;
        }
        return car;
    }

    protected override UpdateStageState UpdateStage()
    {
        if (allFinished) return UpdateStageState.NextStage;
        if (playerCrashed) return UpdateStageState.GameOver;
        return UpdateStageState.Wait;
    }
    public override void OnEvent(StageEvent eventId, CarDragRace correspondingCar)
    {
        // Only events from active cars are handled; a player accident here starts
        // OnPlayerAcciedent directly, without the base stage's split-screen wait.
        if (!activeCars.ContainsValue(correspondingCar)) return;
        if (eventId == StageEvent.CarAcciedent)
        {
            if (correspondingCar.isPlayerCar)
            {
                playerCrashed = true;
            }
            correspondingCar.crashed = true;
            controllers.ForEach(ctrl => { if (ctrl.SameCar(correspondingCar)) 
            {
                if(!ctrl.KeepAlive())
                    ctrl.Finished(false, 0); // wait until actual finish
                else 
                    ctrl.RaceFinished();
            } });
            if (correspondingCar.isPlayerCar)
            {
                StartCoroutine(OnPlayerAcciedent());
            }
            return ;
        }
        base.OnEvent(eventId, correspondingCar);
    }

    /// <summary>
    /// Switches the follower only when it differs, resetting a CameraControllerFollower first. The
    /// old follower is deactivated before the new one is activated, so when both are the same
    /// object it ends up active.
    /// </summary>
    public void SetStageFollower(CarDragRace car, FollowerBase follower)
    {
        var old = StageFollower(car);
        if(follower != old) {
			var fcc = follower as CameraControllerFollower;
			if (fcc)
				fcc.Reset();
			SwitchFollower(car, follower, true);
		}
        old.gameObject.SetActive(false);
        follower.gameObject.SetActive(true);
    }

    /// <summary>
    /// When immediate, results are predicted and the next step advances the stage; otherwise the
    /// coroutine predicts results and waits finishDelay seconds (2 by default) first.
    /// </summary>
    public void Finished(bool immediate = false)
    {
        if (immediate)
        {
            PredictFinish(false);
            allFinished = true;
        }
        else
        {
            StartCoroutine(_Finished());
        }
    }

    IEnumerator _Finished()
    {
        PredictFinish(false);
        yield return new WaitForSeconds(finishDelay);
        allFinished = true;
    }
}
