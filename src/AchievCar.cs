/*
 * Reports full progress once any owned car's model maps to the configured class, and zero
 * otherwise.
 */
using UnityEngine;

public class AchievCar : Achiev
{
    public InfoCarData.CarClass carClass;
        
    public override float Progress() {
        foreach( var c in (Settings.Instance.profile.Cars) ){
            if( ( InfoCarData.CarClassByName(c.Model) == carClass)  ) return 1f;
        }
        return 0;
    }
}
