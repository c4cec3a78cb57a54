/*
 * Slow-motion trigger. When a collider on one of the two car layers enters and its driver matches
 * carName, it starts a coroutine on Race.Instance. The coroutine sets the time scale from a curve,
 * either over elapsed time or by the car's distance to a reference point, never below
 * minTimescale, and resets it when done.
 */
using System.Collections;
using UnityEngine;

public class SloMoVolume : MonoBehaviour
{
    public AnimationCurve sloMo;
    public float duration;
    public string carName;
    private int[] carLayers;

    public Transform referencePoint;
    public Vector3 direction;
    public float bound;
    public float minTimescale = 0.1f;

    private void Start()
    {
        carLayers = new int[] { LayerMask.NameToLayer("Cars"), LayerMask.NameToLayer("CarNoTrafficCollision") };
        // An unset duration defaults to the time of the curve's last key.
        if (duration < Mathf.Epsilon && sloMo.keys.Length > 0)
        {
            duration = sloMo.keys[sloMo.keys.Length - 1].time;
        }
    }

    private void OnTriggerEnter(Collider trigger)
    {
        if(trigger.gameObject.layer != carLayers[0] && trigger.gameObject.layer != carLayers[1])
        {
            return;
        }
        CarDragRace car = trigger.gameObject.GetComponent<CarDragRace>();
        if(car && car.driverName == this.carName)
        {
            if (referencePoint)
            {
                Race.Instance.StartCoroutine(SloMoByDist(car, sloMo, referencePoint.position, direction, bound));
            }
            else
            {
                Race.Instance.StartCoroutine(SloMo(duration, sloMo));
            }
        }
    }

    private IEnumerator SloMo(float duration, AnimationCurve value)
    {
        float time = 0f;
		while (time < duration)
		{
			SloMoManager.Set(this, Mathf.Max(minTimescale, value.Evaluate(time)), false);
			yield return new WaitForFixedUpdate();
			time += Time.deltaTime;
		}
        SloMoManager.Reset(this, false);
        yield break;
    }


    private IEnumerator SloMoByDist(CarDragRace car, AnimationCurve value, Vector3 refPoint, Vector3 dir, float bound)
    {
        // dist is the distance still to go along dir: with a reference 100 units ahead on a unit
        // dir and bound 5, the curve is read at 100 first, and the loop ends once the car is
        // within 5 units.
        float dist = Vector3.Dot(refPoint - car.transform.position, dir);
		while (dist > bound)
		{
			SloMoManager.Set(this, Mathf.Max(minTimescale, value.Evaluate(dist)), false);
			yield return new WaitForFixedUpdate();
			dist = Vector3.Dot(refPoint - car.transform.position, dir);
		}
        SloMoManager.Reset(this, false);
        yield break;
    }
}
