/*
 * Tests game state that lives outside a single scene: saving and reloading the profile through
 * Settings, setting aside an unreadable save, and holding saves while saving is off. It also
 * covers the dependency container's resolution of scene objects, named classes and Settings, the
 * cheat gates, the loading of spreadsheet dialog tables and the grading of shifts. Each test that
 * touches Settings first points GAME_DATA_DIR at a new temporary folder. Restart then destroys the
 * kept Settings, so the next one loads from that folder as a new start would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using dependency;
using UnityEngine;
using Xunit;

public class GameStateTests
{
    static string UseNewDataFolder()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        // The save file sits in the data folder under Settings.saveName.
        return Path.Combine(dir, Settings.saveName);
    }

    // A new start: the kept Settings goes, as on a restart, and the next use creates and loads one.
    static Settings Restart()
    {
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        return Settings.Instance;
    }

    [Fact]
    public void TheSavedProfileIsReadBackOnTheNextStart()
    {
        string save = UseNewDataFolder();
        Settings settings = Restart();
        // A new profile is not written until something saves it.
        Assert.False(File.Exists(save));
        string id = settings.profile.Version.UniqSaveId;
        Assert.Equal(1, settings.profile.CareerData.CurrentChapter.MaxChapter);

        settings.profile.CurrentCar = "mustang";
        settings.profile.TimeStamp = "2020-05-06T07:08:09.0000000Z";
        settings.musicEnabled = false;
        // Besides saving, this call moves MaxChapter from 1 to 2, and the reload below sees both
        // the change and the values set above.
        settings.OnBossWin();
        Assert.True(File.Exists(save));

        settings = Restart();
        Assert.Equal(id, settings.profile.Version.UniqSaveId);
        Assert.Equal("mustang", settings.profile.CurrentCar);
        // The stored timestamp string is read back as a UTC DateTime.
        Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc), settings.GetTimeStamp());
        Assert.False(settings.musicEnabled);
        Assert.Equal(2, settings.profile.CareerData.CurrentChapter.MaxChapter);
        Assert.Equal(8, settings.profile.CareerData.CurrentChapter.ModeProgress.Count);
        UnityEngine.Object.DestroyImmediate(settings.gameObject);
    }

    [Fact]
    public void AnUnreadableSaveIsKeptAsideAndANewProfileStarts()
    {
        string save = UseNewDataFolder();
        File.WriteAllText(save, "not a profile");

        Settings settings = Restart();
        // The unreadable file is kept with ".bad" added to its name and its content unchanged.
        Assert.Equal("not a profile", File.ReadAllText(save + ".bad"));
        Assert.False(settings.WasConverted);
        // The new profile starts at chapter 1 with the default setting of music on.
        Assert.Equal(1, settings.profile.CareerData.CurrentChapter.Chapter);
        Assert.True(settings.musicEnabled);
        UnityEngine.Object.DestroyImmediate(settings.gameObject);
    }

    [Fact]
    public void NothingIsWrittenWhileSavingIsOff()
    {
        string save = UseNewDataFolder();
        Settings settings = Restart();
        int saves = 0;
        settings.OnSave += () => saves++;

        // While saving is off, a save request only marks SaveDelayed. No file is written and
        // OnSave is not raised.
        settings.DisableSaving();
        settings.profile.CurrentCar = "camaro";
        settings.SaveProfile();
        Assert.True(settings.SaveDelayed);
        Assert.False(File.Exists(save));
        Assert.Equal(0, saves);

        // Turning saving back on performs the put-off save once, raising OnSave a single time and
        // writing the changed car.
        Settings.EnableSaving();
        Assert.False(settings.SaveDelayed);
        Assert.Equal(1, saves);
        Assert.Equal("camaro", Restart().profile.CurrentCar);
        UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    [Fact]
    public void TheContainerWiresSceneObjectsClassesAndSettings()
    {
        UseNewDataFolder();
        var root = new GameObject("Dependencies");
        // The root stays inactive until its lists are filled, so the container's Awake and
        // OnEnable see them.
        root.SetActive(false);
        var container = root.AddComponent<DependencyContainer>();
        var selector = new GameObject("Camera").AddComponent<DragCameraAnimationSelector>();
        container.instancies = new List<MonoBehaviour> { selector };
        // The list also holds a name with no matching class, and the other classes still resolve.
        container.classes = new List<string> { "BundleManager", "ApplicationEventDispatcher", "CarAssetManager", "NoSuchClass" };
        var libraryObj = new GameObject("ShaderLibrary");
        // This object's own flag stays off after the root activates, yet its ShaderLibrary still
        // resolves below.
        libraryObj.SetActive(false);
        libraryObj.transform.parent = root.transform;
        var library = libraryObj.AddComponent<ShaderLibrary>();
        root.SetActive(true);

        Assert.Same(selector, DependencyInjectionExt.ResolveType<DragCameraAnimationSelector>(this));
        Assert.Same(library, this.ResolveType<ShaderLibrary>());
        // Settings resolves to the same object as Settings.Instance.
        Assert.Same(Settings.Instance, this.ResolveObject<Settings>());
        // A class is built on first request, with its own dependencies filled, and kept.
        var assets = this.ResolveType<CarAssetManager>();
        Assert.Same(assets, this.ResolveType<CarAssetManager>());
        // The BundleManager filled into CarAssetManager is the same kept instance that a direct
        // request returns.
        Assert.Same(this.ResolveType<BundleManager>(), assets.bundleManager);

        selector.UnregisterDependency<DragCameraAnimationSelector>();
        library.UnregisterDependency<ShaderLibrary>();
        // After being unregistered, both types resolve to null when the second argument is true.
        Assert.Null(this.ResolveType<DragCameraAnimationSelector>(string.Empty, true));
        Assert.Null(this.ResolveType<ShaderLibrary>(string.Empty, true));

        // The test expects resolving ApplicationEventDispatcher to leave an object of that name in
        // the scene, so it is destroyed here.
        UnityEngine.Object.DestroyImmediate(GameObject.Find("ApplicationEventDispatcher"));
        UnityEngine.Object.DestroyImmediate(selector.gameObject);
        UnityEngine.Object.DestroyImmediate(root);
        UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
    }

    [Fact]
    public void CheatsAreOffSoGatesFollowTheProfile()
    {
        UseNewDataFolder();
        Settings settings = Restart();
        Assert.False(CheatMenu.unlockAll);
        // With cheats off, the tutorial gate reads only the profile flag, which starts false.
        Assert.False(Championship.TutorPassed);
        settings.profile.ProgressEvents.UndergroundTutorPassed = true;
        Assert.True(Championship.TutorPassed);
        UnityEngine.Object.DestroyImmediate(settings.gameObject);
    }

    [Fact]
    public void LoadingDialogsAreReadFromASpreadsheetTable()
    {
        const string ns = "xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"";
        // The first row is a header. Persons are written as "Monty " with a trailing space and
        // "fatty", and the asserts show that these rows map to Monty and FettyWap.
        string table = "<Workbook " + ns + "><Worksheet ss:Name=\"dialogs\"><Table>"
            + "<Row><Cell><Data ss:Type=\"String\">person</Data></Cell><Cell><Data ss:Type=\"String\">phrase</Data></Cell></Row>"
            + "<Row><Cell><Data ss:Type=\"String\">Monty </Data></Cell><Cell><Data ss:Type=\"String\">Keep it floored.</Data></Cell></Row>"
            + "<Row><Cell><Data ss:Type=\"String\">fatty</Data></Cell><Cell><Data ss:Type=\"String\">Hey!</Data></Cell></Row>"
            + "<Row><Cell><Data ss:Type=\"String\">Monty </Data></Cell><Cell><Data ss:Type=\"String\">Shift late.</Data></Cell></Row>"
            + "</Table></Worksheet></Workbook>";

        // Clears any dialogs loaded earlier, so only this table is read.
        LoadingDialogsController.Unload();
        LoadingDialogsController.LoadFromXml(new TextAsset(table));
        // Monty's phrases come back in row order.
        Assert.Equal(new[] { "Keep it floored.", "Shift late." }, LoadingDialogsController.GetDialogList(LevelData.Comics.PersonList.Monty));
        Assert.Equal("Hey!", LoadingDialogsController.GetRandomDialog(LevelData.Comics.PersonList.FettyWap));
        // A person with no rows gets an empty list.
        Assert.Empty(LoadingDialogsController.GetDialogList(LevelData.Comics.PersonList.UNDERGROUND));
        LoadingDialogsController.Unload();

        // A cell's ss:Index skips the columns before it; an empty row stays empty.
        var data = Xml2Table.LoadXmlFromString("<Workbook " + ns + "><Worksheet><Table><Row><Cell><Data>a</Data></Cell><Cell ss:Index=\"3\"><Data>c</Data></Cell></Row><Row/></Table></Worksheet></Workbook>").data;
        Assert.Equal(new[] { "a", "", "c" }, data[0]);
        Assert.Empty(data[1]);
    }

    [Fact]
    public void ShiftsAreGradedInTheGreenZoneBelowTheOptimalPoint()
    {
        float[] points = { 5000f, 6000f, 6500f };
        // For gear 1, the expected grades put the optimal point at 6000: 100 below is PERFECT, 200
        // below is GOOD, 400 below is NA and 100 above is BAD.
        Assert.Equal(Grade.PERFECT, StatisticsUtils.ShiftGrade(5900f, 1, points));
        Assert.Equal(Grade.GOOD, StatisticsUtils.ShiftGrade(5800f, 1, points));
        Assert.Equal(Grade.NA, StatisticsUtils.ShiftGrade(5600f, 1, points));
        Assert.Equal(Grade.BAD, StatisticsUtils.ShiftGrade(6100f, 1, points));
        Assert.Equal(Grade.NA, StatisticsUtils.ShiftGrade(6400f, 3, points));
        // A launch at 4500 against 5000 grades GOOD, and one at 4000 grades NA.
        Assert.Equal(Grade.GOOD, StatisticsUtils.LaunchGrade(4500f, 5000f));
        Assert.Equal(Grade.NA, StatisticsUtils.LaunchGrade(4000f, 5000f));
    }
}
