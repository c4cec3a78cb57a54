using UnityEngine;
using dependency;

/// <summary>
/// Distances to the finish along the tracks: the finish is placed on every track, and a position
/// on a track is as far from the finish as the length of track between them, counted in the race
/// direction (negative past the finish).
/// </summary>
public class TrackProgress : MonoBehaviour
{
    TrackControl track;
    float[] finish;

    void Awake()
    {
        this.RegisterDependency(string.Empty);
    }

    void OnDestroy()
    {
        this.UnregisterDependency(string.Empty);
    }

    public void BuildProgress(Vector3 end, TrackControl track, bool rebuild)
    {
        if (finish != null && !rebuild)
            return;
        this.track = track;
        finish = new float[track.TracksNum];
        for (int i = 0; i < finish.Length; ++i)
        {
            var spline = track.Track(i);
            spline.CreateCache();
            finish[i] = spline.GetPositionOnSpline(end).globalPosition;
        }
    }

    /// <summary>
    /// False for a track that has no finish, such as a traffic track.
    /// </summary>
    public bool Distance(int trackN, float position, float directionMul, out float distance)
    {
        distance = 0f;
        if (!HasFinish(trackN))
            return false;
        distance = (finish[trackN] - position) * directionMul * track.Track(trackN).Length;
        return true;
    }

    /// <summary>
    /// The track position that lies distance before the finish; false when that is off the track.
    /// </summary>
    public bool Position(int trackN, out float position, float directionMul, float distance)
    {
        position = -1f;
        if (!HasFinish(trackN))
            return false;
        position = finish[trackN] - distance / track.Track(trackN).Length * directionMul;
        return position >= 0f && position <= 1f;
    }

    /// <summary>
    /// Distance from position to the finish in whichever direction the finish lies; direction is
    /// 1 when the finish is further along the spline and -1 when it is behind.
    /// </summary>
    public bool DistanceByRange(int trackN, float position, out float distance, out float direction)
    {
        direction = HasFinish(trackN) && finish[trackN] < position ? -1f : 1f;
        return Distance(trackN, position, direction, out distance);
    }

    bool HasFinish(int trackN)
    {
        return finish != null && trackN >= 0 && trackN < finish.Length;
    }
}
