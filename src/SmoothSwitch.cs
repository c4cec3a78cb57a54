/*
 * Moves a camera from a captured starting pose to whatever pose another component sets on it. It
 * waits in place until Move is called, then blends over switchDuration, then stops touching the
 * camera. The captured position can drift with a car's velocity so the start point keeps up with a
 * moving car.
 */
using UnityEngine;

public class SmoothSwitch : MonoBehaviour {
  public Camera controlled;
  public string additionSpeedCarName = string.Empty;
  public float switchDuration = 0f;
  enum State {
    Wait,
    Move,
    Last,
  }

  State state = State.Wait;
  Vector3 initialPosition;
  Vector3 initialSpeed = Vector3.zero;
  Quaternion initialRotation;


  float switchDurationMul;
  float initialFov;
  float timer;
  bool setuped;

  void Start () {
    Setup();
  }

  /// <summary>
  /// Only the first call does anything, so calling it before Start is harmless. The camera falls
  /// back to this object's Camera, then to the main camera.
  /// </summary>
  public void Setup () {
    if (setuped) {
      return;
    }
    setuped = true;
    if (controlled == null) {
      controlled = gameObject.GetComponent<Camera>();
    }
    if (controlled == null) {
      controlled = Camera.main;
    }

    state = State.Wait;

    initialPosition = controlled.transform.position;
    initialRotation = controlled.transform.rotation;
    initialFov = controlled.fieldOfView;
    // The inverse duration turns the timer into a 0–1 blend weight. It falls back to 1 when the
    // duration is near zero.
    switchDurationMul = switchDuration > Mathf.Epsilon ? 1f / switchDuration : 1f;
    timer = 0f;
    if (additionSpeedCarName.Length > 0) {
      // The car's velocity at setup is used as a constant drift for the captured position.
      initialSpeed = CarDragRace.holder.Resolve(additionSpeedCarName).rigidbody.velocity;
    } else {
      initialSpeed = Vector3.zero;
    }
  }

  public void Move () {
    state = State.Move;
  }

  void Update () {
    // The drift applies in every state, including while waiting.
    initialPosition += initialSpeed * Time.deltaTime;
    switch (state) {
      case State.Wait: {
        // While waiting, the camera is held at the drifting snapshot, overriding any pose set
        // elsewhere.
        controlled.transform.position = initialPosition;
        controlled.transform.rotation = initialRotation;
        controlled.fieldOfView = initialFov;
        break;
      }
      case State.Move: {
        timer += Time.deltaTime;
        if (timer > switchDuration) {
          state = State.Last;
        } else {
          // The blend goes from the snapshot toward the pose already on the camera this frame.
          // With a 2 s duration and 0.5 s elapsed, the camera is 25% of the way there.
          controlled.transform.position = Vector3.Lerp(initialPosition, controlled.transform.position, timer * switchDurationMul);
          controlled.transform.rotation = Quaternion.Lerp(initialRotation, controlled.transform.rotation, timer * switchDurationMul);
          controlled.fieldOfView = Mathf.Lerp(initialFov, controlled.fieldOfView, timer * switchDurationMul);
        }
        break;
      }
      case State.Last: {
        break;
      }
    }
  }
}
