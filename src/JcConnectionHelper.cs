/*
 * Static facade over JcLoginServiceWorker that keeps the player's stored login, runs login,
 * registration, rename and name-reservation coroutines, and shows connection error popups. A
 * hidden persistent GameObject made by Init hooks the worker's disconnect event and republishes it
 * from Update through OnDisconnect. Credentials live in a lazily loaded JcLogin that these
 * coroutines save only after the server reports success.
 */
using System;
using System.Collections;
using com.selsario.services;
using UnityEngine;
using UnityEngine.Events;

public class JcConnectionHelper : MonoBehaviour
{
    #region Instnace

    private const string FakeEmailNamePostfix = JcLogin.FakeLoginPostfix;

    /// <summary>
    /// Set by the worker's disconnect callback and consumed in Update, so OnDisconnect listeners
    /// run from the update loop and several disconnects between frames raise a single event.
    /// </summary>
    private bool _needInvokeDisconnect;
    private static JcLogin _jcLogin;

    /// <summary>
    /// Credentials of the last successful reservation, kept so ReleaseUserName can release the same
    /// name later.
    /// </summary>
    private static string _reservedUserName;
    private static string _reservedPassword;
    #endregion

    #region Properties

    public static UnityEvent OnDisconnect = new UnityEvent();
    #endregion

    #region JcLogin

    public static JcLogin JcLogin
    {
        get
        {
            // First access loads the stored login, passing a new random login ending in the
            // fake-login postfix and a new random password as defaults.
            if (_jcLogin == null)
            {
                _jcLogin = JcLogin.Load(GetDefaultLogin(), GetDefaultPass());
            }
            return _jcLogin;
        }
    }


    /// <summary>
    /// Changes and saves only the local copy; the server is not contacted.
    /// </summary>
    public static void ChangeLoginAndPassword(string login, string password)
    {
        JcLogin.Login = login;
        JcLogin.Password = password;
        JcLogin.Save();
    }
    #endregion

    #region Instance & Init

    private static JcConnectionHelper _instnace { get; set; }
    private static JcConnectionHelper Instance
    {
        get
        {
            if (_instnace == null)
            {
                CreateInstance();
            }
            return _instnace;
        }
    }

    /// <summary>
    /// Runs once per created instance; DontDestroyOnLoad keeps the disconnect hook alive across
    /// scene loads.
    /// </summary>
    private void _Init()
    {
        JcLoginServiceWorker.Init();
        JcLoginServiceWorker.OnDisconnect.AddListener(OnDisconnectFromServer);
        DontDestroyOnLoad(gameObject);
    }

    private static void CreateInstance()
    {
        var go = new GameObject("JcConnectionHelper");
        _instnace = go.AddComponent<JcConnectionHelper>();
        _instnace._Init();

    }

    /// <summary>
    /// Disconnects are relayed only once an instance exists, because the instance is what registers
    /// the listener.
    /// </summary>
    public static void Init()
    {
        if (_instnace == null)
        {
            CreateInstance();
        }
    }
    #endregion

    #region Events

    private void OnDisconnectFromServer()
    {
        _needInvokeDisconnect = true;
    }
    #endregion

    #region Methods
    #region Monobehaviour
    private void Update()
    {
        if (_needInvokeDisconnect)
        {
            OnDisconnect.Invoke();
            _needInvokeDisconnect = false;
        }
    }

    #endregion

    public static IEnumerator Login(Action<LoginServiceResult> onLoginResult)
    {
        yield return JcLoginServiceWorker.Login(JcLogin.Login, JcLogin.Password, onLoginResult);
    }

    public static IEnumerator Registration(Action<LoginServiceResult> onLoginResult)
    {
        yield return JcLoginServiceWorker.Registration(JcLogin.Login, JcLogin.Password, onLoginResult);
    }

    /// <summary>
    /// Stores the new credentials only on success, then reports the result in every case.
    /// </summary>
    public static IEnumerator Registration(string userName, string password, Action<LoginServiceResult> onLoginResult)
    {
        yield return JcLoginServiceWorker.Registration(userName, password, (result) =>
        {
            if (result == LoginServiceResult.Success)
            {
                JcLogin.Login = userName;
                JcLogin.Password = password;
                JcLogin.Save();
            }
            onLoginResult.SafetyInvoke(result);
        });
    }

