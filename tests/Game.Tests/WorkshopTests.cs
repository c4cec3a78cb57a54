using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WorkshopTests : IDisposable
{
    readonly List<GameObject> made = new List<GameObject>();

    public WorkshopTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        // The store registers its currencies on first use; a new data folder holds no money.
        ShopDescription.ClearObsoleteCurrencies();
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    GameObject Make(string name, bool active = true, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null)
            go.transform.parent = parent.transform;
        else
            made.Add(go);
        return go;
    }

    static T Child<T>(GameObject parent) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    // The screen controller with the given prototypes, held under an inactive holder as prefabs are.
    ScreenController Screens(params GameObject[] prefabs)
    {
        GameObject go = Make("UI", false);
        var screens = go.AddComponent<ScreenController>();
        screens.lazyInitialization = true;
        typeof(ScreenController).GetField("_preloadList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screens, new List<string>());
        screens.linked_prefabs_screens.AddRange(prefabs);
        go.SetActive(true);
        return screens;
    }

    GameObject MsgBoxPrefab()
    {
        GameObject prefab = Make("WarningPopup", false);
        var box = prefab.AddComponent<MsgBox>();
        box.label = Child<UILabel>(prefab);
        box.button = Child<UIButton>(prefab);
        return prefab;
    }

    [Fact]
    public void TheLadderSignsInToConnectAndStopsThereWhenSignInIsRefused()
    {
        ScreenController screens = Screens(MsgBoxPrefab());
        // Sign-in was tried once before and cloud saves are off, so only the ladder asks for one.
        Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried = true;
        Settings.Instance.profile.Account.ConnectToGooglePlus = false;
        Make("Social").AddComponent<SocialHelper>();
        OnlineLadder ladder = OnlineLadder.Instance;
        made.Add(ladder.gameObject);

        Frames.RunFor(1f);

        Assert.Equal("You should authorize to proceed.", screens.GetScreen<MsgBox>(false).label.text);
        Assert.Equal("WarningPopup", screens.currentScreen);
        Assert.True(ladder.Connecting);
        Assert.Null(ladder.Player);
    }

    // The player's car: the quarter-mile best 15 s, 14.5 s with any booster.
    static NetworkModel.Car PlayerCar(string model, double rating)
    {
        var dragTimes = new List<NetworkModel.DragTime>();
        for (int i = 0; i < Opponents.Distance.Lengths.Length; i++)
            dragTimes.Add(new NetworkModel.DragTime(new List<double> { 15, 14.5, 14.5, 14.5 }));
        var car = new NetworkModel.Car(model, 1, new UpgradeData2.UpgradeList(false).ToNetworkModel(), dragTimes, rating);
        Settings.Instance.profile.Cars.Add(car);
        Settings.Instance.profile.CurrentCar = model;
        return car;
    }

    // A quarter-mile tournament of two rounds: opponents 0.2 to 0.6 s behind the player, the second round paying twice the first.
    TournamentData Tournament2()
    {
        GameObject go = Make("city_night");
        var data = go.AddComponent<TournamentData>();
        data.tournamentLevel = Make("TournamentLevel", true, go).AddComponent<LevelData>();
        data.tournamentLevel.dragDistance = LevelData.DragDistance.mile_1_4;
        data.racesCountToWin = 2;
        for (int i = 0; i < 2; i++)
        {
            data.tournamentLevel.opponentData.Add(new LevelData.OpponentCar("opponent" + i, "hatch", ""));
            data.opponentTimes.Add(new TournamentData.TimeRange { minTime = 0.2f, maxTime = 0.6f });
            data.opponentBoostersTimeFactors.Add(new TournamentData.TimeRange());
            data.opponentReactionTimes.Add(new TournamentData.TimeRange { minTime = 0.2f, maxTime = 0.3f });
            data.fakeBoosters.Add(new TournamentData.FakeBooster { minQuota = 2f });
            data.roundRewards.Add(new TournamentData.RoundReward());
            data.rewardCoef_New.Add(i + 1);
        }
        return data;
    }

    [Fact]
    public void ATicketStartsATournamentWithOpponentsFromTheTableWhoseWonRoundsPay()
    {
        GameObject carData = Make("InfoCarData");
        carData.AddComponent<DriverNames>().firstNames.AddRange(new[] { "Ann", "Bob" });
        carData.AddComponent<InfoCarData>();
        PlayerCar("hatch", 150);
        TournamentData data = Tournament2();
        Settings.Instance.profile.ProgressEvents.Undergrounds.TicketsCount = 0;
        Assert.Null(global::Tournament.StartNewTournament(data, null, false));
        Assert.Null(Settings.Instance.profile.CurrentTournament);

        Settings.Instance.profile.ProgressEvents.Undergrounds.TicketsCount = 2;
        global::Tournament tournament = global::Tournament.StartNewTournament(data, null, false);
        made.Add(tournament.gameObject);
        Frames.Run(3);

        Assert.True(tournament.opponentsRedy);
        Assert.Equal(1, Settings.Instance.profile.ProgressEvents.Undergrounds.TicketsCount);
        foreach (NetworkModel.TournamentOpponent opponent in tournament.Profile.Opponents)
        {
            // Only the hatch's table reaches 15.2 to 15.6 s; its rating is the table's for that time.
            Assert.Equal("hatch", opponent.Car);
            Assert.InRange(opponent.Time, 15.2, 15.6);
            Assert.Equal(Opponents.Instance.GetRating("hatch", Opponents.Distance.Quart, (float)opponent.Time), (float)opponent.FakeRating);
        }

        // Both rounds won, as the race records them.
        GameObject race = Make("Race");
        race.AddComponent<WinConditionalController>();
        var stats = race.AddComponent<RaceStats>();
        Frames.Step();
        GameObject playerCar = Make("player_car", false);
        playerCar.AddComponent<CarUpgradeData>();
        var car = playerCar.AddComponent<CarDragRace>();
        car.driverName = "player";
        car.notifyAsPlayerCar(0);
        for (int i = 0; i < 2; i++)
        {
            tournament.opponentSelected = i;
            Settings.Instance.levelData = data.tournamentLevel;
            stats.Reset();
            stats.OnStageStart(car);
            stats.OnStageComplete(car, true);
            stats.SaveStatsToProfile();
        }
        Assert.Equal(2, tournament.RoundWon());

        // The prize screen pays the last won round: (1000 + 200 * class 0) * (1 + 150 / 300) * 2.
        GameObject prizes = Make("UndergroundPrize", false);
        var prize = prizes.AddComponent<UndergroundPrizeScreen>();
        prize.boxesHorz = prize.boxesVert = 2;
        prize.boxProto = Make("box", true, prizes).AddComponent<UndegroundPrizeBox>();
        prize.buyAdditional = Child<UIButton>(prizes);
        prize.getButton = Child<UIButton>(prizes);
        prize.SetupRewards(data.GetRandomCardRewards(prize.boxesCount), tournament.GetResultRewards(-1), tournament.RoundWon());
        Assert.Equal(new Money(3000, 0), Settings.Instance.UpdateAndGetFund());
    }
}
