/*
 * Contract for a track obstacle: its position, motion, size and severity along a track, plus 3D
 * position, owner object and signalling hooks.
 */
using UnityEngine;

public interface IObstacle
{
    float Position();
    float Velocity();
    float VelocityAt(CachedSpline spline);
    int TrackId();
    float Acceleration();
    float Size();
    float Severity();
    void ResetTrackPosition();
    void SignalOncoming();
    Vector3 Position3D();
    bool IsConcurrent(IObstacle obstacle);
    GameObject Owner();
}
