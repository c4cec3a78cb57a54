/*
 * Pause menu. On enable it freezes time through the slow-motion manager and stops race haptics. It
 * then enables the restart, exit and options buttons according to tournament, stage, tutorial and
 * level rules. On pop it restores time and haptics. Restart spends gas and restarts the race, or
 * shows a gas popup whose callback tries the restart again.
 */
using UnityEngine;
using IExt = ScreenController.ScreenInput;

public class PauseScreen : IScreen
{
    [SerializeField]
    ToggleSelector toggleSelector;
    [SerializeField]
    UIButton restartButton;
    [SerializeField]
    UIButton exitButton;

    [SerializeField]
    UIButton optionsBtn;

    private bool vibraEnabled;

    void Awake()
    {
        this.restartButton.onClick.Add(new EventDelegate(() => { Restart(); }));
    }

    bool BlockRestartInStage(StageBase st)
    {
        // Restart is blocked while any current stage is a Welcome or Countdown stage.
        return st is Welcome || st is Countdown;
    }


    void OnEnable()
    {
        SloMoManager.Set(this, 0f);

        // Remembers whether race effects were running, so OnPop restores them only in that case.
        vibraEnabled = HapticIntegration.StopRaceEffects(allowUpdateState: false);

        LevelData level = Settings.Instance.levelData;
        bool isTutorial = level.sceneName == "Tutorial";


        var stages = StagesManager.CurrentStages();
        bool restartEnabled = Tournament.current == null && stages.Find(BlockRestartInStage) == null && !isTutorial && level.IsRestartable();

        EnableButton(restartButton, restartEnabled);

        bool exitEnabled = Tournament.current == null && !isTutorial;
        EnableButton(exitButton, exitEnabled);

        EnableButton(optionsBtn, !isTutorial);
    }

    void EnableButton(UIButton btn, bool isEnable)
    {
        btn.isEnabled = isEnable;
        btn.GetComponent<Animator>().SetBool("enabled", isEnable);
    }

    public override void OnPop()
    {
        base.OnPop();
        SloMoManager.Reset(this);

        if (Settings.Instance)
        {
            HapticIntegration.UpdateVibraState(Settings.Instance.vibraEnabled);
            if (vibraEnabled)
            {
                HapticIntegration.RestoreRaceEffects();
            }
        }
    }

    public override void OnPush()
    {
        base.OnPush();
        toggleSelector.SelectFirstActive();
    }

    void Restart()
    {
        if (input.inputAccept && restartButton.isEnabled)
        {
            // When gas cannot be spent, the popup callback calls Restart again, which rechecks
            // input and button state before spending.
            if (GasData.SpendGasForRace())
            {
                ActionButton.Restart();
            }
            else
            {
                GasPopup.Show(() =>
                {
                    Restart();
                });
            }
        }
    }
}