    /// <summary>
    /// Tries the stored credentials; when the server rejects them and the login is still a
    /// temporary one, registers that same pair instead. For example, login yields
    /// NotCorrectUserNameOrPassword, registration then yields Success, and Success is reported. The
    /// callback is called without a null check.
    /// </summary>
    public static IEnumerator LoginOrCreateAccount(Action<LoginServiceResult> onLoginResult)
    {
        var loginResult = LoginServiceResult.Fail;
        yield return Login((result) =>
        {
            loginResult = result;
        });
        if (loginResult == LoginServiceResult.NotCorrectUserNameOrPassword && JcLogin.IsTempLogin())
        {
            yield return Registration((result) =>
            {
                loginResult = result; 
            });
        }
        onLoginResult(loginResult);
    }

    /// <summary>
    /// Sends the stored password as the old one and updates the stored pair only on success; the
    /// callback is optional.
    /// </summary>
    public static IEnumerator ChangeUserNameOrPassword(string newLogin, string newPassword, Action<LoginServiceResult> onChangeResult)
    {
        var changeLoginResult = LoginServiceResult.Fail;
        yield return JcLoginServiceWorker.ChangeUserNameOrPassword(newLogin, newPassword, JcLogin.Password, (result) =>
        {
            changeLoginResult = result;
        });
        if (changeLoginResult == LoginServiceResult.Success)
        {
            JcLogin.Login = newLogin;
            JcLogin.Password = newPassword;
            JcLogin.Save();
        }
        if (onChangeResult != null)
        {
            onChangeResult(changeLoginResult);
        }

    }

    public static IEnumerator Login(Action<LoginServiceResult> onLoginResult, string login, string password)
    {
        yield return JcLoginServiceWorker.Login(login, password, onLoginResult);
    }

    public static IEnumerator ReserveUserName(string login, string password, Action<LoginServiceResult> onReserveResult)
    {
        yield return JcLoginServiceWorker.ReserveUserName(login, password, (result) =>
        {
            if (result == LoginServiceResult.Success)
            {
                _reservedUserName = login;
                _reservedPassword = password;
            }
            onReserveResult.SafetyInvoke(result);
        });
    }

    /// <summary>
    /// Uses the pair kept by ReserveUserName, which is null when nothing is reserved, and forgets
    /// it only on success.
    /// </summary>
    public static IEnumerator ReleaseUserName(Action<LoginServiceResult> onReleaseResult)
    {
        yield return JcLoginServiceWorker.ReleaseUserName(_reservedUserName, _reservedPassword, (result) =>
        {
            if (result == LoginServiceResult.Success)
            {
                _reservedUserName = null;
                _reservedPassword = null;
            }
            onReleaseResult.SafetyInvoke(result);
        });
    }


    public static bool IsConnected()
    {
        return JcLoginServiceWorker.IsConnected;
    }

    private static string GetDefaultLogin()
    {
        return String.Format("{0}{1}", GuidUtil.GetNewGuidString(), FakeEmailNamePostfix);
    }

    private static string GetDefaultPass()
    {
        return GuidUtil.GetNewGuidString();
    }

    /// <summary>
    /// Without a ScreenController the scene manager's error display is used and onRetryClick is
    /// never wired. Retry pops this popup before calling back; switch user stacks the account
    /// screen in ChangeAccount mode.
    /// </summary>
    public static void ShowConnectionErrorPopup(Action onRetryClick)
    {
        if (ScreenController.instance != null)
        {
            GSConnectionErrorScreen.OnRetryClick = () =>
            {
                ScreenController.instance.PopScreen();
                if (onRetryClick != null)
                {
                    onRetryClick();
                }
            };
            GSConnectionErrorScreen.OnSwitchUserClick = () =>
            {
                GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount);
                ScreenController.instance.PushScreen<GSChangeAccountScreen>();
            };
            ScreenController.instance.PushScreen<GSConnectionErrorScreen>();
        }
        else
        {
            GSServerConnectionSceneManager.ShowDisconectError();
        }
    }

    public static void ShowDisconnectErrorPopup(Action onRetryClick)
    {
        // Calls SloMoManager.Set with 0 on the running race before the popup appears.
        if ((bool)Race.Instance)
        {
            SloMoManager.Set(Race.Instance, 0f, true);
        }
        if (ScreenController.instance != null) 
        {
            GSDisconnectScreen.OnRetryClick = () =>
            {
                ScreenController.instance.PopScreen();
                if (onRetryClick != null)
                {
                    onRetryClick();
                }
            };
            // Same wiring as the connection error popup, except switching user opens the account
            // screen in TiedAccount mode.
            GSDisconnectScreen.OnSwitchUserClick = () =>
            {
                GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.TiedAccount);
                ScreenController.instance.PushScreen<GSChangeAccountScreen>();
            };
            ScreenController.instance.PushScreen<GSDisconnectScreen>();
        }
        else
        {
            GSServerConnectionSceneManager.ShowDisconectError();
        }
    }
    #endregion
}
