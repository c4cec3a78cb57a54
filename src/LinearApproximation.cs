using UnityEngine;

/// <summary>
/// Hand-placed break points for a CachedSpline: when set, the spline is cut into linear parts at
/// the spline positions nearest to these points instead of where it bends.
/// </summary>
public class LinearApproximation : MonoBehaviour
{
    public Transform[] points = new Transform[0];
}
