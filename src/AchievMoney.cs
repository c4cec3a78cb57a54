/*
 * Progress is the fund's common balance over the needed common amount.
 */
using UnityEngine;

public class AchievMoney : Achiev
{

    public double needCommonValue;

    public override float Progress()
    {

        return (float)(Settings.Instance.fund.common / needCommonValue);
    }
}
