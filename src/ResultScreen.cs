/*
 * Drives the post-race results screen: Preload runs Populate(true) as a warm-up pass, and Activate
 * later runs ActivateAsync, which waits, plays a sound, runs Populate(false) and the "show"
 * animation, then sets activated and raises OnActivated. Populate fills the driver records, money
 * rows, upgrade-card slots and upgrade button, then hands off to mode sections (underground
 * tournament, custom boss race, online ladder, championship VP) or to the daily-race check, and
 * each section returns early outside its mode. The warm-up pass disables AnimatedColor components
 * and freezes UIRects, and the real pass restores both. Button actions go through the RateUs gate,
 * and button input is switched by EnableButtons two frames after each call. raceResult,
 * restartPrice and modificator are shared across these sections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using dependency;

public class ResultScreen : IScreen
{
    /// <summary>
    /// One upgrade-card reward slot. Start hides every slot's root, and Populate reactivates the
    /// first slots, one for each upgrade-card reward of a won level.
    /// </summary>
    [Serializable]
    public class PartData
    {
        public GameObject root;
        public UILabel patrLabel;
        public UISprite partIcon;
        public UISprite partGrade;
        public UISprite partBkg;
    }

    /// <summary>
    /// One money-reward row. Its position in moneyRewards picks its meaning in Populate: 0 race
    /// money, 1 launch bonuses, 2 shift bonuses, 3 near miss, 4 jump. Rows 4 and 5 are hidden in
    /// drag races.
    /// </summary>
    [Serializable]
    public class MoneyReward
    {
        public GameObject root;
        public UILabel rewardName;
        public UILabel rewardValue;
    }

    /// <summary>
    /// Seconds the screen waits before showing itself. Start copies it into animDelay, which
    /// ActivateAsync consumes.
    /// </summary>
    [SerializeField]
    [Header("Base")]
    private float _activateDelay = 3f;
    /// <summary>
    /// Seconds the countdown started by PlaySound runs before _musicToResore is pushed back onto
    /// the music player.
    /// </summary>
    [SerializeField]
    private float _musicResoreTimeout = 10f;

    private Race _race;
    private RaceStats _raceStats;
    private CarDragRace _playerCar;

    private IRaceRewardsController _raceRewardsController;

    /// <summary>
    /// Wait used by ActivateAsync. It is set from _activateDelay in Start, cut to 0.5 on a false
    /// start, and zeroed after the first wait, so a rerun of ActivateAsync (for example after the
    /// fame-level early exit) does not wait again.
    /// </summary>
    private float animDelay;

    [SerializeField]
    private UpgradePartPaintData _upgradePaintData;

    [SerializeField]
    private UILabel _topTitle;

    [SerializeField]
    private TextTweener _totalRewardTextTweener;
    [SerializeField]
    private TextTweener _totalReward2TextTweener;

    [SerializeField]
    private List<AudioClip> _onWin;
    [SerializeField]
    private List<AudioClip> _onLose;

    [SerializeField]
    private MusicController _musicToResore;

    public Animator titleAnimator;

    [SerializeField]
    public UIButton buttonNext;
    [SerializeField]
    public UIButton buttonUpgrade;

    public UISprite buttonUpgradeFrame;

    public UIButton restartButton;
    public GiftGamingShowButton giftGamingShowButton;

    public Animator adsPrizeMoneyFxAnimator;

    public UIButton raceAgain;

    public Animator playerRecordsAnimator;
    public DriverNames driverNames;

    public UIWidget shield;

    public Programator startAnim;

    /// <summary>
    /// Order matters: Populate and Populate_Boss address these rows by index.
    /// </summary>
    public List<MoneyReward> moneyRewards = new List<MoneyReward>();
    public List<PartData> parts = new List<PartData>();

    /// <summary>
    /// Filled by index in the same order as RaceStats.GetDriversStats; Populate_Boss2 also expects
    /// at least four entries.
    /// </summary>
    public List<ResultScreenPlayerRecord> playerRecords =  new List<ResultScreenPlayerRecord>();

    /// <summary>
    /// Glow colours for the upgrade button frame, indexed by upgrade grade minus one and clamped to
    /// the list.
    /// </summary>
    public List<Color> upgradeFxColors =  new List<Color>();

    /// <summary>
    /// Raised one frame after the shield is hidden at the end of a completed ActivateAsync; not
    /// raised when the fame-level screen interrupts activation.
    /// </summary>
    public event Action OnActivated;

    /// <summary>
    /// When true and the race was lost, the records animator is told to show at most one record.
    /// </summary>
    public bool onlyPlayerOnFail = false;

    // **************************************************
    private void ResolveDependencies()
    {
        // Runs from Start and again at the top of Populate, so the cached race, stats, player car
        // and rewards controller are refreshed each time the screen is filled.
        _race = Race.Instance;
        _raceStats = RaceStats.Instance;
        _playerCar = CarDragRace.holder.Resolve("player");

        _raceRewardsController = this.ResolveType<IRaceRewardsController>(string.Empty, false);
    }

    /// <summary>
    /// Holds the AnimatedColor components disabled by the warm-up pass; non-null only between
    /// Preload and the next real Populate, which re-enables them and clears the array.
    /// </summary>
    private AnimatedColor[] _animatedColors;
    /// <summary>
    /// UIRects frozen by the warm-up pass; the next real Populate unfreezes them and clears the
    /// array.
    /// </summary>
    private UIRect[] _freezedRects;

    /// <summary>
    /// Lazily built cache behind storyNames; it is not rebuilt, so it keeps the opponent list of
    /// the level that was current at first access.
    /// </summary>
    private Dictionary<string, string> _storyNames;

    public bool activated
    {
        get;
        private set;
    }

    /// <summary>
    /// Outcome shown by the screen. Populate sets it to true during warm-up without consulting the
    /// win conditions; otherwise it holds WinConditionalController.CheckWinConditionals. RateUs
    /// also passes it to the rate popup.
    /// </summary>
    public bool raceResult
    {
        get;
        private set;
    }

    public bool timeIsUp
    {
        get;
        private set;
    }

    public override bool Optimize
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// True when the current level starts with a launch; passed to each record's Setup.
    /// </summary>
    public bool isLaunch
    {
        get
        {
            return Settings.Instance.levelData.startType == LevelData.StartType.Launch;
        }
    }

    /// <summary>
    /// The getter reports false when no upgrade button is assigned. The setter also updates
    /// ScreenInput, so the button's input routing matches its enabled look.
    /// </summary>
    public bool enableUpgradeButton
    {
        get
        {
            return buttonUpgrade && buttonUpgrade.isEnabled;
        }
        set
        {
            if (buttonUpgrade)
            {
                buttonUpgrade.isEnabled = value;
                ScreenController.ScreenInput.SetButtonInput(buttonUpgrade, value);
            }
        }
    }

    private CarInfoDesk carInfoDesk
    {
        get
        {
            return CarInfoDesk.Instance;
        }
    }

    private TvOSControl tvOsControl
    {
        get
        {
            return TvOSControl.Instance;
        }
    }

    /// <summary>
    /// Maps each opponent's name to its storyName from the level's opponentData. Dictionary.Add
    /// throws ArgumentException if two opponents share a name.
    /// </summary>
    private Dictionary<string, string> storyNames
    {
        get
        {
            if (_storyNames == null)
            {
                LevelData levelData = Settings.Instance.levelData;
                _storyNames = new Dictionary<string, string>();
                foreach (LevelData.OpponentCar car in levelData.opponentData)
                {
                    _storyNames.Add(car.name, car.storyName);
                }
            }
            return _storyNames;
        }
    }

    private void Start()
    {
        // Dependencies are resolved before the click handlers below are registered.
        ResolveDependencies();

        // Every card slot starts hidden; Populate reveals only the ones a won level rewards.
        foreach (PartData part in parts)
        {
            part.root.SetActive(false);
        }

        if (buttonNext)
        {
            // Next, Upgrade and Race Again go through RateUs, which may show the rate popup on the
            // first click; the plain restart button calls Restart directly.
            buttonNext.onClick.Add(RateUs(LoadGarage));
        }

        if (buttonUpgrade)
        {
            buttonUpgrade.onClick.Add(RateUs(LoadUpgradeScreen));
        }

        if (restartButton)
        {
            restartButton.onClick.Add(new EventDelegate(() =>
            {
                Restart();
            }));
        }

        if (raceAgain)
        {
            raceAgain.onClick.Add(RateUs(() =>
            {
                Restart(true);
            }));
        }

        // Arms the initial wait for the first activation.
        animDelay = _activateDelay;

        // Buttons stay inactive until WaitAndActivate enables them; the change lands two frames
        // later, see WaitAndEnableButtons.
        EnableButtons(false);
    }

    // ***************************************************

    private void PlaySound(bool raceResult)
    {
        // Picks the win or lose clip list. Random.Range with int bounds excludes the upper bound,
        // so the index lies within 0..Count-1.
        List<AudioClip> clips = raceResult ? _onWin : _onLose;
        
        if (clips != null && clips.Count > 0)
        {
            if (Settings.Instance.soundEnabled == true)
            {
                AudioClip clip = clips[UnityEngine.Random.Range(0, clips.Count)];

                // A new AudioSource component is added to this object on every call that plays a
                // sound.
                AudioSource source = gameObject.AddComponent<AudioSource>();
                source.clip = clip;
                source.volume = 1f;
                source.pitch = 1f;
                source.Play();
            }
        }

        // The countdown coroutine runs on MusicPlayer rather than on this screen, so it keeps
        // counting while this object is disabled. OnDisable zeroes the shared timeout, which makes
        // the loop end on its next frame and push the music at once.
        if (_musicToResore)
        {
            // The field keeps the latest countdown object so OnDisable can reach it; each call
            // replaces it.
            restoreTimeout = new RestoreTimeout()
            {
                timeout = _musicResoreTimeout
            };

            MusicPlayer.Instance.StartCoroutine(Restore(restoreTimeout, _musicToResore));
        }
    }

    /// <summary>
    /// A reference holder, so code outside the coroutine can shorten the countdown the coroutine is
    /// still reading.
    /// </summary>
    private class RestoreTimeout
    {
        public float timeout;
    }

    /// <summary>
    /// Subtracts Time.deltaTime each frame until the remainder falls to Mathf.Epsilon or below,
    /// then pushes the music. With a 10-second timeout at 60 fps that is about 600 frames.
    /// </summary>
    private static IEnumerator Restore(RestoreTimeout timeout, MusicController music)
    {
        while (timeout.timeout > Mathf.Epsilon)
        {
            timeout.timeout -= Time.deltaTime;
            yield return null;
        }

        MusicPlayer.Push(music);
    }

    /// <summary>
    /// Writes "&lt;CHAPTER&gt; &lt;distance&gt;" into the top title. Drag races map the distance
    /// enum to a mile key and localise it; other race types use the localised, upper-cased race
    /// title. A drag distance outside the three cases leaves the key empty before localisation.
    /// </summary>
    private void SetRaceDistance()
    {
        if (!_topTitle)
        {
            return;
        }

        LevelData levelData = Settings.Instance.levelData;
        
        // A level without a sequence gets an empty chapter name, so the title starts with a space.
        string chapterName = LocaleContainer.Process(levelData.levelsSequence == null ? string.Empty : levelData.levelsSequence.chapterName);
        
        string raceDistance = string.Empty;
        
        if (levelData.raceType == LevelData.RaceType.Drag)
        {
            switch (levelData.dragDistance)
            {
                case LevelData.DragDistance.mile_1:
                    raceDistance = "1 mile";
                    break;
                case LevelData.DragDistance.mile_1_2:
                    raceDistance = "1/2 mile";
                    break;
                case LevelData.DragDistance.mile_1_4:
                    raceDistance = "1/4 mile";
                    break;
            }

            raceDistance = LocaleContainer.Process(raceDistance);
        }
        else
        {
            raceDistance = LocaleContainer.Process(levelData.raceTitle).ToUpper();
        }

        // The chapter is upper-cased here; the drag distance is not, so a 1/4-mile race titled in
        // chapter "city" comes out as "CITY" followed by the localised "1/4 mile".
        _topTitle.text = string.Format("{0} {1}", chapterName.ToUpper(), raceDistance);
    }

    private ResultScreenModificator modificator;

    /// <summary>
    /// warmUP true is the Preload pass: values stay at zero, the result counts as a win and the UI
    /// is frozen afterwards. warmUP false is the real pass from ActivateAsync, which fills actual
    /// rewards and runs the mode-specific sections.
    /// </summary>
    private void Populate(bool warmUP)
    {
        ResolveDependencies();
        // The modificator is read by record setup and RecordsNum here and in Populate_Boss.
        modificator = this.ResolveType<ResultScreenModificator>(string.Empty, true);
        
        // The upgrade button is enabled only after its tip has been shown and only outside a
        // tournament.
        enableUpgradeButton = Career.TipWasShowed(MenuTips.TipType.ResultScreenUpgradeButton) && !Tournament.current;

        // Daily races hide the upgrade frame and disable the button whatever the tip state.
        if (Settings.Instance.levelData.levelsSequence != null && Settings.Instance.levelData.levelsSequence.mode == LevelsSequence.RaceEventMode.DailyRaces)
        {
            buttonUpgradeFrame.gameObject.SetActive(false);
            enableUpgradeButton = false;
        }

        // Warm-up disables every AnimatedColor below this screen; the real pass re-enables the
        // ones it saved and drops the array.
        if (warmUP)
        {
            _animatedColors = gameObject.GetComponentsInChildren<AnimatedColor>();
            for (int i = 0; i < _animatedColors.Length; i++)
            {
                _animatedColors[i].enabled = false;
            }
        }
        else if (_animatedColors != null)
        {
            for (int i = 0; i < _animatedColors.Length; i++)
            {
                _animatedColors[i].enabled = true;
            }
            _animatedColors = null;
        }

        if (!warmUP && _freezedRects != null)
        {
            for (int i = 0; i < _freezedRects.Length; i++)
            {
                _freezedRects[i].UnFreeze();
            }
            _freezedRects = null;
        }

        // **************************************************

        List<RaceStats.DriverStats> driverStats = _raceStats.GetDriversStats();
        WinConditionalController controller = _race.GetComponent<WinConditionalController>();
        
        // In warm-up the short-circuit skips CheckWinConditionals and the pass behaves as a win,
        // so win-only parts such as the card slots are laid out.
        raceResult = warmUP || controller.CheckWinConditionals();

        LevelData data = Settings.Instance.levelData;
        

        SetRaceDistance();

        // Remains null when no driver is the player. The later dereferences sit behind the !warmUP
        // checks, so the warm-up pass never reads it.
        RaceStats.DriverStats playerDriverState = null;
        // Only as many records as both lists allow are set: records beyond the driver count keep
        // their previous content, and drivers beyond the record count are not shown.
        for (int i = 0; i < playerRecords.Count; i++)
        {
            if (i < driverStats.Count)
            {
                RaceStats.DriverStats driverState = driverStats[i];
                RaceStats.CarStats carStats = _raceStats.GetCarStats(driverState.driverName);

                // Drivers missing from the opponent map are shown with the player's name. A story
                // name of "random", in any case, is swapped for a generated name.
                var name = storyNames.ContainsKey(driverState.driverName) ? storyNames[driverState.driverName] : driverNames.playerName;

                if (name.ToLower() == "random")
                {
                    name = driverNames.GetRandomName();
                }

                if (driverState.isPlayer)
                {
                    playerDriverState = driverState;
                }

                playerRecords[i].Setup(modificator, driverState, carStats, carStats.raiting, isLaunch, raceResult, name);
            }
        }

        if (!warmUP)
        {
            // Example: 3 drivers, onlyPlayerOnFail set and the race lost gives Math.Min(3, 1) = 1,
            // which RecordsNum then adjusts through the modificator before the animator receives
            // it.
            playerRecordsAnimator.SetInteger("playersNum", ResultScreenModificatorExt.RecordsNum(modificator, onlyPlayerOnFail && !raceResult ? Math.Min(driverStats.Count, 1) : driverStats.Count));
        }

        bool isDragRace = data.raceType == LevelData.RaceType.Drag;
        for (int i = 0; i < moneyRewards.Count; i++)
        {
            MoneyReward rewardEntryPoint = moneyRewards[i];
            if (rewardEntryPoint == null)
            {
                continue;
            }

            UILabel rewardLabel = rewardEntryPoint.rewardValue;
            if (rewardLabel)
            {
                // Each row is reset to "0" first, so rows not filled below (warm-up, player
                // failure, indices past 4) show zero.
                rewardLabel.text = string.Format("{0:F0}", 0);
            }

            // Rows 4 and 5 are hidden in drag races on every pass; row 3 is handled separately in
            // the switch.
            if (i == 4 || i == 5)
            {
                
                if (Settings.Instance.levelData.raceType == LevelData.RaceType.Drag)
                {
                    rewardEntryPoint.root.SetActive(false);
                }
                
            }

            // Real amounts are written only on the real pass and only when the player finished
            // successfully.
            if (!warmUP && playerDriverState.success)
            {
                switch (i)
                {
                    case 0:
                        rewardLabel.text = string.Format("{0:F0}", Money.ToStringCommon(_raceRewardsController.GetRaceRewardMoney()));
                        break;
                    case 1:
                        {
                            // The launch row merges both launch bonuses; for example 150 good plus
                            // 300 perfect shows as 450 after Money formatting.
                            float rewardValue = _raceRewardsController.GetRewardMoney(RaceReward.GoodLaunch) + _raceRewardsController.GetRewardMoney(RaceReward.PerfectLaunch);
                            rewardLabel.text = string.Format("{0:F0}", Money.ToStringCommon(rewardValue));
                        }
                        break;
                    case 2:
                        {
                            float rewardValue = _raceRewardsController.GetRewardMoney(RaceReward.GoodShift) + _raceRewardsController.GetRewardMoney(RaceReward.PerfectShift);
                            rewardLabel.text = string.Format("{0:F0}", Money.ToStringCommon(rewardValue));
                        }
                        break;
                    case 3:
                        rewardLabel.text = string.Format("{0:F0}", Money.ToStringCommon(_raceRewardsController.GetRewardMoney(RaceReward.NearMiss)));
                        // Near miss is written for every race but stays visible only outside drag
                        // races.
                        rewardEntryPoint.root.SetActive(!isDragRace);
                        break;
                    case 4:
                        rewardLabel.text = string.Format("{0:F0}", Money.ToStringCommon(_raceRewardsController.GetRewardMoney(RaceReward.Jump)));
                        break;
                    default:
                        break;
                }
            }
        }

        
        // Zero in warm-up or when the player failed. The int casts below truncate, so 1234.9 would
        // show as 1234.
        float totalRewardmoney = warmUP || !playerDriverState.success ? 0 : _raceRewardsController.GetTotalRewardMoney();
        if (_totalRewardTextTweener)
        {
            _totalRewardTextTweener.gameObject.SetActive(true);
            _totalRewardTextTweener.value = (int)totalRewardmoney;
        }

        if (_totalReward2TextTweener)
        {
            _totalReward2TextTweener.gameObject.SetActive(false);
            _totalReward2TextTweener.value = (int)totalRewardmoney;
        }

        // When the race is won and the level grants upgrade cards, the second total tweener
        // replaces the first and card slots are filled from the rewards in order. Rewards beyond
        // the number of slots are not shown.
        if (raceResult)
        {
            List<Reward> rewards = data.GetUpgardeCardRewards();
            if (rewards != null && rewards.Count > 0)
            {
                if (_totalRewardTextTweener)
                {
                    _totalRewardTextTweener.gameObject.SetActive(false);   
                }

                if (_totalReward2TextTweener)
                {
                    _totalReward2TextTweener.gameObject.SetActive(true);
                }

                for (int i = 0; i < parts.Count; i++)
                {
                    bool isActive = i < rewards.Count;

                    parts[i].root.SetActive(isActive);
                    if (isActive)
                    {
                        // Rewards that are not upgrade cards themselves are shown through their
                        // randomUpgradeCard.
                        Reward card = rewards[i].type == Reward.Type.UpgradeCard ? rewards[i] : rewards[i].randomUpgradeCard;

                        UpgradePartPaintData.Style style = _upgradePaintData.GetStyle(card.upgradeCategory, card.upgradeGrade);

                        parts[i].partIcon.spriteName = style.icon;
                        parts[i].partGrade.spriteName = style.iconGrade;
                        parts[i].partBkg.color = style.color;

                        parts[i].patrLabel.text = InfoCarData.CarClassToClassName(card.carClass);
                    }
                }
            }
        }


        // On the real pass the upgrade hint depends on the best upgrade currently available: after
        // a loss the button's "fx" animation plays, after a win the coloured frame is shown
        // instead. With no available grade both stay off.
        if (!warmUP && buttonUpgrade)
        {
            UpgradeData2.UpgradeGrade grade = UpgradeData2.GetMaxAvailableUpgrade();
            bool active = grade != UpgradeData2.UpgradeGrade.None && buttonUpgrade.isEnabled;

            buttonUpgrade.GetComponent<Animator>().SetBool("fx", raceResult ? false : active);

            // Example: a grade whose enum value is 3 selects colour index 2, clamped to the list
            // length; the colour is applied only when the list has entries.
            int gradeIdx = Mathf.Clamp((int)grade - 1, 0, upgradeFxColors.Count - 1);

            if (buttonUpgradeFrame)
            {
                if (upgradeFxColors.Count > 0)
                {
                    buttonUpgradeFrame.GetComponent<AnimatedColor>().color = upgradeFxColors[gradeIdx];
                }

                buttonUpgradeFrame.gameObject.SetActive(!raceResult ? false : active);
            }
        }

        if (!warmUP)
        {
            // Races that ignore stats only get the daily-race restart handling; the other sections
            // are skipped.
            if (Race.IgnoreStats())
            {
                CheckForDaily();
            }
            else
            {
                // True when the race was won and the level allows racing it again; Race Again then
                // replaces the restart button.
                bool _raceResult = raceResult && data.raceItAgain;

                if (restartButton)
                {
                    restartButton.isEnabled = !raceResult;
                    restartButton.gameObject.SetActive(!_raceResult);
                }

                if (raceAgain)
                {
                    raceAgain.gameObject.SetActive(_raceResult);
                }

                // Order matters: Populate_Underground can hide the restart button set just above,
                // Populate_Boss overwrites records and reward rows written earlier, and
                // Populate_Ladder rebinds the Next button. Each of these returns early when its
                // mode does not apply.
                Populate_Underground();
                Populate_Boss();
                Populate_Ladder();
                PopulateVP();
            }
        }

        // The car info desk is enabled on both passes.
        carInfoDesk.enabled = true;

        if (warmUP)
        {
            // After the warm-up fill, every UIRect below this screen is frozen, then those under
            // the car info desk are unfrozen again so the desk keeps updating.
            _freezedRects = GetComponentsInChildren<UIRect>();
            for (int i = 0; i < _freezedRects.Length; i++)
            {
                _freezedRects[i].Freeze();
            }


            // Я знаю, что это нужно чекать вначале
            foreach (UIRect uiRect in carInfoDesk.GetComponentsInChildren<UIRect>())
            {
                uiRect.UnFreeze();
            }
        }

        if (tvOsControl)
        {
            // Only active children are returned by GetComponentsInChildren(false), so inactive
            // tvOS widgets and panels stay as they are.
            foreach (UIWidget tvos in tvOsControl.GetComponentsInChildren<UIWidget>(false))
            {
                tvos.enabled = true;
            }

            foreach (UIPanel tvos in tvOsControl.GetComponentsInChildren<UIPanel>(false))
            {
                tvos.enabled = true;
            }
        }
    }

    /// <summary>
    /// Sequence: hide the HUD, raise the input shield, wait animDelay with the camera off, divert
    /// to the fame-level screen if needed, request ads, play the sound, fill the screen, play
    /// "show", then mark activated, allow saving and drop the shield.
    /// </summary>
    private IEnumerator ActivateAsync()
    {
        HudParts hud = ScreenController.instance.GetScreen<HudParts>(false);
        if (hud)
        {
            hud.gameObject.SetActive(false);
        }

        shield.gameObject.SetActive(true);

        NetworkHelper.UpdateStatus();

        RaceStats.CarStats stats = _raceStats.GetCarStats("player");
        // A false start cuts the wait to half a second.
        if (stats.falseStart)
        {
           animDelay = 0.5f;
        }

        // The camera stays off during the wait, so the screen is not rendered before it is filled.
        Camera camera = GetComponentInChildren<Camera>();
        camera.enabled = false;
        yield return new WaitForSeconds(animDelay);
        animDelay = 0;
        camera.enabled = true;

        // A new fame level pushes its own screen and ends here without setting activated; the next
        // Activate reruns this method with animDelay already at 0.
        if (Fame.instance.newLevel == true)
        {
            ScreenController.instance.PushScreen<NewFameLevel>(true, true);
            yield break;
        }

        WinConditionalController controller = _race.GetComponent<WinConditionalController>();

        bool _raceResult = controller.CheckWinConditionals();
        // Ads are requested only after a win once the upgrade-button tip has been shown. The last
        // lambda returns whether this screen is activated at the moment it is called.
        if (_raceResult && MenuTips.TipIsShowed(MenuTips.TipType.ResultScreenUpgradeButton))
        {
            _waitPlayItemLoded = true;
            _isPlayItemAdsLoadedSuccess = false;
            PlaytemIntegration.RequestAds(OnPlaytemAdsStart, OnPlaytemAdsFinish, OnPlaytemAdsLoaded, () =>
            {
                return this.activated;
            });
        }
        else
        {
            _waitPlayItemLoded = false;
            _isPlayItemAdsLoadedSuccess = false;
        }

        PlaySound(_raceResult);

        // The real fill happens after the sound starts and before the title animator flags are
        // set.
        Populate(false);

        titleAnimator.SetBool("win", _raceResult);
        if (_playerCar)
        {
            titleAnimator.SetBool("breakdown", _playerCar.crashed);
        }

        // The coroutine waits until startAnim reports that "show" finished; activated is set only
        // after that callback runs.
        bool animFinished = false;
        startAnim.Play("show", (int)Programator.Layer.Last, string.Empty, () =>
        {
            animFinished = true;
        });

        while (!animFinished)
        {
            yield return null;
        }

        //  **********************

        activated = true;

        // Saving is re-enabled only once the screen is fully shown.
        Settings.EnableSaving();

        shield.gameObject.SetActive(false);

        // One frame passes between hiding the shield and notifying listeners.
        yield return null;

        if (OnActivated != null)
        {
            OnActivated();
        }

        //  **********************
    }

    /// <summary>
    /// Set when ads are requested and updated by OnPlaytemAdsLoaded with the loading outcome.
    /// </summary>
    private bool _waitPlayItemLoded = false;
    private bool _isPlayItemAdsLoadedSuccess = false;

    private void OnPlaytemAdsLoaded(bool success)
    {
        _waitPlayItemLoded = false;
        _isPlayItemAdsLoadedSuccess = success;
    }

    public override void Activate()
    {
        // Activation runs as a coroutine, so it finishes over later frames.
        StartCoroutine(WaitAndActivate());
    }

    /// <summary>
    /// Waits a frame, enables the options button, and runs ActivateAsync only while not yet
    /// activated. Buttons are enabled afterwards even when ActivateAsync left early for the
    /// fame-level screen.
    /// </summary>
    private IEnumerator WaitAndActivate()
    {
        yield return null;
        carInfoDesk.optionsButton.isEnabled = true;
        if (!activated)
        {
            yield return StartCoroutine(ActivateAsync());
        }
        EnableButtons(true);
    }

    public override void Preload()
    {
        // Warm-up fill; see Populate for what the warm-up pass sets and freezes.
        Populate(true);
    }

    public override void OnDeactivate()
    {
        // Stops any pending ad request before the base class deactivation, then re-enables
        // buttons.
        PlaytemIntegration.StopRequest();
        base.OnDeactivate();
        EnableButtons(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        // Disabling is also delayed by WaitAndEnableButtons, so it lands two frames after this
        // call.
        EnableButtons(false);
    }

    public void EnableButtons(bool state)
    {
        // Each call starts its own coroutine; calls made in the same frame apply in call order two
        // frames later.
        StartCoroutine(WaitAndEnableButtons(state));
    }

    /// <summary>
    /// Two frames pass before input changes. The car info desk's screen input is always set on,
    /// while its bank and gas buttons follow state.
    /// </summary>
    private IEnumerator WaitAndEnableButtons(bool state)
    {
        yield return null;
        yield return null;
        input.inputAccept = state;
        ScreenController.ScreenInput.SetInput(carInfoDesk.gameObject, true);
        carInfoDesk.bankButtonEnable = state;
        carInfoDesk.EnableGasButton(state);
    }

    /// <summary>
    /// Wraps an action in a one-time rate-us check. The first click on any wrapped button sets
    /// rateUsChecked and hands nextAction to RateUsPopup.CheckAndShow; later clicks run nextAction
    /// directly. The flag is shared by all wrapped buttons.
    /// </summary>
    private EventDelegate RateUs(Action nextAction)
    {
        return new EventDelegate(() =>
        {
            if (rateUsChecked)
            {
                nextAction();
            }
            else
            {
                rateUsChecked = true;
                RateUsPopup.CheckAndShow(raceResult, nextAction);
            }
        });
    }

    private bool rateUsChecked;

    /// <summary>
    /// Pushes the map screen name for the next scene, then loads by outcome. A win goes to the next
    /// level's scene with that level's data when one exists, otherwise to Garage; a loss goes to
    /// Garage with the current level. Comics always come from the current level.
    /// </summary>
    public void LoadGarage()
    {
        Settings.Instance.SharedData.Push ("Screen", "MapScreen_3dmap");
        WinConditionalController controller = _race.GetComponent<WinConditionalController>();

        if (controller.CheckWinConditionals())
        {
            string nextSceneName = "Garage";
            LevelData nextLevelData = Settings.Instance.levelData;
            if (nextLevelData && nextLevelData.next)
            {
                nextLevelData = nextLevelData.next;
                nextSceneName = nextLevelData.sceneName;
            }

            // comicsOnWin is read from the level just finished, not from the next one.
            ActionButton.LoadScene(nextSceneName, nextLevelData, Settings.Instance.levelData.comicsOnWin);            
        }
        else
        {
            ActionButton.LoadScene("Garage", Settings.Instance.levelData, Settings.Instance.levelData.comicsOnLose);
        }
    }

    /// <summary>
    /// Opens the upgrade screen in Garage after the race.
    /// </summary>
    public void LoadUpgradeScreen()
    {
        WinConditionalController controller = _race.GetComponent<WinConditionalController>();

        bool _raceResult = controller.CheckWinConditionals();

        // Works on an Instantiate copy, so setting sceneName and comics does not touch the level
        // asset held by Settings.
        LevelData ld = (LevelData)Instantiate(Settings.Instance.levelData);
        ld.sceneName = "Garage";
        ld.comics =  !_raceResult ? ld.comicsOnLose : ld.comicsOnWin;
 
        Settings.Instance.SharedData.Push("Screen", "UpgradeScreen4");
        List<Reward> upgardeCardRewards = Settings.Instance.levelData.GetUpgardeCardRewards();
        // The first card reward, or its random upgrade card, preselects the category and grade
        // shown on the upgrade screen.
        if (upgardeCardRewards != null && upgardeCardRewards.Count > 0)
        {
            Reward card = upgardeCardRewards[0].type == Reward.Type.UpgradeCard ? upgardeCardRewards[0] : upgardeCardRewards[0].randomUpgradeCard;
            Settings.Instance.SharedData.Push("UpgradeCategory", card.upgradeCategory);
            Settings.Instance.SharedData.Push("UpgradeGrade", card.upgradeGrade);
        }
                
        ActionButton.LoadScene(ld.sceneName, ld, null);
    }

    /// <summary>
    /// Ignored unless this screen is current and fully activated. Gas is spent first; without
    /// enough gas the gas popup gets a callback that re-enters Restart, which checks both
    /// conditions again.
    /// </summary>
    private void Restart(bool newRaceStuffing = false)
    {
        if (!isCurrent || !activated)
        {
            return;
        }

        if (GasData.SpendGasForRace())
        {
            ActionButton.Restart(newRaceStuffing);
        }
        else
        {
            GasPopup.Show(() =>
            {
                Restart(newRaceStuffing);
            });
        }
    }

    /// <summary>
    /// Zeroing the timeout ends a running music countdown on its next frame, so the music is
    /// restored at once.
    /// </summary>
    void OnDisable()
    {
        if (restoreTimeout != null)
        {
            restoreTimeout.timeout = 0;
        }
        OnDisableChampionshipScreen();
    }

    void OnEnable()
    {
    }

    private RestoreTimeout restoreTimeout;

    /// <summary>
    /// Raises the shield while an ad plays; OnPlaytemAdsFinish lowers it.
    /// </summary>
    private void OnPlaytemAdsStart()
    {
        if (shield != null)
        {
            shield.gameObject.SetActive(true);
        }
    }

    private void OnPlaytemAdsFinish()
    {
        if (shield != null)
        {
            shield.gameObject.SetActive(false);
        }
        // When a random ad reward exists it is applied and shown on the bonus screen.
        Reward reward = PlaytemReward.instance.RandomReward;
        if (reward != null)
        {
            reward.Apply(false);
            GetBonusADScreen.ShowBonusScreen(reward);
        }
    }

    #region Boss

    [Header("Boss")]
    public UILabel summTimeabel1;

    public UILabel summTimeabel2;

    /// <summary>
    /// Layout for a custom race with several player cars: records 0 and 1 are player cars and 2 and
    /// 3 are opponents, and each side's race times are summed. It assumes at least two entries in
    /// playerData and opponentData and four records.
    /// </summary>
    private void Populate_Boss2()
    {
        LevelData levelData = Settings.Instance.levelData;

        int playerIdx = 0;
        int enemyIdx  = 2;

        List<RaceStats.DriverStats> driverStats = _raceStats.GetDriversStats();

        // Every opponent car below shares this first non-player driver entry.
        RaceStats.DriverStats playerDriverState = driverStats.Find(st => st.isPlayer);
        RaceStats.DriverStats enemyDriverState  = driverStats.Find(st => !st.isPlayer);

        float[] raceTimes = new float[4];

        // Records 1 to 3 are first preset from level data, so a car without stats still shows its
        // rating, name and car.
        playerRecords[1].SetupEmpty(levelData.playerData[1].RuntimeRating, levelData.playerData[1].storyName, levelData.playerData[1].car, levelData.playerData[1].PresetId);
        playerRecords[2].SetupEmpty(levelData.opponentData[0].RuntimeRating, levelData.opponentData[0].storyName, levelData.opponentData[0].car, levelData.opponentData[0].PresetId);
        playerRecords[3].SetupEmpty(levelData.opponentData[1].RuntimeRating, levelData.opponentData[1].storyName, levelData.opponentData[1].car, levelData.opponentData[1].PresetId);


        Race race = Race.Instance;
        foreach(CarDragRace car in race.cars)
        {
            // Player cars take indices 0, 1 and opponents 2, 3, in race.cars order; opponentData
            // is then read at idx - 2.
            int idx;
            if (car.isPlayerCar)
            {
                idx = playerIdx++;
            }
            else
            {
                idx = enemyIdx++;
            }

            RaceStats.CarStats carState = _raceStats.GetCarStats(car);
            RaceStats.DriverStats driverState = car.isPlayerCar ? playerDriverState : enemyDriverState;

            var name = car.isPlayerCar ? levelData.playerData[idx].storyName : levelData.opponentData[idx - 2].storyName;

            var carRating = car.GetComponent<CarUpgradeData>().raiting;
            if (driverState != null && carState != null)
            {
                // Only successful cars contribute a time; failed cars leave 0 in raceTimes.
                if (carState.success)
                {
                    raceTimes[idx] = carState.raceTime;
                }

                playerRecords[idx].Setup(modificator, driverState, carState, carRating, false, raceResult, name);
            }
        }

        // A team sum is shown only when both times are positive. For example 10.512 and 11.003
        // show as "21.515"; if either car failed, the label is hidden.
        if (raceTimes[0] > Mathf.Epsilon && raceTimes[1] > Mathf.Epsilon)
        {
            summTimeabel1.text = (raceTimes[0] + raceTimes[1]).ToString("F3");
        }
        else
        {
            summTimeabel1.gameObject.SetActive(false);
        }

        if (raceTimes[2] > Mathf.Epsilon && raceTimes[3] > Mathf.Epsilon)
        {
            summTimeabel2.text = (raceTimes[2] + raceTimes[3]).ToString("F3");
        }
        else
        {
            summTimeabel2.gameObject.SetActive(false);
        }

        // Record 0 gets the player team's summed time, which counts only the successful car when
        // one failed.
        playerRecords[0].UpdateRecordState(raceResult, raceTimes[0] + raceTimes[1]);
    }

    /// <summary>
    /// Handles custom races: the upgrade button and the buttons inside card slots are disabled,
    /// then either the two-car layout or a one-on-one layout is built.
    /// </summary>
    private void Populate_Boss()
    {
        LevelData data = Settings.Instance.levelData;

        if (data != null && data.raceType == LevelData.RaceType.Custom)
        {
            enableUpgradeButton = false;
            buttonUpgradeFrame.gameObject.SetActive(false);

            parts.ForEach (part => {

                UIButton button = part.root.GetComponentInChildren<UIButton>();
                if (button)
                {
                    button.isEnabled = false;
                }

            });

            if (data.playerCars.Count > 1)
            {
                Populate_Boss2();
                return;
            }

            List<RaceStats.DriverStats> driverStats = _raceStats.GetDriversStats();

            RaceStats.DriverStats playerDriverState = driverStats.Find(st => st.isPlayer);
            RaceStats.CarStats playerCarStats = _raceStats.GetCarStats(playerDriverState.driverName);

            string playerName = driverNames.playerName;

            // Record count from the modificator with 2 as the base. A false start or a count of 1
            // shows only the player's record.
            int num = ResultScreenModificatorExt.RecordsNum(modificator, 2);
            if (playerCarStats.falseStart || num == 1)
            {
                playerRecords[0].Setup(modificator, playerDriverState, playerCarStats, (float)Settings.Instance.currentCar.Rating, false, raceResult, playerName);
                
            }
            else
            {

                // The drag distance enum's numeric value is the distance index for
                // Opponents.GetRating, together with the first opponent's time.
                int distanceIdx = (int)Settings.Instance.levelData.dragDistance;

                RaceStats.DriverStats enemyDriverState = driverStats.Find(st => !st.isPlayer);
                RaceStats.CarStats enemyCarStats = _raceStats.GetCarStats(enemyDriverState.driverName);

                // The opponent must exist in the story-name map, because the indexer throws
                // KeyNotFoundException for a missing key.
                string enemyName = storyNames[enemyDriverState.driverName];

                float enemyRating = Opponents.Instance.GetRating(enemyCarStats.carName, distanceIdx, data.opponentData[0].Time);

                // The winner goes into record 0: the player after a win, the opponent after a
                // loss.
                if (raceResult)
                {
                    playerRecords[0].Setup(modificator, playerDriverState, playerCarStats, (float)Settings.Instance.currentCar.Rating, false, raceResult, playerName);
                    playerRecords[1].Setup(modificator, enemyDriverState, enemyCarStats, enemyRating, false, raceResult, enemyName);
                }
                else
                {
                    playerRecords[0].Setup(modificator, enemyDriverState, enemyCarStats, enemyRating, false, raceResult, enemyName);
                    playerRecords[1].Setup(modificator, playerDriverState, playerCarStats, (float)Settings.Instance.currentCar.Rating, false, raceResult, playerName);
                }
            }

            // Race time labels are blanked for both records.
            playerRecords[0].raceTime.text = string.Empty;
            playerRecords[1].raceTime.text = string.Empty;

            playerRecordsAnimator.SetInteger("playersNum", num);
            // All reward rows are hidden, then rows 0 and 1 are shown again.
            moneyRewards.ForEach(delegate(MoneyReward reward)
            {
                reward.root.SetActive(false);
            });

            moneyRewards[0].root.SetActive(true);
            moneyRewards[1].root.SetActive(true);

            // Row 1 takes the label and value that Populate wrote into row 3 (near miss), so
            // Populate must fill the rows before this runs.
            moneyRewards[1].rewardName.text = moneyRewards[3].rewardName.text;
            moneyRewards[1].rewardValue.text = moneyRewards[3].rewardValue.text;
        }
    }
    #endregion

    #region Championship

    [Header("Championship")]
    public GameObject RewardsGroup;

    public UILabel vpRewardTextLabel;
    public UILabel vpRewardLabel;
    public UILabel lastChampBonusTextLabel;
    public UILabel lastChampBonusLabel;
    public UILabel carClassTextLabel;
    public UILabel carClassLabel;
    public UILabel carModelTextLabel;
    public UILabel carModelLabel;
    public UILabel carRaceTextLabel;
    public UILabel carRaceLabel;

    public GameObject totalVPGroup;
    public UILabel totalVPBonus;


    /// <summary>
    /// Format strings that are localised before formatting. vpRewardText receives the rounds
    /// played, so round 2 gives "REWARD x 1.2"; the bonus texts receive percentages.
    /// </summary>
    public string vpRewardText = "REWARD x 1.{0}";
    public string lastChampBonusText = "Last Champ Bonus +{0}%";
    public string carClassText = "Car Class Bonus +{0}%";
    public string carModelText = "Car of the Day +{0}%";
    public string carRaceText = "Race car Bonus +{0}%";
    public string boosterText = "Booster Bonus +{0}%";

    public string place2nd = "2nd Place";
    public string place3nd = "3rd Place";

    public string nextDailyLabel = "Next daily reward at {0} (+{1})";

    public bool isChampionshipScreen = false;
    
    [Header("Championship - Booster")]
    public GameObject buyBoosterGroup;
    public GameObject hasBoosterGroup;
    public UIButton buyButton;
    public UILabel boosterCountTxt;
    public UILabel boosterTextLabel;
    public UILabel boosterLabel;
    public UILabel totalVPBoosterLabel;
    public Color disabledTotalVpColor;

    private Color normalTotalVpColor;
    private EventDelegate onBuyBooster;

    [SerializeField]
    [Header("Championship - Bottom")]
    private ChampionshipPlaceResult placesResultFetty;
    [SerializeField]
    private ChampionshipPlaceResult placesResultTricolor;
    
    private bool eventWait = false;

    /// <summary>
    /// Always resolves to the confetti variant; placesResultTricolor is not read here.
    /// </summary>
    private ChampionshipPlaceResult placesResult
    {
        get
        {
            return placesResultFetty;
        }
    }

    /// <summary>
    /// Score earned without bonus, taken from the last response; the percentage overload of
    /// FillLabels derives bonus values from it.
    /// </summary>
    private int baseValue = 0;

    private Money boosterPrice;

    /// <summary>
    /// Keeps the label's original colour so DrawVP can switch between it and disabledTotalVpColor.
    /// </summary>
    private void Awake()
    {
        if (totalVPBonus)
        {
            normalTotalVpColor = totalVPBonus.color;
        }
    }

    /// <summary>
    /// Unsubscribes DrawVP only if PopulateVP subscribed it and no response has been drawn since.
    /// </summary>
    private void OnDisableChampionshipScreen()
    {
        if (eventWait)
        {
            Championship.Instance.onRaceUpdate -= DrawVP;
            eventWait = false;
        }
    }

    /// <summary>
    /// Runs only on the championship screen. If the race result is still being fetched, the rewards
    /// and places are hidden until onRaceUpdate delivers it; otherwise the stored response is drawn
    /// at once.
    /// </summary>
    private void PopulateVP()
    {
        if (!isChampionshipScreen)
        {
            return;
        }

        onBuyBooster = new EventDelegate(BuyBooster);
        buyButton.AddOnClick(onBuyBooster);

        if (Championship.Instance.RaceResultInProgress)
        {
            RewardsGroup.SetActive(false);
            placesResult.SetActive(false);
            Championship.Instance.onRaceUpdate += DrawVP;
            eventWait = true;
        }
        else
        {
            DrawVP(Championship.Instance.RaceResponse);
        }
    }

    private void FillLabels(string format, UILabel descr, int descrP, UILabel value)
    {
        descr.text = string.Format(LocaleContainer.Process(format), descrP);
        // Integer arithmetic: baseValue 250 with 15 percent gives 3750 / 100 = 37.
        value.text = ((baseValue * descrP) / 100).ToString();
    }

    /// <summary>
    /// Writes the percentage into the description and valueP verbatim as the value.
    /// </summary>
    private void FillLabels(string format, UILabel descr, int descrP, UILabel value, int valueP)
    {
        descr.text = string.Format(LocaleContainer.Process(format), descrP);
        value.text = valueP.ToString();
    }

    /// <summary>
    /// String variant used to zero every row when there is no response.
    /// </summary>
    private void FillLabels(string format, UILabel descr, string descrP, UILabel value, string valueP)
    {
        descr.text = string.Format(LocaleContainer.Process(format), descrP);
        value.text = valueP;
    }

    private void DrawVP(com.cyrevex.dragracing.protocol.championship.ChampionshipRaceResponse response)
    {
        // A null response zeroes every row, hides the total and booster purchase, and shows place
        // group 0.
        if (response == null) //не было удачных заездов
        {
            FillLabels(vpRewardText, vpRewardTextLabel, "0", vpRewardLabel, "0");
            FillLabels(lastChampBonusText, lastChampBonusTextLabel, "0", lastChampBonusLabel, "0");
            FillLabels(carClassText, carClassTextLabel, "0", carClassLabel, "0");
            FillLabels(carModelText, carModelTextLabel, "0", carModelLabel, "0");
            FillLabels(carRaceText, carRaceTextLabel, "0", carRaceLabel, "0");
            FillLabels(boosterText, boosterTextLabel, "0", boosterLabel, "0");

            totalVPBonus.text = "0";
            totalVPGroup.SetActive(false);
            RewardsGroup.SetActive(true);
            buyBoosterGroup.SetActive(false);
            placesResult.SetActive(true);
            placesResult.UpdatePlaceGroup(0);
        }
        else
        {
            buyBoosterGroup.SetActive(true);
            totalVPGroup.SetActive(true);
            // The base score must be set before the percentage rows below, since they compute from
            // it.
            baseValue = response.ScoreEearnedWithoutBonus;

            FillLabels(vpRewardText, vpRewardTextLabel, Tournament.current.RoundPlayed(), vpRewardLabel, baseValue);
            FillLabels(lastChampBonusText, lastChampBonusTextLabel, response.BonusPreviousChampionshipInPercent, lastChampBonusLabel);            
            FillLabels(carClassText, carClassTextLabel, response.BonusCarClassInPercent, carClassLabel);            
            FillLabels(carModelText, carModelTextLabel, response.BonusCarInPercent, carModelLabel);            
            FillLabels(carRaceText, carRaceTextLabel, response.BonusRaceCarInPercent, carRaceLabel);            

            // With a bought booster, the booster total is highlighted and the plain total shows
            // the score with the booster share taken out. Example: 200 base, 50 percent booster,
            // 400 with bonus gives 400 - ceil(100) = 300.
            if (response.BonusPurchasedBoosterInPercent > 0)
            {
                FillLabels(boosterText, boosterTextLabel, response.BonusPurchasedBoosterInPercent, boosterLabel);
                buyBoosterGroup.SetActive(false);
                hasBoosterGroup.SetActive(true);
                totalVPBoosterLabel.text = response.ScoreEearnedWithBonus.ToString();
                totalVPBonus.text = (response.ScoreEearnedWithBonus - Mathf.CeilToInt((response.ScoreEearnedWithoutBonus * response.BonusPurchasedBoosterInPercent)/100.0f)).ToString();
                SetColor (totalVPBoosterLabel, normalTotalVpColor);
                SetColor(totalVPBonus, disabledTotalVpColor);
            }
            else
            {
                // Without a booster, the buy offer is shown and the booster label previews the
                // total with half the base added, rounded up: 300 with bonus and 200 base preview
                // as 400. Colours are swapped so the current total is highlighted.
                boosterPrice = BoosterData.GetBoosterPrice(BoosterData.Type.VPBooster);
                buyButton.isEnabled = true;
                buyBoosterGroup.SetActive(true);
                hasBoosterGroup.SetActive(false);
                boosterCountTxt.text = Money.ToStringPremium(boosterPrice.premium);
                totalVPBonus.text = response.ScoreEearnedWithBonus.ToString();
                totalVPBoosterLabel.text = Mathf.CeilToInt(response.ScoreEearnedWithBonus + response.ScoreEearnedWithoutBonus * 0.5f).ToString();
                SetColor(totalVPBonus, normalTotalVpColor);
                SetColor(totalVPBoosterLabel, disabledTotalVpColor);
            }
            

            // Pushes rank, total score and participant count from the response into Championship's
            // status.
            Championship.Instance.UpdateCurrentStatus(response.Rank, response.ScoreTotal, response.Participants);

            placesResult.SetActive(true);
            placesResult.UpdatePlaceGroup(response.RankEarned);
        }
    }

    /// <summary>
    /// Requires an AnimatedColor on the label itself. GetComponentsInChildren includes the label's
    /// own object, so its component is set again in the loop.
    /// </summary>
    private void SetColor(UILabel go, Color color)
    {
        go.GetComponent<AnimatedColor>().color = color;
        foreach (AnimatedColor a in go.GetComponentsInChildren<AnimatedColor>())
        {
            a.color = color;
        }
    }

    /// <summary>
    /// If affordable and Championship accepts the purchase, the price is spent, the buy button
    /// disabled, a VP booster recorded with the current UTC ticks, the profile saved, and a
    /// one-shot handler registered to redraw on the next race update. If not affordable, the bank
    /// opens for that price.
    /// </summary>
    private void BuyBooster()
    {
        if (boosterPrice.CanIbuyIt())
        {
            if (Championship.Instance.OnBoosterBuy())
            {
                boosterPrice.SpendIt(Money.SpendType.ChampionshipBooster);
                buyButton.isEnabled = false;
                UndergroundBoosterScreen.currentBoosters.Add(BoosterData.Type.VPBooster, BoosterData.GetBoosterDuration(BoosterData.Type.VPBooster), BoosterData.GetBoosterAmount(BoosterData.Type.VPBooster), DateTime.UtcNow.Ticks);
                Settings.Instance.profile.Boosters = Tournament.current.boosters.AsNetwork(true);
                UndergroundBoosterScreen.PurchaseEvent(BoosterData.Type.VPBooster);
                Settings.Instance.SaveProfile();
                Championship.Instance.onRaceUpdate += Instance_onRaceUpdate;
            }
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.ChampionshipBoosterOnResult, boosterPrice);
        }
    }

    /// <summary>
    /// Removes itself before drawing, so it handles exactly one update.
    /// </summary>
    private void Instance_onRaceUpdate(com.cyrevex.dragracing.protocol.championship.ChampionshipRaceResponse responce)
    {
        Championship.Instance.onRaceUpdate -= Instance_onRaceUpdate;
        DrawVP(responce);
    }

    #endregion

    #region Ladder

    [Header("Online Ladder")]
    public GameObject instantRewardGroup;
    public UILabel inst_reward;
    public UILabel inst_place;

    public GameObject dailyRewardGroup;
    public UILabel daily_reward;
    public UILabel daily_place;

    public GameObject nxtdailyRewardGroup;
    public UILabel nxtdaily_reward;
    public UILabel nxtdaily_place;

    public UILabel placeBefore;
    public UILabel placeAfter;
    public UILabel placeLabel;

    private EventDelegate onNext;

    /// <summary>
    /// Runs only when the current level belongs to an online-ladder sequence. Next is rebound
    /// before rewards, restart and avatars are set.
    /// </summary>
    private void Populate_Ladder()
    {
        if (!Settings.Instance.levelData ||
            !Settings.Instance.levelData.levelsSequence ||
            Settings.Instance.levelData.levelsSequence.mode != LevelsSequence.RaceEventMode.OnlineLadder)
        {
            return ;
        }

        SetupNext();
        SetupRewards();
        SetupRestart();
        SetupAvatars();
    }

    private void SetupAvatars()
    {
        NetworkModel.SelectedGame ladderInfo = OnlineLadderController.ladderInfo;
        OnlineLadderController.RaceResult raceResult = OnlineLadderController.raceResult;
        // After beating someone the player takes that opponent's rank; otherwise the current
        // ladder rank is shown.
        int playerRank = (raceResult.defeatedOpponent == null ? ladderInfo.Player.Rank : raceResult.defeatedOpponent.Rank);
        
        string playerRankStr = playerRank.ToString();

        List<RaceStats.DriverStats> driverStats = _raceStats.GetDriversStats();

        for (int i = 0; i < playerRecords.Count; i++)
        {
            if (i >= driverStats.Count)
            {
                break;
            }

            RaceStats.DriverStats driverState = driverStats[i];

            LadderInit.OpponentInfo oppodentInfo;
            OnlineLadderController.opponentsInfo.TryGetValue(driverState.driverName, out oppodentInfo);
            if (oppodentInfo != null && oppodentInfo.extInfo != null && oppodentInfo.extInfo.CarInfo != null)
            {
                // When a known opponent's positive server rating differs from the rating shown on
                // its record, the mismatch is logged and the record falls back to the server
                // rating.
                if (oppodentInfo.extInfo.CarInfo.Rating > 0 && oppodentInfo.extInfo.CarInfo.Rating != playerRecords[i].raitingLabel.rating)
                {
                    Debug.LogErrorFormat("opponent rating is not equal. before start => {0} . on finish => {1}. {2} . Set start rating", playerRecords[i].raitingLabel.rating, (float)oppodentInfo.extInfo.CarInfo.Rating, playerRecords[i].carName.text);
                    playerRecords[i].raitingLabel.rating = (float)oppodentInfo.extInfo.CarInfo.Rating;
                }
            }
            

            if (playerRecords[i].rank != null)
            {
                if (driverStats[i].isPlayer)
                {
                    if (driverStats[i].success)
                    {
                        //place:1,2,3
                        if (i == 1 || i == 2)
                        {
                            if (playerRecords.Count > (i + 1) && placeLabel)
                            {
                                placeLabel.text = i == 1 ? place2nd : place3nd;
                            }
                        }
                    }

                    playerRecords[i].driverName.text = SocialHelper.instance.userName;
                    playerRecords[i].rank.text = playerRankStr;
                }
                else
                {
                    // The defeated opponent is shown with the player's old rank, swapping the two
                    // positions; other opponents keep their own rank.
                    int oppodentRank = oppodentInfo.opponent == raceResult.defeatedOpponent ? ladderInfo.Player.Rank : oppodentInfo.opponent.Rank;
                    playerRecords[i].rank.text = oppodentRank.ToString();
                }
            }
            
            if (playerRecords[i].avatar == null)
            {
                continue;
            }

            // The player's avatar comes from LadderInit and an opponent's from its info; records
            // without an avatar widget or without a stream are skipped.
            WWW textureStream = null;
            if (driverState.isPlayer)
            {
                textureStream = LadderInit.avatarUrl;
            }
            else if (oppodentInfo != null)
            {
                textureStream = oppodentInfo.imageUrl;
            }

            if (textureStream != null)
            {
                playerRecords[i].avatar.mainTexture = textureStream.texture;
            }
        }
    }

    private void SetupNext()
    {
        // Clears the RateUs delegate added in Start, then adds commit and garage loading in that
        // order.
        buttonNext.onClick.Clear();
        buttonNext.AddOnClick(new EventDelegate(OnCommitLadderResult));
        buttonNext.AddOnClick(new EventDelegate(LoadGarage));
    }

    private void OnCommitLadderResult()
    {
        // Nothing is sent for a player flagged as a cheater, and the shared "onlineladder" entry
        // is left as it is.
        if (OnlineLadderController.ladderInfo.Player.Cheater)
        {
            return;
        }

        Settings.Instance.SharedData.Push<object>("onlineladder", null);

        RaceStats.DriverStats playerStats = _raceStats.GetDriverStats("player");
        
        // Only a successful run is reported; a failed one is logged and dropped.
        if (!playerStats.success)
        {
            Debug.LogError ("playerStats.success is null!");
            return;
        }

        com.cyrevex.dragracing.protocol.ladder.RaceStartResponse response = OnlineLadderController.startResponse;
        OnlineLadderController.RaceResult result = OnlineLadderController.raceResult;
        
        // Reports place, defeated opponent, race time and the signed race context from the start
        // response.
        OnlineLadder.OnRaceResult((int)result.place, result.defeatedOpponent, result.raceTime, response.RaceContextSigned);
    }

    private void SetupRestart()
    {
        ObscuredInt restartLevel = OnlineLadderController.restartN;

        // Walks restartN down to the nearest column present in the ladder price table. Example:
        // restartN 7 with columns up to 5 gives 5. At 0 the loop stops without checking for a
        // column.
        while (restartLevel > 0 && !UpgradeData2.onlineLadder.HasColumn(restartLevel.ToString()))
        {
            restartLevel--;
        }
        
        int restartPrice = UpgradeData2.onlineLadder.GetValue("RestartPrices", restartLevel.ToString());

        this.restartPrice = new Money(0, restartPrice);

        // Old click handlers are cleared before the ladder retry is bound; the button is enabled
        // only after a loss.
        undegroundRestart.onClick.Clear();
        undegroundRestart.gameObject.SetActive(true);
        undegroundRestart.isEnabled = !raceResult;
        undegroundRestartPrice.text = restartPrice.ToString();
        undegroundRestart.AddOnClick(new EventDelegate(OnAnotherLadderTry));
    }

    private void OnAnotherLadderTry()
    {
        // A successful spend logs the restart with restart count, place and fame level, then
        // restarts; otherwise the bank opens for the price.
        if (restartPrice.SpendIt(Money.SpendType.RestartOnlineLadder))
        {
            GameEvents.Push(GameEvents.Event.RestartOnlineLadder, "RestartN", OnlineLadderController.restartN.ToString(), "Place", OnlineLadderController.raceResult.place.ToString(), "Lvl", Fame.instance.level.ToString()
                );

            ActionButton.Restart();
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.OnlineLadderRestart, restartPrice);
        }
    }

    private void SetupRewards()
    {
        NetworkModel.SelectedGame ladderInfo = OnlineLadderController.ladderInfo;
        OnlineLadderController.RaceResult raceResult = OnlineLadderController.raceResult;
        // Without a race result, reward groups are hidden and the before and after places show the
        // same rank.
        if (raceResult == null)
        {
            Debug.LogError ("Online raceResult is null!");

            instantRewardGroup.gameObject.SetActive(false);
            dailyRewardGroup.gameObject.SetActive(false);
            if (nxtdailyRewardGroup)
            {
                nxtdailyRewardGroup.gameObject.SetActive(false);
            }

            placeBefore.text = ladderInfo.Player.Rank.ToString();
            placeAfter.text = placeBefore.text;

            return ;
        }

        bool hasNextReward = false;
        int nextReward = 0;
        int nextReward_rankDelta = 0;
        int nextReward_rank = 0;
        int dailyReward = 0;

        int playerRank = raceResult.defeatedOpponent == null ? ladderInfo.Player.Rank : raceResult.defeatedOpponent.Rank;

        placeBefore.text = ladderInfo.Player.Rank.ToString();
        placeAfter.text = playerRank.ToString();

        // No defeated opponent: there is no instant reward, and daily and next rewards come from
        // the player's own ladder entry; a next reward exists only above rank 1.
        if (raceResult.defeatedOpponent == null)
        { 
            Debug.LogError ("instantRewardGroup falSE!!!!");
            instantRewardGroup.gameObject.SetActive(false);
            dailyReward = ladderInfo.Player.DailyReward;
            hasNextReward = ladderInfo.Player.Rank > 1;
            if (hasNextReward)
            {
                nextReward = ladderInfo.Player.NextReward;
                nextReward_rankDelta = ladderInfo.Player.Rank - ladderInfo.Player.NextRewardRank;
                nextReward_rank = ladderInfo.Player.NextRewardRank;
            }
        }
        else
        {
            // After a win over someone, the next and daily rewards come from the defeated
            // opponent's entry, because the player takes that rank.
            hasNextReward = raceResult.defeatedOpponent.Rank > 1;
            if (hasNextReward)
            {
                nextReward = raceResult.defeatedOpponent.NextReward;
                nextReward_rankDelta = raceResult.defeatedOpponent.Rank - raceResult.defeatedOpponent.NextRewardRank;
                nextReward_rank = raceResult.defeatedOpponent.NextRewardRank;
            }

            dailyReward = raceResult.defeatedOpponent.DailyReward;

            // Example: place 1 gives 3, place 3 gives 1, and place 4 or lower gives nothing and
            // hides the group. The places climbed are old rank minus the new rank, so 10 and 6
            // give 4.
            int instantReward = 4 - (int)raceResult.place;
            instantRewardGroup.gameObject.SetActive(instantReward > 0);

            if (instantReward > 0)
            {
                inst_reward.text = instantReward.ToString();
                inst_place.text = (ladderInfo.Player.Rank - raceResult.defeatedOpponent.Rank).ToString();
            }
        }

        dailyRewardGroup.gameObject.SetActive(dailyReward > 0);
        if (dailyReward > 0)
        {
            daily_reward.text = dailyReward.ToString();
        }

        if (nxtdailyRewardGroup)
        {
            nxtdailyRewardGroup.gameObject.SetActive(hasNextReward);
            if (hasNextReward)
            {
                nxtdaily_reward.text = nextReward.ToString();
                // Filled with the next reward rank and the number of ranks still to climb; rank 8
                // with the next reward at 5 gives 5 and 3.
                nxtdaily_place.text = string.Format(LocaleContainer.Process(nextDailyLabel), nextReward_rank, nextReward_rankDelta);
            }
        }
    }

    #endregion

    #region Daily

    /// <summary>
    /// A lost daily race swaps the restart button for a paid retry priced by stages won. Any other
    /// case shows a disabled restart button and hides Race Again.
    /// </summary>
    private void CheckForDaily()
    {
        if (!raceResult && Settings.Instance.levelData.levelsSequence != null && Settings.Instance.levelData.levelsSequence.mode == LevelsSequence.RaceEventMode.DailyRaces)
        {
            restartButton.gameObject.SetActive(false);
            
            // DailyRaceController.stagesWin must be 0 to 2 to index the price table: 0 gives 5, 1
            // gives 10, 2 gives 20.
            restartPrice = new Money(0, (int)dailyRestartPrices [DailyRaceController.stagesWin]);
            
            undegroundRestartPrice.text = restartPrice.premium.ToString();

            undegroundRestart.gameObject.SetActive(true);
            undegroundRestart.isEnabled = true;

            onAnotherTry = new EventDelegate(RestartDaily);
            undegroundRestart.AddOnClick(onAnotherTry);
        }
        else
        {
            restartButton.gameObject.SetActive(true);
            restartButton.isEnabled = false;
            raceAgain.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Daily retry prices, indexed by stages won.
    /// </summary>
    static ObscuredInt[] dailyRestartPrices = {5, 10, 20};

    #endregion

    #region Underground

    [Header("Underground")]
    public UIButton undegroundRestart;
    public UIButton undegroundLeave;
    public UILabel undegroundRestartPrice;
    public UIButton undegroundRestartFree;
    public UILabel undegroundRestartFreeText;

    private EventDelegate onAnotherTry;
    private EventDelegate onLeave;
    private Money restartPrice;

    /// <summary>
    /// The leave and retry delegates are created once and reused. The rest applies only inside a
    /// tournament, where the normal restart is replaced by a paid underground restart priced from
    /// the booster table.
    /// </summary>
    private void Populate_Underground()
    {
        if (onLeave == null)
        {
            onLeave = new EventDelegate(LoadGarage);
        }

        if (onAnotherTry == null)
        {
            onAnotherTry = new EventDelegate(BuyAnotherTry);
        }

        if (!Tournament.current)
        {
            return;
        }

        // Tables are reloaded before the price lookup when they are not loaded yet.
        if (!UpgradeData2.dataIsLoaded)
        {
            UpgradeData2.ReloadTables();
        }

        if (restartButton)
        {
            restartButton.gameObject.SetActive(false);
        }

        if (undegroundRestartFree)
        {
            undegroundRestartFree.gameObject.SetActive(false);
        }

        // Выключили кнопку нормального рестарта
        restartPrice = new Money(0, (int)UpgradeData2.boosterData.GetValue("RestarAfterRace", "PremiumPrice"));

        undegroundRestartPrice.text = restartPrice.premium.ToString();

        undegroundRestart.gameObject.SetActive(true);
        
        undegroundRestart.AddOnClick(onAnotherTry);
        undegroundRestartFree.AddOnClick(onAnotherTry);
        undegroundLeave.AddOnClick(onLeave);

        // After a win, the paid restart is shown but disabled, Next is available and Leave is
        // hidden.
        if (raceResult)
        {
            undegroundRestart.gameObject.SetActive(true);
            undegroundRestart.isEnabled = false;

            buttonNext.gameObject.SetActive(true);

            undegroundLeave.gameObject.SetActive(false);
        }
        else
        {
            // After a loss, Next also clears the current tournament. Then one of three cases
            // applies: a free restart, a restart booster consumed automatically, or a paid
            // restart.
            if (onNext == null)
            {
                onNext = new EventDelegate(Tournament.ClearCurrent);
            }

            buttonNext.AddOnClick(onNext);

            if (Tournament.current.freeRestart)
            {
                undegroundRestart.gameObject.SetActive(false);

                // Shows remaining free restarts: freeRestart 3 with defeatCount 1 gives "3/3", and
                // defeatCount 3 gives "1/3".
                undegroundRestartFreeText.text = string.Format("{0}/{1}", (Tournament.current.tournamentData.freeRestart - Tournament.current.defeatCount + 1), (int)Tournament.current.tournamentData.freeRestart);
                undegroundRestartFree.gameObject.SetActive(true);

                buttonNext.gameObject.SetActive(false);
                
                undegroundLeave.gameObject.SetActive(true);
            }
            else
            {
                // When a restart booster is consumed, versus mode is switched off and the player
                // can only continue with Next.
                if (Tournament.current.UseBooster(BoosterData.Type.Restart))
                {
                    Tournament.current.VersusMode = false;
                    undegroundRestart.isEnabled = false;
                    buttonNext.gameObject.SetActive(true);
                    undegroundLeave.gameObject.SetActive(false);
                }
                else
                {
                    undegroundRestart.isEnabled = true;
                    buttonNext.gameObject.SetActive(false);
                    undegroundLeave.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// A free restart skips payment; otherwise the price must be spent. On success versus mode is
    /// set, the tournament cleared, the profile saved, the purchase logged and the garage loaded;
    /// if the spend fails, the bank opens.
    /// </summary>
    private void BuyAnotherTry()
    {
        if (Tournament.current.freeRestart || restartPrice.SpendIt(Money.SpendType.RestartUndeground))
        {
            Tournament.current.VersusMode = true;
            Tournament.ClearCurrent();
            Settings.Instance.SaveProfile();
            GameEvents.Push(GameEvents.Event.BuyRaceRestart, "Chapter",
                Career.currentChapter.ToString(), "RaceNumber", Tournament.current.RoundPlayed().ToString(), "Purchased", "AfterDefeat", 
                "Lvl", Fame.instance.level.ToString());
            LoadGarage();
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.RestartUndeground, restartPrice);
        }
    }

    /// <summary>
    /// On a successful spend, logs the chapter, daily stage and fame level, then restarts the race;
    /// otherwise the bank opens for the price.
    /// </summary>
    private void RestartDaily()
    {
        if (restartPrice.SpendIt(Money.SpendType.RestartDailyRace))
        {
            GameEvents.Push(GameEvents.Event.RestartDailyRace, "Chapter",
                Career.currentChapter.ToString(), "RaceNumber", DailyRaceController.stage.ToString(), 
                "Lvl", Fame.instance.level.ToString());
            ActionButton.Restart();
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.RestartDaily, restartPrice);
        }
    }

    #endregion

}
