/*
 * Drives one account form in three modes chosen by the static Setup call before the screen is
 * pushed: logging in to another account, attaching an email and password to the current account,
 * or reserving and registering a new account. OnEnable resets the form for the current mode, field
 * change handlers show live warnings, and OnDoneClick validates input before starting that mode's
 * coroutine against JcConnectionHelper. A successful change or registration ends in
 * GSServerConnectionSceneManager.Recconect, while a successful attach pops the screen. Cancel
 * either pops directly or, after a change attempt from a connected state, logs back in and pops
 * only if the server's latest save hash matches the cached one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.selsario.services;
using UnityEngine;

public class GSChangeAccountScreen : IScreen
{
    /// <summary>
    /// Static and set only by Setup; OnDisable resets it to false, so each push starts from false
    /// unless Setup passes true.
    /// </summary>
    private static bool _isShowTopPanel;
    /// <summary>
    /// Captured in OnEnable; Cancel uses it to decide whether the previous account has to be logged
    /// back in.
    /// </summary>
    private bool _isConnectedBeforeShowScreen;
    /// <summary>
    /// Set when TryChangeAccountAsync starts and cleared in OnEnable; together with the field above
    /// it makes Cancel restore the last account.
    /// </summary>
    private bool _isHaveAttempToChangeAccount;

    /// <summary>
    /// SetHeader takes the first entry whose Mode matches, so any later duplicate for a mode is
    /// ignored.
    /// </summary>
    [SerializeField] private List<TextByGSChngeAccountScreenMode> headerByMode = new List<TextByGSChngeAccountScreenMode>();
    [SerializeField] private UILabel WarningLabel;
    [SerializeField] private UILabel SuccessLabel;
    [SerializeField] private GameObject ConfirmEmailContainer;
    [SerializeField] private UILabel HeaderLabel;

    [Header("Help texts")]
    [SerializeField] private string TextNotCorrectEmail = "NOT CORRECT EMAIL";
    [SerializeField] private string TextNotCorrecrUserNameOrPasswor = "INCORRECT EMAIL ADDRESS OR PASSWORD";
    [SerializeField] private string TextUnexpectedError = "AN UNEXPECTED ERROR HAS OCCURRED";
    [SerializeField] private string TextPasswordIsDifferent = "PASSWORD IS DIFFERENT";
    [SerializeField] private string TextPasswordDescription = "PASSWORD MUST CONTAIN AT LEAST ONE LETTER, AT LEAST ONE NUMBER, AND BE LONGER THAN SIX CHARATERS";
    [SerializeField] private string TextConnectionError = "CONNECTION ERROR";
    [SerializeField] private string TextDuplicationUserNameError = "CURRENT EMAIL ALLREADY IN USE";
    [SerializeField] private string TextPleaseEnterEmail = "Please enter email";

    [Header("TopPanel")]
    [SerializeField] private GameObject TopPanel;

    [Header("email")]
    [SerializeField] private UIInput EmailInputField;

    [Header("password")]
    [SerializeField] private UIInput PasswordInputField;
    [SerializeField] private UIInput PasswordConfirmInputField;

    [Header("Submit")]
    [SerializeField] private UIButton ButtonDone;
    [SerializeField] private UIButton ButtonCancel;
    [SerializeField] private GameObject LoadingContainer;

    /// <summary>
    /// Static so that Setup can choose the mode before the screen is enabled; any value outside the
    /// three handled modes throws NotImplementedException wherever it is switched on.
    /// </summary>
    private static GSChangeAccountScreenMode _currentMode;

    private void Awake()
    {
        EmailInputField.onChange.Add(new EventDelegate(OnEmailInputFieldChange));
        PasswordConfirmInputField.onChange.Add(new EventDelegate(OnPasswordValueChange));
        PasswordInputField.onChange.Add(new EventDelegate(OnPasswordValueChange));
        ButtonDone.AddOnClick(new EventDelegate(OnDoneClick));
        ButtonCancel.AddOnClick(new EventDelegate(OnCancelClick));
    }

    /// <summary>
    /// Not connected when shown: pop. Connected but no change attempted: pop. Connected and a
    /// change attempted: LoginLastAccount decides whether to pop or reconnect.
    /// </summary>
    private void OnCancelClick()
    {
        if (_isConnectedBeforeShowScreen == false)
        {
            ScreenController.instance.PopScreen(1);
            return;
        }

        if (_isConnectedBeforeShowScreen && _isHaveAttempToChangeAccount == false)
        {
            ScreenController.instance.PopScreen(1);
            return;
        }
        StartCoroutine(LoginLastAccount());
    }

    /// <summary>
    /// Calls Login without passing credentials, unlike TryChangeAccountAsync; a failed login leads
    /// to Recconect instead of a pop.
    /// </summary>
    private IEnumerator LoginLastAccount()
    {
        ShowLoading();
        GSServerConnectionSceneManager.StopTrackDisconnect();
        yield return JcConnectionHelper.Login(result =>
        {
            if (result == LoginServiceResult.Success)
            {
                StartCoroutine(CheckLastSave());
            }
            else
            {
                GSServerConnectionSceneManager.Recconect();
            }
        });

    }

    /// <summary>
    /// Pops only when the response exists, succeeded and its MD5 equals
    /// GSGroupSaveUploader.SubmitedMD5Cache; a null response, a failed result or a different hash
    /// all lead to Recconect.
    /// </summary>
    private IEnumerator CheckLastSave()
    {
        GetMD5Response md5Response = null;
        yield return 
            JcSaveServiceWorker.GetMD5lastSave(JcLoginServiceWorker.GetAccessToken(), getMd5Result => md5Response = getMd5Result);
        if (md5Response != null && md5Response.Result == SaveServiceResult.Success && GSGroupSaveUploader.SubmitedMD5Cache == md5Response.MD5)
        {
            ScreenController.instance.PopScreen(1);
        }
        else
        {
            GSServerConnectionSceneManager.Recconect();
        }

    }

    /// <summary>
    /// Checks run in order and stop at the first failure, so only one warning shows. In change mode
    /// the password is not checked locally and goes straight to the server login.
    /// </summary>
    private void OnDoneClick()
    {
        // Text containing "@fake.nns" is rejected even when IsEmail accepts it.
        if (!EmailInputField.value.IsEmail() || EmailInputField.value.Contains("@fake.nns"))
        {
            SetWarningText(TextNotCorrectEmail);
            return;
        }
        if (IsCreateMode() && !PasswordInputField.value.IsPassword())
        {
            SetWarningText(TextPasswordDescription);
            return;
        }
        if (IsCreateMode() && PasswordInputField.value != PasswordConfirmInputField.value)
        {
            SetWarningText(TextPasswordIsDifferent);
            return;
        }

        switch (_currentMode)
        {
            case GSChangeAccountScreenMode.ChangeAccount:
                CoroutineStarter.StartCoroutine(TryChangeAccountAsync());
                break;
            case GSChangeAccountScreenMode.TiedAccount:
                CoroutineStarter.StartCoroutine(TryTiedAccountAsync());
                break;
            case GSChangeAccountScreenMode.CreateNewAccount:
                CoroutineStarter.StartCoroutine(TryCreateNewAccountAsync());
                break;
            default:
                throw new System.NotImplementedException("Haven't implementation for " + _currentMode);
        }

    }

    private bool IsCreateMode()
    {
        switch (_currentMode)
        {
            case GSChangeAccountScreenMode.ChangeAccount:
                return false;
            case GSChangeAccountScreenMode.TiedAccount:
            case GSChangeAccountScreenMode.CreateNewAccount:
                return true;
            default:
                throw new System.NotImplementedException("Haven't implementation for " + _currentMode);
        }
    }

    /// <summary>
    /// A failed reservation shows the mapped warning and leaves the form open; only a successful
    /// one goes on to registration.
    /// </summary>
    private IEnumerator TryCreateNewAccountAsync()
    {
        ShowLoading();
        yield return JcConnectionHelper.ReserveUserName(EmailInputField.value, PasswordInputField.value, result =>
        {
            HideLoading();
            if (result == LoginServiceResult.Success)
            {
                SetWarningText();
                CoroutineStarter.StartCoroutine(RegistrateNewAccountAsync());
            }
            else
            {
                SetWarningText(result);
            }
        });

    }

    /// <summary>
    /// Recconect runs whatever the result; only on success are the local profile cleared and the
    /// new login saved before it.
    /// </summary>
    private IEnumerator RegistrateNewAccountAsync()
    {
        ShowLoading();
        GSServerConnectionSceneManager.StopTrackDisconnect();
        yield return JcConnectionHelper.Registration(EmailInputField.value, PasswordInputField.value, result =>
        {
            if (result == LoginServiceResult.Success)
            {
                Settings.Instance.ClearProfile();
                JcConnectionHelper.JcLogin.Save();
            }
            HideLoading();
            GSServerConnectionSceneManager.Recconect();
        });
    }

    /// <summary>
    /// Changes the user name and password of the current account; on success the screen pops,
    /// otherwise the form stays open with the mapped warning.
    /// </summary>
    private IEnumerator TryTiedAccountAsync()
    {
        ShowLoading();
        yield return JcConnectionHelper.ChangeUserNameOrPassword(EmailInputField.value, PasswordInputField.value, result =>
        {
            if (result == LoginServiceResult.Success)
            {
                SetWarningText(null);
                ScreenController.instance.PopScreen(1);
            }
            else
            {
                SetWarningText(result);
            }
            HideLoading();
        });
    }

    /// <summary>
    /// The flag is set before the login, so Cancel restores the last account even if this login
    /// fails. Only after a successful login with the entered credentials are they passed to
    /// ChangeLoginAndPassword and the connection restarted.
    /// </summary>
    private IEnumerator TryChangeAccountAsync()
    {
        ShowLoading();
        _isHaveAttempToChangeAccount = true;
        GSServerConnectionSceneManager.StopTrackDisconnect();
        yield return JcConnectionHelper.Login(result =>
        {
            if (result == LoginServiceResult.Success)
            {
                JcConnectionHelper.ChangeLoginAndPassword(EmailInputField.value, PasswordInputField.value);
                SetWarningText(null);
                GSServerConnectionSceneManager.Recconect();
            }
            else
            {
                SetWarningText(result);
            }
            HideLoading();
        }, EmailInputField.value, PasswordInputField.value);
    }

    private void ShowLoading()
    {
        LoadingContainer.SetActive(true);
    }

    private void HideLoading()
    {
        LoadingContainer.SetActive(false);
    }

    /// <summary>
    /// Live password feedback runs only in attach mode; other modes just hide the warning. A
    /// shorter confirmation is checked as a prefix: with password "abc123x", confirmation "abc"
    /// shows nothing while "abd" shows the mismatch text.
    /// </summary>
    private void OnPasswordValueChange()
    {
        if (_currentMode != GSChangeAccountScreenMode.TiedAccount)
        {
            SetWarningText(null);
        }
        else
        {
            if (PasswordInputField.value.Length == 0 && PasswordConfirmInputField.value.Length == 0)
            {
                SetWarningText(null);
            }
            else if (!PasswordInputField.value.IsPassword())
            {
                SetWarningText(TextPasswordDescription);
            }
            else if (PasswordConfirmInputField.value.Length == 0)
            {
                SetWarningText(null);
            }
            else if (PasswordConfirmInputField.value.Length < PasswordInputField.value.Length)
            {
                SetWarningText(PasswordInputField.value.Substring(0, PasswordConfirmInputField.value.Length) == PasswordConfirmInputField.value ? null : TextPasswordIsDifferent);
            }
            else
            {
                SetWarningText(PasswordConfirmInputField.value == PasswordInputField.value ? null : TextPasswordIsDifferent);
            }
        }
    }

    /// <summary>
    /// The email is judged only after IsEmailCondidate accepts the text; before that no warning is
    /// shown.
    /// </summary>
    private void OnEmailInputFieldChange()
    {
        if (EmailInputField.value.IsEmailCondidate())
        {
            if (EmailInputField.value.IsEmail())
            {
                SetWarningText(null);
            }
            else
            {
                SetWarningText(TextNotCorrectEmail);
            }
        }
        else
        {
            SetWarningText(null);
        }
    }

    /// <summary>
    /// Must be called before the screen is pushed, because OnEnable reads the mode to lay out the
    /// form.
    /// </summary>
    public static void Setup(GSChangeAccountScreenMode mode, bool isShowTopPanel = false)
    {
        _currentMode = mode;
        _isShowTopPanel = isShowTopPanel;
    }

    /// <summary>
    /// Runs on every show: connection state and attempt flag are captured again, both password
    /// fields cleared, and the email field and header filled for the current mode.
    /// </summary>
    private void OnEnable()
    {
        _isConnectedBeforeShowScreen = JcConnectionHelper.IsConnected();
        _isHaveAttempToChangeAccount = false;
        SetWarningText(null);
        SuccessLabel.gameObject.SetActive(false);

        PasswordConfirmInputField.value = string.Empty;
        PasswordInputField.value = string.Empty;

        SetState(_currentMode);

        SetHeader();
        LoadingContainer.gameObject.SetActive(false);
    }

    private void SetHeader()
    {
        TextByGSChngeAccountScreenMode textInfo = headerByMode.FirstOrDefault(info => info.Mode == _currentMode);
        if (textInfo == null)
        {
            return;
        }
        HeaderLabel.text = textInfo.Text;
    }

    private void SetState(GSChangeAccountScreenMode state)
    {
        switch (state)
        {
            case GSChangeAccountScreenMode.ChangeAccount:
                // A temporary login shows the prompt text in the field instead of the stored
                // login.
                EmailInputField.value = JcConnectionHelper.JcLogin.IsTempLogin() ? TextPleaseEnterEmail : JcConnectionHelper.JcLogin.Login;
                ConfirmEmailContainer.SetActive(false);
                break;
            case GSChangeAccountScreenMode.TiedAccount:
                ConfirmEmailContainer.SetActive(true);
                EmailInputField.value = TextPleaseEnterEmail;
                break;
            case GSChangeAccountScreenMode.CreateNewAccount:
                ConfirmEmailContainer.SetActive(true);
                EmailInputField.value = TextPleaseEnterEmail;
                break;
            default:
                throw new System.NotImplementedException("Haven't implementation for " + state);
        }
    }

    /// <summary>
    /// Null or empty hides the label, so calling with no argument clears the warning.
    /// </summary>
    private void SetWarningText(string value = null)
    {
        if (string.IsNullOrEmpty(value))
        {
            WarningLabel.gameObject.SetActive(false);
            return;
        }
        WarningLabel.gameObject.SetActive(true);
        WarningLabel.text = value;
    }

    /// <summary>
    /// Every result not listed, Success included, shows the unexpected error text.
    /// </summary>
    private void SetWarningText(LoginServiceResult loginResult)
    {
        switch (loginResult)
        {
            case LoginServiceResult.DublicateUserName:
                {
                    SetWarningText(TextDuplicationUserNameError);
                }
                break;
            case LoginServiceResult.NotCorrectUserNameOrPassword:
                {
                    SetWarningText(TextNotCorrecrUserNameOrPasswor);
                }
                break;
            case LoginServiceResult.ConnectionError:
                {
                    SetWarningText(TextConnectionError);
                }
                break;
            default:
                {
                    SetWarningText(TextUnexpectedError);
                }
                break;
        }
    }

    private void OnDisable()
    {
        _isShowTopPanel = false;
    }
}
