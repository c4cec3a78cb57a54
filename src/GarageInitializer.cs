/*
 * Drives garage startup and keeps 3D scenes in step with the active UI screens. Start launches the
 * Init coroutine, which clears leftover objects, holds on blocking dialogs and resets every
 * free-view camera. Init then picks the opening screen from tournament state and shared data,
 * marks the component initialized and starts background coroutines. Once initialized, Update
 * checks each frame for update, permission, legacy and policy prompts. OnScreenChanged runs on
 * every screen stack change and activates each configured scene only while one of its screens is
 * active; the camera properties read from the first active scene.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using CompleteRandom = System.Random;

using Stopwatch = System.Diagnostics.Stopwatch;
using Math = System.Math;

public class GarageInitializer : MonoBehaviour
{
    /// <summary>
    /// Pairs a 3D scene with its camera, the screens that need it shown, and its free-view camera
    /// controllers.
    /// </summary>
    [Serializable]
    public class SceneData
    {
        public GameObject scene;
        public Camera mainCamera;
        public List<GameObject> screens = new List<GameObject>();
        public List<GarageFreeViewCameraController> cameraControllers;
    }

    [Serializable]
    public class SubMenu
    {
        public bool withMainScreen = true;
        public string submenu = string.Empty;

        /// <summary>
        /// A SubMenu counts as true only when its submenu string is non-empty.
        /// </summary>
        public static implicit operator bool(SubMenu src)
        {
            return src.submenu.Length > 0;
        }
    }

    public List <SceneData> sceneData = new List<SceneData>();
    [SerializeField] public ScreenController screenController;
    [SerializeField] public GameObject startScreen;
    [SerializeField] public GameObject carViewScreen;
    [SerializeField] public GameObject followSocialRewards;
   
    /// <summary>
    /// Objects added to this static list are destroyed, and the list is cleared, at the start of
    /// Init.
    /// </summary>
    public static List<GameObject> destroyOnLoad = new List<GameObject>();
    public static GarageInitializer Instance { get; private set; }

    /// <summary>
    /// Reads the package name of the current Android activity and opens a market URL built from it.
    /// </summary>
    static void OnUnsupportedSave()
    {
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        string packageName = currentActivity.Call<string>("getPackageName");
        Application.OpenURL(string.Format("market://details?id={0}", packageName));
    }

    /// <summary>
    /// Keeps reshowing the update dialog, with OnUnsupportedSave as its delegate, while
    /// Settings.UnsupportedSave stays set. Between checks it yields on
    /// TutorialBase.WaitForAnotherScreen for the dialog.
    /// </summary>
    public static IEnumerator CheckUnsupportedSave(MonoBehaviour owner)
    {
        while (Settings.UnsupportedSave)
        {
            CongratDialog.ShowDialog("Unsupported version, please update application!", new EventDelegate(OnUnsupportedSave), "ATTENTION!");
            yield return owner.StartCoroutine(TutorialBase.WaitForAnotherScreen<CongratDialog>());
        }
    }

    /// <summary>
    /// The flag is cleared right after the dialog is shown, so the loop body runs once unless the
    /// flag is set again while the dialog is up.
    /// </summary>
    public IEnumerator NoPermission()
    {
        while (Settings.NoFineLocationPermission)
        {
            CongratDialog.ShowDialog("To improve your multiplayer experience, access to this device's location is required", new EventDelegate(GrantPermissionRequest), "PERMISSION REQUIRED");
            Settings.NoFineLocationPermission = false;
            yield return StartCoroutine(TutorialBase.WaitForAnotherScreen<CongratDialog>());
        }
    }

    void GrantPermissionRequest()
    {
        try
        {
            AndroidJavaClass jclass = new AndroidJavaClass("com.selsario.permissions.PermissionGranter");
            // Passes request code 1, this object's name and a callback method name. The Java side
            // gets PermissionCallback only as a string, so renaming that method or this GameObject
            // breaks the link. Exceptions from the Java bridge are logged, not rethrown.
            jclass.CallStatic("GrantPermission", 1, gameObject.name, "PermissionCallback", Settings.LocationAndroidPermissions);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    void PermissionCallback()
    {
    }

    /// <summary>
    /// Returns the camera of the first sceneData entry whose scene is active, or null when no scene
    /// is.
    /// </summary>
    public Camera garageCamera
    {
        get
        {
            foreach (var elm in sceneData)
            {
                if (elm.scene.activeSelf)
                {
                    return elm.mainCamera;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Returns the first active controller in the first active scene. It is null when no scene is
    /// active or that scene has no active controller.
    /// </summary>
    public GarageFreeViewCameraController freeCameraController
    {
        get
        {
            foreach (var elm in sceneData)
            {
                if (elm.scene.activeSelf)
                {
                    return elm.cameraControllers.Find(a => a.gameObject.activeSelf);
                }
            }

            return null;
        }
    }

    public bool freeView
    {
        get
        {
            return freeCameraController && freeCameraController.inputEnabled;
        }

        // Enabling starts the controller's effect and disabling resets it to its initial position.
        // With no active controller the assignment does nothing.
        set
        {
            GarageFreeViewCameraController freeCameraController = this.freeCameraController;
            if (freeCameraController)
            {
                freeCameraController.SetInputEnabled(value);
                if (value)
                {
                    freeCameraController.StartEffect();
                }
                else
                {
                    freeCameraController.ResetToInitPos();
                }
            }
        }
    }

    private bool inited;
    public bool IsInited { get { return inited; } }

    /// <summary>
    /// Instance points at the live component between Awake and OnDestroy.
    /// </summary>
    void Awake()
    {
        Instance = this;

    }
    void OnDestroy()
    {
        Instance = null;
    }
    /// <summary>
    /// StartCoroutine runs Init synchronously up to its first yield, so screens selected before
    /// then change the stack before OnScreenChanged is subscribed. Init calls OnScreenChanged
    /// itself later to cover that case.
    /// </summary>
    void Start()
    {
        inited = false;
        GasData.ResetGasSpendedState();
        StartCoroutine(Init());
        screenController.onScreenStackChanged.Add(new EventDelegate(OnScreenChanged));
    }

    // Update is called once per frame
    void Update()
    {
        ShowLegacyWarning();
    }

    /// <summary>
    /// Static, so once PushScreen succeeds the policy screen is not pushed again for the rest of
    /// the app's run, even if the garage loads again.
    /// </summary>
    static bool policyUpdateWasShown = false;
    public void ShowLegacyWarning()
    {
        if (!inited)
        {
            return;
        }

        // Clearing inited stops every later frame from reaching these checks, so the update dialog
        // coroutine starts once instead of every frame.
        if (Settings.UnsupportedSave)
        {
            inited = false;
            StartCoroutine(CheckUnsupportedSave(this));
            return;
        }

        // NoPermission clears the flag before its first yield, so only one coroutine is started
        // even though this check runs every frame.
        if (Settings.NoFineLocationPermission)
        {
            StartCoroutine(NoPermission());
        }

        // The legacy warning waits until the map or garage menu is current, then shows once. The
        // policy update is only considered when no legacy warning is pending. WasConverted is
        // cleared only after PushScreen returns a screen, so a failed push is retried next frame.
        if (Settings.Instance.ShowLeagcyWarning)
        {
            IScreen curScreen = ScreenController.instance.current;
            if (curScreen as MapScreen != null || curScreen as GarageMenu != null)
            {
                CongratDialog.ShowDialog("Game progress made on this version may be lost if loaded to the older game version.", null, "ATTENTION!");
                Settings.Instance.ShowLeagcyWarning = false;
            }
        }
        else if (Settings.Instance.WasConverted && !policyUpdateWasShown)
        {
            var dlg = screenController.PushScreen<PolicyUpdate>(false, true);
            if (dlg != null)
            {
                policyUpdateWasShown = true;
                Settings.Instance.WasConverted = false;
            }
        }
    }

    private IEnumerator Init()
    {
        ShopDescription.OnLoaded();

        if (Ogury.instance)
        {
            Ogury.instance.ShowAds();
        }

        // Destroy on load
        for (int i = 0; i < destroyOnLoad.Count; i++)
        {
            GameObject.Destroy(destroyOnLoad[i]);
        }
        destroyOnLoad.Clear();

        SupportRequest.CheckForSolution();
        // When SupportRequest reports a solution, Init waits on the confirmation screen before
        // going on.
        if (SupportRequest.CheckSolution())
        {
            yield return StartCoroutine(TutorialBase.WaitForAnotherScreen<ConfirmSolutionScreen>());
        }

        // Init does not continue past this point while the save stays unsupported, because
        // CheckUnsupportedSave loops on that flag.
        if (Settings.UnsupportedSave)
        {
            yield return StartCoroutine(CheckUnsupportedSave(this));
        }

        // Every free-view camera starts with input off and at its initial position.
        foreach (var elm in sceneData)
        {
            foreach (var ctrl in elm.cameraControllers)
            {
                ctrl.SetInputEnabled(false);
                ctrl.ResetToInitPos();
            }
        }

        InfoCarData.instance.RebuildCache();
        NotificationEventsRunner.CheckDaily();

        // Init start screen
        screenController.SelectScreen(startScreen.name);
        // The opening screen comes from the first matching case, checked in this order: a current
        // tournament, the onlineladder key, a stored Screen name, a stored submenu, then the
        // profile's current tournament. With no match, the start screen stays.
        if ( Tournament.current )
        {
            Tournament.current.RoundFinished();
            screenController.PushScreen<MapScreen>( true, true );
            screenController.PushScreen<UndergroundScreen>( true, true );
        }
        else
        if ( Settings.Instance.SharedData.Contains( "onlineladder" ) )
        {
            // The popped SubMenu value is not used; the map chapter, level and level sequence are
            // restored from LadderInit.selectedInfo.
            Settings.Instance.SharedData.Pop<SubMenu>("onlineladder");

            MapScreen map = screenController.PushScreen<MapScreen>( true, true );
            map.mapSelector.currentIdx = LadderInit.selectedInfo.selectedChapter;
            Settings.Instance.levelData = LadderInit.selectedInfo.selectedLevel;
            Settings.Instance.levelData.levelsSequence = LadderInit.selectedInfo.selectedSequence;

            LadderInit screen = ScreenController.instance.GetScreen<LadderInit>( true );
            screen.PrepareScreen();
        }
        else
        if ( Settings.Instance.SharedData.Contains( "Screen" ) )
        {
            screenController.PushScreen( Settings.Instance.SharedData.Pop<string>( "Screen" ), true, true );
        }
        else
        if ( Settings.Instance.SharedData.Contains("submenu"))
        {
            SubMenu subMenu = Settings.Instance.SharedData.Pop<SubMenu>("submenu");
            // withMainScreen chooses PushScreen; otherwise SelectScreen is used, as for the start
            // screen.
            if (subMenu.withMainScreen)
            {
                screenController.PushScreen(subMenu.submenu, true, true);
            }
            else
            {
                screenController.SelectScreen(subMenu.submenu);
            }
        }else if (Settings.Instance.profile != null && Settings.Instance.profile.CurrentTournament != null)
        {
            screenController.PushScreen<MapScreen>(true, true);
            screenController.GetScreen<MapScreen>(true).RestoreTournment();
        }

        Settings.Instance.ProcessDeletedCars();

        yield return StartCoroutine(TutorialBase.WaitForAnotherScreen<CongratDialog>());

        NotificationEventsRunner.Process();

        // Syncs scene activation with the screens chosen above.
        OnScreenChanged();

        // One frame passes before the rating check and before inited is set.
        yield return null;

        // A rating at or below epsilon is treated as never computed and is rebuilt from basic
        // times.
        if (Settings.Instance.currentCar.Rating <= Mathf.Epsilon)
        {
            Settings.Instance.UpdateRating(Settings.Instance.currentCar, Settings.TimeType.Basic, -1, true);
        }

        HapticIntegration.PreloadHapticEffects();

        // From here, ShowLegacyWarning in Update starts running its checks.
        inited = true;

        // Unity takes this value in seconds.
        Screen.sleepTimeout = 120;
        StartCoroutine(ProcessChampionshipResult());

        StartCoroutine(CheckPlayerCars());

        CheckFollowSocialRewards();
        AdvertisingInfo.CheckForSubmit();
        CarBlueprints.ProcessMultiplayerBlueprints();
    }

    IEnumerator CheckPlayerCars()
    {
        // Cars are checked one at a time, each only after any rating update in progress has
        // finished. A recalculation started here therefore never begins while another is running.
        foreach (NetworkModel.Car car in Settings.Instance.profile.Cars)
        {
            while (Settings.Instance.IsRatingUpdating)
            {
                yield return null;
            }

            var recalc = false;
            // Index 0 is skipped. The first time in each later entry must be above epsilon and
            // below 1000; for example, a 0 or a 1500 at index 2 marks the car for a full rating
            // rebuild.
            for (int dt_i = 1; dt_i < car.DragTimes.Count; dt_i++)
            {
                var dt = car.DragTimes[dt_i];
                var time = dt.TypeTime[0];
                if (time <= Mathf.Epsilon || time >= 1000.0)
                {
                    Debug.LogWarning($"Wrong stats in {car.Model} at dist {dt_i}");
                    recalc = true;
                    break;
                }
            }

            if (recalc)
            {
                Settings.Instance.UpdateRating(car, Settings.TimeType.Basic, -1, true);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Runs for as long as the coroutine lives. Every WAIT_FOR_SECOND it checks that the
    /// championship is connected and its tutorial passed. When both hold, it runs the four
    /// championship show coroutines in order, each waiting for the previous one to finish.
    /// </summary>
    IEnumerator ProcessChampionshipResult()
    {
        // A connection is only requested here when a tournament is current; otherwise the loop
        // just waits until Championship.Instance reports one.
        if ( Tournament.current )
        {
            Championship.Instance.Connect( false, true );
        }

        var waitForSecond = Championship.WAIT_FOR_SECOND;

        while (true)
        {
            if ( Championship.Instance.Connecting )
            {
                yield return waitForSecond;
                continue;
            }

            if ( !Championship.Instance.Connected )
            {
                yield return waitForSecond;
                continue;
            }

            if ( !Championship.TutorPassed )
            {
                yield return waitForSecond;
                continue;
            }

            yield return StartCoroutine( ChampionshipAnnounceManager.ShowEnumerator() );
            yield return StartCoroutine( ChampionshipPrizeManager.ShowChampPrizeScreenEnumerator() );
            yield return StartCoroutine( ChampionshipPrizeManager.ShowTopWinnerScreenEnumerator() );
            yield return StartCoroutine( ChampionshipPrizeManager.ShowFettyChampWinner() );
            yield return waitForSecond;
        }
    }

    private void CheckFollowSocialRewards()
    {
        // GetComponentsInChildren without arguments skips inactive objects, so rewards under
        // inactive children are not checked.
        FollowSocialReward[] rewards = followSocialRewards.GetComponentsInChildren<FollowSocialReward>();
        foreach (FollowSocialReward rew in rewards) {
            rew.CheckReward();
        }
    }

    /// <summary>
    /// Leaves scenes untouched while the car view screen is active.
    /// </summary>
    private void OnScreenChanged()
    {
        if (screenController.ScreenIsActive(carViewScreen.name))
        {
            return;
        }

        // Maps each scene to whether any of its screens is active, OR-ing together entries that
        // share a scene. A scene whose entry lists no screens never enters the map and is left as
        // it is.
        Dictionary<GameObject, bool> activeScenes = new Dictionary<GameObject, bool>();
        foreach (var elm in sceneData)
        {
            foreach (var screen in elm.screens)
            {
                var screenActive = screenController.ScreenIsActive(screen.name);
                if (activeScenes.ContainsKey(elm.scene))
                {
                    activeScenes[elm.scene] = activeScenes[elm.scene] || screenActive;
                }
                else
                {
                    activeScenes.Add(elm.scene, screenActive);
                }
            }
        }

        // All scenes to hide are turned off before any are turned on. Example: scene A serves
        // screens Garage and Shop and scene B serves Map; with Map active, A is deactivated, then
        // B is activated, and countActive ends at 1.
        foreach (var elm in activeScenes)
        {
            if (!elm.Value)
            {
                elm.Key.SetActive(false);
            }
        }

        int countActive = 0;
        foreach (var elm in activeScenes)
        {
            if (elm.Value)
            {
                elm.Key.SetActive(true);
                countActive++;
            }
        }

        // The flare batch stays active only while at least one scene is active.
        if (ProFlareBatch.Instance)
        {
            ProFlareBatch.Instance.gameObject.SetActive(countActive > 0);
        }
    }
}
