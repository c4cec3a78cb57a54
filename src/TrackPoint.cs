using UnityEngine;

/// <summary>
/// Marker of a RouteChange's switch point on one of its routes. In the editor the route position
/// follows the marker; a disabled marker lets go of its route change.
/// </summary>
[ExecuteInEditMode]
public class TrackPoint : MonoBehaviour
{
    public RouteChange routeChange;

    void Update()
    {
        if (Application.isPlaying || routeChange == null)
            return;
        if (this == routeChange.pointOnRoute1 && routeChange.route1 && routeChange.route1.IsCached())
            routeChange.posOnRoute1 = routeChange.route1.GetPositionOnSpline(transform.position).globalPosition;
        if (this == routeChange.pointOnRoute2 && routeChange.route2 && routeChange.route2.IsCached())
            routeChange.posOnRoute2 = routeChange.route2.GetPositionOnSpline(transform.position).globalPosition;
    }

    void OnDisable()
    {
        if (routeChange)
            routeChange.OnDisableP(this);
    }
}
