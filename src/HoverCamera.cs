/*
 * Plays an animation and applies its node's local offset and rotation to the camera's starting
 * pose each frame.
 */
using UnityEngine;

public class HoverCamera : FollowerBase {
  public Transform animatedNode;
  public Animation anim;
  Vector3 initialPos;
  Quaternion initialRotation;

	void Start () {
    if (!controlled) {
      controlled = Camera.main.transform;
    }
    initialRotation = controlled.rotation;
    initialPos = controlled.position;
    if (anim) {
      anim.Play();
    }
  }

  void Update () {
    // The offsets are applied relative to the pose captured in Start, not added up from frame to
    // frame.
    controlled.position = initialPos + animatedNode.localPosition;
    controlled.rotation = initialRotation * animatedNode.localRotation;
  }
}
