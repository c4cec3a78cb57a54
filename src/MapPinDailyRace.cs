/*
 * Daily race pin that shows a countdown while the race is inactive. Awake fetches the daily race
 * timer. Each frame Update reads its value and calls PreemptiveCheck. It shows the timer group
 * only when the race is inactive and time remains, and writes the hours, minutes and seconds
 * through SetEstimatedStr.
 */
using UnityEngine;


public class MapPinDailyRace : MapPin
{
    public UILabel timeLabelHours;
    public UILabel timeLabelMin;
    public UILabel timeLabelSec;
    public GameObject timerGroup;

    private TimerEventsContainer.TimerAction timer;

    public override bool isLocked
    {
        get
        {
            return !Settings.Instance.IsDailyRaceActive();
        }
    }

    public override bool isAvailable
    {
        get
        {
            // Reading this property has a side effect: the first time the chapter is available it
            // marks the daily race as activated in the profile and runs the activation check;
            // later reads skip this.
            var avail = base.isAvailable;
            var data = Settings.Instance.profile.ProgressEvents.DailyRace;
            if (avail && !data.Activated)
            {
                Settings.Instance.profile.ProgressEvents.DailyRace.Activated = true;
                NotificationEventsRunner.CheckDailyActivation();
            }
            return avail;
        }
    }

    public static void SetEstimatedStr(int time, UILabel hoursT, UILabel minsT, UILabel secsT)
    {
        // Splits seconds into hours, minutes and seconds. For 3725, seconds are 5, 62 minutes
        // leave 2, and hours are 1, shown as "1", "02", "05". Hours are neither padded nor wrapped
        // at 24.
        int iSecs = time % 60;
        time /= 60;
        int iMins = time % 60;
        int iHours = time / 60;

        if (hoursT)
        {
            hoursT.text = iHours.ToString();
        }
        if (minsT)
        {
            minsT.text = iMins >= 10 ? iMins.ToString() : "0" + iMins.ToString();
        }
        if (secsT)
        {
            secsT.text = iSecs >= 10 ? iSecs.ToString() : "0" + iSecs.ToString();
        }
    }

    /// <summary>
    /// base.Awake is called, so this pin subscribes to its toggle's onChange.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        timer = TimerEventsContainer.Get(TimerEvents.DailyRace);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    void Update()
    {
        // The value is read before PreemptiveCheck, so this frame shows the value from before the
        // check.
        float currTime = timer.value;
        timer.PreemptiveCheck();
        timerGroup.SetActive(!Settings.Instance.IsDailyRaceActive() && currTime > 0);
        if (currTime > 0)
            SetEstimatedStr((int)currTime, timeLabelHours, timeLabelMin, timeLabelSec);
    }
}
