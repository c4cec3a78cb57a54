/*
 * Keeps a stationary obstacle registered with Obstacles on whichever track its parent transform
 * lies on. StartObstacle stores the wrapped IObstacle, the severity and the parent, and starts a
 * polling coroutine only if one is not already running. Each frame the coroutine looks up the
 * track and, on a change, leaves the old track's list before entering the new one. StopObstacle
 * clears the flag and unregisters right away. IsConcurrent and Owner pass through to the wrapped
 * obstacle, so StartObstacle must have run before they are called.
 */
using UnityEngine;
using System.Collections;

public class DynamicObstacle : MonoBehaviour, IObstacle
{
    /// <summary>
    /// Global spline position from the last lookup; kept unchanged when a lookup returns no spline
    /// position.
    /// </summary>
    private float pos;
    private Transform parent;
    Transform _transform;
	private IObstacle obstacle;
    private float severity;

    bool started = false;
    /// <summary>
    /// -1 means the obstacle is on no track list.
    /// </summary>
    int prevTrack = -1;

    TrackControl track;
    private void Awake()
    {
        _transform = gameObject.transform;
    }

    protected virtual void Start()
    {
        track = TrackControl.Instance;
        started = false;
        prevTrack = -1;
    }

	/// <summary>
	/// A repeat call while running only updates the fields; a null parent makes the obstacle follow
	/// its own transform.
	/// </summary>
	public void StartObstacle(IObstacle obtsacle, float severity = 1, Transform parent = null)
	{
	    this.parent = parent == null ? _transform : parent;
        this.obstacle = obtsacle;
        this.severity = severity;
        if (!started)
        {
            prevTrack = -1;
            started = true;
            StartCoroutine(UpdateTrack());
        }
	}
        
    public void StopObstacle()
    {
        if (started)
        {
            // The coroutine sees the cleared flag when it next resumes and exits; the loop itself
            // does not unregister.
            started = false;

            if (prevTrack != -1)
            {
                Obstacles.OnLeave(this, prevTrack);
                prevTrack = -1;
            }
        }
    }

    IEnumerator UpdateTrack()
    {
        while(started)
        {
			var newTrack = track.GetTrack(parent.position, -1);

            if (newTrack._2 != null)
			    pos = newTrack._2.globalPosition;

			// Leaving before entering keeps the obstacle in at most one track's list.
			if (newTrack._1 != prevTrack)
			{
                if (prevTrack != -1)
                {
                    Obstacles.OnLeave(this, prevTrack);
                }

				prevTrack = newTrack._1;

			    if (prevTrack != -1) {
				    Obstacles.OnEnter(this, prevTrack);
				}
			}



            // Resumes on the next frame.
            yield return null;
        }
    }

    #region IObstacle implementation

    public float Position()
    {
        return pos;
    }

    public float Velocity()
    {
        return 0;
    }

    public float VelocityAt(CachedSpline spline)
    {
        return 0;
    }

    public int TrackId()
    {
        return prevTrack;
    }

    public float Acceleration()
    {
        return 0;
    }

    public float Size()
    {
        return 0;
    }

    public float Severity()
    {
        return severity;
    }

    public void ResetTrackPosition() {}

    public void SignalOncoming() { }

    public Vector3 Position3D()
    {
        return _transform.position;
    }

    public bool IsConcurrent(IObstacle o2)
    {
        return obstacle.IsConcurrent(o2);
    }

    #endregion

    void OnDrawGizmos()
    {
        // Draws only while registered on a track.
        if (prevTrack != -1)
        {
			Vector3 p;
            track.GetPositionOnTrack(pos, prevTrack, out p);
            Gizmos.DrawSphere(p, 1);
        }
    }


    public GameObject Owner()
    {
        return obstacle.Owner();
    }
}
