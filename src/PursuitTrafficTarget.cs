/*
 * Finishes a stage once the car comes within desiredDistanceToTarget of a named traffic target,
 * and shows the distance label from the car to that target while active.
 */
using UnityEngine;
using dependency;

public class PursuitTrafficTarget : CarInputController {
    public string targetName;
    public float desiredDistanceToTarget = 50;
    TrafficTarget target;
    public BossDistance bossDistance;
    float dist2;

    void Awake()
    {
        // The radius is squared once here, so later edits to desiredDistanceToTarget move the
        // gizmo but not the finish check.
        this.dist2 = desiredDistanceToTarget * desiredDistanceToTarget;
    }

    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
        {
            this.ResolveObject<TrafficTarget>(out target, targetName);
            this.ResolveObject<BossDistance>(out bossDistance);
        }

        if (bossDistance)
        {
            bossDistance.gameObject.SetActive(state);
            if (state)
            {
                bossDistance.target = target.gameObject;
                bossDistance.source = car.gameObject;
            }
        }
    }

    public override bool CheckFinished(TrackControl track, out bool succedded)
    {
        // Reaching the target ends the stage without success.
        succedded = false;
        return target != null && car.transform.position.Distance2(target.transform.position) <= dist2;
    }

    void OnDrawGizmos()
    {
        if (target)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(target.transform.position, this.desiredDistanceToTarget);
            if (car)
            {
                Gizmos.DrawLine(car.transform.position, target.transform.position);
            }
        }
    }
}
