/*
 * Blends an external speed into a caller's original speed. _speed moves toward the desired value
 * at most acceleration per second, while coeff fades in over switchTime after StartController and
 * fades out after StopController. Only the owner from the latest StartController can set the speed
 * or stop it.
 */
using UnityEngine;

public class SpeedControl : MonoBehaviour {
  public float acceleration = 15f;
  public float switchTime;
  private float _speed;
  private float _speedDesired;
  private object _owner;
  private bool enalbedPlanned;
  private enum State
  {
    Off,
    SwitchOn,
    On,
    SwitchOff,
  }
  private State state;
  private float switching;
  private float coeff;

	public float UpdateSpeed(float originalSpeed) {
    // coeff 0 returns the original speed, coeff 1 the controlled one.
    return Mathf.Lerp(originalSpeed, speed, coeff);
  }

  public float GetSplineSpeed(float originalSpeed, CachedSpline spline, TrackDirection dir) {
    // Gives speed per unit of spline length, negated for reverse travel.
    float ret = UpdateSpeed(originalSpeed) / spline.Length;
    if (dir == TrackDirection.REVERSE) {
      ret *= -1f;
    }
    return ret;
  }

  public void StartController(object owner) {
    if (state != State.SwitchOn && state != State.On) {
      state = State.Off;
      enalbedPlanned = true;
      // Resumes the fade from the current blend: with coeff 0.4 and switchTime 2, switching starts
      // at 0.8. The next Update then moves Off to SwitchOn.
      switching = coeff * switchTime;
    }
    _owner = owner;
  }

  public void StopController(object owner) {
    if (owner == _owner) {
      // Caps switching so the fade-out never starts above coeff 1.
      switching = Mathf.Min(switching, switchTime);
      state = State.SwitchOff;
    }
  }

  public float speed { get { return _speed; } }

  public void SetSpeed(float value, object owner) {
    if (owner == _owner) {
      _speedDesired = value;
    }
  }

  public void SetVelocityWithoutAcc(float value) {
    // Sets current and target speed together, skipping the acceleration limit.
    _speed = _speedDesired = value;
  }

  void Update() {
    float dt = Time.deltaTime;
    // Maximum change this frame; acceleration 15 at dt 0.02 allows 0.3.
    float cost = dt * acceleration;
    float dif = _speedDesired - _speed;
    if (dif > 0f) {
      dif = Mathf.Min(cost, dif);
    }
    else {
      dif = Mathf.Max(-cost, dif);
    }
    _speed += dif;

    switch (state) {
      case State.Off:
        if (enalbedPlanned) {
          state = State.SwitchOn;
          enalbedPlanned = false;
        }
        else {
          coeff = switching = 0;
        }
        break;
      case State.SwitchOn:
        switching += dt;
        if (switching > switchTime) {
          coeff = 1f;
          state = State.On;
        }
        else {
          coeff = switching / switchTime;
        }
        break;
      case State.On:
        break;
      case State.SwitchOff:
        switching -= dt;
        if (switching < 0) {
          coeff = 0f;
          state = State.Off;
        }
        else {
          coeff = switching / switchTime;
        }
        break;
    }
  }
}
