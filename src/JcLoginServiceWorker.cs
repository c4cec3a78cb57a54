/*
 * Runs login-service calls on background threads and exposes them to Unity as coroutines. Each API
 * method starts a thread that calls JcLoginServiceManager, yields once per frame until that thread
 * clears a local loading flag, then reports to the callback, mapping a null response to Fail. A
 * successful Login or Registration stores the access token, starts a low-priority ping thread and
 * marks the worker connected. The ping thread polls until a ping fails, then calls Disconnect,
 * which raises OnDisconnect. The static _pingThread field is the ping loop's stop signal: clearing
 * or replacing it makes the running loop exit after its next sleep.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using com.selsario.services;

public class JcLoginServiceWorker : MonoBehaviour
{
    private const int PingSleepTimeMs = 300;

    private static JcLoginServiceWorker _instance;

    private bool _isConnected;
    /// <summary>
    /// Invoked on every Disconnect, including the one made from the ping thread, so listeners can
    /// run off the Unity main thread.
    /// </summary>
    public static UnityEvent OnDisconnect = new UnityEvent();

    private string _accessToken;

    /// <summary>
    /// Identifies the current ping loop; Ping compares its own thread against this field to decide
    /// whether to continue.
    /// </summary>
    private static Thread _pingThread;

    private static JcLoginServiceWorker Instance
    {
        get
        {
            // Every access goes through Init, so reading any static member creates the persistent
            // GameObject if needed and calls JcLoginServiceManager.Init each time.
            Init();
            return _instance;
        }
    }

    public static bool IsConnected
    {
        get { return Instance._isConnected; }
        private set { Instance._isConnected = value; }
    }

    public static string GetAccessToken()
    {
        return Instance._accessToken;
    }

    public static void Init()
    {
        if (_instance == null)
        {
            var go = new GameObject("JcLoginServiceWorker");
            DontDestroyOnLoad(go);

            _instance = go.AddComponent<JcLoginServiceWorker>();
        }

        JcLoginServiceManager.Init();
    }

    #region === API ===

	/// <summary>
	/// Login the specified login, password and onLoginResult.
	/// </summary>
	/// <param name="login">Login.</param>
	/// <param name="password">Password.</param>
	/// <param name="onLoginResult">On login result.</param>
	public static IEnumerator Login(string login, string password, Action<LoginServiceResult> onLoginResult)
	{
		if (Instance == null)
		{
			throw new NullReferenceException("Worker is not inited");
		}

		bool loading = true;

		// Drops any previous session first: the old ping thread is detached, and OnDisconnect
		// fires even when nothing was connected.
		Disconnect();

		LoginServiceResponse result = null;

		JcLoginServiceManager.InitSocket();

		// result and loading are captured locals shared between this thread, which writes them,
		// and the coroutine, which polls them.
		var thread = new Thread(() =>
			{
				result = JcLoginServiceManager.Login(login, password);
				if (result != null && result.LoginResult == LoginServiceResult.Success)
				{
					Instance._accessToken = result.AccessToken;
					// The ping loop starts before IsConnected is set to true, but its first ping
					// comes only after a 300 ms sleep.
					Instance.StartPingAsync();

					IsConnected = true;
				}
				else
				{
					IsConnected = false;
				}
				loading = false;
			});

		thread.Start();

		while (loading)
		{
			yield return null;
		}

		if (onLoginResult != null)
		{
			// Runs in the coroutine after the thread has finished; a null response from the
			// manager is reported as Fail.
			onLoginResult(result == null ? LoginServiceResult.Fail : result.LoginResult);
		}
	}

	/// <summary>
	/// Registration the specified login, password and onLoginResult.
	/// </summary>
	/// <param name="login">Login.</param>
	/// <param name="password">Password.</param>
	/// <param name="onLoginResult">On login result.</param>
	public static IEnumerator Registration(string login, string password, Action<LoginServiceResult> onLoginResult)
	{
		if (Instance == null)
		{
			throw new NullReferenceException("Worker is not inited");
		}

		bool loading = true;

		Disconnect();

		LoginServiceResponse result = null;

		JcLoginServiceManager.InitSocket();

		var thread = new Thread(() =>
			{
				result = JcLoginServiceManager.Registration(login, password);
				if (result != null && result.LoginResult == LoginServiceResult.Success)
				{
					Instance._accessToken = result.AccessToken;
					Instance.StartPingAsync();

					IsConnected = true;
				}
				else
				{
					IsConnected = false;
				}
				loading = false;
			});

		thread.Start();

		while (loading)
		{
			yield return null;
		}

		if (onLoginResult != null)
		{
			onLoginResult(result == null ? LoginServiceResult.Fail : result.LoginResult);
		}
	}

	/// <summary>
	/// Reserves the name of the user.
	/// </summary>
	/// <returns>login result.</returns>
	/// <param name="login">Login.</param>
	/// <param name="password">Password.</param>
	/// <param name="onReserveResult">On login result.</param>
	public static IEnumerator ReserveUserName(string login, string password, Action<LoginServiceResult> onReserveResult)
	{
		if (Instance == null)
		{
			throw new NullReferenceException("Worker is not inited");
		}

		bool loading = true;

		LoginServiceResponse result = null;

		// Unlike Login and Registration, this neither disconnects nor initializes the socket, and
		// it leaves the token and connection state unchanged.
		var thread = new Thread(() =>
			{
				result = JcLoginServiceManager.ReserveUserName(login, password);
				loading = false;
			});

		thread.Start();

		while (loading)
		{
			yield return null;
		}

		if (onReserveResult != null)
		{
			onReserveResult(result == null ? LoginServiceResult.Fail : result.LoginResult);
		}
	}

	/// <summary>
	/// Releases the name of the user.
	/// </summary>
	/// <returns>login result.</returns>
	/// <param name="login">Login.</param>
	/// <param name="password">Password.</param>
	/// <param name="onReleaseResult">On login result.</param>
	public static IEnumerator ReleaseUserName(string login, string password, Action<LoginServiceResult> onReleaseResult)
	{
		if (Instance == null)
		{
			throw new NullReferenceException("Worker is not inited");
		}

		bool loading = true;

		LoginServiceResponse result = null;

		var thread = new Thread(() =>
			{
				result = JcLoginServiceManager.ReleaseUserName(login, password);
				loading = false;
			});

		thread.Start();

		while (loading)
		{
			yield return null;
		}

		if (onReleaseResult != null)
		{
			onReleaseResult(result == null ? LoginServiceResult.Fail : result.LoginResult);
		}
	}

	/// <summary>
	/// Like ReserveUserName, this only forwards to the manager and reports the result; the stored
	/// token and IsConnected stay as they are.
	/// </summary>
	public static IEnumerator ChangeUserNameOrPassword(string newLogin, string newPassword, string lastPassword, Action<LoginServiceResult> onChangeResult)
	{
		if (Instance == null)
		{
			throw new NullReferenceException("Worker is not inited");
		}

		bool loading = true;
		LoginServiceResponse result = null;
		var thread = new Thread(() =>
			{
				result = JcLoginServiceManager.ChangeUserNameOrPassword(newLogin, newPassword, lastPassword);
				loading = false;
			});

		thread.Start();

		while (loading)
		{
			yield return null;
		}

		if (onChangeResult != null)
		{
			onChangeResult(result == null ? LoginServiceResult.Fail : result.LoginResult);
		}
	}

    #endregion

    #region === SERVICE ===

    void StartPingAsync()
    {
        // Assigning a new thread to the field stops any earlier ping loop at that loop's next
        // identity check.
        _pingThread = new Thread(Ping);
        _pingThread.Priority = ThreadPriority.Lowest;
        _pingThread.Start();
    }

    void Ping()
    {
        bool pingResult = true;
        do
        {
            Thread.Sleep(PingSleepTimeMs);

            // A thread that is no longer the ping thread has been stopped.
            if (_pingThread != Thread.CurrentThread)
            {
                return;
            }

            if (Instance == null)
            {
                throw new NullReferenceException("Worker is not inited");
            }

            try
            {
                pingResult = JcLoginServiceManager.Ping();
            }
            catch (Exception ex)
            {
                Debug.LogError("Can't ping service " + ex.Message);
                pingResult = false;
            }

            IsConnected = pingResult;

            if (!pingResult)
            {
                // With forceStopPing set, Disconnect clears _pingThread because this thread is
                // still alive; the loop then ends because pingResult is false.
                Disconnect();
            }
        }
        while (pingResult);
    }

    private static void Disconnect(bool forceStopPing = true)
    {
        JcLoginServiceManager.Disconnect();

        if (OnDisconnect != null)
            OnDisconnect.Invoke();

        // Nulling the field is the only stop mechanism; the thread itself is not aborted and ends
        // at its next identity check.
        if (forceStopPing && _pingThread != null && _pingThread.IsAlive)
        {
            _pingThread = null;
        }
    }

    #endregion

    public static void LogOut()
    {
        if (_pingThread != null && _pingThread.IsAlive)
        {
            _pingThread = null;
        }

        JcLoginServiceManager.Disconnect();
        IsConnected = false;
        Instance._accessToken = null;
    }
}
