using System.Collections.Generic;
using CarX;
using UnityEngine;

/// <summary>
/// Skid marks of one wheel. The mark's strength follows the slip between the wheel's surface speed
/// and the car's speed (none up to a ratio of 1.1, full from 1.6), smoothed over AlphaFilterTime;
/// while it shows, the wheel lays a stretch of mark behind it, and a faded mark ends the stretch.
/// </summary>
public class SkidmarksWheelController : MonoBehaviour
{
    const float AlphaFilterTime = 0.2f;
    const float MsToKmh = 3.6f;
    const int MaxMarks = 256;

    struct Mark
    {
        public Vector3 from;
        public Vector3 to;
        public float alpha;
    }

    WheelAccessor wheel;
    float alpha;
    bool marking;
    List<Mark> marks = new List<Mark>();

    void Awake()
    {
        wheel = GetComponent<WheelAccessor>();
        enabled = wheel != null;
    }

    void LateUpdate()
    {
        var car = wheel.car;
        if (!car || car.speedKMH <= 0.001f)
            return;
        float carSpeed = car.speedKMH;
        float wheelSpeed = MsToKmh * wheel.wheel.w * wheel.wheel.radius;
        float slip = Mathf.Max(wheelSpeed, carSpeed) / Mathf.Max(0.0001f, Mathf.Min(wheelSpeed, carSpeed));
        alpha += (Mathf.Clamp01((slip - 1.1f) * 2f) - alpha) * Time.deltaTime / AlphaFilterTime;

        if (alpha <= 1f / 255f)
        {
            marking = false;
            return;
        }
        Vector3 at = transform.position;
        if (!marking)
        {
            if (marks.Count == MaxMarks)
                marks.RemoveAt(0);
            marks.Add(new Mark { from = at, to = at, alpha = alpha });
            marking = true;
        }
        var mark = marks[marks.Count - 1];
        mark.to = at;
        mark.alpha = Mathf.Max(mark.alpha, alpha);
        marks[marks.Count - 1] = mark;
    }
}
