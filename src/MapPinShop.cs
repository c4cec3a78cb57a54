/*
 * Shop pin for one car class; it counts as completed, and so is disabled, whenever that class is
 * not the current one, unless the class is All.
 */
using UnityEngine;

public class MapPinShop : MapPin
{
    public InfoCarData.CarClass carClass;
    public override bool isCompleted
    {
        get
        {
            return InfoCarData.CurrentCarClass() != carClass
            && carClass != InfoCarData.CarClass.All;
        }
    }
}
