/*
 * Binds the sound, music, vibration and metric/imperial toggles to Settings, saving the profile on
 * each change. Awake wires the handlers. It checks whether GarageMenu is in the screen stack to
 * decide if the settings/languages tabs and the language toggles are live. OnEnable reloads every
 * toggle from Settings each time the screen appears. Language changes wait one second so rapid
 * toggling applies only the last choice, and a pending choice is also applied when the screen is
 * popped. ImmediatelyTransactions snaps the toggle animators to their current state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OptionsScreen : IScreen
{
    [SerializeField]
    protected UILabel titleLabel;
    [SerializeField]
    protected UIToggle sound;
    [SerializeField]
    protected UIToggle music;
    [SerializeField]
    protected UIToggle vibration;
    [SerializeField]
    protected UIToggle metric;
    [SerializeField]
    protected UIToggle imperial;
    [SerializeField]
    protected UILabel version;
    [SerializeField]
    protected UIButton moreGameButton;

    [Header("Settings")]
    [SerializeField]
    protected UIToggle settings;
    [SerializeField]
    protected GameObject settingsGroup;

    [Header("Languages")]
    [SerializeField]
    protected UIToggle languages;
    [SerializeField]
    protected GameObject languagesGroup;

    /// <summary>
    /// Pairs a language with its toggle. DoSwitch applies the first pair whose toggle is on.
    /// </summary>
    [Serializable]
    public class LangToggle
    {
        public LocaleContainer.Lang lang;
        public UIToggle button;
    }
    public List<LangToggle> langTouggles;

    protected AnimatorState vibraState;
    protected BoxCollider vibraCollider;
    protected bool langSelect;

    /// <summary>
    /// Bank button state captured in OnAwake, before Init forces it on, and restored in OnPop.
    /// </summary>
    protected bool isBankWasEnabled;

    public override void OnPop()
    {
        CarInfoDesk.Instance.bankButtonEnable = isBankWasEnabled;
        base.OnPop();

        // langSelect is true only when the language toggles were wired in OnAwake, so popping the
        // screen elsewhere never switches language.
        if (langSelect)
            DoSwitch();
    }

    /// <summary>
    /// Counts OnLang calls so that only the most recent waiting coroutine performs the switch.
    /// </summary>
    int workerId;

    protected void OnLang()
    {
        StartCoroutine(OnLangWait());
    }

    IEnumerator OnLangWait()
    {
        // For example, three toggle changes within a second start coroutines with ids 1, 2 and 3.
        // After the waits only id 3 still equals workerId and calls DoSwitch.
        int currId = ++workerId;
        yield return new WaitForSeconds(1.0f);
        if (currId != workerId)
            yield break;
        DoSwitch();
    }

    void DoSwitch()
    {
        for (int i = 0; i < langTouggles.Count; ++i)
        {
            if(langTouggles[i].button.value)
            {
                // If SelectLang returns false, nothing is saved or reloaded, but the loop still
                // stops at the first toggle that is on.
                if (LocaleContainer.Instance.SelectLang(langTouggles[i].lang))
                {
                    Notifications.SetNotificationTranslations();
                    Settings.Instance.profile.LangSelected = (int)langTouggles[i].lang;
                    Settings.Instance.SaveProfile();
                    ActionButton.LoadGarage();
                }

                break;
            }
        }
    }

    void Awake()
    {
        OnAwake();
    }

    protected virtual void OnAwake()
    {
        isBankWasEnabled = CarInfoDesk.Instance.bankButtonEnable;
        vibraState = vibration.GetComponent<AnimatorState>();
        vibraCollider = vibration.GetComponent<BoxCollider>();
        sound.onChange.Add(new EventDelegate(UpdateSound));
        music.onChange.Add(new EventDelegate(UpdateMusic));
        vibration.onChange.Add(new EventDelegate(UpdateVibration));
        // The settings tab is forced on and OnGroup is called directly, so the settings group
        // shows first and the languages group is hidden.
        settings.value = true;
        settings.onChange.Add(new EventDelegate(OnGroup));
        OnGroup();
		// Metric and imperial react to clicks, not to onChange. Each handler sets the other toggle
		// to the opposite value.
		UIEventListener.Get (metric.gameObject).onClick += (GameObject go) => {
			UpdateMetric();
		};
		UIEventListener.Get (imperial.gameObject).onClick += (GameObject go) => {
			UpdateImperial();
		};

        version.gameObject.SetActive(Application.platform == RuntimePlatform.Android);

        // Language controls are shown only when a GarageMenu is in the stack and a LocaleContainer
        // exists. Otherwise the title shows and the tabs are hidden.
        if(ScreenController.instance.ScreenInStack<GarageMenu>() && LocaleContainer.Instance)
        {
            titleLabel.gameObject.SetActive(false);
            moreGameButton.gameObject.SetActive(!Settings.TvVersion);
            settings.gameObject.SetActive(true);

            EventDelegate mOnLang = new EventDelegate(OnLang);
            for(int i = 0; i < langTouggles.Count; i++)
            {
                // Each toggle's value is set before its handler is added, so this initial sync
                // cannot start OnLang.
                langTouggles[i].button.value = LocaleContainer.Instance.Current == langTouggles[i].lang;
                langTouggles[i].button.onChange.Add(mOnLang);
            }

            langSelect = true;
        }
        else
        {
            titleLabel.gameObject.SetActive(true);
            moreGameButton.gameObject.SetActive(false);
            settings.gameObject.SetActive(false);
            languages.gameObject.SetActive(false);
            langSelect = false;
        }
    }

    protected void OnGroup()
    {
        settingsGroup.SetActive(settings.value);
        languagesGroup.SetActive(!settings.value);

        StartCoroutine(ImmediatelyTransactions());
    }

    public static string Version()
    {
        string v = GooglePlayDownloader.GetVersion().ToString();
        return string.Format("{0}{1}{2}.{3}", v, String.Empty, String.Empty, "19818");
    }

    public static string GetVendorName()
    {
        return "a";
    }

    void OnEnable()
    {
        Init();
    }

    protected virtual void Init()
    {
        // Init runs on every enable, so the toggles reflect Settings changes made while the screen
        // was hidden.
        sound.value = Settings.Instance.soundEnabled;
        music.value = Settings.Instance.MusicEnabled;
        vibration.value = Settings.Instance.vibraEnabled;
        metric.value = Settings.Instance.metric;
        imperial.value = !Settings.Instance.metric;

        if (version)
            version.text = Version();

        // On devices without vibration, the vibration toggle is locked and its collider disabled.
        vibraState.locked = !HapticIntegration.HasVibra();
        vibraCollider.enabled = HapticIntegration.HasVibra();
        // The music toggle cannot be clicked while an external player is playing. UpdateMusic also
        // skips writing musicEnabled in that case.
        music.GetComponent<Collider>().enabled = !ExternalMusicPlayer.isPlaying;
        UpdateMetricInput();
        StartCoroutine(ImmediatelyTransactions());
        CarInfoDesk.Instance.bankButtonEnable = true;
        ScreenController.UpdatePlatformFilterComponents(this);
    }

    /// <summary>
    /// Fires the immediatelyOn or immediatelyOff trigger on each active toggle animator. Both
    /// triggers are reset one frame later so they do not stay pending. Every UIToggle child is
    /// expected to carry an Animator.
    /// </summary>
    IEnumerator ImmediatelyTransactions()
    {
        var toggles = GetComponentsInChildren<UIToggle>();

        foreach(var toggle in toggles) {
            var anim = toggle.GetComponent<Animator>();
            if(anim.isActiveAndEnabled)
            {
                string triggerNam = (!toggle.value) ? "immediatelyOff" : "immediatelyOn";
                anim.SetTrigger(triggerNam);
            }
        }

        yield return null;

        foreach(var toggle in toggles)
        {
            var anim = toggle.GetComponent<Animator>();
            anim.ResetTrigger("immediatelyOn");
            anim.ResetTrigger("immediatelyOff");
        }
    }
	protected void UpdateSound()
	{
		var ss = Settings.Instance.soundEnabled;
        Settings.Instance.soundEnabled = sound.value;
		Settings.Instance.SaveProfile();
        Settings.Instance.Apply();
		// The toggle's press sound plays only when sound goes from off to on, so enabling sound is
		// heard at once.
		if(sound.value && !ss)
			sound.GetComponent<PlaySound2>().OnPress(true);
	}
	protected void UpdateMusic()
	{
        if (!ExternalMusicPlayer.isPlaying)
            Settings.Instance.musicEnabled = music.value;
        Settings.Instance.SaveProfile();
        Settings.Instance.Apply();
    }

	protected void UpdateImperial()
	{
		// Metric is derived from imperial, and UpdateMetric then sets imperial back to !metric, so
		// exactly one of the two is on.
		metric.value = !imperial.value;
		UpdateMetric ();
	}
	protected void UpdateMetric()
	{
		imperial.value = !metric.value;
		
		Settings.Instance.metric = metric.value;
		Settings.Instance.SaveProfile();
        // Key navigation moves to the unit toggle that is not selected. When metric is on,
        // imperial gets the selection.
        UIKeyNavigation.SelectKeyNavigation(Settings.Instance.metric ? imperial.GetComponent<UIKeyNavigation>() : metric.GetComponent<UIKeyNavigation>());
        UpdateMetricInput();
    }

    protected void UpdateMetricInput()
    {
        StartCoroutine(WaitAndSetMetricInput());
    }
    /// <summary>
    /// After one frame, only the unselected unit toggle keeps collider input. For example, with
    /// metric on, metric input is off and imperial input is on.
    /// </summary>
    protected IEnumerator WaitAndSetMetricInput()
    {
        yield return null;
        ScreenController.ScreenInput.SetColliderInput(metric.GetComponent<BoxCollider>(), !Settings.Instance.metric);
        ScreenController.ScreenInput.SetColliderInput(imperial.GetComponent<BoxCollider>(), Settings.Instance.metric);
    }

    protected void UpdateVibration()
    {
        Settings.Instance.vibraEnabled = vibration.value;
        // Haptics are updated directly. Unlike sound and music, Settings.Apply is not called here.
        HapticIntegration.UpdateVibraState(vibration.value);
        Settings.Instance.SaveProfile();
	}
}
