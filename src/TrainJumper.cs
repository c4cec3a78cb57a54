/*
 * Race-stage controller on top of the QTE input base. At race start it subscribes to the car's
 * TurboJump if present, sets up the QTE camera holder and listeners, and reports the stage start.
 * Each physics step it brakes with gapValue while gapTime runs down and releases the brake
 * otherwise. It also pushes the car upward along the jumpForce curve while jumpTimer is positive.
 */
using UnityEngine;

public class TrainJumper : QteInputController
{
  public float initialPause = 2f;
  public float switchAfter = 0.5f;
  public float speed = 0f;
  public float desiredSpeed = 0f;
  public float turboSpeed = 0f;
  public FixedCamera camera2setup;
  public SmoothSwitch switcher;

  public AnimationCurve jumpForce;
  public float jumpCoeff = 2000f;
  public float jumpDuration = 0.1f;
  float jumpTimer = 0f;

  public void SetTrainSpeedMPH(float speed)
  {
  }

  void OnTurboState(float state)
  {
  }

  public override void OnRaceStart()
  {
    var jump = car.GetController<TurboJump>();
    if (jump)
    {
      jump.Add(OnTurboState);
    }
    base.OnRaceStart();

    if (switcher == null)
    {
      switcher = gameObject.GetComponent<SmoothSwitch>();
    }

    if (qte != null)
    {
      qte.InitCamHolder(new QteManager.QteCamHolder(car.transform, car.transform));
      qte.SetCameraListeners(null, null, qte.RRCamera);
    }

    if (registerStats && stats != null)
    {
      stats.OnStageStart(car);
    }

    var data = car.GetComponent<CarUpgradeData>();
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
    return r.rearrange;
  }

  void FixedUpdate()
  {
    var dt = Time.fixedDeltaTime;

    if (isFinished)
    {
      return;
    }

    // While gapTime is above zero, throttle is cut and the brake holds gapValue; gapValue drops to
    // 0 on the step where the timer expires.
    if (gapTime > Mathf.Epsilon)
    {
      gapTime -= dt;
      if (gapTime <= Mathf.Epsilon)
      {
        gapValue = 0f;
      }
      car.carX.brake = gapValue;
      car.carX.accelerate = 0f;
    }
    else
    {
      car.carX.brake = 0f;
    }

    if (jumpTimer > 0f)
    {
      // jumpTimer falls by dt/jumpDuration per step, so a timer starting at 1 lasts jumpDuration
      // seconds while the curve is sampled from 0 to 1.
      car.rigidbody.AddForce(Vector3.up * jumpForce.Evaluate(1f - jumpTimer) * jumpCoeff);
      jumpTimer -= dt / jumpDuration;
    }
  }

  void OnRearrangeFinish()
  {
  }

}
