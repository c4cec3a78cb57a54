/*
 * Runs scene loads and server logins one at a time from a static queue, on a screen object that
 * survives scene changes until the work is done. The static StartLoading and TryConnectToServer
 * methods enqueue an item. They create a screen prefab only when nothing is loading and the queue
 * was empty; otherwise the running instance's Start loop picks the item up. A scene item can tear
 * down the old scene, pass through the "Loading" scene and unload unused assets. It then loads the
 * target with activation held at 90% until GoToRace releases it, while comics phrases or a random
 * speech are shown. Once the target is active, destruction is scheduled; _DestroyImpl clears
 * loadingInProgress and only frees textures and destroys the screen when the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using UnityEngine;
using System.Linq;
using com.selsario.services;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class LoadingScreen : MonoBehaviour {

    /// <summary>
    /// One character's look; personTexture and nameTexture are names inside the LoadingTextures
    /// resource folder, and the path properties add that prefix.
    /// </summary>
    [Serializable]
    public class PersonData
    {
        public LevelData.Comics.PersonList person;
        public string personTexture;
        public string name;
        public string nameTexture;
        public Color bkgColor;
        public Color partsColor;

        public string personTexturePath {
            get { return "LoadingTextures/" + personTexture; }
        }

        public string nameTexturePath {
            get { return "LoadingTextures/" + nameTexture; }
        }
    }

    /// <summary>
    /// Maps a comics style to a background texture name under LoadingTextures, used by StartDialog.
    /// </summary>
    [Serializable]
    public class StyleData
    {
        public LevelData.Style style;
        public string bkgTexture;

        public string bkgTexturePath {
            get { return "LoadingTextures/" + bkgTexture; }
        }
    }

    /// <summary>
    /// LoadSpeach skips a person unless GameEvents.EventState of requiredEvt is true; only the
    /// first entry for a person counts, and unlisted persons are always eligible.
    /// </summary>
    [Serializable]
    public class SpeachFilter
    {
        public LevelData.Comics.PersonList person;
        public GameEvents.Event requiredEvt;
    }

    #region Data

    [NonSerialized]
    public string chapterName;

    [NonSerialized] public string raceName;

    /// <summary>
    /// When true, a scene load that leaves a scene other than Start or download shows the ad
    /// banner; _DestroyImpl hides it.
    /// </summary>
    [NonSerialized] public bool showAdsBanner = true;

    [SerializeField]
    List<SpeachFilter> dialogsFilter = new List<SpeachFilter>();

    [Space(5)]
    [SerializeField]
    public List<PersonData> personSettings = new List<PersonData>();

    [SerializeField]
    List<StyleData> styleSettings = new List<StyleData>();

    /// <summary>
    /// Target of the current scene item; it picks the race button text and the destroy delay, and
    /// OnLevelWasLoaded compares the active scene against it.
    /// </summary>
    [NonSerialized]
    string sceneName;

    [NonSerialized]
    public LevelData.Comics comics;

    [SerializeField]
    private TextAsset dialogsCSVAsset;

    [Space(5)][SerializeField]
    private UITexture personTexLeft;
    [SerializeField]
    private UITexture personTexRight;
    /// <summary>
    /// Every portrait update goes through this property, so it always lands on the right-hand
    /// texture.
    /// </summary>
    UITexture personTex { get { return personTexRight; } }
    [SerializeField]
    private UITexture nameTex;
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private UITexture bkgTex;
    [SerializeField]
    private GameObject bkgDialogTex;

    [Space(5)]
    [SerializeField]
    private UILabel textLabel;
    [SerializeField]
    private UILabel chapterLabel;
    [SerializeField]
    private UILabel raceLabel;

    [Space(5)]
    [SerializeField]
    private UIButton nextBtn;
    [SerializeField]
    private UIButton raceBtn;

    [Space(5)]
    [SerializeField]
	private UIWidget loading;

    [SerializeField]
    private PostProcessor postProcessor;

    [SerializeField]
    private GameObject scene;

    /// <summary>
    /// Tinted with the speaking person's partsColor in ShowDialog.
    /// </summary>
    [SerializeField]
    List<UIWidget> parts = new List<UIWidget>();

    [SerializeField]
    public string buttonTextForRace = "RACE";
    [SerializeField]
    public string buttonTextForGarage = "NEXT";

    /// <summary>
    /// "Garage" gets buttonTextForGarage; every other target scene gets buttonTextForRace.
    /// </summary>
    public string raceBtnText {
        get { return ((sceneName == "Garage") ? buttonTextForGarage : buttonTextForRace); }
    }
    #endregion

    /// <summary>
    /// When true, OnEnable fills the screen through LoadSpeach and Start does not call StartDialog.
    /// </summary>
    [SerializeField]
    private bool isDefault;
    /// <summary>
    /// Set by StartScreenShoots; Start then shows the dialog for the first scene item and stops
    /// without loading anything.
    /// </summary>
    bool screnShoter = false;

    AsyncOperation loadOperation;
    /// <summary>
    /// Becomes true once the held load reaches 0.9 progress; with levelInited, set by GoToRace, it
    /// drives the button and indicator visibility in Update.
    /// </summary>
    bool levelLoaded;
    bool levelInited;

    private static LoadingScreen _instance;

    /// <summary>
    /// Chosen per target scene in Start and copied into the instance countdown by SheduleDestroy; 0
    /// means destroy at once.
    /// </summary>
    private static int framesBeforeDestroy = 0;

    public void StartScreenShoots()
    {
        screnShoter = true;
    }

    /// <summary>
    /// Fills the chapter and race labels and wires the Next button. NextPhrase moves phraseIdx from
    /// -1 to 0, which shows the first phrase. It then sets the style background and wires the race
    /// button, keeping it hidden until Update decides to show it.
    /// </summary>
    private void StartDialog()
    {
        if( chapterLabel ) chapterLabel.text = chapterName;
        if( raceLabel ) raceLabel.text = raceName;
        if ( nextBtn ) nextBtn.onClick.Add( new EventDelegate( NextPhrase ) );
        NextPhrase();

        if( comics != null )
        {
            StyleData styleData = styleSettings.Find( a => a.style == comics.style );
            if( styleData != null && bkgTex != null )
            {
                bkgTex.mainTexture = ResourcesLoader.Load<Texture>( styleData.bkgTexturePath );
                loadedAssets.Add( bkgTex.mainTexture );
            }
        }

        if ( raceBtn )
        {
            raceBtn.onClick.Add( new EventDelegate( this.GoToRace ) );
            var raceText = raceBtn.GetComponentInChildren<UILabel>();
            if( raceText )
                raceText.text = this.raceBtnText;

            raceBtn.gameObject.SetActive( false );
        }
    }

  
	/// <summary>
	/// Yields at least one frame, then keeps going until the given seconds of unscaled time have
	/// passed, so Time.timeScale changes do not stretch it.
	/// </summary>
	private IEnumerator UnscaledWait(float time)
	{
		var start = Time.unscaledTime;

		do
		{
			yield return null;
		} while (Time.unscaledTime < start + time);
	}
    public static bool loadingInProgress { get; private set; }

    /// <summary>
    /// Frame on which the current load began; LoadingPermitted treats a load older than 100 frames
    /// as stale.
    /// </summary>
    private static int loadStartAt = 0;

    /// <summary>
    /// Shared by all instances: the static entry points enqueue and the Start loop dequeues.
    /// </summary>
    public static Queue<LoadItem> loadingQueue = new Queue<LoadItem>();

    private static bool firstLaunch = true;

    /// <summary>
    /// True from TryConnectToServer until the ServerConnect item has been handled; the caller's
    /// coroutine spins on it.
    /// </summary>
    private static bool _isTryConnectingToServer = false;

    public static System.Action<LoginServiceResult> OnLoginResult
    {
        get { return _onLoginResult; }
        set { _onLoginResult = value; }
    }

    private static System.Action<LoginServiceResult> _onLoginResult;
    private static IEnumerator _afterLoginRoutine;

    /// <summary>
    /// Makes Start drop queued items until it reaches one whose Data is "ConnectToServer"; such an
    /// item must be queued, because Peek on an empty queue throws InvalidOperationException.
    /// </summary>
    private static bool _forceLoadConnectToServerScreen = false;

    /// <summary>
    /// Allows a request when idle or when the running load started 100 or more frames ago, e.g. a
    /// start at frame 500 refuses a request at frame 599 and allows one at 600.
    /// </summary>
    public static bool LoadingPermitted(string request) {
        if( !loadingInProgress || Time.frameCount >= loadStartAt + 100 ) return true;
        Debug.LogError( string.Format( "Invalid loading request {0} - loading in progress", request ) );
        return false;
    }

    /// <summary>
    /// Marks the load busy and records the start frame for LoadingPermitted.
    /// </summary>
    private static void StartLoading() {
        loadingInProgress = true;
        loadStartAt = Time.frameCount;
        ShopDescription.ClearListeners();
    }

    /// <summary>
    /// A second request made while a screen exists only grows the queue (Count becomes 2 or more),
    /// so no new screen is created for it.
    /// </summary>
    public static void StartLoading( string sceneName, string screenName )
    {
        loadingQueue.Enqueue( new LoadItem
        {
            LoadItemType = LoadItemType.Scene,
            Data = sceneName
        } );

        // if not loaded
        if( !loadingInProgress && loadingQueue.Count < 2 )
        {
            GameObject screen = Instantiate( ScreenController.Resources_Load( screenName ) );
            DontDestroyOnLoad( screen );
            screen.SetActive( true );
        }
    }

    /// <summary>
    /// Stores the callbacks in statics, so a second call before the item is handled replaces them.
    /// It then spawns the LoadingScreen2 prefab under the same rule as StartLoading. It yields
    /// every frame until the item is handled, so the caller can yield return it.
    /// </summary>
    public static IEnumerator TryConnectToServer( Action<LoginServiceResult> onLoginResult, IEnumerator afterLoginRoutine )
    {
        _afterLoginRoutine = afterLoginRoutine;
        _isTryConnectingToServer = true;
        OnLoginResult = onLoginResult;

        loadingQueue.Enqueue( new LoadItem
        {
            LoadItemType = LoadItemType.ServerConnect
        } );

        // if not loaded
        if( !loadingInProgress && loadingQueue.Count < 2 )
        {
            GameObject screen = Instantiate( ScreenController.Resources_Load( "LoadingScreen2" ) );
            DontDestroyOnLoad( screen );
            screen.SetActive( true );
        }

        while(  _isTryConnectingToServer )
        {
            yield return null;
        }
    }

    public static void ForceLoadConnectToServerScene()
    {
        _forceLoadConnectToServerScreen = true;
    }


    // Use this for initialization
    IEnumerator Start() {
        _instance = this;

        // Does nothing if another load is still active and not stale; otherwise it handles one
        // queued item per pass and waits for loadingInProgress to clear before taking the next.
        if( !LoadingPermitted( "LoadingScreen Start" ) ) {
            yield break;
        }

        while( loadingQueue.Count > 0 ) {
            
            if( _forceLoadConnectToServerScreen )
            {
                while( loadingQueue.Peek().Data != "ConnectToServer" )
                {
                    loadingQueue.Dequeue();
                }

                _forceLoadConnectToServerScreen = false;
            }

            var loadedItem = loadingQueue.Dequeue();

            switch( loadedItem.LoadItemType )
            {
                // Skipped when no connect attempt is pending. The result stays Fail unless the
                // login callback sets it. After the optional routine and the callback run, a
                // success schedules destruction with the static delay left from the last scene
                // item, and a failure destroys at once.
                case LoadItemType.ServerConnect:
                    if( _isTryConnectingToServer )
                    {
                        StartLoading();

                        LoginServiceResult loginResult = LoginServiceResult.Fail;
                        void Call( LoginServiceResult result ) => loginResult = result;
                        yield return JcConnectionHelper.LoginOrCreateAccount( Call );

                        if( _afterLoginRoutine != null )
                        {
                            yield return _afterLoginRoutine;
                        }


                        if( _onLoginResult != null )
                        {
                            _onLoginResult( loginResult );
                        }

                        _isTryConnectingToServer = false;

                        if( loginResult == LoginServiceResult.Success )
                        {
                            SheduleDestroy();
                        }
                        else
                        {
                            _DestroyImpl();
                        }
                    }
                    break;
                case LoadItemType.Scene:
                    sceneName = loadedItem.Data;
                    StartLoading();

                    // Screenshot mode shows the dialog and ends the coroutine here, so
                    // loadingInProgress stays set.
                    if( screnShoter ) {
                        StartDialog();
                        yield break;
                    }

                    // Keeps the screen alive through the intermediate and target scene loads.
                    DontDestroyOnLoad( gameObject );

                    var activeScene = SceneManager.GetActiveScene().name;

                    // Coming from Start or download, the teardown, intermediate scene and asset
                    // unloading are all skipped.
                    if( activeScene != "Start" && activeScene != "download" ) {
                        InfoEvents.LevelLoadStart( sceneName );

                        InfoCarData.instance.carThumbnails.OnLevelUnload();

                        SloMoManager.ResetAll();
                        SloMoManager.ForceDeactivate( true );
                        if( ScreenController.instance ) {
                            ScreenController.instance.gameObject.SetActive( false );
                        }

                        // The background object is detached and kept across loads, with the main
                        // camera turned off; OnDestroy destroys it.
                        if( scene ) {
                            Camera.main.enabled = false;
                            scene.transform.parent = null;
                            scene.SetActive( true );
                            DontDestroyOnLoad( scene );

                            CheckPostProcessor();
                        }

                        if( showAdsBanner ) {
                            AdBannerManager.Show();
                        }

                        if( !isDefault )
                            StartDialog();


                        if( loading ) {
                            loading.gameObject.SetActive( true );
                        }

                        Debug.Log( "(before loading scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize );

                        // Loading the "Loading" scene in single mode replaces the old scene before
                        // Resources.UnloadUnusedAssets runs.
                        var unloadMenu = StartCheck( () => SceneManager.LoadSceneAsync( "Loading" ) );
                        while( !unloadMenu.isDone ) {
                            DoCheck( ref unloadMenu );
                         
                            // Checked on both sides of the yield so the local post processor is
                            // enabled in any frame where PostProcessor.instance is null.
                            CheckPostProcessor();
                            yield return null;
                            CheckPostProcessor();
                        }
                        
                        yield return StartCoroutine( UnscaledWait( 0.1f ) );

                        if( firstLaunch ) {
                            firstLaunch = false;
                        }

                        Debug.Log( "(loading scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize );
                        var unloadResources = StartCheck( () => Resources.UnloadUnusedAssets() );
                        while( !unloadResources.isDone ) {
                            DoCheck( ref unloadResources );
                            yield return null;
                        }
                        CompressedTexture.UnloadUnusedAssets();

                        yield return StartCoroutine( UnscaledWait( 0.1f ) );
                        Debug.Log( "(after unloading resources)Profiler.usedHeapSize = " + Profiler.usedHeapSize );
                    }
                    else if( !isDefault )
                        StartDialog();

                    // Destroy delay in frames: Garage 0, Start 3, any other scene 10.
                    framesBeforeDestroy = (sceneName == "Garage") ? 0 : ((sceneName == "Start") ? 3 : 10);

                    levelLoaded = levelInited = false;
                    loadOperation = StartCheck( () => SceneManager.LoadSceneAsync( sceneName ) );
                    // With activation off, Unity holds progress at 0.9 and does not switch scenes;
                    // the loop ends there, and GoToRace completes the switch.
                    loadOperation.allowSceneActivation = false;
                    while( !levelLoaded ) {
                        DoCheck( ref loadOperation );
                        levelLoaded = loadOperation.progress >= 0.9f;
                        yield return null;
                    }
                    InfoEvents.LevelLoadEnd();

                    Debug.Log( "(after load new scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize );
                    break;
                default:
                    throw new NotImplementedException( "Haven't implementation for " + loadedItem.LoadItemType );
            }

            // Cleared by _DestroyImpl; if items remain in the queue, the object survives and the
            // loop continues with the next one.
            while( loadingInProgress ) {
                yield return null;
            }
        }
    }

    public delegate AsyncOperation StartAction();

    /// <summary>
    /// Keeps the factory so DoCheck can reissue the operation, and resets the stall counters.
    /// </summary>
    AsyncOperation StartCheck( StartAction action ) {
        actionDelegate = action;
        checkC = 0;
        prevProgress = 0;
        return action();
    }

    int checkC = 0;
    float prevProgress = 0;
    StartAction actionDelegate;
    string checkOper = string.Empty;
    /// <summary>
    /// Called once per frame. Every 100th call it compares progress with the last sample and, if
    /// unchanged, starts the operation again with priority 1, keeping allowSceneActivation. For
    /// example, progress still 0 at call 100 reissues it, and the new progress becomes the next
    /// sample.
    /// </summary>
    void DoCheck( ref AsyncOperation operation ) {
        if( checkC % 100 == 0 ) {
            if( checkC > 0 ) {
                if( operation.progress == prevProgress ) {
                    Debug.Log( string.Format( "{0} % {1} pr {2} act {3}",
                        checkOper, operation.progress, operation.priority, operation.allowSceneActivation ) );
                    // just repeat
                    var actiovate = operation.allowSceneActivation;
                    operation = actionDelegate();
                    operation.priority = 1;
                    operation.allowSceneActivation = actiovate;
                }
                prevProgress = operation.progress;
            }
        }
        ++checkC;
    }
    /// <summary>
    /// Scans personSettings circularly from a random start for the first person that is not Petrov
    /// and passes dialogsFilter. With 4 entries and a start of 2, it checks 2, 3, 0, 1; if none
    /// qualifies, the random start is used. personSettings must not be empty, since index 0 of an
    /// empty list throws.
    /// </summary>
    void LoadSpeach() {
        string textureName = "Char_Da_Fly";
        // Background name is built from the current chapter number.
        string bkgTextureName = string.Format( "LoadingTextures/GUI_dialog_bkg_lvl_0{0}", Career.currentChapter );

        int idx = UnityEngine.Random.Range( 0, personSettings.Count );

        for( int i = 0; i < personSettings.Count; ++i ) {
            int idxC = ( idx + i ) % personSettings.Count;
            var condition = true;
            var person = personSettings[idxC].person;

            if( person == LevelData.Comics.PersonList.Petrov ) {
                continue;
            }

            for( int j = 0; j < dialogsFilter.Count; ++j ) {
                if( dialogsFilter[j].person == person ) {
                    condition = GameEvents.EventState( dialogsFilter[j].requiredEvt );
                    break;
                }
            }

            if( condition ) {
                idx = idxC;
                break;
            }
        }

        PersonData settings = personSettings[idx];
        textureName = settings.personTexture;

        if( nameLabel ) {
            nameLabel.gameObject.SetActive( true );
            nameLabel.text = settings.name;
        }
        if( textLabel && dialogsCSVAsset ) {
            // Dialogs are reloaded from the asset on each call; OnDestroy unloads them.
            LoadingDialogsController.LoadFromXml( dialogsCSVAsset );
            var dialog = LoadingDialogsController.GetRandomDialog( settings.person );
            textLabel.gameObject.SetActive( true );
            textLabel.text = dialog;
        }

        if( personTexLeft ) {
            personTex.gameObject.SetActive( false );
        }
        if( personTex ) {
            personTex.gameObject.SetActive( true );
            personTex.mainTexture = ResourcesLoader.Load( "LoadingTextures/" + textureName ) as Texture;
            // A HashSet records each texture once, however often it is loaded; _DestroyImpl
            // releases them all.
            loadedAssets.Add( personTex.mainTexture );
        }

        if( bkgTex ) {
            bkgTex.mainTexture = ResourcesLoader.Load( bkgTextureName ) as Texture;
            loadedAssets.Add( bkgTex.mainTexture );
        }
    }

    /// <summary>
    /// Per-instance countdown set by SheduleDestroy; Update destroys the screen when it reaches 0.
    /// </summary>
    int _framesBeforeDestroy;

    /// <summary>
    /// Runs the destroy countdown first. Next shows while phrases remain; with 3 phrases, index 1
    /// shows it and index 2 does not. The loading indicator shows on the last phrase while loading
    /// or after release. The race button shows once loaded and not released, unless skipRaceButton
    /// releases the scene at once.
    /// </summary>
    void Update() {
        if( _framesBeforeDestroy > 0 )
        {
            _framesBeforeDestroy--;
            if( _framesBeforeDestroy == 0 )
            {
                _DestroyImpl();
                return;
            }
        }

        bool hasNextPhrase = phraseIdx < phrases.Count - 1;
        if( nextBtn )
            nextBtn.gameObject.SetActive( hasNextPhrase );
        if( loading )
            loading.gameObject.SetActive( !hasNextPhrase && ( !levelLoaded || levelInited ) );

        if( skipRaceButton && levelLoaded && !levelInited ) {
            GoToRace();
        }
        else if( raceBtn ) {
            raceBtn.gameObject.SetActive( !hasNextPhrase && levelLoaded && !levelInited );
        }

        if( customComicsBtn ) {
            customComicsBtn.gameObject.SetActive( levelLoaded && !levelInited );
        }
    }

    /// <summary>
    /// In split-screen outside ATV mode, the portrait, background and two labels show the two cars
    /// instead of a speech.
    /// </summary>
    void OnEnable() {
        if (Settings.SplitScreen && !Settings.isATVMode)
        {
            personTex.mainTexture = SplitCarsTexturesHolder.Instance.carTextureLeft;
            bkgTex.mainTexture = SplitCarsTexturesHolder.Instance.carTextureRight;
            textLabel.text = SplitCarsTexturesHolder.Instance.carNameLeft;
            chapterLabel.text = SplitCarsTexturesHolder.Instance.carNameRight;
        }
        else if( isDefault )
            LoadSpeach();
    }

    /// <summary>
    /// Advances only if a later phrase exists and reports whether it did.
    /// </summary>
    public bool ForceNextText() {
        if (phraseIdx >= phrases.Count - 1) return false;
        NextPhrase();
        return true;
    }

    /// <summary>
    /// The index keeps growing past the end, but nothing is shown for those values; CustomComics
    /// phrases use a prefab, and all other phrases use the dialog.
    /// </summary>
    void NextPhrase() {
        ++phraseIdx;
        if( phraseIdx >= phrases.Count )
            return;

        var phrase = phrases[phraseIdx];

        if( phrase.person == LevelData.Comics.PersonList.CustomComics ) {
            ShowCustomComics();
        }
        else {
            ShowDialog();
        }
    }

    /// <summary>
    /// Re-enables the camera children that ShowCustomComics hid. Petrov is drawn with Monty's
    /// settings. AddRewards phrases apply their rewards each time they are shown.
    /// </summary>
    void ShowDialog() {
        var phrase = phrases[phraseIdx];

        if( textLabel ) {
            textLabel.text = phrase.text;
        }


        var cameraBkg = transform.GetComponentInChildren<Camera>();

        for( int i = 0; i < cameraBkg.transform.childCount; ++i ) {
            cameraBkg.transform.GetChild( i ).gameObject.SetActive( true );
        }

        var personType = phrase.person;

        if( personType == LevelData.Comics.PersonList.Petrov ) {
            personType = LevelData.Comics.PersonList.Monty;
        }

        var settings = personSettings.Find( a => a.person == personType );
        if( settings != null ) {
            if( personTex ) {
                personTex.mainTexture = ResourcesLoader.Load( settings.personTexturePath ) as Texture;
                loadedAssets.Add( personTex.mainTexture );
            }
            if( nameTex ) {
                nameTex.mainTexture = ResourcesLoader.Load( settings.nameTexturePath ) as Texture;
                loadedAssets.Add( nameTex.mainTexture );
            }
            if( nameLabel ) {
                nameLabel.text = settings.name;
            }

            foreach( var part in parts ) {
                part.color = settings.partsColor;
            }
        }

        if( phrase.action == LevelData.Comics.Phrase.PhraseAction.AddRewards ) {
            LevelData.ApplyRewards( phrase.additionalRewards );
        }
    }

    GameObject customComics;
    UIButton customComicsBtn;

    /// <summary>
    /// Loads the prefab from the comics resource folder and hides every camera child so only the
    /// comics shows. Its button removes the comics and then advances, or releases the scene on the
    /// last phrase. The button stays hidden until Update shows it once the level is loaded.
    /// </summary>
    void ShowCustomComics() {
        var phrase = phrases[phraseIdx];

        var obj = ResourcesLoader.Load( "comics/" + phrase.customComicsName );
        customComics = Instantiate( obj ) as GameObject;

        // disables all loading screens objects        
        var camera = transform.GetComponentInChildren<Camera>();
        for( int i = 0; i < camera.transform.childCount; ++i ) {
            camera.transform.GetChild( i ).gameObject.SetActive( false );
        }

        customComics.transform.parent = camera.transform;
        customComics.transform.localPosition = Vector3.zero;
        NGUITools.BringForward( customComics );

        customComicsBtn = customComics.GetComponentInChildren<UIButton>( true );
        if( customComicsBtn ) {
            customComicsBtn.onClick.Add( new EventDelegate( DestroyCustomComics ) );

            var isLast = phraseIdx == phrases.Count - 1;
            if( isLast ) {
                customComicsBtn.onClick.Add( new EventDelegate( GoToRace ) );
            }
            else {
                customComicsBtn.onClick.Add( new EventDelegate( NextPhrase ) );
            }

            customComicsBtn.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Clearing both references stops Update from toggling the button and lets skipRaceButton treat
    /// the comics as gone.
    /// </summary>
    void DestroyCustomComics() {
        customComicsBtn = null;
        if( customComics ) {
            Destroy( customComics );
            customComics = null;
        }
    }

    /// <summary>
    /// Lets the held scene activate, then runs Update immediately so the buttons refresh in the
    /// same frame.
    /// </summary>
    void GoToRace() {
        InfoEvents.LevelStarted();

        loadOperation.allowSceneActivation = true;
        levelInited = true;
        Update();
    }

    /// <summary>
    /// Runs after every scene load, including the intermediate "Loading" scene, but only schedules
    /// destruction once the target scene is active.
    /// </summary>
    void OnLevelWasLoaded( int level ) {
        if( Career.instance ) {
            Career.instance.Restart();
        }

        if( Settings.Instance ) {
            Settings.Instance.ClearStuff();
        }

        CarStaticPaintMap.Clear();

        EventsServer.CheckIntegrity();
        Debug.Log( "(after init new scene)Profiler.usedHeapSize = " + Profiler.usedHeapSize );

        if( SceneManager.GetActiveScene().name == sceneName ) {
            SheduleDestroy();
        }
    }

    /// <summary>
    /// Destroys at once for a zero delay, or when the ConnectToServer scene must show its
    /// disconnect error; otherwise it starts the countdown.
    /// </summary>
    void SheduleDestroy()
    {
        if( framesBeforeDestroy == 0 || (GSServerConnectionSceneManager.ShowErrorDisconnectBeforeLoading && SceneManager.GetActiveScene().name == "ConnectToServer") )
        {
            _DestroyImpl();
            return;
        }

        _framesBeforeDestroy = framesBeforeDestroy;
    }

    /// <summary>
    /// Clearing loadingInProgress lets Start's loop move on. onLoadFinish is cleared either way, so
    /// it only runs when this was the last queued item.
    /// </summary>
    void _DestroyImpl()
    {
        loadingInProgress = false;

        if( loadingQueue.Count == 0 ) {
            foreach( var asset in loadedAssets ) {
                ResourcesLoader.UnloadAsset( asset );
            }
            loadedAssets.Clear();

            AdBannerManager.Hide();
            Destroy( gameObject );

            if( onLoadFinish != null ) {
                onLoadFinish();
            }
        }

        onLoadFinish = null;
    }


    HashSet<Texture> loadedAssets = new HashSet<Texture>();

    public delegate void OnLoadFinish();

    public static OnLoadFinish onLoadFinish;

    int phraseIdx = -1;

    /// <summary>
    /// An empty list without comics keeps the index checks in Update and NextPhrase valid.
    /// </summary>
    List<LevelData.Comics.Phrase> phrases { get { return comics == null ? new List<LevelData.Comics.Phrase>() : comics.phrases; } }
    /// <summary>
    /// True when there is neither a race button nor custom comics; otherwise it follows
    /// comics.showLastButton inverted, and without comics it is true.
    /// </summary>
    bool skipRaceButton {
        get {
            if( raceBtn == null && customComics == null )
            {
                return true;
            }
            return comics != null ? !comics.showLastButton : phrases.Count == 0;
        }
    }


    /// <summary>
    /// Turns on this screen's post processor only while no PostProcessor.instance exists.
    /// </summary>
    void CheckPostProcessor() {
        var post = PostProcessor.instance;

        if( post == null && postProcessor != null ) {
            postProcessor.enabled = true;
        }
    }

    /// <summary>
    /// Also removes the detached background object, which DontDestroyOnLoad would otherwise keep.
    /// </summary>
    private void OnDestroy()
    {
        _instance = null;

        LoadingDialogsController.Unload();

        if( scene ) Destroy(scene);
    }

}
