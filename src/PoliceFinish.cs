/*
 * Points the distance label from the player's car to this object when a BossDistance is resolved
 * at start.
 */
using UnityEngine;
using dependency;

public class PoliceFinish : MonoBehaviour
{
    BossDistance distance;
    CarDragRace source;
    void Start()
    {
        this.ResolveObject(out distance);
        this.source = CarDragRace.holder.Resolve("player");
        if (distance)
        {
            distance.gameObject.SetActive(true);
            distance.target = gameObject;
            distance.source = source.gameObject;
        }
    }
}
