/*
 * Tests career progress, level and fame rewards, game timers, saved game events and the stage
 * event dispatch, each against a fresh Settings. The constructor points GAME_DATA_DIR at a new
 * temporary folder and drops any kept Settings, so the next use of Settings.Instance builds one
 * that reads and writes there. Helpers create every scene object through Make, and Dispose
 * destroys them and the Settings object again. The Race helper stands in for the race stages: it
 * sets the level on Settings, then drives RaceStats through reset, stage start, stage completion
 * and saving to the profile, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class CareerTests : IDisposable
{
    // A stage of the race that keeps the events it is handed.
    class EventsStage : StageBase
    {
        /// <summary>
        /// Every event handed to this stage, in arrival order, so a test can check which events
        /// reached it and how many.
        /// </summary>
        public readonly List<StageEvent> got = new List<StageEvent>();

        public override void OnEvent(StageEvent eventId, CarDragRace correspondingCar)
        {
            got.Add(eventId);
        }
    }

    /// <summary>
    /// Each object built through Make, so that Dispose can destroy them all and no object carries
    /// over into another test.
    /// </summary>
    readonly List<GameObject> made = new List<GameObject>();

    public CareerTests()
    {
        // xUnit builds a new instance of the class for each test, so each test gets its own empty
        // data folder.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        // Drops a Settings left by an earlier test, so the first use of Settings.Instance here
        // loads from the new folder.
        DropSettings();
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
        DropSettings();
    }

    static void DropSettings()
    {
        // The Unity bool conversion is false for a null or destroyed object, so this is a no-op
        // when no Settings exists.
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the scene root.
        go.transform.parent = parent;
        made.Add(go);
        return go;
    }

    // A chapter as a scene holds it: the sequence object with its levels as children, listed in order.
    LevelsSequence Chapter(string name, params string[] levels)
    {
        // Index 0 of levelsSequence is the chapter's first level, and the asserts below rely on
        // that order.
        var chapter = Make(name).AddComponent<LevelsSequence>();
        foreach (string level in levels)
            chapter.levelsSequence.Add(Make(level, chapter.transform).AddComponent<LevelData>());
        return chapter;
    }

    // The player's car, asleep (inactive) as a car is between races.
    CarDragRace PlayerCar()
    {
        var go = Make("player_car");
        // Made inactive before its components are added, so their Awake and OnEnable do not run
        // here.
        go.SetActive(false);
        go.AddComponent<CarUpgradeData>();
        var car = go.AddComponent<CarDragRace>();
        car.driverName = "player";
        car.notifyAsPlayerCar(0);
        return car;
    }

    // One race of the level, as the race stages report it; RaceOver then records the result.
    static void Race(RaceStats stats, CarDragRace car, LevelData level, bool finished)
    {
        // The level reaches the stats only through Settings.Instance.levelData, so it is set
        // before the stats are reset.
        Settings.Instance.levelData = level;
        stats.Reset();
        stats.OnStageStart(car);
        // The finished flag decides between a win and a loss for this race.
        stats.OnStageComplete(car, finished);
        // The result goes into the profile only at this call.
        stats.SaveStatsToProfile();
    }

    [Fact]
    public void AWonLevelOpensTheNextAndTheLastWinCompletesTheChapterAndOpensTheNext()
    {
        LevelsSequence chapter = Chapter("Chapter1", "Race1", "Race2");
        // The event pushed when this chapter completes; the test expects it in DelayedEvents only
        // after the last level is won.
        chapter.onComplete = GameEvents.Event.RaceWinStory;
        LevelsSequence next = Chapter("Chapter2", "Race3");
        // Chapter2 opens once Race2, the last level of Chapter1, is complete.
        next.openAfter.Add(chapter.levelsSequence[1]);

        Make("InfoCarData").AddComponent<InfoCarData>();
        GameObject race = Make("Race");
        race.AddComponent<WinConditionalController>();
        var stats = race.AddComponent<RaceStats>();
        // One frame, so that Start runs on the race components before any race is reported.
        Frames.Step();
        CarDragRace car = PlayerCar();

        // A loss marks Race1 as played but opens nothing, so Race1 stays the last available level.
        Race(stats, car, chapter.levelsSequence[0], false);
        Assert.True(LevelsSequence.LevelIsPlayed("Race1"));
        Assert.Same(chapter.levelsSequence[0], chapter.LastAvailableLevel());

        // Winning Race1 opens Race2. Chapter2 stays closed because Race2 is not won yet, and no
        // chapter event is queued yet.
        Race(stats, car, chapter.levelsSequence[0], true);
        Assert.Same(chapter.levelsSequence[1], chapter.LastAvailableLevel());
        Assert.False(next.ChapterIsAvailable(false));
        Assert.Empty(Settings.Instance.profile.ProgressEvents.DelayedEvents);

        // Winning the last level completes the chapter, opens Chapter2 and queues the chapter's
        // RaceWinStory event once.
        Race(stats, car, chapter.levelsSequence[1], true);
        Assert.True(chapter.ChapterIsCompleted());
        Assert.True(next.ChapterIsAvailable(false));
        Assert.Equal(new[] { (int)GameEvents.Event.RaceWinStory }, Settings.Instance.profile.ProgressEvents.DelayedEvents);

        // A later loss keeps the won level complete.
        Race(stats, car, chapter.levelsSequence[0], false);
        Assert.True(LevelsSequence.LevelIsComplete("Race1"));
    }

    [Fact]
    public void LevelRewardsAddTheirAmountOnceEachApplyAndTwiceInADoubleDrop()
    {
        // The store is set up with the game's shop description before any reward is paid.
        SoomlaStore.Initialize(new ShopDescription());
        var level = Make("Race1").AddComponent<LevelData>();
        level.rewards.Add(new Reward(Reward.Type.Money) { money = 500 });
        level.rewards.Add(new Reward(Reward.Type.Premium) { premium = 3 });

        // With no double drop active, one apply pays the amounts as listed: 500 money and 3
        // premium.
        level.ApplyRewards();
        Assert.Equal(500, Settings.Instance.fund.common);
        Assert.Equal(3, Settings.Instance.fund.premium);

        // The code keeps no mark of a paid result: each apply pays again (the race pays once, on RaceOver).
        var events = Settings.Instance.profile.ProgressEvents;
        // The double-drop window runs from the current game time to 60 seconds later, so the next
        // apply falls inside it. That apply pays 2 × 500 = 1000 on top of 500, giving 1500, and 2
        // × 3 = 6 on top of 3, giving 9.
        events.DoubleDropStart = Notifications.GetGlobalTime();
        events.DoubleDropUntil = events.DoubleDropStart + 60;
        level.ApplyRewards();
        Assert.Equal(1500, Settings.Instance.fund.common);
        Assert.Equal(9, Settings.Instance.fund.premium);
    }

    [Fact]
    public void TwoFameLevelsReachedBeforeTheirRewardsAreShownPayEachLevelOnce()
    {
        SoomlaStore.Initialize(new ShopDescription());
        var fame = Make("Fame").AddComponent<Fame>();
        fame.defaultLevelReward.Add(new Reward(Reward.Type.Money) { money = 100 });

        // Level 2 starts at 50 fame and level 3 at 150.
        fame.AddFame(50);
        fame.AddFame(100);
        Assert.Equal(3, fame.level);
        // Two level steps at 100 each give 200 in the fund, so each level pays once even though
        // both were reached in this call sequence.
        Assert.Equal(200, Settings.Instance.fund.common);
        // The pending rewards still hold both levels for display (100 + 100), and taking them does
        // not pay again.
        Assert.Equal(200, Reward.GetSumReward(fame.TakeAllRewards()).money);
    }

    [Fact]
    public void ATimerEndsByTheGameClockAndIsShownCountingDown()
    {
        // Fixes the game clock at 1000000, so a 2-second timer ends at exactly 1000002.
        Notifications.InitTimes(1000000);
        Make("Timers").AddComponent<TimerEventsContainer>();
        TimerEventsContainer.TimerAction timer = TimerEventsContainer.Get(TimerEvents.OnlineLadder);
        timer.Start(2);
        Assert.Equal(1000002, Settings.Instance.profile.ProgressEvents.OnlineTimers[(int)TimerEvents.OnlineLadder].EndTime);
        Assert.False(timer.completed);

        GameObject shown = Make("Timer");
        var container = shown.AddComponent<TimerContainer>();
        container.label = shown.AddComponent<UILabel>();
        var custom = shown.AddComponent<CustomTimer>();
        custom.timerEvent = TimerEvents.OnlineLadder;
        custom.timer = container;
        // The test expects the label to read 00:00:01 after Init and one frame.
        custom.Init();
        Frames.Step();
        Assert.Equal("00:00:01", container.label.text);
        Assert.False(custom.IsNull);

        // One second in, the timer is still running. After two more seconds, three in all, it is
        // past its end time: the timer completes, the shown timer reports IsNull and the label
        // rests at 00:00:00.
        Frames.RunFor(1f);
        Assert.False(timer.completed);
        Frames.RunFor(2f);
        Assert.True(timer.completed);
        Assert.True(custom.IsNull);
        Assert.Equal("00:00:00", container.label.text);

        // The black market's free crates are due once the saved end time has passed.
        var market = Settings.Instance.profile.ProgressEvents.Blackmarket;
        // The iron crate is due 60 seconds from now, so it is not complete.
        market.IronDoneTime = Notifications.GetGlobalTime() + 60;
        // An end time equal to the current game time already counts as complete.
        market.PlatinumDoneTime = Notifications.GetGlobalTime();
        Assert.False(BlackMarketTimer.instance.IsIronTimerComplete);
        Assert.True(BlackMarketTimer.instance.IsPlatinumTimerComplete);
    }

    [Fact]
    public void APushedEventIsKeptInTheSavedProfile()
    {
        // A new profile starts with the event unset.
        Assert.False(GameEvents.EventState(GameEvents.Event.TutorialRace1Win));
        GameEvents.Push(GameEvents.Event.TutorialRace1Win);
        Assert.True(GameEvents.EventState(GameEvents.Event.TutorialRace1Win));

        // Steps of a sequence: each push takes the first step not reached yet.
        GameEvents.Push(GameEvents.Event.TutorialUpgrade1Drag, GameEvents.Event.TutorialUpgrade2Drag);
        GameEvents.Push(GameEvents.Event.TutorialUpgrade1Drag, GameEvents.Event.TutorialUpgrade2Drag);
        Assert.Equal((int)GameEvents.Event.TutorialUpgrade2Drag, Settings.Instance.profile.ProgressEvents.LastTutorEvent);

        // After saving, the Settings is dropped, so the checks below read from the profile that
        // the next Settings loads from the file.
        Settings.Instance.SaveProfile();
        DropSettings();
        Assert.True(GameEvents.EventState(GameEvents.Event.TutorialRace1Win));
        Assert.True(GameEvents.EventState(GameEvents.Event.TutorialUpgrade2Drag));
        // Step 3 was never pushed, so it stays unset after reloading.
        Assert.False(GameEvents.EventState(GameEvents.Event.TutorialUpgrade3Drag));
    }

    [Fact]
    public void StagesManagerHandsAnEventToItsProcessorsThenToTheActiveStagesUnlessTaken()
    {
        var manager = Make("Race").AddComponent<StagesManager>();
        var stage = Make("Stage").AddComponent<EventsStage>();
        stage.generators = new List<ControllerGenerator>();
        stage.controllers = new List<CarController>();
        // An active stage is one that the manager hands events to. StageEnded below takes it out
        // again.
        stage.activate();
        CarDragRace car = PlayerCar();

        var seen = new List<CarDragRace>();
        // Returning false leaves the event untaken, so it goes on to the active stages. The take
        // processor returns true, which stops its event at the processors.
        StagesManager.EventProcessor count = (c, e) => { seen.Add(c); return false; };
        StagesManager.EventProcessor take = (c, e) => true;
        StagesManager.SetupProcessor(count, StageBase.StageEvent.NearMiss);
        StagesManager.SetupProcessor(take, StageBase.StageEvent.Busted);

        // NearMiss passes through the counting processor and then reaches the stage. Busted is
        // taken by its processor, so the stage never sees it. The manager still records the car
        // that sent the event.
        StagesManager.ProcessEvent(StageBase.StageEvent.NearMiss, car);
        StagesManager.ProcessEvent(StageBase.StageEvent.Busted, car);
        Assert.Equal(new[] { car }, seen);
        Assert.Same(car, manager.lastEventFrom);
        Assert.Equal(new[] { StageBase.StageEvent.NearMiss }, stage.got);

        // With the processor removed and the stage ended, a further NearMiss reaches neither, so
        // both counts stay at one.
        StagesManager.RemoveProcessor(count, StageBase.StageEvent.NearMiss);
        manager.StageEnded(stage);
        StagesManager.ProcessEvent(StageBase.StageEvent.NearMiss, car);
        Assert.Single(seen);
        Assert.Single(stage.got);
    }
}
