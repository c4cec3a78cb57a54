/*
 * Online ladder pin that is unavailable while the account is locked and counts as locked until
 * unclockLevel is complete. On enable it records whether a daily reward is pending. Each frame the
 * prize widget shows only when a reward is pending and the day timer has run out.
 */
using UnityEngine;

public class MapPinOnlineLadder : MapPin
{
    public UIWidget prize;
    [SerializeField]
    private LevelData unclockLevel;

    private bool showReward;
    private TimerEventsContainer.TimerAction dayTimer;

    public override bool isAvailable
    {
        get
        {
            if (Settings.Instance.profile.Account.ILocked)
            {
                return false;
            }
            return base.isAvailable;
        }
    }

    public override bool isLocked
    {
        get
        {
            return !LevelsSequence.LevelIsComplete(unclockLevel.name);
        }
    }


    protected override void Awake()
    {
        base.Awake();
        dayTimer = TimerEventsContainer.Get(TimerEvents.OnlineLadder);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        var staticData = Settings.Instance.profile.ProgressEvents.OnlineLadder;
        showReward = false;
        if (staticData != null)
        {
            // A missing OnlineLadder record leaves showReward false.
            showReward = staticData.PossibleDailyReward > 0;
        }
    }


    private void Update()
    {
        if (prize)
        {
            // A timer value at or below Epsilon counts as expired.
            prize.cachedGameObject.SetActive(showReward && dayTimer.value <= Mathf.Epsilon);
        }
    }
}
