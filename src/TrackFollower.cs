/*
 * Keeps the camera on the spline of the track the car is on, a speed-dependent distance behind it
 * and raised by a speed curve. It always looks at the car's front point. When the car changes
 * track, the camera blends from the old track's position to the new one over rearrangeDuration.
 */
using UnityEngine;

public class TrackFollower : FollowerBase {
  TrackControl track;

  public AnimationCurve distace;
  public AnimationCurve height;
  public Vector3 offset = Vector3.zero;

  public float rearrangeDuration = 0.5f;

  float rearrangeTime;

  int currTrack;
  int prevTrack;

  void Start () {
    track = TrackControl.Instance;

    car = CarDragRace.holder.Resolve(carName);
    rearrangeTime = 0f;
  }

  /// <summary>
  /// Dividing the curve distance by the spline length turns it into spline progress. It is stepped
  /// back from the car's obstacle position along the track direction.
  /// </summary>
  Vector3 DesiredPos (int trackN) {
    var distOffset = distace.Evaluate(car.carX.speedKMH) / track.Track(trackN).Length;
    return track.Track(trackN).GetPositionOnSpline(car.obstacle.Position() - distOffset * track.DirectionMultiplyer(TrackDirection.FORWARD))
      + Vector3.up * height.Evaluate(car.carX.speedKMH);
  }

  void Update () {
    // A track change starts the blend from the previous track's desired position.
    if (currTrack != car.obstacle.TrackId()) {
      prevTrack = currTrack;
      currTrack = car.obstacle.TrackId();
      rearrangeTime = rearrangeDuration;
    }

    var curPos = DesiredPos(currTrack);
    var curOffset = offset * track.DirectionMultiplyer(TrackDirection.FORWARD);
    // The camera is raised by however far the car's front point is above the spline position, so
    // it never sits below the car.
    curOffset.y = offset.y + Mathf.Max(car.frontPoint.position.y - curPos.y, 0f);
    if (rearrangeTime > Mathf.Epsilon) {
      // The weight falls from 1 to 0, so the blend starts at the old track's position and ends on
      // the current one.
      controlled.position = Vector3.Lerp(curPos, DesiredPos(prevTrack), rearrangeTime / rearrangeDuration) + curOffset;
      rearrangeTime -= Time.deltaTime;
    } else {
      controlled.position = curPos + curOffset;
      prevTrack = currTrack;
    }

    var target = car.frontPoint.position;
    controlled.LookAt(target);
  }

  /// <summary>
  /// During a blend, the editor shows the old target in green, the new target in red and the camera
  /// in blue.
  /// </summary>
  void OnDrawGizmos () {
    if (rearrangeTime > Mathf.Epsilon) {
      Gizmos.color = Color.green;
      Gizmos.DrawSphere(DesiredPos(prevTrack), 1f);
      Gizmos.color = Color.red;
      Gizmos.DrawSphere(DesiredPos(currTrack), 1f);
      Gizmos.color = Color.blue;
      Gizmos.DrawSphere(controlled.position, 1f);
    }
  }
}
