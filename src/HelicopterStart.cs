using UnityEngine;

public class HelicopterStart : FollowerBase {
  public Spline poi;
  public Spline pos;

  public float angleSpeed = 100f;
  public float speedPoi;
  public float speedPos;
  public float fov = 35f;

  float poip;
  float posp;

  void Start () {
    if (controlled == null) {
      controlled = Camera.main.transform;
    }
    Camera.main.fieldOfView = fov;
    // Random start points make each flyover different.
    poip = Random.Range(0f, 1f);
    posp = Random.Range(0f, 1f);
    controlled.rotation = SetPosAndGetRotation();
  }

  Quaternion SetPosAndGetRotation () {
    controlled.position = pos.GetPositionOnSpline(posp);
    return Quaternion.LookRotation((poi.GetPositionOnSpline(poip) - controlled.position).normalized);
  }

  void Update () {
    poip += speedPoi * Time.deltaTime;
    posp += speedPos * Time.deltaTime;
    // Spline parameters wrap to 0 past 1, so the path loops.
    if (poip > 1f) {
      poip = 0f;
    }
    if (posp > 1f) {
      posp = 0f;
    }
    
    var qtrn = SetPosAndGetRotation();
    var a = Quaternion.Angle(qtrn, controlled.rotation);
    // Rotation is capped at angleSpeed degrees per second; Slerp by step/angle turns exactly that
    // amount.
    if (angleSpeed * Time.deltaTime < a) {
      qtrn = Quaternion.Slerp(controlled.rotation, qtrn, angleSpeed * Time.deltaTime / a);
    }
    controlled.rotation = qtrn;
  }
}
