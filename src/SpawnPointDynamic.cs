/*
 * Moves a spawn point along a spline to stay distance ahead of the named car, once per frame or
 * only once when runOnce is set.
 */
using UnityEngine;

public class SpawnPointDynamic : SpawnPoint
{
  public CachedSpline spline;
  public string carName;
  // Дистанция за текущим треком
  public float distance;
  public bool runOnce;
  private CarDragRace car;
  private CachedSpline.SplinePosition splinePos = new CachedSpline.SplinePosition();
	
  private void Start()
  {
    car = CarDragRace.holder.Resolve(carName);
  }

  private void Update()
  {
    if (car == null || spline == null) { return; }
    spline.GetPointOnSpline(car.transform.position, ref splinePos);
    // distance is converted to spline units by dividing by the length; on a 200-unit spline, 50
    // becomes 0.25.
    float diff = 1f / spline.Length;
    transform.position = spline.GetPositionOnSpline(splinePos.globalPosition + distance * diff);
    if (runOnce) {
      // Dropping the car after the first placement leaves the point fixed from then on.
      car = null;
    }
  }
}
