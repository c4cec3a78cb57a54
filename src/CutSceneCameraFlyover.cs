using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera flight through the points in order, legTime seconds from one to the next, taking each
/// point's position and rotation. Disabling it cuts the flight short without finishing it.
/// </summary>
public class CutSceneCameraFlyover : MonoBehaviour
{
    public List<Transform> points = new List<Transform>();
    public float legTime = 2f;

    Transform controlled;
    Action onFinish;
    float time;

    public void StartCutScene(Transform controlled, Action onFinish)
    {
        this.controlled = controlled;
        this.onFinish = onFinish;
        time = 0f;
    }

    void Update()
    {
        if (controlled == null)
            return;
        time += Time.deltaTime;
        int legs = points.Count - 1;
        float at = legTime > 0f ? time / legTime : legs;
        if (legs <= 0 || at >= legs)
        {
            if (points.Count > 0)
                Place(points[points.Count - 1], points[points.Count - 1], 0f);
            controlled = null;
            if (onFinish != null)
                onFinish();
            return;
        }
        int i = Mathf.FloorToInt(at);
        Place(points[i], points[i + 1], at - i);
    }

    void Place(Transform a, Transform b, float t)
    {
        controlled.position = Vector3.Lerp(a.position, b.position, t);
        controlled.rotation = Quaternion.Slerp(a.rotation, b.rotation, t);
    }
}
