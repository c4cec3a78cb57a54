using UnityEngine;

/// <summary>
/// Place where a car changes over from one track to another. In Position mode the track further
/// from the finish is left for the nearer one, at the projections of this object onto both; FromTo
/// always leads from from to to and ToFrom the other way. activationDistance is the length of the
/// zone, centred on the point, where the change starts; byCarPosition checks the distance just
/// covered instead of the distance ahead. A trackProgress rearrange tells TrackControl how progress
/// carries on from one track to the other.
/// </summary>
public class Rearrange : MonoBehaviour
{
    public enum Mode
    {
        Position,
        FromTo,
        ToFrom,
    }

    public CachedSpline from;
    public CachedSpline to;
    public Mode mode = Mode.Position;
    public float activationDistance = 10f;
    public bool byCarPosition;
    public bool trackProgress;

    void Awake()
    {
        var track = TrackControl.Instance ? TrackControl.Instance : FindObjectOfType<TrackControl>();
        if (track)
            track.Register(this);
    }

    /// <summary>
    /// Spline position of this rearrange on spline.
    /// </summary>
    public float Point(CachedSpline spline)
    {
        spline.CreateCache();
        return spline.GetPositionOnSpline(transform.position).globalPosition;
    }
}
