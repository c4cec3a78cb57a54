/*
 * Static helpers for timed events: the three-slot daily race cycle and its timer, the day-3
 * money-and-upgrade pack, and the new-car grant. The current chapter comes from the map screen's
 * highest available map. It picks the car class and scales the pack's money. Process is the entry
 * point that starts notification polling and checks whether a new daily race cycle is due.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationEventsRunner
{
    /// <summary>
    /// One day in seconds: 60 * 60 * 24 = 86400.
    /// </summary>
    public const int dailyRaceInterval = 60 * 60 * 24;
    public static int chapter = 1;

    public static long DailyRaceInterval { get { return dailyRaceInterval; } }

    static int Pack3Money()
    {
        // For example, chapter 2 with day3Money 10000 gives 20000.
        return chapter * Notifications.Instance.day3Money;
    }

    static void SetChapter() {
        MapScreen mapScreen = ScreenController.instance.GetScreen<MapScreen>(true);
        // A maxAvailableMap of 0 gives chapter 1.
        chapter = mapScreen.mapSelector.maxAvailableMap + 1;
    }

    public static void CheckDaily()
    {
        var dailyRace = Settings.Instance.profile.ProgressEvents.DailyRace;
        // The list is cleared only when its last element has been played. Refilling is left to
        // InitDailyRace.
        if (dailyRace.Elements.Count > 0 && dailyRace.Elements[dailyRace.Elements.Count - 1].Played) {
            dailyRace.Elements.Clear();
            Settings.Instance.SaveProfile();
        }
    }

    public static void CheckDailyActivation()
    {
        var netEvents = Settings.Instance.profile.ProgressEvents;
        var dailyRace = netEvents.DailyRace;
        if (dailyRace.Activated) {
            // A new cycle starts on first activation, when LastDailyRaceEnd is still 0, or once
            // the daily timer reports completed.
            if (dailyRace.LastDailyRaceEnd == 0 || TimerEventsContainer.Get(TimerEvents.DailyRace).completed) {
                InitDailyRace();
            }
        }
    }

    public static void Process()
    {
        Notifications.StartEvents();
        CheckDailyActivation();

        // The global-time reset runs only while external notifications are enabled.
        if (!Notifications.ExtNotificationsEnabled)
            return;

        Settings.Instance.ResetLastGlobal();
    }

    static void OnDoubleDropClose()
    {
        CarInfoDesk.forceUpdateButtons = true;
    }

    static void NewCar()
    {
        SetChapter();

        // Offsets the class from Chapter1 by chapter - 1. For example, chapter 3 gives the enum
        // value two past Chapter1.
        InfoCarData.CarClass carClass = (InfoCarData.CarClass)((int)InfoCarData.CarClass.Chapter1 + chapter - 1);

        List<InfoCarData.CarInfo> carInfos = InfoCarData.instance.carInfo.FindAll(c => c.carClass == carClass && !InfoCarData.IsLocked(c.id));
        // Sorts the most expensive cars first. The price difference is cast to int for the
        // comparison.
        carInfos.Sort((c1, c2) => (int)(c2.priceCommon - c1.priceCommon));

        var currentCars = Settings.Instance.profile.Cars;
        for (int i = 0; i < carInfos.Count; ++i) {
            InfoCarData.CarInfo carInfo = carInfos[i];
            string id = carInfo.id;
            // Grants the first unowned car in price order, makes it current and saves the profile.
            // If every candidate is owned, the loop ends and the no-new-car dialog is shown.
            if (currentCars.FindIndex(c => c.Model == id) == -1) {
                Settings.Instance.AddCar(carInfo.id, 1, UpgradeData2.UpgradeGrade.Nothing);
                Settings.Instance.profile.CurrentCar = carInfo.id;
                Settings.Instance.SaveProfile();
                CongratDialog.ShowDialog(Notifications.Instance.newCarMessage, GotCar);
                return;
            }
        }
        CongratDialog.ShowDialog(Notifications.Instance.noNewCarMessage, null);
    }

    public static void GotCar()
    {
        if (ScreenController.instance.currentScreen == "MapScreen_3dmap")
            ScreenController.instance.PopScreen();
        CarShower carShower = CarShower.holder.Resolve();
        if (carShower)
            carShower.Reset();
        CarInfoDesk.forceUpdateButtons = true;
    }

    public static void GotPack()
    {
        SetChapter();
        // Every reward in the list is set to the current chapter's car class before it is applied.
        List<Reward> rewards = new List<Reward>(Notifications.Instance.day3pack);
        foreach (Reward reward in rewards) {
            reward.carClass = (InfoCarData.CarClass)((int)InfoCarData.CarClass.Chapter1 + chapter - 1);
        }
        Money.AddIt(new Money(Pack3Money(), 0));
        LevelData.ApplyRewards(rewards);
        UpgradeShopShow screen = ScreenController.instance.GetScreen<UpgradeShopShow>(true);
        screen.rewards = rewards;
        ScreenController.instance.PushScreen<UpgradeShopShow>(true, true);
        CarInfoDesk.forceUpdateButtons = true;
    }

    public static void InitDailyRace()
    {
        var dailyRace = Settings.Instance.profile.ProgressEvents.DailyRace;
        dailyRace.Elements.Clear();
        dailyRace.Elements.Add(new NetworkModel.DailyRaceElement(false, false));
        dailyRace.Elements.Add(new NetworkModel.DailyRaceElement(false, false));
        dailyRace.Elements.Add(new NetworkModel.DailyRaceElement(false, false));
        dailyRace.UsedCars.Clear();

        long globalTime = Notifications.GetGlobalTime();
        long interval = NotificationEventsRunner.DailyRaceInterval;
        var dailyTimer = TimerEventsContainer.Get(TimerEvents.DailyRace);
        // On the first run, or while the timer still has time left, the cycle starts now with a
        // full interval.
        if (dailyRace.LastDailyRaceEnd == 0 || dailyTimer.value > 0)
        {
            dailyRace.LastDailyRaceEnd = globalTime;
            dailyTimer.Start(interval);
        }
        else
        {
            // An overdue timer has a negative value, and only its remainder modulo one day is kept
            // so cycles stay aligned. For example, a value of -90000 gives rest 3600,
            // LastDailyRaceEnd = now - 3600 and a timer of 82800.
            long rest = ((long)(Mathf.Abs(dailyTimer.value)) % interval);
            dailyRace.LastDailyRaceEnd = globalTime - rest;
            dailyTimer.Start(interval - rest);
        }
    }

    /// <summary>
    /// Only the elements are cleared. The daily timer and LastDailyRaceEnd are left as they are.
    /// </summary>
    public static void OnFinishDailyRaces() {
        var dailyRace = Settings.Instance.profile.ProgressEvents.DailyRace;
        dailyRace.Elements.Clear();
    }
}
