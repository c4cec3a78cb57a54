/*
 * Pin whose availability override only returns the base chapter check, so it behaves like MapPin.
 */
using UnityEngine;

public class MapPinATV : MapPin {

    public override bool isAvailable
    {
        get
        {
            return base.isAvailable;
        }
    }
}
