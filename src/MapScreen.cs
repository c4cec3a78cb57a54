/*
 * Drives the map screen. It reads the selected map and pin from the MapSelector, works out which
 * level to show and which car class that level needs, and Repaint switches labels, buttons,
 * counters and reward groups to match. Repaint runs on enable, on map change, on map listener
 * callbacks and on difficulty changes, and it raises OnRepaint at its end. The race button routes
 * by pin game mode to a tournament start, the online ladder, second car selection or a scene load.
 * Static fields carry the last map index, the initial-swipe flag and the cached pin mode across
 * instances, so Update can tell real swipes apart and Activate can reselect a pin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Linq;

public class MapScreen : IScreen
{
	public MapSelector mapSelector;

	[Space(10)]
	public UIButton raceButton;
	public UIButton garageButton;
	public UIButton shopButton;
	public UIButton upgradeShopButton;
	public UIButton getPrizeButton;
	public UIButton blackMarketButton;
	public UIButton workshopButton;

	[Space(10)]
	public UILabel title;
	public UILabel description;
	public UILabel distanceLabel;
	public UILabel wrongCarClassLabel;
	public UILabel bossRaceLabel;
	public UITexture levelPicture;
	public GameObject difficultyIndicator;
	public ToggleSelector difficultySelector;
	public string dragText = "DRAGRACE {0}";
	public string slalomText = "SLALOM";
	public string tutorialText = "TUTORIAL";
	public string wrongCarClassText = "{0} REQUIRED";
	public string notDealerConsole = "Приедьте, пожалуйста, позже: настройки ориентированы в соответствии с требованиями и обработать";
	[Space(10)]
	public UIWidget rewardGroup;

	public List<RewardLabel> rewardLabels = new List<RewardLabel>();
  
	[Space(10)]
	public LevelsCounter levelsCounter;
	public LevelsCounter levelsCounterBkg;
	public UILabel levelsCounterLabel;
	public UISprite levelsCounterFx;

	[Space(10)]
	public MusicController tournamentMusic;
	public DailyProgressBar dailyProgressBar;
	public TournamentBar tournamentBar;

	[Space(10)]
	public List<UIWidget> difficultyIcons = new List<UIWidget>();
	public float difficultyStep = 0.1f;

	public bool ignoreBlockInput;

	#region Events
	public event Action OnRepaint;
	#endregion

	/// <summary>
	/// Read through the selector on every access, so it follows swipes without caching; callers
	/// check it for null before use.
	/// </summary>
	public MapPin currentPin
	{
		get { return mapSelector.currentMap.currentPin; }
	}

	/// <summary>
	/// The selected toggle index is also used as an index into the pin's levelsSequence, so toggles
	/// and sequence entries must line up; Repaint labels the toggles from that same sequence.
	/// </summary>
	public LevelData.Difficulty difficulty
	{
		get { return currentPin.levels.levelsSequence[difficultySelector.selected].difficulty; }
	}

	/// <summary>
	/// Picks the level by game mode. Slalom takes the last available level at the chosen
	/// difficulty, and every other mode except DailyRace uses Difficulty.Nothing.
	/// </summary>
	public LevelData currentLevelData
	{
		get
		{
			if (currentPin != null)
			{
				if (currentPin.gameMode == MapPin.GameMode.Slalom)
				{
					return currentPin.levels.LastAvailableLevel(difficulty);
				}
				else if (currentPin.gameMode == MapPin.GameMode.DailyRace)
				{
					// Counts won daily races in order, stopping at the first unplayed element, and
					// uses that count as the level index. For example, played-and-won,
					// played-and-lost, unplayed gives cnt 1 and so levelsSequence[1]. The loop
					// bound leaves the last element unexamined.
					var cnt = 0;
                    var dailyRace = Settings.Instance.profile.ProgressEvents.DailyRace;
					for (int i = 0; i < dailyRace.Elements.Count-1/* -1 - it's DB people fault*/; i++)
                    {
                        if (!dailyRace.Elements[i].Played) break;
                        if (dailyRace.Elements[i].Result) cnt++;
					}
					return currentPin.levels.levelsSequence[cnt];
				}
				else
				{
					return currentPin.levels.LastAvailableLevel(LevelData.Difficulty.Nothing);
				}
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// For a tournament pin, the class comes from the first level only until
	/// Championship.TutorPassed is set; after that it is the enum member with value 0. Other pins
	/// take the class of currentLevelData, or All when there is none.
	/// </summary>
	InfoCarData.CarClass needCarClass
	{
		get
		{
			var pin = currentPin;
			if (pin != null && pin.gameMode == MapPin.GameMode.Tournament) //аааа странная логика, костыли одни
            {
				return (InfoCarData.CarClass)(!Championship.TutorPassed ? (int)pin.levels.levelsSequence[0].carClass : 0);
            }
            else
            {
			    return !currentLevelData ? InfoCarData.CarClass.All : currentLevelData.carClass;
            }
		}
	}
	/// <summary>
	/// True when no class is required (All) or the player's current car has the required class;
	/// most widgets in Repaint are gated on it.
	/// </summary>
	public bool carClassCheck{get{return needCarClass == InfoCarData.CarClass.All || needCarClass == InfoCarData.CurrentCarClass();}}

	#region Events

	/// <summary>
	/// Subscribes each event source once: map changes reset the difficulty, repaint and refresh
	/// career data, while map and selector listeners only repaint.
	/// </summary>
	void Awake()
	{
        mapSelector.OnMapChaged += OnMapChanged;

        foreach (var map in mapSelector.maps) map.AddListener(Repaint);

        raceButton.onClick.Add(new EventDelegate(OnRaceButtonClick));
		getPrizeButton.onClick.Add(new EventDelegate(OnGetPrize));

		difficultySelector.AddListener(Repaint);
		workshopButton.AddOnClick(new EventDelegate(CachePin));
		shopButton.onClick.Add(new EventDelegate(()=>GotoShop()));
		garageButton.AddOnClick(()=>OnClickGarage());

        tournamentBar.gameObject.SetActive(true);
		tournamentBar.mapScreen = this;
    }

	/// <summary>
	/// prevMapIdx is static, so only while it still holds -1 does Start jump to the furthest
	/// available map and select the initial pin. initialSwipe then tells Update to skip the first
	/// index change it sees.
	/// </summary>
	void Start()
	{
		if (prevMapIdx == -1)
		{
			mapSelector.currentIdx = mapSelector.maxAvailableMap;
			initialSwipe = true;
			mapSelector.currentMap.SetInitPin();
		}	
        prevMapIdx = mapSelector.currentIdx;
        UpdateArrows();
        difficultySelector.ResetSelector();
	}

	void OnMapChanged()
	{
		difficultySelector.ResetSelector();
        Repaint();
        UpdateCareerOnSelectMap();
	}

	/// <summary>
	/// Used only on TV builds: the left arrow hides on the first map and the right arrow on the
	/// last available one.
	/// </summary>
	void UpdateArrows()
	{
		if (Settings.TvVersion)
		{
			arrowLeft.SetActive(mapSelector.currentIdx != 0);
			arrowRight.SetActive(mapSelector.maxAvailableMap != mapSelector.currentIdx);
		}
	}

	/// <summary>
	/// Writes the shown map into the profile's career data. Chapter is 1-based (index 2 gives
	/// chapter 3), and MaxChapter only grows. Each mode's progress is filled with the
	/// completed-level count of this map's pins. Pins without levels, or whose mode index is past
	/// the end of ModeProgress, are skipped, and when two pins share a mode the later one wins.
	/// </summary>
	void UpdateCareerOnSelectMap()
	{
		var cached_idx = mapSelector.currentIdx;

        var current_chapter = Settings.Instance.profile.CareerData.CurrentChapter;
		current_chapter.Chapter     = cached_idx+1;
        current_chapter.MaxChapter  = Mathf.Max(mapSelector.maxAvailableMap + 1, current_chapter.MaxChapter);
		// Zeroing first makes modes with no pin on this map report 0 instead of a count left over
		// from another map.
		for (var mode = LevelsSequence.RaceEventMode.Story; mode < LevelsSequence.RaceEventMode.Last; mode++)
            current_chapter.ModeProgress[(int)mode] = 0;

		for (int pins_count = mapSelector.maps[cached_idx].pins.Count, i = 0; i < pins_count; i++)
		{
            var pin = mapSelector.maps[cached_idx].pins[i];
            if (pin.levels && (int)pin.levels.mode < current_chapter.ModeProgress.Count)
                current_chapter.ModeProgress[(int)pin.levels.mode] = pin.levels.GetCompletedLevels().Count;
		}
	}

	/// <summary>
	/// Besides refreshing, this replays delayed progress events: each stored id is offered to the
	/// maps in order, and the first map that accepts it consumes it.
	/// </summary>
	void OnEnable()
	{
		Repaint();
		UpdateCareerOnSelectMap();

		//активируем отложенные ивенты
        if (Settings.Instance.profile.ProgressEvents.DelayedEvents.Count > 0)
                {
                    var processed = new List<int>();
            foreach (int item in Settings.Instance.profile.ProgressEvents.DelayedEvents)
                    {
                foreach (var map in mapSelector.maps)
					        if (map.ProcessEvent((GameEvents.Event) item))
						    {
                                        processed.Add(item);
						        break;
							    }
                }
                    // Handled ids are removed only after the loop, since removing from
                    // DelayedEvents while enumerating it would break the enumeration; ids no map
                    // accepted stay for a later enable.
                    foreach (var item in processed)
					Settings.Instance.profile.ProgressEvents.DelayedEvents.Remove(item);

        }
    }


	/// <summary>
	/// With rewardIdx below zero, picks the label group whose rewardTypes set equals the set of
	/// reward types present, ignoring order and repeats; for example, rewards of types A, A, B
	/// match a group listing B and A. Every group is hidden first, so no match (index -1) leaves
	/// none shown. The shown group's money label, if it has one, gets the summed money of all the
	/// rewards.
	/// </summary>
	void SetRewardLabels(List<Reward> rewards, int rewardIdx = -1)
	{
        if (rewardIdx < 0)
        {
            var uniqueTypes = new HashSet<Reward.Type>();
            foreach (var reward in rewards) if (!uniqueTypes.Contains(reward.type)) uniqueTypes.Add(reward.type);

            rewardIdx = rewardLabels.FindIndex(label=>uniqueTypes.SetEquals(label.rewardTypes));
		}

        for (int i = 0; i < rewardLabels.Count; i++) rewardLabels[i].group.SetActive(false);
        if (rewardIdx >= 0 )
        {
			rewardLabels[rewardIdx].group.SetActive(true);
            var sumReward = Reward.GetSumReward(rewards);
            var moneyLabel = rewardLabels[rewardIdx].moneyLabel;
            if ((bool)moneyLabel) moneyLabel.text = new Money(sumReward.money, 0).ToString(" ", false);
		}
	}
    #endregion

	/// <summary>
	/// Recomputes all visible state from currentPin and currentLevelData. Later steps override
	/// earlier ones, so the upgrade-shop block and the prize block must stay after the general
	/// button logic.
	/// </summary>
	void Repaint()
	{
		if (currentPin == null) return;

		var pin = currentPin;
		title.text = pin.chapterName;
		description.text = pin.description;
        // While this championship flag is set, tournament pins hide their title and description,
        // and the reward group stays hidden as well.
        bool isFettyRandomChamp = pin.gameMode == MapPin.GameMode.Tournament && Championship.isFettyChamp;
        title.cachedGameObject.SetActive(!isFettyRandomChamp);
        description.cachedGameObject.SetActive(!isFettyRandomChamp);
        // The difficulty selector appears only for slalom pins. Toggle i gets the title of
        // sequence level i, and toggles beyond the end of the sequence keep their old text.
        if (carClassCheck && currentLevelData != null && pin.gameMode == MapPin.GameMode.Slalom)
		{
			difficultySelector.gameObject.SetActive(true);

            for (int i = 0; i < difficultySelector.toggles.Count; i++)
			{
				if (i < pin.levels.levelsSequence.Count)
				{
					var levelData = pin.levels.levelsSequence[i];
					difficultySelector.toggles[i].GetComponentInChildren<UILabel>().text = levelData.raceTitle;
				}
			}
		}
		else
		{
			difficultySelector.gameObject.SetActive(false);
		}

		var nextLevel = currentLevelData;
		if (nextLevel) levelPicture.mainTexture = nextLevel.picture;

		if (nextLevel)
		{
		    // Tournament pins always use the last reward label group and skip type matching.
		    if (pin.gameMode == MapPin.GameMode.Tournament) SetRewardLabels(nextLevel.rewards, rewardLabels.Count-1);
            else SetRewardLabels(nextLevel.rewards, -1);
		}
        else SetRewardLabels(new List<Reward>(), -1);

		// The background counter is filled to the maximum and the foreground to the completed
		// count, and the label shows the next level capped at the maximum. For example, 2 of 5
		// done shows 3/5, and 5 of 5 done shows 5/5.
		var isLevelsCounter = carClassCheck && (pin.gameMode == MapPin.GameMode.Ladder || pin.gameMode == MapPin.GameMode.Story);
		levelsCounter.gameObject.SetActive(isLevelsCounter);
		levelsCounterBkg.gameObject.SetActive(isLevelsCounter);
		levelsCounterLabel.gameObject.SetActive(isLevelsCounter);
		levelsCounterFx.gameObject.SetActive(isLevelsCounter);
		if (isLevelsCounter)
		{
			var maxLevels = pin.levels.levelsSequence.Count;
			var completedLevels = pin.levels.GetCompletedLevels().Count;
			levelsCounterBkg.maxLevels      = maxLevels;
			levelsCounterBkg.completeLevels = maxLevels;
			levelsCounter.maxLevels         = maxLevels;
			levelsCounter.completeLevels    = completedLevels;
			var curLevel = Mathf.Min(completedLevels + 1, maxLevels);
			levelsCounterLabel.text = string.Format("{0}/{1}", curLevel, maxLevels);
			levelsCounterFx.gameObject.SetActive(curLevel <= maxLevels);
		}

		rewardGroup.gameObject.SetActive(carClassCheck && pin.gameMode != MapPin.GameMode.BlackMarket && pin.gameMode != MapPin.GameMode.Workshop && pin.gameMode != MapPin.GameMode.OnlineLadder && pin.gameMode != MapPin.GameMode.ATV && !isFettyRandomChamp);
        // The race button is shown only when the tournament bar allows it. It stays visible but
        // disabled when the class check fails.
        raceButton.gameObject.SetActive(tournamentBar.UpdateRaceButton(carClassCheck) && pin.gameMode != MapPin.GameMode.BlackMarket && pin.gameMode != MapPin.GameMode.Workshop);
        raceButton.isEnabled = carClassCheck;
		wrongCarClassLabel.gameObject.SetActive(!carClassCheck);

        // Chooses the single difficulty icon to show: tutorials use icon 0, and other levels use
        // the race difficulty as an int. -1 (a DailyRace pin, or the menu flag off) hides every
        // icon, the indicator and the distance label.
        int difficulty_idx = -1;
		if (nextLevel && nextLevel.showDifficultyInMenu && pin.gameMode != MapPin.GameMode.DailyRace)
		    difficulty_idx = nextLevel.raceType == LevelData.RaceType.Tutorial ? 0 : (int)nextLevel.GetRaceDifficulty();

		for (int i = 0; i < difficultyIcons.Count; i++)
            difficultyIcons[i].gameObject.SetActive(carClassCheck && i == difficulty_idx);
        difficultyIndicator.SetActive(carClassCheck && nextLevel != null && difficulty_idx >= 0);

        distanceLabel.gameObject.SetActive(carClassCheck && nextLevel != null && difficulty_idx >= 0);
		distanceLabel.text = GetRaceNameText(nextLevel);

		bossRaceLabel.gameObject.SetActive(carClassCheck && nextLevel != null && nextLevel.raceType == LevelData.RaceType.Custom);

		// Checks whether any owned car has the required class. When the current car fails the
		// check, owning such a car offers the garage; otherwise the shop is offered.
		bool haveCarClass = false;
		foreach (var car in Settings.Instance.profile.Cars)
		{
			if (InfoCarData.CarClassByName(car.Model) == needCarClass)
			{
				haveCarClass = true;
				break;
			}
		}

		garageButton.gameObject.SetActive(carClassCheck ? false : haveCarClass);
		shopButton.gameObject.SetActive(!carClassCheck && !haveCarClass);

		if (!carClassCheck)
        {
		    wrongCarClassLabel.text = string.Format(LocaleContainer.Process(wrongCarClassText), LocaleContainer.Process(InfoCarData.CarClassToClassName(needCarClass)).ToUpper());
        }

		//upgrade shop
		var upgradeShopMode = pin.gameMode == MapPin.GameMode.UpgradeShop;
		upgradeShopButton.gameObject.SetActive(upgradeShopMode);
		if (upgradeShopMode)
		{
			wrongCarClassLabel.gameObject.SetActive(false);
			raceButton.gameObject.SetActive(false);
			rewardGroup.gameObject.SetActive(false);
			shopButton.gameObject.SetActive(false);
			garageButton.gameObject.SetActive(false);
		}

        //условия быстрее выиграл турик и пришлось показать кнопку получить
		getPrizeButton.gameObject.SetActive(false);
		if (carClassCheck && currentPin as IHaveRewards != null && currentPin.progress01 >= 1f)
		{
            getPrizeButton.gameObject.SetActive(true);
            tournamentBar.UpdateRaceButton(false);
            raceButton.gameObject.SetActive(false);
            SetRewardLabels((currentPin as IHaveRewards).rewards);
        }

		dailyProgressBar.gameObject.SetActive(carClassCheck && pin.gameMode == MapPin.GameMode.DailyRace);
        workshopButton.gameObject.SetActive(pin.gameMode == MapPin.GameMode.Workshop);

        UpdateArrows();
		// Raised last, so listeners see the final widget state.
		if (OnRepaint != null) OnRepaint();
	}


	/// <summary>
	/// Finds the map whose tournament pin matches the tournament name saved in the profile, and
	/// lets Tournament.RestoreTournament decide. An interrupted run opens the interruption screen
	/// with the tournament data and music, a restored run opens UndergroundScreen, and an
	/// unrecoverable one opens nothing. Only the first matching map is used. If no map matches, the
	/// saved tournament is cleared and an error is logged.
	/// </summary>
	public void RestoreTournment()
	{
		var saved = Settings.Instance.profile.CurrentTournament;
		var mapSelectors = mapSelector.maps;
		foreach (var map in mapSelectors)
		{
			var pin = map.GetPinByMode(MapPin.GameMode.Tournament) as MapPinTournament;
			if (pin != null && pin.tournamentData.name == saved.Tournament)
			{
				var data = map.GetCurrentTournament();
                switch (Tournament.RestoreTournament(data, tournamentMusic))
				{
                    case Tournament.RestoreResult.Interrupted:

                        ScreenController.instance.PushScreen("Underground_interupted", true);
                        var scr = ScreenController.instance.GetScreen<RestoreFromInterupted>();
                        if (scr)
                        {
                            scr.data = data;	
							scr.tournamentMusic = tournamentMusic;
                        }
                        break;

                    case Tournament.RestoreResult.Restored:
                        
                        ScreenController.instance.PushScreen<UndergroundScreen>();
                        break;

                    case Tournament.RestoreResult.Unrecoverable:
                        break;
                }
				return;
			}
		}

		//не нашли такой турик
		Settings.Instance.profile.CurrentTournament = null;
        Debug.LogError("Unable restore tournament for " + saved.Tournament);
    }

    /// <summary>
    /// Outside the weekly championship it passes at once. Otherwise it makes the week's car current
    /// and saves the profile if the player owns that car; if not, it opens the need-car screen and
    /// returns false so the caller does not start.
    /// </summary>
    public bool CheckCurrentWeekCar()
    {
        if (!Championship.isFettyChamp) return true;
        if (Settings.Instance.HasCar(Championship.fettyChampSettings.currentWeekCar.id))
        {
            Settings.Instance.profile.CurrentCar = Championship.fettyChampSettings.currentWeekCar.id;
            Settings.Instance.SaveProfile();
		    return true;
        } else {
            ScreenController.instance.PushScreen<FettyChampNeedCarScreen>(true);
            return false;
        }
    }

    /// <summary>
    /// The map is chosen from the current car class, not from the displayed map: the index is the
    /// class's offset from Chapter1, so a class with value Chapter1 + 1 picks map 1. Unless forced,
    /// the entry price must be spent first, and a failed spend opens the bank with that price. The
    /// underground screen opens only when StartNewTournament reports success.
    /// </summary>
    public void StartTournament(bool force)
	{
		int idx = (int)InfoCarData.CurrentCarClass() - (int)InfoCarData.CarClass.Chapter1;
		var tournament = mapSelector.maps[idx].GetCurrentTournament();
		var price = tournament.GetTournamentPrice();
		if (force == true || price.SpendIt(Money.SpendType.Tournament))
		{
		    if (Tournament.StartNewTournament(tournament, tournamentMusic, force))
					ScreenController.instance.PushScreen<UndergroundScreen>();
		}
		else
		{
		    ScreenController.instance.ShowBank(ScreenController.Transition2Bank.StartTournament, price);
		}
	}

	/// <summary>
	/// ATV pins branch off before the level lookup. Otherwise the pin mode is cached for
	/// RestoreCachedPin, and non-tournament modes store the level and its sequence into
	/// Settings.levelData before starting.
	/// </summary>
	void OnRaceButtonClick()
	{
		var pin = currentPin;
		if (pin == null) return;
		if (pin.gameMode == MapPin.GameMode.ATV)
		{
            ScreenController.instance.PushScreen("ATV_select_gamemode");
            return;
		}
        
        var level = currentLevelData;
		if (level == null) return;

		CachePin();

		if (pin.gameMode == MapPin.GameMode.Tournament)
		{
			if (CheckCurrentWeekCar()) StartTournament(false);
		}
        else if (pin.gameMode == MapPin.GameMode.OnlineLadder)
		{
            Settings.Instance.levelData = level;
			Settings.Instance.levelData.levelsSequence = pin.levels;
            var selected = new LadderInit.SelectedLevelInfo
            {
                selectedLevel = level,
                selectedSequence = pin.levels,
                selectedChapter = mapSelector.currentIdx
            };
            LadderInit.selectedInfo = selected;
            var ladderScreen = ScreenController.instance.GetScreen<LadderInit>();
            ladderScreen.PrepareScreen();
		}
		else
		{
			Settings.Instance.levelData = level;
			Settings.Instance.levelData.levelsSequence = pin.levels;

		    // Levels that need more than one player car, with none preset, go to second car
		    // selection first; gas is spent only on the direct start path.
		    if (level.requirePlayerCars > 1 && level.playerCars.Count == 0)
			{
				var screen = ScreenController.instance.GetScreen<SecondCarSelect>();
				if (screen != null)
				{
					SecondCarSelect.currentLevel = level;
					ScreenController.instance.PushScreen(screen);
				}
		    } else {

		        // If gas cannot be spent, the popup gets this same handler as its callback, so the
		        // whole click flow runs again from the top.
		        if (!GasData.SpendGasForRace())
		        {
		            GasPopup.Show(() => OnRaceButtonClick());
		            return;
		        }
		        
		        PlaySoundCarStarter.Play();
		        if (pin.gameMode == MapPin.GameMode.DailyRace)
		            DailyRaceController.PrepareDaily();
                
        		ActionButton.LoadScene(level.sceneName, level);
        	}
		}
	}

	/// <summary>
	/// Drag races use the localized format with the distance filled in: half and quarter mile give
	/// "1/2" and "1/4", and any other distance gives "1". Slalom and tutorial texts are returned
	/// without localization, and other types or a null level give an empty string.
	/// </summary>
	string GetRaceNameText(LevelData level)
	{
        if (!level) return string.Empty;
        switch (level.raceType) {
            case LevelData.RaceType.Drag:
                switch (level.dragDistance)
                {
                    case LevelData.DragDistance.mile_1_2: return string.Format(LocaleContainer.Process(dragText), "1/2");
                    case LevelData.DragDistance.mile_1_4: return string.Format(LocaleContainer.Process(dragText), "1/4");
                    default: return string.Format(LocaleContainer.Process(dragText), "1");
                }
			case LevelData.RaceType.Slalom: return slalomText;
			case LevelData.RaceType.Tutorial: return tutorialText;
			default:
				return string.Empty;
		}
	}

	public string CurrentMapId()
	{
		return mapSelector.currentMap.MapId();
	}

    /// <summary>
    /// Opens the shop with the class the current pin requires already selected.
    /// </summary>
    void GotoShop()
    {
        var shopScreen = ScreenController.instance.PushScreen<ShopMenu>(true);
        shopScreen.SelectCarClass(needCarClass);
    }

	/// <summary>
	/// Detects swipes. When the map index changes, moving left selects the last active pin of the
	/// new map and moving right selects the first. A change seen while initialSwipe is set, or
	/// while prevMapIdx is still -1, only records the index.
	/// </summary>
	void Update()
	{
		tournamentBar.UpdateBar();
		if (carClassCheck) dailyProgressBar.UpdateBar(currentPin, raceButton);
		else dailyProgressBar.SetActive(currentPin != null && currentPin.gameMode == MapPin.GameMode.OnlineLadder);



		if (mapSelector.currentIdx != prevMapIdx)
		{
			if (initialSwipe)
			{
				initialSwipe = false;
				prevMapIdx = mapSelector.currentIdx;
				return;
			}
			else if (prevMapIdx == -1)
			{
				prevMapIdx = mapSelector.currentIdx;
				return;
			}
			else
			{
				if (mapSelector.currentIdx < prevMapIdx) mapSelector.currentMap.SelectLastActive();
				else mapSelector.currentMap.SelectFirstActive();
			}

			prevMapIdx = mapSelector.currentIdx;
        }
    }

    /// <summary>
    /// Static, so the remembered index and the initial-swipe state carry over between screen
    /// instances.
    /// </summary>
    public static int prevMapIdx = -1;
    public static bool initialSwipe = true;

    /// <summary>
    /// Hands the rewards to the rewards screen before pushing it, applies them, and only then marks
    /// the pin as collected.
    /// </summary>
    void OnGetPrize()
    {
	    var rewardable = currentPin as IHaveRewards;
        if (rewardable != null)
         {
            ScreenController.instance.GetScreen<UpgradeShopShow>().rewards = rewardable.rewards;
            ScreenController.instance.PushScreen<UpgradeShopShow>();
            LevelData.ApplyRewards(rewardable.rewards);
            rewardable.OnCollected();
        }
    }

	/// <summary>
	/// Shows a progress popup while a rating update runs, and restores the pin mode cached before
	/// the screen was left.
	/// </summary>
	public override void Activate()
	{
		base.Activate();

        if (Settings.Instance.IsRatingUpdating) StartCoroutine(WaitForUpgrade());
		RestoreCachedPin();
	}

    /// <summary>
    /// Caching on focus loss lets Activate reselect a pin of the same mode when the player comes
    /// back.
    /// </summary>
    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
        CachePin();
    }


    IEnumerator WaitForUpgrade()
    {
        ProgressPopup.Show(ProgressPopup.Type.RatingUpdating);
        while (Settings.Instance.IsRatingUpdating) yield return null;
        ProgressPopup.Hide();
    }

    public void OnClickGarage()
    {
        CarListScreen.selectClassOnStart = needCarClass;
        ScreenController.instance.PushScreen<CarListScreen>(true);
    }

