/*
 * Extends the shared options screen with an account tab. OnAwake wires the sound, music, vibration
 * and unit controls, and it offers language toggles only when a GarageMenu is on the screen stack
 * and a LocaleContainer exists. Init refreshes the account area, which shows different buttons for
 * a temporary login than for a named one. The change and create buttons first ask for confirmation
 * in a dialog, then call GSChangeAccountScreen.Setup with the mode and push that screen.
 */
using UnityEngine;

public class GSOptionsScreen : OptionsScreen 
{
    [SerializeField]
    private string AccountTempText = "ВРЕМЕННЫЙ";

    [Header("tabs buttons")]
    [SerializeField] private UIToggle AccountToogle;

    [Header("account group")]
    [SerializeField] private GameObject AccountGroupContainer;
    [SerializeField] private UILabel AccountNameLabel;
    [SerializeField] private UIButton AccountChangeButton;
    [SerializeField] private UIButton AccountChangeButtonCentre;
    [SerializeField] private UIButton AccountTiedButtonCentre;
    [SerializeField] private UIButton AccountCreateButton;

    [Header("Dialogs")]
    [SerializeField] private DialogBoxText DialogWarningYouLostProgressAndLoadOtherProfileForTempAccount;
    [SerializeField] private DialogBoxText DialogWarningYouLostProgressAndLoadOtherProfile;
    [SerializeField] private DialogBoxText DialogWarningYouLostProgressAndCreateNewProfileForTempAccount;
    [SerializeField] private DialogBoxText DialogWarningYouLostProgressAndCreateNewProfile;

    protected override void OnAwake()
    {
        isBankWasEnabled = CarInfoDesk.Instance.bankButtonEnable;

        vibraState = vibration.GetComponent<AnimatorState>();
        vibraCollider = vibration.GetComponent<BoxCollider>();

        sound.onChange.Add(new EventDelegate(UpdateSound));
        music.onChange.Add(new EventDelegate(UpdateMusic));
        vibration.onChange.Add(new EventDelegate(UpdateVibration));
        settings.value = true;

        UIEventListener.Get(metric.gameObject).onClick += delegate ( GameObject go )
        {
            UpdateMetric();
        };

        UIEventListener.Get(imperial.gameObject).onClick += delegate ( GameObject go )
	    {
            UpdateImperial();
        };

        version.gameObject.SetActive(Application.platform == RuntimePlatform.Android);

        // Language selection is offered only from the garage; elsewhere the title is shown and the
        // settings toggle, more-games button and language group are hidden.
        if (ScreenController.instance.ScreenInStack<GarageMenu>() && LocaleContainer.Instance)
        {
            titleLabel.gameObject.SetActive(false);
            moreGameButton.gameObject.SetActive(!Settings.TvVersion);
            settings.gameObject.SetActive(true);

            // One delegate is shared by every language toggle, and each toggle starts on only if
            // its language is the current locale.
            EventDelegate langToggle = new EventDelegate(OnLang);
            for (int i = 0; i < langTouggles.Count; i++)
            {
                langTouggles[i].button.value = (LocaleContainer.Instance.Current == langTouggles[i].lang);
                langTouggles[i].button.onChange.Add(langToggle);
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

    private void OnButtonAccountChangeClick()
    {
        // The warning text differs for a temporary login. On confirmation the mode is set before
        // the push because the change screen reads it when enabled.
        DialogBoxText textInfo = JcConnectionHelper.JcLogin.IsTempLogin() ? DialogWarningYouLostProgressAndLoadOtherProfileForTempAccount : DialogWarningYouLostProgressAndLoadOtherProfile;
        DialogBox.Show(textInfo, dialogResult =>
        {
            if (dialogResult)
            {
                GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount);
                ScreenController.instance.PushScreen<GSChangeAccountScreen>(true, true);
            }
        });
    }

    private void OnButtonAccountCreateClick()
    {
        DialogBoxText textInfo = JcConnectionHelper.JcLogin.IsTempLogin() ? DialogWarningYouLostProgressAndCreateNewProfileForTempAccount : DialogWarningYouLostProgressAndCreateNewProfile;
        DialogBox.Show(textInfo, dialogResult =>
        {
            if (dialogResult)
            {
                GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.CreateNewAccount);
                ScreenController.instance.PushScreen<GSChangeAccountScreen>(true, true);
            }
        });
    }

    /// <summary>
    /// Unlike change and create, attaching opens the screen directly without a confirmation dialog.
    /// </summary>
    private void OnButtonAccountTiedClick()
    {
        GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.TiedAccount);
        ScreenController.instance.PushScreen<GSChangeAccountScreen>(true, true);
    }

    /// <summary>
    /// Temporary logins show the placeholder name with the attach and change buttons. Named logins
    /// show the login with the centred change button and the create button, so in both cases
    /// exactly two of the four buttons are visible.
    /// </summary>
    private void UpdateAccountText()
    {
        if (JcConnectionHelper.JcLogin.IsTempLogin())
        {
            AccountNameLabel.text = AccountTempText;
            AccountTiedButtonCentre.gameObject.SetActive(true);
            AccountChangeButtonCentre.gameObject.SetActive(false);
            AccountChangeButton.gameObject.SetActive(true);
            AccountCreateButton.gameObject.SetActive(false);
        }
        else
        {
            AccountNameLabel.text = JcConnectionHelper.JcLogin.Login;
            AccountTiedButtonCentre.gameObject.SetActive(false);
            AccountChangeButtonCentre.gameObject.SetActive(true);
            AccountChangeButton.gameObject.SetActive(false);
            AccountCreateButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Following the account tab toggle, exactly one of the account group and the general settings
    /// group is active.
    /// </summary>
    private void OnToogleAccountChange()
    {
        if (AccountToogle.value)
        {
            AccountGroupContainer.SetActive(true);
            settingsGroup.SetActive(false);
        }
        else
        {
            AccountGroupContainer.SetActive(false);
            settingsGroup.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes the account area after the base initialisation, so the name and buttons match the
    /// current login.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        UpdateAccountText();
    }
}
