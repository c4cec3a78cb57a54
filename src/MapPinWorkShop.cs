/*
 * Workshop pin that never completes and drives a CustomTimer. The timer is initialized on enable,
 * hidden each frame while the profile has no workshop data, and shown when IsNull is false;
 * otherwise its active state is left unchanged.
 */
using UnityEngine;

public class MapPinWorkShop : MapPin
{
    [SerializeField]
    private CustomTimer customTimer;

    public override bool isCompleted
    {
        get
        {
            return false;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (customTimer)
        {
            customTimer.Init();
        }
    }

    void Update()
    {
        if (!customTimer)
        {
            return;
        }

        // Without workshop data the timer is hidden and the IsNull check is skipped.
        if (Settings.Instance.profile.ProgressEvents.Workshop == null)
        {
            customTimer.gameObject.SetActive(false);
            return;
        }
        if (!customTimer.IsNull)
        {
            customTimer.gameObject.SetActive(true);
        }
    }
}
