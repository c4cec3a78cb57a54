/*
 * Moves the camera along one spline while aiming it at a point moving along a second spline. Both
 * start at random progress values and advance at their own speeds. Turning is limited to
 * angleSpeed degrees per second.
 */
using UnityEngine;

public class HelicopterStart : FollowerBase {
  public Spline poi;
  public Spline pos;

  public float angleSpeed = 100f;
  public float speedPoi;
  public float speedPos;
  public float fov = 35f;

  float poiProgress;
  float positionProgress;

  void Start () {
    if (controlled == null) {
      controlled = Camera.main.transform;
    }
    Camera.main.fieldOfView = fov;
    poiProgress = Random.Range(0f, 1f);
    positionProgress = Random.Range(0f, 1f);
    controlled.rotation = SetPosAndGetRotation();
  }

  Quaternion SetPosAndGetRotation () {
    controlled.position = pos.GetPositionOnSpline(positionProgress);
    return Quaternion.LookRotation((poi.GetPositionOnSpline(poiProgress) - controlled.position).normalized);
  }

  void Update () {
    // Progress past 1 resets to 0, and the overshoot is dropped.
    poiProgress += speedPoi * Time.deltaTime;
    positionProgress += speedPos * Time.deltaTime;
    if (poiProgress > 1f) {
      poiProgress = 0f;
    }
    if (positionProgress > 1f) {
      positionProgress = 0f;
    }
    
    var targetRotation = SetPosAndGetRotation();
    var a = Quaternion.Angle(targetRotation, controlled.rotation);
    // The rotation step is capped at angleSpeed·dt degrees. For example, 100 × 0.02 = 2°, so a 10°
    // gap gives a Slerp fraction of 0.2.
    if (angleSpeed * Time.deltaTime < a) {
      targetRotation = Quaternion.Slerp(controlled.rotation, targetRotation, angleSpeed * Time.deltaTime / a);
    }
    controlled.rotation = targetRotation;
  }
}
