/*
 * Places the camera behind and above a point of interest in the car's frame and looks at it. After
 * a switch it blends from the previous camera pose. When the first blend ends, it sends
 * StartFlyOverEnd to the stages manager once.
 */
using UnityEngine;

public class SimpleFollower : FollowerBase {
  public Transform poi;
  public float switchTime = 0f;
  public float distance = 0f;
  public float upDist = 0f;
  public float rightDist = 0f;

  public static float distOffsetSplit = 2f;
  public static float heigtOffsetSplit = 1f;
  /// <summary>
  /// Split screen adds a fixed extra height and distance.
  /// </summary>
  public float Up { get { return upDist + (Settings.SplitScreen ? heigtOffsetSplit : 0f); } }
  public float Dist { get { return distance + (Settings.SplitScreen ? distOffsetSplit : 0f); } }

  public bool IsSwitching () {
    return switching > 0.0001f;
  }

  bool messageSend = false;

  public TrackControl track;
  float switching;
  Quaternion prevQ;
  Vector3 prevP;
  float direction = 1f;

  void Start () {
    track = TrackControl.Instance;
    car = CarDragRace.holder.Resolve(carName);

    if (controlled == null) {
      controlled = Camera.main.transform;
    }

    // Multiplies rightDist so the side offset matches the track direction.
    direction = track.DirectionMultiplyer(TrackDirection.FORWARD);

    switching = 0f;
    // The car transform is used when no poi is assigned and the car exists.
    switchTo((!poi) && car? car.transform : poi);
  }

  /// <summary>
  /// Records the current camera pose; Update blends away from it over switchTime seconds.
  /// </summary>
  public void switchTo (Transform newPoi) {
    switching = switchTime;
    prevQ = controlled.rotation;
    prevP = controlled.position;
    poi = newPoi;
  }

  void Update () {
    // A zero step while loading keeps the blend from advancing during the loading screen.
    var dt = LoadingScreen.loadingInProgress ? 0f : Time.deltaTime;
    var dir = car.transform.forward;
    controlled.position = poi.position
        - dir * Dist
        + car.transform.up * Up
        + car.transform.right * rightDist * direction;
    controlled.LookAt(poi.position);

    // The weight switching / switchTime falls from 1 to 0, so the camera starts at the old pose
    // and ends on the computed one. With switchTime 0 the clamp keeps switching at 0, so the
    // division is never reached.
    switching = Mathf.Clamp(switching - dt, 0f, switchTime);
    if (switching > 0.0001f) {
      var curQ = controlled.rotation;
      var curP = controlled.position;
      controlled.rotation = Quaternion.Lerp(curQ, prevQ, switching / switchTime);
      controlled.position = Vector3.Lerp(curP, prevP, switching / switchTime);
    } else if (!messageSend) {
      messageSend = true;
      StagesManager.ProcessEvent(StageBase.StageEvent.StartFlyOverEnd, null);
    }
  }
}
