/*
 * Base for per-car controllers. SetActive(true) resolves the car, events proxy, stats and track by
 * carName and registers the controller with the car. Outside test races, SetActive(true) also
 * starts an engine-restart loop for race-controlling controllers. OnWarmUp, OnRaceStart and
 * Finished apply the matching CarXsetupData presets to carX; OnRaceStart and Finished do so only
 * when raceCtrl is set, and they report to RaceStats when registerStats is on. CheckRearrange
 * watches configured route changes between the previous and current track positions and, when one
 * is reached, hands the car to a RearrangeController and moves it to the new track.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarController : PhysicsHandler
{
  protected CarDragRace car;
  public string carName = string.Empty;
  public RaceStats stats;
  protected TrackControl track;
  public EventsProxy proxy;

  public bool raceCtrl = false;
  public bool keepAlive = false;
  public bool registerStats = true;
  /// <summary>
  /// Arguments are setupCarX, changeGear, gear, accelerate, brake, clutch: race start sets gear 1
  /// and full throttle, warm-up sets gear 1 with full brake and clutch, and finish leaves the gear
  /// alone and applies full brake.
  /// </summary>
  public CarXsetupData carXonRaceStart = new CarXsetupData(true, true, 1, 1f, 0f, 0f);
  public CarXsetupData carXonWarmUp = new CarXsetupData(true, true, 1, 0f, 1f, 1f);
  public CarXsetupData carXonFinish = new CarXsetupData(true, false, 0, 0f, 1f, 0f);
  protected bool startEngine = true;

  [System.Serializable]
  public class CarXsetupData
  {
    public bool setupCarX = true;
    public bool changeGear = true;
    public int gear = 1;
    public float accelerate = 1f;
    public float brake = 0f;
    public float clutch = 0f;

    public CarXsetupData() {}
    public CarXsetupData(bool _setupCarX, bool _changeGear, int _gear, float _accelerate, float _brake, float _clutch)
    {
      setupCarX = _setupCarX;
      changeGear = _changeGear;
      gear = _gear;
      accelerate = _accelerate;
      brake = _brake;
      clutch = _clutch;
    }

    /// <summary>
    /// Does nothing when setupCarX is false; gear is written only when changeGear is true, while
    /// accelerate, brake and clutch are written together.
    /// </summary>
    public void Setup(CarDragRace car)
    {
      if (setupCarX)
      {
        if (changeGear)
        {
          car.carX.gear = gear;
        }
        car.carX.accelerate = accelerate;
        car.carX.brake = brake;
        car.carX.clutch = clutch;
      }
    }
  }

  protected void ResolveDependencies()
  {
    // Called from SetActive(true); until then car and track stay null, so methods that touch car
    // need activation first.
    car = CarDragRace.holder.Resolve(carName);
    proxy = EventsProxy.holder.Resolve(carName);
    stats = RaceStats.Instance;
    track = TrackControl.Instance;
  }

  public CarDragRace Car
  {
    get { return car; }
  }

  public virtual void Reset()
  {
    gameObject.SetActive(false);
    OnDisable();
    car = null;
  }

  bool _isGenerated = false;

  public bool IsGenerated { set { _isGenerated = value; } get { return _isGenerated; } }

  public virtual void Finished(bool success = true, float timeDelta = 0f)
  {
    // The isFinished guard turns repeated calls into no-ops, so the finish preset and
    // OnStageComplete run once until OnRaceStart, OnWarmUp or SetActive(true) clears the flag.
    if (!isFinished)
    {
      RaceFinished();
      isFinished = true;
      if (RaceCtrl())
      {
        carXonFinish.Setup(car);
        if (registerStats && stats != null)
        {
          stats.OnStageComplete(car, success, timeDelta);
        }
      }
    }
  }

  protected bool isFinished = false;
  protected bool raceFinished = false;

  bool _activated = false;

  public void RaceFinished()
  {
    raceFinished = true;
  }

  public bool RaceCtrl()
  {
    return raceCtrl;
  }

  public bool KeepAlive()
  {
    return keepAlive;
  }

  public bool IsFinished()
  {
    return isFinished;
  }

  public bool isActive
  {
    // False when the GameObject is gone or inactive, or when SetActive(true) has not been called
    // since the last deactivation.
    get { return gameObject && gameObject.activeSelf && _activated; }
  }

  /// <summary>
  /// The default never reports a finish; subclasses override it to end the stage and set succedded.
  /// </summary>
  public virtual bool CheckFinished(TrackControl track, out bool succedded)
  {
    succedded = true;
    return false;
  }

  public virtual void PredictFinish(TrackControl track, bool playerCrashed)
  {
  }


  public bool SameCar(CarController reference)
  {
    return car == reference.car;
  }

  public bool SameCar(CarDragRace rcar)
  {
    return car == rcar;
  }

  bool controllerAdded = false;

  public virtual void OnRaceStart()
  {
    if (RaceCtrl())
    {
      carXonRaceStart.Setup(car);
      // Clearing the rigidbody constraints releases the car for physics at the start; the finish
      // flags below are reset whether or not raceCtrl is set.
      car.rigidbody.constraints = RigidbodyConstraints.None;
      car.onStart = false;
      if (registerStats && stats != null)
      {
        stats.OnStageStart(car);
      }
    }
    isFinished = false;
    raceFinished = false;
  }

  public virtual void OnWarmUp()
  {
    carXonWarmUp.Setup(car);
    car.onStart = true;
    isFinished = false;
    raceFinished = false;

    // The starter is held for half a second, and only when the engine is off and startEngine
    // allows it.
    if (!car.carX.isEngineWorks && startEngine)
    {
      StartCoroutine(StarterOn());
    }
  }

  IEnumerator StarterOn ()
  {
    car.carX.starter = 1f;
    yield return new WaitForSeconds(0.5f);
    car.carX.starter = 0f;
  }

  IEnumerator EngineCheck()
  {
    // Polls every 0.1 s until finished, pulsing the starter for 0.2 s whenever the engine has
    // stopped.
    while (!isFinished)
    {
      if (!car.carX.isEngineWorks)
      {
        car.carX.starter = 1f;
        yield return new WaitForSeconds(0.2f);
        car.carX.starter = 0f;
      }
      yield return new WaitForSeconds(0.1f);
    }
  }

  public override void FixedUpdateImpl()
  {
  }

  public virtual void SetActive(bool state)
  {
    // Returns early when the requested state matches isActive, which needs both an active
    // GameObject and the _activated flag.
    if (state == isActive)
    {
      return;
    }

    if (state)
    {
      _activated = true;
      isFinished = false;
      ResolveDependencies();
      // controllerAdded pairs car.Add with car.Remove, so this controller is added to the car at
      // most once.
      if (!controllerAdded)
      {
        controllerAdded = true;
        car.Add(this);
      }
    }
    else
    {
      _activated = false;
      if (controllerAdded)
      {
        controllerAdded = false;
        car.Remove(this);
      }
    }

    gameObject.SetActive(state);

    if (!Race.IsTestRace())
    {
      if (state)
      {
        if (raceCtrl)
        {
          StartCoroutine(EngineCheck());
        }
      }
      else
      {
        if (raceCtrl)
        {
          StopCoroutine(EngineCheck());
        }
      }
    }
  }

  internal virtual float PerformRearrange(int newTrack, TrackControl track)
  {
    float magnitude;
    Vector3 projection, torque;
    // Projects the car's position onto the new track, moves the car's track id there and returns
    // the projected world position, which the caller stores as the new prevPos.
    var pos = track.GetTrackInfo(car.transform.position, newTrack, out magnitude, out projection, out torque);
    car.SetTrackId(newTrack, pos, magnitude);

    return pos.globalPosition;
  }

  RouteChange RC2RC(RouteChange rc)
  {
    return rc;
  }

  bool RC2Bool(RouteChange rc)
  {
    return true;
  }

  /// <summary>
  /// Non-generic form: list entries are the route changes themselves, and every entry counts as
  /// enabled.
  /// </summary>
  internal bool CheckRearrange(ref List<RouteChange> rearranges, ref float prevPos, float currPos, TrackControl track)
  {
    return CheckRearrange<RouteChange>(ref rearranges, RC2RC, RC2Bool, ref prevPos, currPos, track);
  }

  public static float TimeScale<T>(T t)
  {
    return 1f;
  }

  internal bool CheckRearrange<T>(ref List<T> rearranges, System.Func<T, RouteChange> getter, System.Func<T, bool> stateGet, ref float prevPos, float currPos, TrackControl track,
      System.Func<T, float> timeScale = null, System.Func<T, RearrangeController.CameraHolder> camera = null, System.Action onFinish = null)
  {
    // At most one rearrange fires per call; entries whose stateGet is false are skipped but kept.
    foreach (var i in rearranges.ToArray())
    {
      var r = getter(i);

      if (!stateGet(i))
      {
        continue;
      }
      else if (r == null)
      {
        Debug.LogError("Null rearrange, please check rearranges setup.");
        // Entries are removed inside the foreach, which runs over a copy of the list.
        rearranges.Remove(i);
        continue;
      }

      // JustReached tests the span from prevPos to currPos on the car's desired track; a non-null
      // path names the track to switch to.
      var path = r.JustReached(prevPos, currPos, track.Track(car.desiredTrack.trackId));
      if (path != null)
      {
        var trackId = track.FindTrack(path);
        // A path that matches no track is logged and skipped but stays in the list, so it is
        // tested again on later calls.
        if (trackId == -1)
        {
          Debug.LogError("Unable switch to non track");
          continue;
        }
        var controller = car.GetOrCreate<RearrangeController>();

        System.Action finish = onFinish;
        // Missing timeScale or camera selectors fall back to 1 and null.
        controller.Activate(car, r, timeScale != null ? timeScale(i) : 1f, camera != null ? camera(i) : null, onFinish: finish);

        rearranges.Remove(i);
        prevPos = PerformRearrange(trackId, track);

        return true;
      }
    }
    // With no rearrange reached, prevPos advances to currPos, so the next call checks only the new
    // span.
    prevPos = currPos;

    return false;
  }
}
