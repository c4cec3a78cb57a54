/*
 * A chase camera that can frame two cars at once. With no second car name it simply targets the
 * player car. With one, OnEnable creates a child pivot, and Update moves it between the two cars
 * each frame before the base camera update runs, so the base camera aims at the fresh pivot. Each
 * camera parameter override adds a correction on top of the base result. Some corrections come
 * from curves driven by the distance between the cars, and the rest are fixed values from
 * camByDistanceBetweenCars.
 */
using UnityEngine;

public class FixedCameraTwoCars : FixedCamera {
  public string secondCarName = string.Empty;
  public AnimationCurve poiOffsetToPlayerBySpeed = new AnimationCurve();
  public AnimationCurve poiOffsetToPlayerByHeightDiff = new AnimationCurve();
  public AnimationCurve heightByHeightDiff = new AnimationCurve();
  public CameraSettings camByDistanceBetweenCars = new CameraSettings();

  CarDragRace secondCar;

  Transform twoCarsTransform;

  /// <summary>
  /// Returns 0 when there is no second car, so every distance curve is then evaluated at 0.
  /// Otherwise it is the square root of Distance2XZ between the two car positions.
  /// </summary>
  float distanceBetweenCars {
    get {
      if (!secondCar) {
        return 0f;
      }
      return Mathf.Sqrt(car.transform.position.Distance2XZ(secondCar.transform.position));
    }
  }

  /// <summary>
  /// Each override from here to fovBySpeed adds the matching camByDistanceBetweenCars curve,
  /// evaluated at the distance between the cars, to the base speed-driven value.
  /// </summary>
  protected override float distanceBySpeed (CameraSettings s, float speed) {
    return base.distanceBySpeed(s, speed) + camByDistanceBetweenCars.distanceBySpeed.Evaluate(distanceBetweenCars);
  }
  protected override float heightBySpeed (CameraSettings s, float speed) {
    return base.heightBySpeed(s, speed) + camByDistanceBetweenCars.heightBySpeed.Evaluate(distanceBetweenCars);
  }
  protected override float horizontalAngleBySpeed (CameraSettings s, float speed) {
    return base.horizontalAngleBySpeed(s, speed) + camByDistanceBetweenCars.horizontalAngleBySpeed.Evaluate(distanceBetweenCars);
  }
  protected override float poiYOffsetBySpeed (CameraSettings s, float speed) {
    return base.poiYOffsetBySpeed(s, speed) + camByDistanceBetweenCars.poiYOffsetBySpeed.Evaluate(distanceBetweenCars);
  }
  protected override float fovBySpeed (CameraSettings s, float speed) {
    return base.fovBySpeed(s, speed) + camByDistanceBetweenCars.fovBySpeed.Evaluate(distanceBetweenCars);
  }
  protected override float shakeFactorBySpeed (CameraSettings s, float speed) {
    return base.shakeFactorBySpeed(s, speed) + camByDistanceBetweenCars.shakeFactorBySpeed.Evaluate(distanceBetweenCars);
  }
  /// <summary>
  /// The shake and nitro overrides add fixed offsets from camByDistanceBetweenCars rather than
  /// distance curves.
  /// </summary>
  protected override float shakeAngleHorzSpeedBySpeed (CameraSettings s, float speed) {
    return base.shakeAngleHorzSpeedBySpeed(s, speed) + camByDistanceBetweenCars.shakeAngleHorzSpeed;
  }
  protected override float shakeAngleVertSpeedBySpeed (CameraSettings s, float speed) {
    return base.shakeAngleVertSpeedBySpeed(s, speed) + camByDistanceBetweenCars.shakeAngleVertSpeed;
  }
  protected override float shakeAngleHorzMaxBySpeed (CameraSettings s, float speed) {
    return base.shakeAngleHorzMaxBySpeed(s, speed) + camByDistanceBetweenCars.shakeAngleHorzMax;
  }
  protected override float shakeAngleVertMaxBySpeed (CameraSettings s, float speed) {
    return base.shakeAngleVertMaxBySpeed(s, speed) + camByDistanceBetweenCars.shakeAngleVertMax;
  }
  protected override float shakeLengthBySpeed (CameraSettings s, float speed) {
    return base.shakeLengthBySpeed(s, speed) + camByDistanceBetweenCars.shakeLength;
  }
  protected override float speedOffsetForNitroBySpeed (CameraSettings s, float speed) {
    return base.speedOffsetForNitroBySpeed(s, speed) + camByDistanceBetweenCars.speedOffsetForNitro;
  }

  /// <summary>
  /// car is used directly after base.OnEnable, so it must already be resolved by then. The pivot
  /// created here is the transform that Update keeps moving.
  /// </summary>
  protected override void OnEnable () {
    base.OnEnable();
    if (secondCarName == string.Empty) {
      poi = car.transform;
    } else {
      secondCar = CarDragRace.holder.Resolve(secondCarName);
      twoCarsTransform = gameObject.CreateChild("twoCarPoi").transform;
      poi = twoCarsTransform;
    }
  }

  protected override void Update () {
    if (secondCar != null && twoCarsTransform != null) {
      var p1 = car.transform.position;
      var p2 = secondCar.transform.position;
      // The offset is subtracted from 0.5 as the Lerp weight. At 0 the pivot sits at the midpoint,
      // at 0.5 it sits on the player car, and at -0.5 it sits on the second car. p1.y - p2.y is
      // positive when the player car is higher.
      var interpolation = poiOffsetToPlayerBySpeed.Evaluate(car.carX.speedMPH) + poiOffsetToPlayerByHeightDiff.Evaluate(p1.y - p2.y);
      var poi = Vector3.Lerp(p1, p2, 0.5f - interpolation);
      poi.y += heightByHeightDiff.Evaluate(p1.y - p2.y);
      // The two forward vectors are summed and flattened so the pivot faces the cars' shared
      // heading with no pitch.
      var newForward = car.transform.forward + secondCar.transform.forward;
      newForward.y = 0f;
      twoCarsTransform.forward = newForward;
      twoCarsTransform.position = poi;
    }
    // Runs after the pivot has been placed so the base camera uses this frame's pivot.
    base.Update();
  }
}
