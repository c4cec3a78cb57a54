/*
 * Registers a fixed obstacle on the track nearest its position so that obstacle queries can see
 * it. Start looks up a regular track, or goes straight to the traffic tracks when trafficTrack is
 * set. It caches the spline position and world point, then registers with Obstacles. OnEnable and
 * OnDisable re-register and unregister it, and the added flag keeps each of those calls from
 * running twice. The IObstacle methods report zero velocity and acceleration, along with the
 * configured size and severity.
 */
using UnityEngine;

public class StaticObstacle : MonoBehaviour, IObstacle
{
    public bool trafficTrack;
    private CachedSpline.SplinePosition position;
    private CachedSpline spline;
    private int track;
    private Vector3 obstaclePos;
    private bool inited;
    private bool added;
    public float size = 1f;
    public float severity = 0.5f;

    void Start()
    {
        // When trafficTrack is set, the regular lookup is skipped and t stays null, which forces
        // the traffic-track branch.
        var t = trafficTrack ? null : TrackControl.Instance.GetTrack(transform.position);
        if (t == null)
        {
            t = TrackControl.Instance.GetTrafficTrack(transform.position);
            // A lookup of -1 means no track was found. Start then returns before inited is set, so
            // later enables never register the obstacle either.
            if (t._1 == -1) return;
            spline = TrackControl.Instance.TrafficTrack(t._1);
            // Traffic track ids are shifted past the regular tracks. For example, with 4 regular
            // tracks, traffic track 1 is registered as id 5.
            t._1 += TrackControl.Instance.TracksNum;
        }
        else
        {
            if (t._1 == -1) return;
            spline = TrackControl.Instance.Track(t._1);
        }
        track = t._1;
        position = t._2;

        {
            Vector3 b;
            // The exact world point is cached for Position3D and the gizmo cube. The second output
            // is discarded.
            spline.GetExactPosition(position, out obstaclePos, out b);
        }

        inited = true;
        added = true;
        Obstacles.OnEnter(this, track);
    }
    void OnEnable()
    {
        // Unity calls OnEnable before Start, so inited stops a registration with an unset track.
        if (inited && !added)
        {
            added = true;
            Obstacles.OnEnter(this, track);
        }
    }
    void OnDisable()
    {
        if (added)
        {
            added = false;
            Obstacles.OnLeave(this, track);
        }
    }
    public void ResetTrackPosition()
    {
    }
    public float Position()
    {
        return position.globalPosition;
    }
    public float Velocity()
    {
        return 0f;
    }
    public float VelocityAt(CachedSpline spline)
    {
        return 0f;
    }
    public int TrackId()
    {
        return track;
    }
    public float Acceleration()
    {
        return 0f;
    }
    public float Size()
    {
        return size;
    }
    public void SignalOncoming()
    {

    }
    public float Severity()
    {
        return severity;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "stop-icon", true);
        Gizmos.DrawSphere(transform.position, size / 2f);
        Gizmos.color = Color.black;
        Gizmos.DrawCube(obstaclePos, Vector3.one);
    }
    public Vector3 Position3D()
    {
        return obstaclePos;
    }
    public bool IsConcurrent(IObstacle o2)
    {
        // Only identity matters here: any obstacle other than this one counts as concurrent.
        return !((object)this == (object)o2);
    }
    public GameObject Owner()
    {
        return this.gameObject;
    }
}
