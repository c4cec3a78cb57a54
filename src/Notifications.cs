/*
 * Connects the game to an Android Java notification service through JNI and AndroidJavaClass. It
 * keeps a running estimate of global time and polls a fixed set of timed local notifications.
 * static_init caches the Java class, the method IDs and the argument arrays that AddNotification,
 * CancelLocalNotification and SetSound reuse, so it must run before them, and Awake calls it
 * first. Global time is read from Java once, then advanced by Unity's unscaled clock.
 * CheckIosEvents creates one NotificationInfo per NotificationType and, every ten seconds,
 * schedules or cancels each one against its remaining time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Notifications : MonoBehaviour
{

    public enum GameEvent {
        DailyRace,
        PackAfterDay3,
        DoubleDropAfterDay5,
        CoolCarAfter13Day,
        FullGas,
        PlatinumCrate,
        Last
    }

    public enum NotificationType {
        Gas,
        PlatinumCrate,
        DailyRace,
        NextChampionship,
        ChampionshipMedian,
        Last
    }

    [Serializable]
    public class Notification
    {
        public string text = string.Empty;
        public string iconName = "icon_bar";
        public int timeout;
        public bool periodic;
        public GameEvent gameEvent;
    }

    /// <summary>
    /// Handle for a scheduled notification. It points back to its info, whose name is used to
    /// cancel it.
    /// </summary>
    private class LocalNotification
    {
        public LocalNotification(NotificationInfo info)
        {
            this.info = info;
        }

        internal NotificationInfo info;
    }
    private class NotificationServices
    {
        static internal void CancelLocalNotification(LocalNotification l)
        {
            try {
                // The Java string is passed through the shared one-element argument array as
                // RemoveNotification's only parameter. Any failure is logged.
                j_args1[0].l = AndroidJNI.NewStringUTF(l.info.name);
                AndroidJNI.CallStaticVoidMethod(j_AlarmService, j_RemoveNotification, j_args1);
            } catch (Exception e) {
                Debug.LogException(e);
            }
        }
        static internal void CancelAllLocalNotifications()
        {
            return;
        }
    }
    /// <summary>
    /// Tracks one notification. Remaining time comes from timer when one is set, otherwise from
    /// timeLeft minus the unscaled time since timeStart. A non-null notification means one is
    /// currently scheduled.
    /// </summary>
    private class NotificationInfo
    {
        internal LocalNotification notification;
        internal TimerEventsContainer.TimerAction timer;
        internal float timeStart;
        internal float timeLeft;
        internal string name;
        internal string title;
        internal string message;
        internal string icon;

        /// <summary>
        /// Drops the handle without cancelling anything, so the next Update schedules the
        /// notification again.
        /// </summary>
        public void Clean()
        {
            notification = null;
        }
        internal void Update()
        {
            // A tick that cancels does not reschedule in the same pass.
            if (!CheckStop())
                CheckStart();
        }

        internal bool CheckStop()
        {
            if (notification == null)
                return false;

            bool stop = false;
            // With under 60 seconds left, the pending notification is cancelled and cleared. The
            // method returns true only in that case.
            if (timer != null)
                stop = timer.value < 60;
            else
                stop = (timeLeft - (Time.unscaledTime - timeStart)) < 60;

            if (stop) {
                NotificationServices.CancelLocalNotification(notification);
                notification = null;
            }
            return stop;
        }

        internal void CheckStart()
        {
            if (notification != null)
                return;

            float time = 0;
            if (timer != null)
                time = timer.value;
            else
                time = timeLeft - (Time.unscaledTime - timeStart);
            // Schedules only when more than 120 seconds remain. Between 60 and 120 seconds an
            // existing notification is kept, but a missing one is not added.
            if (time > 120)
                notification = AddNotification(this, name, (int)time, title, message, icon);
        }
    }

    /// <summary>
    /// JNI handles filled by static_init and reused by later calls.
    /// </summary>
    static AndroidJavaClass javaClass;
    static IntPtr j_AlarmService;
    static IntPtr j_AddTimeoutNotification;
    static IntPtr j_RemoveNotification;
    static IntPtr j_SetSound;
    /// <summary>
    /// Shared argument buffers that are overwritten on each call instead of being allocated.
    /// </summary>
    static jvalue[] j_args1;
    static jvalue[] j_args7;

    public static void static_init()
    {
        try {
            javaClass = new AndroidJavaClass("com.selsario.notifications.AlarmService");
            j_AlarmService = AndroidJNI.FindClass("com/selsario/notifications/AlarmService");
            // FindClass returns a local reference, and NewGlobalRef turns it into one that stays
            // valid for later calls.
            j_AlarmService = AndroidJNI.NewGlobalRef(j_AlarmService);
            // The signature takes four strings, a long and two booleans and returns void, matching
            // the slot order of j_args7.
            j_AddTimeoutNotification = AndroidJNI.GetStaticMethodID(j_AlarmService, "AddTimeoutNotification", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;JZZ)V");
            j_RemoveNotification = AndroidJNI.GetStaticMethodID(j_AlarmService, "RemoveNotification", "(Ljava/lang/String;)V");
            j_SetSound = AndroidJNI.GetStaticMethodID(j_AlarmService, "SetSound", "(Z)V");
            j_args1 = new jvalue[1];
            j_args7 = new jvalue[7];
        } catch (Exception e) {
            Debug.LogException(e);
        }
        // Runs even if JNI setup threw. In that case _GetGlobalTime logs the error and the base
        // time becomes 0.
        InitTimes(_GetGlobalTime());
    }

    static DateTime debugTimestamp = new DateTime(2015, 6, 18);

    private static LocalNotification AddNotification(NotificationInfo info, string name, int seconds, string title, string body, string icon)
    {
        // Zero or negative seconds give null, so the info stays unscheduled and CheckStart tries
        // again on a later tick.
        if (seconds <= 0)
            return null;

        LocalNotification result = new LocalNotification(info);
        try {
            j_args7[0].l = AndroidJNI.NewStringUTF(name);
            // Title, body and icon go through LocaleContainer.Process, while the name is passed
            // unchanged as the key.
            j_args7[1].l = AndroidJNI.NewStringUTF(LocaleContainer.Process(title));
            j_args7[2].l = AndroidJNI.NewStringUTF(LocaleContainer.Process(body));
            j_args7[3].l = AndroidJNI.NewStringUTF(LocaleContainer.Process(icon));
            j_args7[4].j = seconds;
            j_args7[5].z = true;
            j_args7[6].z = true;
            AndroidJNI.CallStaticVoidMethod(j_AlarmService, j_AddTimeoutNotification, j_args7);
        } catch (Exception e) {
            Debug.LogException(e);
        }

        // The handle is returned even if the JNI call threw, so the info treats the notification
        // as scheduled.
        return result;
    }

    public static long ReinitGlobalTimer()
    {
        // Asks Java to refresh its global time before reading it, then rebases the local estimate
        // on the new value.
        _ForceUpdateGlobalTime();
        long global = _GetGlobalTime();
        InitTimes(global);
        return global;
    }

    static long globalTimeAtStart;
    static float unityTimeAtStart;

    /// <summary>
    /// Stores a pair of Java global time and Unity unscaled time, which GetGlobalTime extrapolates
    /// from.
    /// </summary>
    public static void InitTimes(long globalTime)
    {
        globalTimeAtStart = globalTime;
        unityTimeAtStart = Time.unscaledTime;
    }

    public static void OnResetGlobal(long newGlobal)
    {
        // Rebases locally first, then pushes the same value to the Java side.
        InitTimes(newGlobal);
        SetGlobalTime(newGlobal);
    }

    public static void OnAfterResetGlobal()
    {
        // Timers and the tournament pin are rebuilt after the global time changes.
        TimerEventsContainer.ReInit();
        MapPinTournament.SetupTimer();
    }

    private bool notificationsSetuped;
    /// <summary>
    /// The array is indexed by NotificationType.
    /// </summary>
    private NotificationInfo[] iosNotifications = new NotificationInfo[(int)NotificationType.Last];

    public string notificationTitle = "Nitro Nation Stories";
    public string gasText = "Tank full of gasoline. Let`s race!";
    public string gasIconName = "push_icon_1";
    public string platinumCrateText = "Free Platinum Crate waits you!";
    public string platinumCrateIcon = "push_icon_3";
    public string dailyRaceText = "Daily race with special prize is available!";
    public string dailyRaceIcon = "push_icon_2";
    public string doubleDropMessage = "Double drop for 24h";
    public string packAfterDay3Message = "You got a package with {0}$ and some upgrades from friend!";
    public string newCarMessage = "You have got a new car!";
    public string noNewCarMessage = "You already own all cars in this class!";

    public string championshipStart = "Underground tournament for REAL REWARDS now open!";
    public string championshipStartIcon = "push_icon_6";
    public string championshipMedian = "2 days left to win REAL REWARDS in Underground Tourney";
    public string championshipMedianIcon = "push_icon_6";

    /// <summary>
    /// Sent to Java by SetNotificationTranslations, one entry per gameEvent name.
    /// </summary>
    public List<Notification> notifications = new List<Notification>();
    public List<Reward> day3pack = new List<Reward>();
    public int day3Money = 10000;
    public bool disableExtNotifications = false;
    /// <summary>
    /// External notifications stay disabled until this game event has occurred.
    /// </summary>
    public GameEvents.Event startEvent = GameEvents.Event.TutorialRace7Win;

    void Awake()
    {
        // A second copy disables itself instead of being destroyed, and Start ignores it.
        if (_instance) {
            enabled = false;
            return;
        }
        _instance = this;
        DontDestroyOnLoad(_instance);
        static_init();
        // Runs after static_init because setup calls into the cached Java class.
        TrySetupNotifications_impl();
        gameObject.AddComponent<TimerEventsContainer>();
    }

    void Start()
    {
        if (this != _instance)
            return;
        SetNotificationTranslation("gas", notificationTitle, gasText);
    }

    public static Notifications Instance {
        get { return _instance; }
    }

    private static Notifications _instance;

    public static void TrySetupNotifications()
    {
        if (_instance)
            _instance.TrySetupNotifications_impl();
    }

    void TrySetupNotifications_impl()
    {
        // After the first successful setup, later calls only send LastPlayNotification. While
        // notifications are disabled the flag stays false, so every call keeps clearing them.
        if (notificationsSetuped) {
            LastPlay();
            return;
        }
        if (!_ExtNotificationsEnabled) {
            ClearExtNotifications();
            return;
        }

        notificationsSetuped = true;
        ClearExtNotifications();
    }

    public void ClearExtNotifications()
    {
        try {
            javaClass.CallStatic("ClearAllTimeoutNotification");
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    public static void LastPlay()
    {
        if (!_instance)
            return;
        try {
            javaClass.CallStatic("LastPlayNotification");
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    public static void SetGlobalTime(long global)
    {
        try {
            javaClass.CallStatic("SetGlobalTime", global);
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    public static void SetSound(bool state)
    {
        if (!_instance)
            return;
        try {
            j_args1[0].z = state;
            AndroidJNI.CallStaticVoidMethod(j_AlarmService, j_SetSound, j_args1);
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    static int UpdateRefillTime(int seconds)
    {
        // For example, 30 gives 0, 600 gives 3600 and 7200 stays 7200.
        return seconds <= 60 ? 0 : Mathf.Max(3600, seconds);
    }

    public static void RefillIn(int seconds)
    {
        if (!_instance)
            return;
        // A value of 0 means the gas entry's CheckStart schedules nothing.
        _instance.UpdateGasIosNotification(UpdateRefillTime(seconds));
    }

    public void SetNotificationInfo(Notification ninf)
    {
        try {
            // Unlike AddNotification, the last boolean is sent as false.
            javaClass.CallStatic("AddTimeoutNotification", ninf.gameEvent.ToString(),
                LocaleContainer.Process(notificationTitle),
                LocaleContainer.Process(ninf.text), ninf.iconName, (long)ninf.timeout, ninf.periodic, false);
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    static void SetNotificationTranslation(string name, string title, string text)
    {
        try {
            javaClass.CallStatic("SetNotificationTranslation", name, LocaleContainer.Process(title), LocaleContainer.Process(text));
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    public static long GetGlobalTime()
    {
        // For example, a base of 1000000 taken at unscaled time 5.0 and read at 65.5 gives
        // 1000060, with the fraction truncated.
        return globalTimeAtStart + (long)(Time.unscaledTime - unityTimeAtStart);
    }

    static void _ForceUpdateGlobalTime()
    {
        try {
            javaClass.CallStatic("ForceUpdateGlobalTime");
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    static long _GetGlobalTime()
    {
        try {
            return javaClass.CallStatic<long>("GetGlobalTime");
        } catch (Exception e) {
            Debug.LogException(e);
            // On failure the caller gets 0, which then becomes the base for GetGlobalTime.
            return 0;
        }
    }

    public static long GlobalTimeAtStart { get { return globalTimeAtStart; } }

    public static bool ExtNotificationsEnabled { get { return _instance && _instance._ExtNotificationsEnabled; } }

    bool _ExtNotificationsEnabled {
        get {
            // Reads its settings from _instance, not from this.
            return !_instance.disableExtNotifications && GameEvents.EventState(startEvent);
        }
    }

    public static void SetNotificationTranslations()
    {
        if (_instance)
            _instance.SetNotificationsTranslation_impl();
    }

    void SetNotificationsTranslation_impl()
    {
        // Translations are skipped entirely when external notifications are switched off in the
        // Inspector.
        if (disableExtNotifications)
            return;
        foreach (var ninf in notifications) {
            SetNotificationTranslation(ninf.gameEvent.ToString(), notificationTitle, ninf.text);
        }
    }

    void UpdateGasIosNotification(int seconds)
    {
        // The gas entry stays null until CheckIosEvents has run, and until then RefillIn has no
        // effect.
        NotificationInfo inf = iosNotifications[(int)NotificationType.Gas];
        if (inf != null)
        {
            inf.timeStart = Time.unscaledTime;
            inf.timeLeft = seconds;
            // A pending gas notification is cancelled first so it can be rescheduled with the new
            // time.
            if (inf.notification != null) {
                NotificationServices.CancelLocalNotification(inf.notification);
                inf.notification = null;
            }
            inf.CheckStart();
        }
    }

    internal static void StartEvents()
    {
        if (!_instance)
            return;
        _instance.StartCoroutine(_instance.CheckIosEvents());
    }

    static int checkerId;
    IEnumerator CheckIosEvents()
    {
        // Each start increments checkerId. An older loop sees the mismatch when it next wakes and
        // exits, so only the newest loop keeps polling.
        int currCheker = ++checkerId;
        // Entries are created only if missing and then reused. The gas entry has no timer and
        // relies on timeStart and timeLeft set by RefillIn.
        if (iosNotifications[(int)NotificationType.DailyRace] == null) {
            iosNotifications[(int)NotificationType.DailyRace] = new NotificationInfo {
                name = GameEvent.DailyRace.ToString(),
                timer = TimerEventsContainer.Get(TimerEvents.DailyRace),
                title = notificationTitle,
                message = dailyRaceText,
                icon = dailyRaceIcon
            };
        }
        if (iosNotifications[(int)NotificationType.PlatinumCrate] == null) {
            iosNotifications[(int)NotificationType.PlatinumCrate] = new NotificationInfo {
                name = GameEvent.PlatinumCrate.ToString(),
                timer = TimerEventsContainer.Get(TimerEvents.PlatinumCrate),
                title = notificationTitle,
                message = platinumCrateText,
                icon = platinumCrateIcon
            };
        }
        if (iosNotifications[(int)NotificationType.Gas] == null) {
            iosNotifications[(int)NotificationType.Gas] = new NotificationInfo {
                name = "gas",
                title = notificationTitle,
                message = gasText,
                icon = gasIconName
            };
        }
        if (iosNotifications[(int)NotificationType.NextChampionship] == null) {
            iosNotifications[(int)NotificationType.NextChampionship] = new NotificationInfo {
                name = "NextChamp",
                timer = TimerEventsContainer.Get(TimerEvents.NextChampionship),
                title = notificationTitle,
                message = championshipStart,
                icon = championshipStartIcon
            };
        }
        if (iosNotifications[(int)NotificationType.ChampionshipMedian] == null) {
            iosNotifications[(int)NotificationType.ChampionshipMedian] = new NotificationInfo {
                name = "ChampMedian",
                timer = TimerEventsContainer.Get(TimerEvents.ChampionshipMedian),
                title = notificationTitle,
                message = championshipMedian,
                icon = championshipMedianIcon
            };
        }

        NotificationServices.CancelAllLocalNotifications();
        for (int i = 0; i < (int)NotificationType.Last; ++i) {
            // Dropping every handle makes the first pass re-add each notification that is still
            // more than 120 seconds away.
            iosNotifications[i].Clean();
        }
        while (currCheker == checkerId) {
            for (int i = 0; i < (int)NotificationType.Last; ++i) {
                iosNotifications[i].Update();
            }
            // WaitForSeconds uses scaled time, so the ten-second poll follows the game's time
            // scale.
            yield return new WaitForSeconds(10);
        }
    }
}