#region Pins Handlers
    [Header("Pins")]
	public MapPinBlackMarket blackMarketPin;
    public MapPinWorkShop workshopPin;
	public MapPinSplitScreen splitPin;

    /// <summary>
    /// Needs currentPin to be non-null.
    /// </summary>
    void CachePin() {
        CachePin(currentPin.gameMode);
    }

    /// <summary>
    /// Reselects by the cached mode and then re-caches, so the stored mode follows whichever pin
    /// SelectPinByMode ended on.
    /// </summary>
    public void RestoreCachedPin() {
        if (mapSelector && mapSelector.currentMap) {
	        mapSelector.currentMap.SelectPinByMode(cachedPinMode);
	        CachePin();
        }
    }

    /// <summary>
    /// Static, so it is shared by every instance; it starts at the enum's default value.
    /// </summary>
    static MapPin.GameMode cachedPinMode;
    
    public static void CachePin(MapPin.GameMode gameMode){
	    cachedPinMode = gameMode;
    }
#endregion

	#region TVOS

	[Header("TVOS")] 
	[SerializeField]
	private GameObject arrowLeft;
	[SerializeField]
	private GameObject arrowRight;

	#endregion

	/// <summary>
	/// One reward display group: rewardTypes is the set that SetRewardLabels compares against, and
	/// moneyLabel may be missing.
	/// </summary>
	[Serializable]
	public class RewardLabel
	{
		public UILabel moneyLabel;
		public GameObject group;
		public List<Reward.Type> rewardTypes = new List<Reward.Type>();
	}

	[Serializable]
	public class DifficultyButton
	{
		public LevelData.Difficulty difficulty;
		public UILabel button;
	}

}
