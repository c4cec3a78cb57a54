/*
 * Lets mouse drags with modifier keys drive a FixedCamera's angle, height and distance. It does
 * this through three value objects handed to the camera in Start. OnGUI turns mouse movement into
 * changes of those values.
 */
using UnityEngine;

public class ManualCameraAnimator : MonoBehaviour {
  public FixedCamera toAnimate;
  public float angSpeed = 360;
  public float vertSpeed = 10;
  public float distSpeed = 10;

  /// <summary>
  /// Returns the stored value whatever the deltaTime, so the camera gets exactly what the mouse
  /// set.
  /// </summary>
  class ManualValue : FixedCamera.ChangableValue {
    public float value;
    public bool isActive = true;

    public override float Get (float deltaTime) {
      return value;
    }

    public override bool IsActive () {
      return isActive;
    }
  }

  ManualValue angle = new ManualValue();
  ManualValue vert = new ManualValue();
  ManualValue dist = new ManualValue();

  Vector2 pos = new Vector2(0f, 0f);

  void Start () {
    if (toAnimate == null) {
      toAnimate = FixedCamera.holder.Resolve("player");
    }

    if (toAnimate) {
      toAnimate.SetDO(dist);
      toAnimate.SetHO(vert);
      toAnimate.SetAO(angle);
    }
  }

  bool shift;
  bool ctrl;
  bool alt;
  void OnGUI () {
    // The delta is normalised by the screen size. At angSpeed 360, a shift-drag across half the
    // screen width adds 180°.
    var dif = Event.current.mousePosition - pos;
    dif.x /= Screen.width;
    dif.y /= Screen.height;

    // A modifier must be held on both this event and the previous one, so the first event after a
    // press only records the position.
    if (Event.current.shift && shift) {
      angle.value += dif.x * angSpeed;
    }
    if (Event.current.control && ctrl) {
      vert.value += dif.y * vertSpeed;
    }
    if (Event.current.alt && alt) {
      dist.value += dif.y * distSpeed;
    }
    pos = Event.current.mousePosition;
    ctrl = Event.current.control;
    shift = Event.current.shift;
    alt = Event.current.alt;
  }
}
