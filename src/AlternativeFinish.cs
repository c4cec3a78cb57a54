using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finish lines other than the race's own, one per listed track, all at this object's position: a
/// car on such a track finishes when it crosses the line in the race direction, and the line's
/// success says whether that finish is a win.
/// </summary>
public class AlternativeFinish : MonoBehaviour
{
    [Serializable]
    public class Line
    {
        public CachedSpline track;
        public bool success = true;
    }

    public List<Line> lines = new List<Line>();

    /// <summary>
    /// False when the car's track has no line here.
    /// </summary>
    public bool Finished(int trackId, float position, out bool success)
    {
        float left;
        return Left(trackId, position, out success, out left) && left <= 0f;
    }

    /// <summary>
    /// distance is what is left to the line, as a share of the track's length.
    /// </summary>
    public bool PredictFinish(int trackId, float position, out bool success, out float distance)
    {
        return Left(trackId, position, out success, out distance);
    }

    bool Left(int trackId, float position, out bool success, out float left)
    {
        success = true;
        left = 0f;
        var tracks = TrackControl.Instance;
        if (tracks == null || trackId < 0 || trackId >= tracks.TracksNum)
            return false;
        var spline = tracks.Track(trackId);
        var line = lines.Find(l => l.track == spline);
        if (line == null)
            return false;
        success = line.success;
        left = (spline.GetPositionOnSpline(transform.position).globalPosition - position) * tracks.DirectionMul;
        return true;
    }
}
