/*
 * Moves a car along a cubic Bezier curve defined by four transforms. A coroutine sets the car's
 * position, rotation and velocity by hand each frame and drives a slow-motion factor from a curve.
 * PositionTangent evaluates the curve, and an optional spline pins the horizontal path and keeps
 * the car above it. OnDrawGizmos previews the same four points in the editor.
 */
using UnityEngine;
using System.Collections;
using CarX;

public class BezierMovement : MonoBehaviour
{
    public Transform t0, t1, t2, t3;

    public AnimationCurve timeScale;
    public IEnumerator PerformMovement(CarDragRace car, Vector3 velocity, Vector3 desiredV, CachedSpline jumpWay, System.Action onDone)
    {
        // Physics contact and jump balancing are switched off for the flight, and neither is
        // re-enabled in this method.
        car.GetComponent<Collider>().enabled = false;
        var balancer = car.GetController<JumpBalancer>();
        if (balancer)
        {
            balancer.enabled = false;
        }

        var br = new BezierRearrange(t0.position, t3.position, t1.position, t2.position);

        float startMag = car.rigidbody.velocity.magnitude;
        float endMag = desiredV.magnitude;
        
        // Travel time is the curve length over the mean of start and end speed, e.g. a 60-unit
        // curve at 20 then 10 takes 60*2/30 = 4 seconds.
        float duration = br.Length * 2 / (startMag + endMag);
        float time = 0;

        Quaternion prev = car.transform.rotation;

        car.rigidbody.Sleep();
        
        while (time < duration)
        {
            time += Time.deltaTime;
            float t = time / duration;
            
            float timeSc = timeScale.Evaluate(t);
            // The factor is registered under this component, and zero or negative curve values
            // fall back to normal speed 1.
            SloMoManager.Set(this, timeSc > 0 ? timeSc : 1.0f);

            Vector3 pos, tan;
            PositionTangent(out pos, out tan, t, t0.position, t1.position, t2.position, t3.position);
            
            Vector3 stan = tan.normalized;
            
            if (jumpWay)
            {
                float dist;
                Vector3 spos;
                jumpWay.GetPositionOnSpline(pos, out dist, out spos, out stan);
                pos.x = spos.x;
                pos.z = spos.z;
                // With a spline, x and z follow it, height stays at least 0.1 above it, and the
                // velocity direction comes from the spline tangent instead of the curve.
                pos.y = Mathf.Max(pos.y, spos.y + 0.1f);
            }
            
            Quaternion desired = Quaternion.LookRotation(tan);
            prev = desired;
            
            car.transform.position = pos;
            car.transform.rotation = prev;
            car.rigidbody.velocity = stan * Mathf.Lerp(startMag, endMag, t);
          
            yield return null;
        }

        SloMoManager.Reset(this);
        onDone();
    }

    /// <summary>
    /// At t = 0 this gives p0 with tangent 3(p1 - p0), and at t = 1 it gives p3 with tangent 3(p3 -
    /// p2).
    /// </summary>
    public void PositionTangent(out Vector3 pos, out Vector3 tan, float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float u = 1 - t;
        //cubic bezier form
        pos = u * u * u * p0 + 3 * t * u * u * p1 + 3 * t * t * u * p2 + t * t * t * p3;
        //cubic bezier derivative
        tan = -3 * u * u * p0 + 3 * (u * u - 2 * t * u) * p1 + 3 * (2 * t * u - t * t) * p2 + 3 * t * t * p3;
    }

    void OnDrawGizmos()
    {
        if (t0 != null && t1 != null && t2 != null && t3 != null)
        {
            var br = new BezierRearrange(t0.position, t3.position, t1.position, t2.position);
            br.DrawSplineGizmos(10);
        }
    }
}
