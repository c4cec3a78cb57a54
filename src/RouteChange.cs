/*
 * Links two cached splines so that agents travelling on one can move to the other. An agent gets a
 * RouteChangeInfo from InitAgent and passes it to Switch each step. The switch fires either at
 * fixed positions on the routes or once the player comes within distanceToPlayer, and either way
 * it can happen only once per info.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RouteChange : MonoBehaviour
{
  public CachedSpline route1;
  public CachedSpline route2;
  [SerializeField]
  internal TrackPoint pointOnRoute1;
  [SerializeField]
  internal TrackPoint pointOnRoute2;
  public float posOnRoute1;
  public float posOnRoute2;
  public bool changeDir;
  public float distanceToPlayer;
  public float duration = 2f;
  public float curveParam = 1f;
  public float curveParam2 = 0.5f;
  public AnimationCurve additionalRotation;
  public float angleSpeed = 180f;
  public bool useKeypoints;
  public Transform p1;
  public Transform p2;
  public WheelsFx fxs;
  private float distance2;
  // Как часто сменится? Цифра, от 0 до 1
  [Range(0f, 1)]
  public float probability;
  private CarDragRace player;

  private TrackDirection UpdateDir(TrackDirection dir) {
    if (!changeDir) {
      return dir;
    }
    // With changeDir set, the direction is flipped between SAME and REVERSE.
    return dir == TrackDirection.SAME ? TrackDirection.REVERSE : TrackDirection.SAME;
  }

	void Start()
  {
    // Player lookup and the squared distance are only needed for the ByPlayer stage.
    if (distanceToPlayer > Mathf.Epsilon) {
      player = CarDragRace.holder.Resolve("player");
      distance2 = distanceToPlayer * distanceToPlayer;
    }
	}

  public struct RouteChangeInfo
  {
    internal Stage stage;
  }

  internal enum Stage
  {
    ByPosition,
    ByPlayer,
    Rearranged
  }

  /// <summary>
  /// A positive distanceToPlayer makes agents switch near the player; otherwise they switch by
  /// position.
  /// </summary>
  public RouteChangeInfo InitAgent() {
    if (distanceToPlayer > Mathf.Epsilon) {
      return new RouteChangeInfo{ stage = Stage.ByPlayer };
    }
    else {
      return new RouteChangeInfo { stage = Stage.ByPosition };
    }
  }
  
  /// <summary>
  /// Clears whichever stored track point matches p.
  /// </summary>
  public void OnDisableP(TrackPoint p) {
    if (p == pointOnRoute1) {
      pointOnRoute1 = null;
    }
    if (p == pointOnRoute2) {
      pointOnRoute2 = null;
    }
  }

  private void OnDrawGizmos() {
    Gizmos.DrawIcon(transform.position, "route-change", true);
  }

  /// <summary>
  /// Returns the other route when the step from `from` to `to` crosses this route's switch
  /// position, otherwise null.
  /// </summary>
  public CachedSpline JustReached(float from, float to, CachedSpline road) {
    if (road == route1) {
      if (JustReachedPosition(from, to, posOnRoute1)) {
        return route2;
      }
    }
    else if (road == route2) {
      if (JustReachedPosition(from, to, posOnRoute2)) {
        return route1;
      }
    }
    return null;
  }

  private bool JustReachedPosition(float from, float to, float position) {
    // A non-positive product means the position lies between from and to, with the ends included;
    // e.g. 0.3 to 0.5 around 0.4 gives -0.01.
    return (from - position) * (to - position) <= 0f;
  }

  public bool Switch(ref CachedSpline way, ref float position, ref TrackDirection direction, float prev, float speed, Vector3 pos, ref RouteChangeInfo inf) {
    switch (inf.stage) {
      case Stage.ByPosition: {
        CachedSpline fromRoute;
        CachedSpline toRoute;
        float fromPos;
        float toPos;
        if (way == route1) {
          fromRoute = route1;
          toRoute = route2;
          fromPos = posOnRoute1;
          toPos = posOnRoute2;
        }
        else if (way == route2) {
          fromRoute = route2;
          toRoute = route1;
          fromPos = posOnRoute2;
          toPos = posOnRoute1;
        }
        else {
          break;
        }
        // The check reaches half of speed times duration ahead, and the agent lands the same
        // distance past toPos, scaled by the length ratio and negated when the direction flips, so
        // the move spans the whole duration.
        if (JustReachedPosition(prev, position + speed * duration * 0.5f, fromPos)) {
          way = toRoute;
          position = toPos + (changeDir ? -1f : 1f) * speed * duration * 0.5f * (fromRoute.Length / toRoute.Length);
          direction = UpdateDir(direction);
          inf.stage = Stage.Rearranged;
          return true;
        }
        break;
      }
      case Stage.ByPlayer:
        // Reaching the player's radius ends this stage whether or not the probability roll
        // succeeds, so each agent rolls once.
        if (ObjectExtensions.Distance2(pos, player.transform.position) < distance2) {
          inf.stage = Stage.Rearranged;
          if (Random.value <= probability) {
            way = way == route1 ? route2 : route1;
            direction = UpdateDir(direction);
            // Projects the current world position onto the new route and offsets it by a full
            // speed times duration.
            position = way.GetPositionOnSpline(pos).globalPosition + (changeDir ? -1f : 1f) * speed * duration;
            return true;
          }
        }
        break;
    }
    return false;
  }
}
