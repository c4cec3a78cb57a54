/*
 * Drives a map panel for the selected pin, showing a per-race result strip, a countdown, a sign-in
 * prompt or a sync notice depending on whether the pin is a daily race, story boss or online
 * ladder. Setup maps the pin's game mode to a State. Repaint then picks the matching method, which
 * loads the TimerAction for that mode into current and toggles the groups. UpdateBar re-runs Setup
 * only when the pin changes, then enables the race button from RaceLocked. It feeds current's
 * remaining time to the timer and repaints when a completed daily race timer runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyProgressBar : MonoBehaviour
{
    /// <summary>
    /// One slot of the daily strip: reward sprites indexed by reward tier, plus win and lose
    /// markers.
    /// </summary>
    [System.Serializable]
    public class ProgressItem
    {
        public UIWidget group;
        public List<UISprite> reward;
        public UISprite win;
        public UISprite lose;
    }

    public enum State
    {
        DailyRace,
        StoryBoss,
        OnlineLadder,
        Disabled
    }

    public List<ProgressItem> items;

    public GameObject progressGroup;
    public GameObject timerGroup;
    public GameObject onlineSyncGroup;
    public GameObject signInGroup;
    public UIButton signInButton;
    public UILabel signInLabel;
    public string iosSignInMessage = "Sign in to Game Center to take part in Online play.";
    public string commonSignInMessage = "Internet connection needed to take part in Online play.";
    public UILabel messageLabel;
    [SerializeField] private UILabel ttv_messageEndLabel;
    [SerializeField] private UILabel ttv_messageStartLabel;
    [SerializeField] private UILabel ttv_messageIsLocked;
    [SerializeField] private TimerContainer timer;

    public string dailyMessage;
    public string bossMessage;
    public string ladderMessage;
    public Color lockedColor = Color.red;
    public Color notlockedColor = Color.grey;

    public List<AnimatedColor> recolors;
    public List<UIWidget> recolorWidgets;

    private GameObject _cachedGameObject = null;

    /// <summary>
    /// Lazily caches gameObject for SetActive.
    /// </summary>
    public GameObject cachedGameObject
    {
        get
        {
            if (_cachedGameObject == null)
            {
                _cachedGameObject = this.gameObject;
            }

            return _cachedGameObject;
        }
    }

    private bool isLockedTTVOnlineLadder
    {
        get
        {
            // Reads the lock flag of the online ladder pin on the first map of the map screen.
            var mapScreen = ScreenController.instance.GetScreen<MapScreen>(true);
            var pin = mapScreen.mapSelector.maps[0].GetPinByMode(MapPin.GameMode.OnlineLadder);
            return pin.isLocked;
        }
    }

    /// <summary>
    /// Stays Disabled until Setup sees a supported pin; in that state Repaint only shows the
    /// message label.
    /// </summary>
    State state = State.Disabled;
    TimerEventsContainer.TimerAction current = null;

    public void Setup(MapPin pin, UIButton raceButton)
    {
        // Cleared first so that RaceLocked and UpdateBar see no timer left over from the previous
        // pin when this pin is rejected.
        current = null;
        if (!pin)
        {
            state = State.Disabled;
            SetActive(false);
            return;
        }

        switch (pin.gameMode)
        {
            case MapPin.GameMode.DailyRace:
                state = State.DailyRace;
                break;
            case MapPin.GameMode.StoryBoss:
                state = State.StoryBoss;
                break;
            case MapPin.GameMode.OnlineLadder:
                state = State.OnlineLadder;
                break;
            // Any other game mode hides the whole bar.
            default:
                state = State.Disabled;
                SetActive(false);
                return;
        }

        SetActive(true);
        Repaint();
    }

    void Awake()
    {
        if (signInButton)
        {
            signInButton.onClick.Add(new EventDelegate(OnAction));
        }
    }

    void OnAction()
    {
        SocialHelper.instance.ShowSigninUI();
    }

    void OnEnable()
    {
        Repaint();
    }

    void Recolor(bool locked)
    {
        var color = locked ? lockedColor : notlockedColor;
        for (int i = 0; i < recolors.Count; i++)
        {
            recolors[i].color = color;
        }
        
        for (int i = 0; i < recolorWidgets.Count; i++)
        {
            recolorWidgets[i].color = color;
        }
    }

    void Repaint()
    {
        messageLabel.gameObject.SetActive(true);
        switch (state)
        {
            case State.DailyRace:
                RepaintDaily();
                break;
            case State.StoryBoss:
                RepaintBoss();
                break;
            case State.OnlineLadder:
                RepaintOnlineLadder();
                break;
        }
    }

    void RepaintOnlineLadder()
    {
        current = TimerEventsContainer.Get(TimerEvents.OnlineLadder);
        // The countdown shows only while the device has network reachability and the ladder timer
        // has time left; when offline, the sign-in group shows instead.
        timerGroup.SetActive(!RaceLocked() && current.value > 0);
        messageLabel.gameObject.SetActive(true);
        signInGroup.SetActive(RaceLocked());

        if (signInLabel)
        {
            signInLabel.text = commonSignInMessage;
        }

        onlineSyncGroup.SetActive(false);
        progressGroup.SetActive(false);

        messageLabel.text = ladderMessage;

        if (signInButton)
        {
            // The sign-in button stays hidden in this mode; only the label text asks for a
            // connection.
            signInButton.gameObject.SetActive(false);
        }

        Recolor(true);
    }

    void RepaintBoss()
    {
        current = TimerEventsContainer.Get(TimerEvents.BossRace);
        current.Init();
        current.Check();

        signInGroup.SetActive(false);
        onlineSyncGroup.SetActive(false);
        progressGroup.SetActive(false);
        var active = current.value > 0;
        timerGroup.SetActive(active);

        messageLabel.text = bossMessage;

        Recolor(true);
    }

    void RepaintDaily()
    {
        const bool win = true;

        current = TimerEventsContainer.Get(TimerEvents.DailyRace);
        current.Check();

        messageLabel.text = dailyMessage;
        signInGroup.SetActive(false);

        Recolor(true);
        // Outside an active daily race the strip is hidden. A running countdown shows the timer,
        // and a zero value shows the online sync group instead.
        if (!Settings.Instance.IsDailyRaceActive()) 
        {
            progressGroup.SetActive(false);
            var active = current.value > 0;
            onlineSyncGroup.SetActive(!active);
            timerGroup.SetActive(active);
            return;
        }

        progressGroup.SetActive(true);
        timerGroup.SetActive(false);
        onlineSyncGroup.SetActive(false);


        NetworkModel.DailyRace model = Settings.Instance.profile.ProgressEvents.DailyRace;

        // Tracks which reward tier the next slot shows: wins and unplayed races advance it, and
        // losses do not. For results won, lost, unplayed the slots show tiers 0, 1 and 1.
        int activeReward = 0;
        // Expects items to have at least as many slots as the model has elements; the loop below
        // hides any extra slots.
        for (int i = 0; i < model.Elements.Count; i++)
        {
            items[i].group.gameObject.SetActive(true);

            for (int j = 0; j < items[i].reward.Count; j++)
            {
                items[i].reward[j].gameObject.SetActive(j == activeReward);
            }

            if (model.Elements[i].Played)
            {
                items[i].lose.gameObject.SetActive(model.Elements[i].Result == false);
                // Result is compared with the constant true, so exactly one marker shows for a
                // played race.
                items[i].win.gameObject.SetActive(model.Elements[i].Result == win);

                if (model.Elements[i].Result)
                {
                    activeReward++;
                }
            }
            else
            {
                items[i].lose.gameObject.SetActive(false);
                items[i].win.gameObject.SetActive(false);
                activeReward++;
            }
        }

        for (int i = model.Elements.Count; i < items.Count; i++)
        {
            items[i].group.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Locked means one of three things: the daily race is not active, the story boss timer is not
    /// completed, or the online ladder has no internet. Other states use the timer test, as the
    /// boss does.
    /// </summary>
    public bool RaceLocked()
    {
        switch (state)
        {
            case State.DailyRace:
                return !Settings.Instance.IsDailyRaceActive();
            case State.StoryBoss:
                return current != null ? !current.completed : false;
            case State.OnlineLadder:
                return Application.internetReachability == NetworkReachability.NotReachable;
            default:
                return current != null ? !current.completed : false;
        }
    }

    MapPin prev = null;

    public void UpdateBar(MapPin pin, UIButton raceButton)
    {
        // Reference comparison; Setup runs only for a different pin, so state and current persist
        // across repeated calls with the same pin.
        if (pin != prev)
        {
            prev = pin;
            Setup(pin, raceButton);
        }

        if (pin.gameMode == MapPin.GameMode.OnlineLadder)
        {
            SetActive(true);

            bool interactive = !RaceLocked();
            raceButton.isEnabled = interactive;
            // For the online ladder, the race button is hidden while locked, not just disabled.
            raceButton.gameObject.SetActive(interactive);
        }
        else
        {
            raceButton.isEnabled = !RaceLocked();
        }

        if (current == null)
        {
            return;
        }

        current.PreemptiveCheck();

        var time = current.value;
        // Any remaining time above Mathf.Epsilon goes to the countdown; at zero, only the daily
        // race reacts.
        if (time > Mathf.Epsilon)
        {
            timer.SetTime(time);
        }
        else if (state == State.DailyRace)
        {
            // When the daily timer reaches zero and reports completion, daily race notifications
            // are initialised again and the panel is repainted to show the new state.
            if (current.completed)
            {
                NotificationEventsRunner.InitDailyRace();
                Repaint();
            }
            else if (!Settings.Instance.IsDailyRaceActive()) 
            {
                current.Check();
                // If the race is still inactive, the sync group replaces the timer when it is
                // assigned; without it, the timer shows the online value instead.
                if (onlineSyncGroup)
                {
                    timerGroup.SetActive(false);
                    onlineSyncGroup.SetActive(true);
                }
                else
                {
                    timer.SetTime(current.onlineValue);
                }
            }
        }
    }

    public void SetActive(bool active)
    {
        cachedGameObject.SetActive(active);
    }
}
