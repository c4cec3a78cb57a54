using UnityEngine;

/// <summary>
/// Extensions of CachedSpline that give the point of the spline nearest to a world point.
/// </summary>
public static class SplineExt
{
    public static Vector3 GetPointOnSpline(this CachedSpline spline, Vector3 point, CachedSpline.SplinePosition from = null)
    {
        return GetPointOnSpline(spline, point, ref from);
    }

    /// <summary>
    /// position is the search start and comes back as the spline position of the point.
    /// </summary>
    public static Vector3 GetPointOnSpline(this CachedSpline spline, Vector3 point, ref CachedSpline.SplinePosition position)
    {
        float signedDistance;
        Vector3 onSpline, tangent;
        position = spline.GetPositionOnSpline(point, out signedDistance, out onSpline, out tangent, position);
        return onSpline;
    }
}
