/*
 * While enabled, shows the HUD part registered under partName and hides it again on disable; if
 * the part has a BossDistance, its source is set to the named car and its target to this object.
 */
using UnityEngine;

using dependency;

public class HudPartActivator : MonoBehaviour
{
    public string partName;

    public string carOwner = "player";

    HudParts.HudUIPart part;

    void OnEnable()
    {
        part = this.ResolveType<HudParts.HudUIPart>(partName);

        BossDistance component = part.part.GetComponent<BossDistance>();
        if (component)
        {
            component.target = gameObject;
            component.source = CarDragRace.holder.Resolve(carOwner).gameObject;
        }

        part.part.SetActive(true);
    }

    void OnDisable()
    {
        if (part != null && part.part)
            part.part.SetActive(false);
    }



}
