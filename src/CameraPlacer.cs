using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Garage camera moves for a screen: BeginMoving sends the camera mover through the camera points
/// in order, each one a point looked at from Distance away at the given polar and azimuth angles.
/// </summary>
public class CameraPlacer : MonoBehaviour
{
    [Serializable]
    public class CameraPoint
    {
        public Vector3 Position;
        public float Distance = 4f;
        public float Polar = 10f;
        public float Azimuth;
    }

    public GarageCameraMover mover;
    public List<CameraPoint> CameraPoints = new List<CameraPoint>();

    int next;

    public void BeginMoving()
    {
        next = 0;
        MoveNext();
    }

    void MoveNext()
    {
        if (mover == null)
            mover = FindObjectOfType<GarageCameraMover>();
        if (mover == null || next >= CameraPoints.Count)
            return;
        var point = CameraPoints[next++];
        float azimuth = point.Azimuth;
        mover.MinimizeAzimuth(azimuth);
        mover.SetDesired(point.Position, point.Distance, point.Polar, ref azimuth);
        mover.onFinished = MoveNext;
    }
}
