/*
 * Shows in the editor where this object would end up if it switched tracks to avoid an obstacle.
 * It also acts as an IObstacle moving at a constant world speed, so it can pass itself to
 * Obstacles.GetSafeTime as the vehicle. OnDrawGizmos finds its track and position, then gets the
 * safe time on that track. If that time is under rearrangeDelta, it compares each available
 * track's safe time through ChooseObstacle and draws a sphere where the chosen track's obstacle
 * would be reached.
 */
using UnityEngine;
using System;

using SplinePosition = CachedSpline.SplinePosition;

public class DecisionShower : MonoBehaviour, IObstacle
{
    /// <summary>
    /// Set in Start and again in OnDrawGizmos; Velocity and Size read through it.
    /// </summary>
    TrackControl control;
    public float speed;
    private int asObstacleTrack;
    private float position;
    Transform _transform;

    public float decisionTimeShift = 0.5f;
    public float rearrangeDelta = 3f;

    private void Awake()
    {
        _transform = gameObject.transform;
    }

	// Use this for initialization
	void Start ()
    {
        control = TrackControl.Instance;
    }

    /// <summary>
    /// Orders the two results by safe time (_1), so a is the sooner obstacle and b the later one.
    /// It always returns one of its two arguments unchanged, which the caller's reference check
    /// relies on.
    /// </summary>
    private T ChooseObstacle<T>(T o1, T o2) where T : 
                                Tuple<float, Obstacles.ObstacleDirection, IObstacle, bool>
    {
        T a;
        T b;

        if (o2._1 < o1._1)
        {
            a = o2;
            b = o1;
        }
        else
        {
            a = o1;
            b = o2;
        }

        // A later safe time beyond rearrangeDelta counts as enough room, so that option wins
        // outright.
        if (b._1 > rearrangeDelta)
        {
            return b;
        }

        // Calculate urgency.
        // Objects which are closer to us are more valuable.
        float aw = (2 - a._1/rearrangeDelta)*a._3.Severity();
        float bw = (2 - b._1/rearrangeDelta)*b._3.Severity();

        // The lower weight wins. Example: rearrangeDelta 3 and both severities 1; a._1 = 1 gives
        // 1.67, b._1 = 2.5 gives 1.17, so b is returned.
        return aw < bw ? a : b;
    }

    void OnDrawGizmos()
    {
        control = TrackControl.Instance;
        if (control == null)
            return;

        Tuple<int, SplinePosition, float> track = control.GetTrack(
                                            transform.position, -1, false);
        asObstacleTrack = track._1;
        position = track._2.globalPosition;

        Tuple<float, Obstacles.ObstacleDirection, IObstacle, bool> obstacle
                = Obstacles.Instance.GetSafeTime(this, asObstacleTrack);

        // Other tracks are checked only when the current track's safe time falls below
        // rearrangeDelta.
        if (obstacle._1 < rearrangeDelta)
        {
            int track_id = asObstacleTrack;

            foreach (var cur_track in control.AvailableTracks(asObstacleTrack, 
                                        position, Velocity()*1f, TrackControl.Arrangement.Both,
                                        0.5f, 1f))
            {
                if (!cur_track.available)
                {
                    continue;
                }

                // Other tracks are queried with decisionTimeShift, and GetSafeTime adds that shift
                // to the time it returns.
                var new_obstacle = ChooseObstacle(obstacle,
                                        Obstacles.Instance.GetSafeTime(this, cur_track.trackId,
                                        decisionTimeShift));
                // The casts force a reference comparison. A different reference means the other
                // track's result won, so its id is kept with it.
                if ((object)new_obstacle != (object)obstacle)
                {
                    obstacle = new_obstacle;
                    track_id = cur_track.trackId;
                }
            }

            // Draws position plus velocity times safe time on the chosen track, i.e. where this
            // object would be when the obstacle is reached.
            Gizmos.DrawSphere(control.Track(track_id).GetPositionOnSpline(
                    position + Velocity()* obstacle._1), 1f);
        }

    }

    public void ResetTrackPosition() {}

    public float Position()
    {
        return position;
    }

    /// <summary>
    /// World speed as a fraction of track length per second; for example, speed 20 on a 400-long
    /// track gives 0.05.
    /// </summary>
    public float Velocity()
    {
         return speed/control.Track(asObstacleTrack).Length;
    }

    public float VelocityAt(CachedSpline spline)
    {
        return speed/spline.Length;
    }

    public int TrackId()
    {
        return asObstacleTrack;
    }

    public float Acceleration()
    {
        return 0;
    }

    /// <summary>
    /// A fixed 4 world units expressed as a fraction of track length.
    /// </summary>
    public float Size()
    {
        return 4/control.Track(asObstacleTrack).Length;
    }

    public float Severity()
    {
        return 1;
    }

    public void SignalOncoming() {}

    public Vector3 Position3D()
    {
        return _transform.position;
    }

    /// <summary>
    /// Treats every obstacle except itself as a competitor.
    /// </summary>
    public bool IsConcurrent(IObstacle obstacle)
    {
        return this != obstacle;
    }

    public GameObject Owner()
    {
        return gameObject;
    }
}
