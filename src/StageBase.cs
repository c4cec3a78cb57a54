/*
 * Base for a chain of race stages linked through next. activate sets up the camera followers (one
 * per player in split screen), the camera switch and the fail follower, then calls InitStage and
 * marks the stage active. On each physics step, FixedUpdateImpl asks UpdateStage whether to wait,
 * move on or end the game. moveNext and GameOver deactivate the controllers and activate a
 * following stage; GameOver skips ahead to a stage carrying RaceOver.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageBase : PhysicsHandler, IControllersHolder
{
    /// <summary>
    /// Per-player followers indexed by playerCarId, with one entry outside split screen and two
    /// inside it.
    /// </summary>
    internal FollowerBase[] _stageFollowers;
    public StageBase next;
    [SerializeField]
    FollowerBase stageFollower;

    public FollowerBase failFollower;

    public SmoothSwitch cameraSwitch;
    public float switchTimeout;

    public List<CarController> controllers;
    public List<ControllerGenerator> generators;

    public bool getPreviousFollower = false;

    public bool setupCarFromEvent;

    private EnabledControls _controls;
    public EnabledControls controls
    {
        get
        {
            if(_controls == null)
            {
                _controls = gameObject.GetOrCreate<EnabledControls>();
            }

            return _controls;
        }
    }

    /// <summary>
    /// Set after InitStage in activate and cleared by moveNext, Deactivate or the consistency
    /// check; FixedUpdateImpl does nothing while it is false.
    /// </summary>
    public bool stageActive
    {
        get;
        protected set;
    }

    public enum StageEvent
    {
        None = 0,
        CarAcciedent,
        BossGone,
        BossDefeated,
        Busted,
        TimeEnded,
        NearMiss,
        GoodShift,
        PerfectShift,
        RevShift,
        GoodLaunch,
        PerfectLaunch,
        Jump,
		RaceOver,
		Finished,
        StartFlyOverEnd,
    }

    public enum UpdateStageState
    {
        Wait,
        NextStage,
        GameOver
    }

    protected virtual void PreActivate()
	{
	}

    public void activate()
    {
		PreActivate();
        if (Settings.SplitScreen)
        {
			// Without a configured follower, two empty slots are allocated; otherwise the second
			// slot is a clone driving the second main camera, parented beside the first.
			if (!stageFollower)
            {
                _stageFollowers = new FollowerBase[2];
            }
            else
            {
                _stageFollowers = new FollowerBase[]
                {
                    stageFollower,
                    Object.Instantiate(stageFollower.gameObject).GetComponent<FollowerBase>()
                };

                _stageFollowers[0].carName = Race.SplitPlayerNames[0];
                _stageFollowers[1].controlled = Race.Instance.MainCameras[1].transform;
                _stageFollowers[1].carName = Race.SplitPlayerNames[1];
                _stageFollowers[1].transform.parent = stageFollower.transform.parent;
            }
        } 
        else
        {
            _stageFollowers = new FollowerBase[] { stageFollower };
        }
        if (StagesManager.instance)
            StagesManager.instance.StageStarted(this);
        // With setupCarFromEvent, a camera switch that already names a speed car is pointed at the
        // driver of the car that raised the last event.
        if (cameraSwitch != null && cameraSwitch.additionSpeedCarName != string.Empty && setupCarFromEvent)
		{
            if (StagesManager.instance.lastEventFrom != null)
            {
                cameraSwitch.additionSpeedCarName = StagesManager.instance.lastEventFrom.driverName;
            }
		}
        gameObject.SetActive(true);
        if (cameraSwitch)
        {
            cameraSwitch.Setup();
            // A positive switchTimeout delays the camera move by that many seconds; otherwise the
            // camera moves at once.
            if (switchTimeout > Mathf.Epsilon)
            {
                StartCoroutine(EnableCameraSwitch(switchTimeout));
            }
            else
            {
                cameraSwitch.Move();
            }
        }
        // Followers inherited from the previous stage replace the whole per-player array.
        if (stageFollower == null && getPreviousFollower)
        {
            stageFollower = StagesManager.instance.prevFollower;
            _stageFollowers = StagesManager.instance.prevFolowers;
        }
        
        // If the player's stats show no success, the fail follower replaces every per-player
        // follower.
        if (failFollower != null)
        {
            var stats = RaceStats.Instance;
            if (!stats.GetCarStats("player").success)
            {
                stageFollower = failFollower;
                for (int i = 0; i < _stageFollowers.Length; ++i)
                    _stageFollowers[i] = failFollower;
            }
        }
        if (stageFollower != null)
        {
            if (setupCarFromEvent)
            {
                if (StagesManager.instance.lastEventFrom != null)
                {
                    var fFollower = stageFollower as FixedCamera;
                    if (fFollower != null)
                        fFollower.carName = StagesManager.instance.lastEventFrom.driverName;
                }
            }
            for (int i = 0; i < _stageFollowers.Length; ++i)
            {
                _stageFollowers[i].enabled = true;
            }
        }

        // InitStage runs after the followers are set up and the object is active; stageActive is
        // raised only afterwards, so FixedUpdateImpl skips the stage until setup completes.
        InitStage();
        stageActive = true;
    }

    IEnumerator EnableCameraSwitch(float timeout)
    {
        yield return new WaitForSeconds(timeout);
        cameraSwitch.Move();
    }

    public FollowerBase FollowerAccessor
    {
        get { return stageFollower;  }
        set { stageFollower = value; }
    }

    public FollowerBase StageFollower(int id = 0)
    {
        return _stageFollowers[id];
    }
    /// <summary>
    /// Returns null for non-player cars; player cars index the per-player array by playerCarId.
    /// </summary>
    public FollowerBase StageFollower(CarDragRace car)
    {
        return car.isPlayerCar ? _stageFollowers[car.playerCarId] : null;
    }
    
    public Transform nodeGenerated
    {
        get
        {
            // Generated controllers are placed under a "_Generated" child, which is created on
            // first use.
            var gen = transform.FindChild("_Generated");
            if (!gen)
            {
                gen = new GameObject("_Generated").transform;
                gen.parent = transform;
            }
            return gen;
        }
    }

    public override void FixedUpdateImpl()
    {
        if (!stageActive)
            return;
        // A stage marked active but unknown to the manager is logged and shut down instead of
        // updated.
        if (StagesManager.instance && !StagesManager.instance.StageActive(this))
        {
            Debug.LogError("Invalid situation, stage not in active stages, but FixedUpdateImpl called");
            stageActive = false;
            gameObject.SetActive(false);
            return;
        }
        switch (UpdateStage())
        {
            case UpdateStageState.NextStage:
                moveNext();
                break;
            case UpdateStageState.GameOver:
                GameOver();
                break;
        }
    }

    protected void moveNext()
    {
        stageActive = false;
        // Followers are switched off unless the next stage reuses the same follower.
        if (stageFollower != null && (next == null || stageFollower != next.stageFollower))
        {
            for (int i = 0; i < _stageFollowers.Length; ++i)
            {
                _stageFollowers[i].enabled = false;
            }
        }
        // Controllers are deactivated before the next stage activates, so kept-alive ones are
        // already reparented when it starts.
        DeactivateStage();
        if (StagesManager.instance)
            StagesManager.instance.StageEnded(this);
        if (next != null)
            next.activate();
        gameObject.SetActive(false);
        var events = EventsProxy.holder.Resolve("player");
        // save and load pauses event cycle
        if (events)
            events.StartCoroutine(RepeatInput(events));
    }

    /// <summary>
    /// Waits one frame, then asks the player's events proxy to repeat its active input.
    /// </summary>
    System.Collections.IEnumerator RepeatInput(EventsProxy events)
    {
        yield return null;
        events.RepeatActive();
    }

    public virtual void OnEvent(StageEvent eventId, CarDragRace correspondingCar)
    { }

    public virtual void PredictFinish(bool playerAccident)
    { }

    /// <summary>
    /// Generators append controllers under the _Generated node. In split screen, each controller of
    /// the first player gets a clone for the second player, cached in SecondInstancies so later
    /// stages reuse it. Every controller is then activated.
    /// </summary>
    protected virtual void InitStage()
    {
        foreach (var gen in generators)
            gen.Generate(ref controllers, nodeGenerated);
        if (Settings.SplitScreen)
        {
            // The bound e is taken before the loop, so clones appended here are not visited again.
            for (int i = 0, e = controllers.Count; i < e; i++)
            {
                var ctrl = controllers[i];
                if (ctrl.carName == Race.SplitPlayerNames[0])
                {
                    CarController newCtrl;
                    if (!StagesManager.instance.SecondInstancies.TryGetValue(ctrl, out newCtrl))
                    {
                        newCtrl = Object.Instantiate(ctrl.gameObject).GetComponent<CarController>();
                        newCtrl.carName = Race.SplitPlayerNames[1];
                        newCtrl.transform.parent = ctrl.transform.parent;
                        StagesManager.instance.SecondInstancies[ctrl] = newCtrl;
                    }
                    controllers.Add(newCtrl);
                }
            }
        }
        foreach (var ctrl in controllers)
        {
            ctrl.SetActive(true);
        }
    }

    protected virtual void GenerateControllersForCar(CarDragRace car)
    {
        foreach (var gen in generators)
            gen.GenerateFor(car, ref controllers, nodeGenerated);
    }

    protected virtual UpdateStageState UpdateStage()
    {
        return UpdateStageState.Wait;
    }

    protected virtual void FinishAll(bool result)
    {
        controllers.ForEach(ctrl => ctrl.Finished(result, 0));
    }

    /// <summary>
    /// Kept-alive controllers move to the stage's parent, so deactivating the stage object leaves
    /// them active; generated ones are destroyed and the rest deactivated, and generated or
    /// destroyed entries are then removed from the list.
    /// </summary>
    protected virtual void DeactivateStage()
    {
        controllers.ForEach(ctrl => 
        {
            if (ctrl.KeepAlive())
                ctrl.transform.parent = transform.parent;
            else if (ctrl.IsGenerated)
                DestroyImmediate(ctrl.gameObject);
            else
                ctrl.SetActive(false);
        });
        controllers.RemoveAll(x => x == null || x.IsGenerated);
    }

    /// <summary>
    /// Marks all controllers failed, then walks next to the first stage with a RaceOver component;
    /// if one is found, moveNext activates it, otherwise this stage just deactivates.
    /// </summary>
    public virtual void GameOver()
    {
        var next = this.next;
        while (next != null && next.GetComponent<RaceOver>() == null)
            next = next.next;
        FinishAll(false);
        DeactivateStage();
        if (next)
        {
            this.next = next;
            moveNext();
        }
        else
            Deactivate();
    }

    public void Deactivate()
    {
        if (StagesManager.instance)
            StagesManager.instance.StageEnded(this);
        stageActive = false;
        gameObject.SetActive(false);
    }

    public List<CarController> Controllers()
    {
        return controllers;
    }

    /// <summary>
    /// Only player cars are handled. The previous follower is disabled, and the new one takes over
    /// the main camera when that camera is on top of the player's camera stack.
    /// </summary>
    public void SwitchFollower(CarDragRace car, FollowerBase newFollower, bool instantSwitch)
    {
        if (!car || !car.isPlayerCar) return;
        if (_stageFollowers[car.playerCarId] != null)
            _stageFollowers[car.playerCarId].enabled = false;

        var cam = CamerasStack.Top(car.playerCarId);
        if (cam == Race.Instance.MainCameras[car.playerCarId])
            newFollower.SubstituteCamera(cam);

        _stageFollowers[car.playerCarId] = newFollower;
        newFollower.enabled = true;
        var f = newFollower as FixedCamera;
        if(f)
        {
            f.instantSwitch = instantSwitch;
        }
    }

    protected override float Priority()
    {
        return 1f;
    }
}
