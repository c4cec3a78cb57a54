/*
 * Holds the obstacles currently on each track as a singleton, created on first Instance access.
 * Obstacles register with OnEnter and OnLeave as they change tracks. GetSafeTime scans one track's
 * list for the soonest obstacle a vehicle would reach. Positions and velocities are in spline
 * parameter units, meaning fractions of track length. It returns the time, the direction, the
 * obstacle and a flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class Obstacles : MonoBehaviour
{
    TrackControl tracks;
    /// <summary>
    /// Main tracks take indices 0 to TracksNum-1 and traffic tracks follow; every road or track
    /// index here uses this layout.
    /// </summary>
    Tuple<CachedSpline, List<IObstacle>>[] obstacles;


    public enum ObstacleDirection
    {
        MovingAway,
        Oncoming
    }

    static Obstacles instance;

    public static Obstacles Instance
    {     
        get 
        {
            if (instance == null)
            {
                // As the instance is destroyed on level change, create our own.
				GameObject controller = new GameObject("ObstaclesManager");

                instance = controller.AddComponent<Obstacles>();
                instance.Init();
            }

            return instance;
        }
    }

    void Init ()
    {
        tracks = TrackControl.Instance;
        // The array size is fixed when Init runs.
        obstacles = new Tuple<CachedSpline, List<IObstacle>>[tracks.TracksNum + tracks.TrafficTracksNum];
        for (int i = 0; i < tracks.TracksNum; ++i)
        {
            obstacles[i] = Tuple.Create(tracks.Track(i), new List<IObstacle>());
        }
        for (int i = 0; i < tracks.TrafficTracksNum; ++i)
        {
            obstacles[i + tracks.TracksNum] = Tuple.Create(tracks.TrafficTrack(i), new List<IObstacle>());
        }
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    /// <summary>
    /// Goes through Instance, so it creates the registry if needed. Duplicates are not checked, and
    /// entering twice adds two entries.
    /// </summary>
    public static void OnEnter(IObstacle o, int road) 
	{
        var track = Instance.obstacles;
        if (road == -1 || road >= track.Length) 
		{
			Debug.LogError("Invalid road");
			return;
		}
		track[road]._2.Add(o);
	}

	/// <summary>
	/// Reads the field instead of Instance, so once the registry has been destroyed it returns
	/// without recreating it.
	/// </summary>
	public static void OnLeave(IObstacle oo, int road) 
	{
        if (instance == null)
            return;
        var track = instance.obstacles;

        if (road == -1 || road >= track.Length)
        {
            Debug.LogError("Invalid road");
            return;
        }
		// Removes every entry that is the same reference as oo.
		track[road]._2.RemoveAll(o => oo == o);
	}

    CachedSpline Track(int n) 
	{
		return obstacles[n]._1;
	}

    public Tuple<float, ObstacleDirection, IObstacle, bool>
        GetSafeTime(IObstacle vehicle, int trackN, float timeShift = 0)
	{
		var objectsList = obstacles[trackN]._2;
	 
		float velocity;
        float position;
		// On its own track the vehicle's tracked position is used; otherwise its 3D position is
		// projected onto this spline. Either way, velocity is raised by 10%.
		if (trackN == vehicle.TrackId())
		{
		    position = vehicle.Position();
            velocity = vehicle.Velocity()*1.1f;
		}
		else
		{
            position = Track(trackN).GetPositionOnSpline(vehicle.Position3D()).globalPosition;
			velocity = vehicle.VelocityAt(Track(trackN))*1.1f;
		}


		// Distance the vehicle covers during timeShift under constant acceleration: (v + a*t/2)*t.
		var effective = (velocity + vehicle.Acceleration()*timeShift/2)*timeShift;
		float collisionWith = 100f;

		ObstacleDirection dir = ObstacleDirection.MovingAway;

		IObstacle obstacle = null;

        // Add some safety dist.
        float safetyDist = 5.0f / Track(trackN).Length;

        bool atBack = false;

        int count = objectsList.Count;
		// For positive velocity only obstacles at or ahead of the vehicle are considered; the else
		// branch mirrors this for obstacles behind.
		if (velocity > 0f)
		{
            for (int i = 0; i < count; ++i)
			{
				IObstacle o = objectsList[i];
				float oPos = o.Position();
				if (oPos < position || !vehicle.IsConcurrent(o)) 
				{
                    atBack |= position - safetyDist <= oPos;
				    continue;
				}
				var speed = o.Velocity();
				var relativeSpeed = velocity - speed ;

				if (relativeSpeed <= 0) continue;

                // Predicted gap after timeShift divided by closing speed. Example: position 0.1,
                // velocity 0.011, obstacle at 0.2 moving 0.001, timeShift 0 gives (0.2 - 0.1) /
                // 0.01 = 10.
                float leaveIn = (oPos + (speed + o.Acceleration()*timeShift/2   )*timeShift - (position + effective)) / relativeSpeed;

                if (leaveIn < collisionWith && leaveIn > 0)
				{

					// Velocities of the same sign mean MovingAway; otherwise Oncoming.
					dir = velocity*speed > 0 ? ObstacleDirection.MovingAway : ObstacleDirection.Oncoming;
					obstacle = o;
					collisionWith = leaveIn;
				}
			}
		} 
		else
		{
            for (int i = 0; i < count; ++i)
			{
				IObstacle o = objectsList[i];
				float oPos = o.Position();
				if (position < oPos || !vehicle.IsConcurrent(o)) 
				{
                    atBack |= oPos <= position + safetyDist;
				    continue;
				}
				var speed = o.Velocity();

				float relativeSpeed = speed - velocity;
				if (relativeSpeed <= 0) continue;
                float enterIn = (position + effective - (oPos + (speed + o.Acceleration()*timeShift/2)*timeShift)) / relativeSpeed;

				if (enterIn < collisionWith && enterIn > 0)
				{
					dir = velocity*speed > 0 ? ObstacleDirection.MovingAway : ObstacleDirection.Oncoming;
					obstacle = o;
					collisionWith = enterIn;
				}
            }
		}

		// Adding timeShift measures the time from now. With no obstacle found the result is 100 +
		// timeShift with a null obstacle; the last element is always false.
		return Tuple.Create(collisionWith + timeShift, dir, obstacle, false);
	}

    /// <summary>
    /// Cyan marks each obstacle's registered spline position and magenta its actual 3D position, so
    /// any gap between the two is visible.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 scale_x = new Vector3(0.2f, 7, 0.2f);
        Vector3 scale_y = new Vector3(0.3f, 5, 0.3f);
        for (int i = 0; i < obstacles.Length; ++i)
        {
            var track = obstacles[i]._1;
            for (int j = 0; j < obstacles[i]._2.Count; ++j)
            {
                var obst = obstacles[i]._2[j];
				Vector3 pos = track.GetPositionOnSpline(obst.Position());
				Gizmos.color = Color.cyan;
				Gizmos.DrawCube(pos, scale_x);

				Gizmos.color = Color.magenta;
				Gizmos.DrawCube(obst.Position3D(), scale_y);

			}
        }
    }
}
