/*
 * Keeps the car at desiredDistance from a reference car or traffic agent by adjusting carX
 * throttle and brake each physics step. Positions and velocities are projected onto the sum of
 * both forward vectors, giving a signed gap and a signed speed difference. A combined coefficient
 * from these decides whether to blend toward full throttle or full brake. Without a target, or
 * once finished, no alignment is done.
 */
using UnityEngine;
using dependency;

public class SpeedAlignerToCar : GearSwitch
{
  public string alignToCar = string.Empty;
  public string alignToTrafficTarget = string.Empty;
  public float desiredDistance = 10f;
  public CachedSpline desiredTrack;

  GameObject target;
  TrafficAgent trafficAgent;
  TrackControl trackControl;

  Vector3 targetVelocity
  {
    get
    {
      // A traffic agent's own velocity takes precedence over a rigidbody; with neither, the target
      // is treated as stationary.
      if (trafficAgent != null)
      {
        return trafficAgent.velocity;
      }
      if (target)
      {
        return target.GetComponent<Rigidbody>().velocity;
      }

      return Vector3.zero;
    }
  }

  public override void SetActive(bool state)
  {
    base.SetActive(state);
    if (state)
    {
      // alignToCar takes precedence when both names are set.
      if (alignToCar != string.Empty)
      {
        var rcar = CarDragRace.holder.Resolve(alignToCar);
        target = rcar.gameObject;
      }
      else if (alignToTrafficTarget != string.Empty)
      {
        this.ResolveObject<TrafficAgent>(out trafficAgent, alignToTrafficTarget, false);
        target = trafficAgent.gameObject;
      }

      this.trackControl = TrackControl.Instance;
      if (desiredTrack)
      {
        car.SetTrackId(trackControl.FindTrack(desiredTrack));
      }
    }
    else
    {
      target = null;
      trafficAgent = null;
    }
  }

  float Sign(Vector3 a, Vector3 b)
  {
    // Angles over 90° mean opposite directions and give -1; perpendicular counts as +1.
    if (Vector3.Angle(a, b) > 90f)
    {
      return -1f;
    }
    return 1f;
  }

  /// <summary>
  /// Signed offset along the two cars' summed heading plus desiredDistance; 15 m behind with
  /// desiredDistance 10 gives -5.
  /// </summary>
  float GetDistance(Vector3 car1pos, Vector3 car1dir, Vector3 car2pos, Vector3 car2dir)
  {
    Vector3 dir = car1dir + car2dir;
    Vector3 delta = Vector3.Project(car1pos - car2pos, dir);

    return Sign(dir, delta) * delta.magnitude + desiredDistance;
  }

  public override void FixedUpdateImpl()
  {
    base.FixedUpdateImpl();

    if (!target)
    {
      return;
    }

    if (isFinished)
    {
      return;
    }

    var direction = car.transform.forward + target.transform.forward;
    var distance = GetDistance(car.transform.position, car.transform.forward
                      , target.transform.position, target.transform.forward);

    Vector3 project = Vector3.Project(car.rigidbody.velocity, direction);
    var speed = Sign(project, direction) * project.magnitude;
    Vector3 targetProject = Vector3.Project(targetVelocity, direction);
    var targetSpeed = Sign(targetProject, direction) * targetProject.magnitude;

    var deltaSpeed = speed - targetSpeed;

    // Adds the sign-kept squared speed difference to the gap: a gap of -5 with the car 3 m/s
    // faster gives 9 - 5 = 4 > 0, so it brakes; at equal speed it gives -5, so it accelerates.
    float coeff = Mathf.Sign(deltaSpeed) * Mathf.Pow(deltaSpeed, 2f) + distance;
    // The blend rate scales with |coeff/distance|; in the example above, 4/5 = 0.8.
    float accelCoeff = Mathf.Abs(coeff / distance);
    float targetAcceleration = coeff > 0f ? 0f : 1f;

    // Each pedal moves toward its target by deltaTime·accelCoeff of the remaining difference and
    // is clamped to 0..1.
    car.carX.accelerate = Mathf.Clamp01(car.carX.accelerate + Time.deltaTime * accelCoeff * (targetAcceleration - car.carX.accelerate));

    float targetBrake = coeff > 0 ? 1f : 0f;
    car.carX.brake = Mathf.Clamp01(car.carX.brake + Time.deltaTime * accelCoeff * (targetBrake - car.carX.brake));
  }
}
