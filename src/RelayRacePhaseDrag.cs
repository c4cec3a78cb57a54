/*
 * Base relay phase, also used as the plain drag phase. Activation picks up the stage, race and
 * track singletons, applies the phase's steering options and centre-of-mass cap, and, for the
 * player, the allowed controls, follower, impostor and dashboard settings. The static stage
 * counters decide whether an opponent collides with other cars. Each update keeps the player's car
 * on its assigned track.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using dependency;

[Serializable] 
public class RelayRacePhaseDrag: MonoBehaviour, IRelayRacePhase
{
	public static int NoCollisionLayer, WithCollisionLayer;
	/// <summary>
	/// Count phase activations for each side across all phase instances; RelayRaceController zeroes
	/// them in Awake.
	/// </summary>
	public static int playerStages, opponentStages;
    #region Fields

    [SerializeField] private int _playerTrackId = 1;

	internal TrackControl track;
	public FollowerBase stageFollower;
	public List<Race.Controls> controls = new List<Race.Controls>();
    public bool easyMode = false;
    public bool realSteering = false;
    public bool driftMode = false;

    protected Race race;
    protected CarDragRace car;
    protected RelayRaceStage stage;

    #endregion

    public enum ImpostorAction 
    {
        None,
        Enable,
        Disable
    }
	
    #region Methods

    public virtual void Activate(CarDragRace cr, RelayRaceController.Phase descr)
    {
        this.ResolveObject(out stage, string.Empty, false);
        race = Race.Instance;
        track = TrackControl.Instance;
    	car = cr;

		var steering = car.GetController<TrackSteering>();
		if(steering)
		{
            steering.easyMode = easyMode;
            steering.SetDriftMode(driftMode);
            steering.realSteering = realSteering;
		}
		
        if (descr.applyCenterMass > Mathf.Epsilon)
        {
            CarX.CarDesc desc;
            car.carX.GetCarDesc(out desc);
            // Only lowers the value: the phase's figure is used only when it is below the car's
            // current upPercent.
            desc.weight.upPercent = Mathf.Min(descr.applyCenterMass, desc.weight.upPercent);
            car.carX.SetCarDesc(desc);
        }

        if (!cr.isPlayerCar)
        {
            opponentStages++;
            // The opponent gets the non-colliding layer while it has entered no more stages than
            // the player. For example, player at 2 and opponent entering its 2nd gives 2 ≤ 2, so
            // no collision; the opponent entering its 3rd would collide.
            if(opponentStages <= playerStages) car.gameObject.layer = NoCollisionLayer;
            else car.gameObject.layer = WithCollisionLayer;
        }
        else
        {
            playerStages++;
        	race.enabledControls.Set(controls);
			
			if(stageFollower && stage.StageFollower(car) != stageFollower) 
			{
				stage.SetStageFollower(car, stageFollower);
			}

            car.SuppressWaveEffect = true;

            switch (descr.impostorsAction)
            {
                case ImpostorAction.Disable:
                    ImpostorManager.Instance.Disable();
                    break;
                case ImpostorAction.Enable:
                    ImpostorManager.Instance.Enable();
                    break;
            }

			
            switch (descr.dashAction)
            {
                case RelayRaceController.DashboardAction.None:
                    break;
                case RelayRaceController.DashboardAction.Disable:
                    var dash1 = ScreenController.instance.gameObject.GetFirstChildByName("Dashboard");
                    if (dash1) dash1.gameObject.SetActive(false);
                    break;
                case RelayRaceController.DashboardAction.Enable:
                    var dash = ScreenController.instance.gameObject.GetFirstChildByName("Dashboard");
                    if (dash) dash.gameObject.SetActive(true);
                    break;
            }

            Settings.Instance.levelData.CurrentRaceStage = LevelData.RaceType.Drag;
        }
    }

    public virtual void Deactivate()
    {
    }

    public virtual void OnUpdate()
    {
    	if(!car.isPlayerCar) return;

    	// Moves the player back to _playerTrackId whenever its desired track differs, resetting
    	// amplificaion to 1.
    	if(car.desiredTrack.trackId != _playerTrackId)
    	{
    		car.SetTrackId(_playerTrackId);
			car.desiredTrack.amplificaion = 1;
    	}
    }
    #endregion
}
