using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which stretches of a spline the players' cameras can see: for each camera, the part of the
/// spline within the camera's far clip distance of the spline point nearest to it.
/// </summary>
public class VisibilityManager : MonoBehaviour
{
    /// <summary>
    /// A visible stretch, as spline positions.
    /// </summary>
    public class FromTo
    {
        public float from;
        public float to;
    }

    public static VisibilityManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// The visible stretches of spline in ascending order, or null when there is no camera to
    /// decide by, meaning all of it.
    /// </summary>
    public List<FromTo> GetVisibility(CachedSpline spline)
    {
        var race = Race.Instance;
        var cameras = race && race.MainCameras != null ? race.MainCameras : new Camera[] { Camera.main };
        var ranges = new List<FromTo>();
        foreach (var cam in cameras)
        {
            if (cam == null)
                return null;
            float reach = cam.farClipPlane / spline.Length;
            float at = spline.GetPositionOnSpline(cam.transform.position).globalPosition;
            ranges.Add(new FromTo { from = Mathf.Max(0f, at - reach), to = Mathf.Min(1f, at + reach) });
        }
        ranges.Sort((a, b) => a.from.CompareTo(b.from));
        return ranges;
    }
}
