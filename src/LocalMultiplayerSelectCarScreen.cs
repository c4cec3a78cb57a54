/*
 * Runs the two-player car selection screen for a local split-screen race. Each player picks from a
 * per-class car list cached in two dictionaries. Once both have chosen, two countdowns start. When
 * the left countdown finishes, the screen builds a persistent copy of the chapter level with both
 * players' cars and loads its scene. Series data such as the car class, win counts and AI opponent
 * count come from SplitCarsTexturesHolder.Instance, and the chosen textures and names are written
 * back there before loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class LocalMultiplayerSelectCarScreen : IScreen
{
    public enum State
    {
        None,
        ChooseCar,
        BothSelected
    }

    [SerializeField] private LevelsSequence levels;
    [SerializeField] private SplitCars splitCars;
    [SerializeField, Space(10)] public LocalMultiplayerSelectCarPlayer playerLeft;

    [SerializeField] public LocalMultiplayerSelectCarPlayer playerRight;

    [SerializeField, Space(10)] private GameObject vsGO;
    [SerializeField, Space(10)] private TimerContainer timerContainer;
    [SerializeField] private TimerContainer timerContainerRight;
    [SerializeField, Space(10)] private UIButton backBtn;
    [Space(10)] public TvOSControl tvOsControlLeft;
    public TvOSControl tvOsControlRight;
    [SerializeField, Space(10)] private UILabel winsLeftTxt;
    [SerializeField] private UILabel winsRightTxt;
    [SerializeField] private UILabel loseLeftTxt;
    [SerializeField] private UILabel loseRightTxt;
    [SerializeField] private UILabel nextRaceTxt;
    [SerializeField] private int secondsToStart = 5;
    private UIToggle selectedCategory;
    private bool raceStarted;
    public event Action OnBothSelected;
    
    private InfoCarData.CarClass currentCarClass => SplitCarsTexturesHolder.Instance.carClass;

    /// <summary>
    /// Car lists per class for each side, filled once per class by LoadCarsByCategory.
    /// </summary>
    private Dictionary<InfoCarData.CarClass, List<CarList.CarData>> carDictLeft =
        new Dictionary<InfoCarData.CarClass, List<CarList.CarData>>();

    private Dictionary<InfoCarData.CarClass, List<CarList.CarData>> carDictRight =
        new Dictionary<InfoCarData.CarClass, List<CarList.CarData>>();

    private void Start()
    {
        splitCars.Init(false);
        // Only the left timer's completion starts the race; the right timer is started and hidden
        // alongside it without a handler.
        timerContainer.OnComplete += TimerContainer_OnComplete;
        SetState(State.None);
        playerLeft.OnSelectCar += PlayerLeft_OnSelectCar;
        playerRight.OnSelectCar += PlayerRight_OnSelectCar;
    }

    private void TimerContainer_OnComplete()
    {
        // Chooses the level by the class's offset from Chapter1, so Chapter1 gives index 0.
        LevelData level = splitCars.ChapterLevel((int) currentCarClass - (int)InfoCarData.CarClass.Chapter1);
        // Works on an instantiated copy, so the added players and the opponent trimming below do
        // not touch the source level.
        LevelData newLevelData = Instantiate(level.gameObject).GetComponent<LevelData>();
        AddCar(newLevelData, "player1", playerLeft.selected);
        AddCar(newLevelData, "player2", playerRight.selected);

        newLevelData.SplitScreen = true;
        newLevelData.levelsSequence = levels;
        // The copy and the holder both have to outlive the scene load; the copy is also added to
        // GarageInitializer.destroyOnLoad.
        DontDestroyOnLoad(newLevelData);
        DontDestroyOnLoad(SplitCarsTexturesHolder.Instance);
        GarageInitializer.destroyOnLoad.Add(newLevelData.gameObject);

        Settings.Instance.levelData = newLevelData;
        SplitCarsTexturesHolder.Instance.carTextureLeft = playerLeft.MainTexture;
        SplitCarsTexturesHolder.Instance.carTextureRight = playerRight.MainTexture;
        SplitCarsTexturesHolder.Instance.carNameLeft = playerLeft.modelName;
        SplitCarsTexturesHolder.Instance.carNameRight = playerRight.modelName;

        if (newLevelData.opponentData.Count > 0)
        {
            int aI = SplitCarsTexturesHolder.Instance.aiOpponents;
            // Keeps only the first aiOpponents entries: with 5 opponents and aiOpponents 2,
            // entries 2 to 4 are removed. If aiOpponents is at least the count, nothing is
            // removed.
            if (newLevelData.opponentData.Count - aI > 0)
            {
                newLevelData.opponentData.RemoveRange(aI, newLevelData.opponentData.Count - aI);
            }
        }

        string screenName = ScreenController.GetName<LocalMultiplayerSelectCarScreen>();
        // Records this screen's name under the Screen key of shared data when ScreenController
        // returns one.
        if (screenName != null) Settings.Instance.SharedData.Push("Screen", screenName);

        raceStarted = true;

        ActionButton.LoadScene(newLevelData.sceneName, newLevelData, null);
    }

    /// <summary>
    /// Turns a selected car into a player entry with its preset paint, its forced rating and its
    /// upgrades.
    /// </summary>
    public static void AddCar(LevelData currentLevel, string playerName, CarList.CarData selected)
    {
        LevelData.OpponentCar car = new LevelData.OpponentCar("player", selected.name, playerName);
        car.DefinePaint = true;
        car.PresetId = selected.presetId;
        car.upgrades = new UpgradeData2.UpgradeList(false);
        foreach (var c in selected.categories)
        {
            // Slots restart at 0 for each category and count up across its upgrades: two of one
            // grade and then one of another fill slots 0, 1 and 2.
            int slot = 0;
            foreach (var u in c.upgrades)
            {
                for (int i = 0; i < u.count; i++)
                {
                    car.upgrades.SetUpgrade(c.cat, u.grade, slot++);
                }
            }
        }
        car.RuntimeRating = selected.forcedRating; 
        currentLevel.playerData.Add(car);
    }

    private void PlayerRight_OnSelectCar(bool selected)
    {
        CheckBothPlayerSelectedCar();
    }

    private void PlayerLeft_OnSelectCar(bool selected)
    {
        // The back button's input is turned off while the left player holds a selection.
        ScreenInputSupport.SetInput(backBtn, !selected);
        CheckBothPlayerSelectedCar();
    }

    private void CheckBothPlayerSelectedCar()
    {
        if (playerLeft.isCarSelected && playerRight.isCarSelected)
        {
            SetState(State.BothSelected);
            // With both cars chosen, screen input is turned off and both players' buttons are
            // hidden before OnBothSelected fires.
            input.inputAccept = false;
            playerLeft.HideButtons();
            playerRight.HideButtons();
            OnBothSelected?.Invoke();
        }
        else
        {
            // Any other combination returns to ChooseCar, which hides the timers and shows the vs
            // object again.
            SetState(State.ChooseCar);
        }
    }

    private void SetState(State state)
    {
        if (state == State.BothSelected)
        {
            // Entering BothSelected restarts both countdowns from secondsToStart; unassigned
            // timers are skipped.
            SetTimer(timerContainer, true);
            SetTimer(timerContainerRight, true);
            if (vsGO) vsGO.SetActive(false);
        }
        else
        {
            SetTimer(timerContainer, false);
            SetTimer(timerContainerRight, false);
            if (vsGO) vsGO.SetActive(true);
        }
    }

    private void SetTimer(TimerContainer timer, bool activate)
    {
        if (timer)
        {
            timer.gameObject.SetActive(activate);
            if (activate)
            {
                timer.StartTimer(secondsToStart, true);
            }
        }
    }

    private void LoadCarsByCategory(InfoCarData.CarClass carClass)
    {
        // The factory is asked once per class; later visits reuse the cached lists.
        if (!carDictLeft.ContainsKey(carClass))
        {
            var carLists = LocalMultiplayerCarFactory.GetCarsByCategory(carClass, splitCars);
            carDictLeft.Add(carClass, carLists._1);
            carDictRight.Add(carClass, carLists._2);
        }

        playerLeft.SetCars(carDictLeft[carClass]);
        playerRight.SetCars(carDictRight[carClass]);

        // The left player starts on the first car and the right player on the second.
        playerLeft.SelectCar(0);
        playerRight.SelectCar(1);
    }

    private void Repaint() 
    {
        LoadCarsByCategory(currentCarClass);
        winsLeftTxt.text = SplitCarsTexturesHolder.Instance.winsLeft.ToString();
        winsRightTxt.text = SplitCarsTexturesHolder.Instance.winsRight.ToString();
        
        // In a two-player series one side's losses are the other side's wins, so each lose label
        // copies the opposite win label.
        if (loseLeftTxt) 
            loseLeftTxt.text = winsRightTxt.text;
        if (loseRightTxt) 
            loseRightTxt.text = winsLeftTxt.text;
        // The next race label shows once either player has a win.
        if (nextRaceTxt)
            nextRaceTxt.gameObject.SetActive(!SplitCarsTexturesHolder.Instance.isFirstRace);
    }

    public override void OnPush()
    {
        base.OnPush();
        Repaint();
    }

    public override void OnPop()
    {
        base.OnPop();
        // Pushes the local multiplayer main screen as a popup if it is not already in the stack.
        if (!ScreenController.instance.ScreenInStack<LocalMultiplayerMainScreen>())
        {
            ScreenController.instance.PushPopup<LocalMultiplayerMainScreen>();
        }
    }
}
