/*
 * Trigger that acts only when a car with a TrainJumper controller enters. ENTER passes trainSpeed
 * to SetTrainSpeedMPH, and END passes zero. Other colliders are ignored.
 */
using UnityEngine;

public class TrainSwitcher : MonoBehaviour
{
  public enum Type { ENTER, END }

  public Type type;
  public float trainSpeed;

  void OnTriggerEnter(Collider trigger)
  {
    var car = trigger.gameObject.GetComponent<CarDragRace>();
    if (car)
    {
      var controller = car.GetController<TrainJumper>();
      if (!controller)
      {
        return;
      }
      switch(type)
      {
        case Type.ENTER:
        {
          // trainSpeed is converted with CarDragRace.mphToMetersPerSecond before being passed as MPH.
          controller.SetTrainSpeedMPH(trainSpeed / CarDragRace.mphToMetersPerSecond);
          break;
        }
        case Type.END:
        {
          controller.SetTrainSpeedMPH(0f);
          break;
        }
      }
    }
  }
}
