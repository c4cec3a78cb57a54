/*
 * Progress is the current fame level divided by the target fameLevel.
 */
using UnityEngine;

public class AchievFame : Achiev
{
    public int fameLevel;

    public override float Progress()
    {

        return Fame.instance.level / (float)fameLevel;
    }
}
