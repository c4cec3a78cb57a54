/*
 * Connection scene controller. Start makes sure a Career object exists, keeps it inactive,
 * initializes JcConnectionHelper, then activates Career, first showing a disconnect popup if an
 * earlier disconnect asked for one. Static helpers add or remove one disconnect listener, and a
 * disconnect shows a popup whose action reloads the ConnectToServer scene.
 */
using System.Collections;

using UnityEngine;

public class GSServerConnectionSceneManager : MonoBehaviour
{
	/// <summary>
	/// Guards the listener so repeated Start or StopTrackDisconnect calls add or remove it at most
	/// once.
	/// </summary>
	static bool _isTrackDisconnect = false;
	public string NextScene = "Start";
	static bool _isStartSceneLoaded = false;
	/// <summary>
	/// Set by ShowDisconectError before the reload; Start reads it once and clears it.
	/// </summary>
	static bool _showErrorDisconnectBeforeLoading = false;
	public static bool ShowErrorDisconnectBeforeLoading { get { return _showErrorDisconnectBeforeLoading; } }

	[SerializeField]
	private GameObject CareerPrefab;
	[SerializeField]
	private string ClientVersionExpiredMsg;

	GameObject _careerGameObject;

	public static bool IsStartSceneLoaded
	{
		get { return _isStartSceneLoaded; }
		private set { _isStartSceneLoaded = value; }
	}

	void Start()
	{
		if (!Career.instance)
		{
			_careerGameObject = Instantiate(CareerPrefab);
		}
		else
		{
			_careerGameObject = Career.instance.gameObject;
		}
		// Career stays inactive until ConnectToServerAndStart runs, which may wait for the popup
		// to close.
		_careerGameObject.SetActive(false);
		JcConnectionHelper.Init();
		if (_showErrorDisconnectBeforeLoading)
		{
			JcConnectionHelper.ShowDisconnectErrorPopup(() =>
			{
				StartCoroutine(ConnectToServerAndStart());
			});
			_showErrorDisconnectBeforeLoading = false;
		}
		else
		{
			StartCoroutine(ConnectToServerAndStart());
		}
	}

	IEnumerator ConnectToServerAndStart()
	{
		StopTrackDisconnect();
		_careerGameObject.SetActive(true);
		yield break;
	}

	static void ShowVersionExpiredMessageBoxCallback()
	{
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		string pName = activity.Call<string>("getPackageName");
		Application.OpenURL(string.Format("market://details?id={0}", pName));
	}

	static System.Action _disconnectError;

	public static void OnDisconnect()
	{
		if (_disconnectError == null)
		{
			// Built once and cached, so every popup gets the same delegate.
			_disconnectError = () =>
			{
				GSServerConnectionSceneManager.Recconect();
			};
		}
		JcConnectionHelper.ShowDisconnectErrorPopup(_disconnectError);
		Debug.LogError("Disconect from custom save service");
	}

	public static void StartTrackDisconnect()
	{
		if (_isTrackDisconnect)
			return;

		JcConnectionHelper.OnDisconnect.AddListener(OnDisconnect);
		_isTrackDisconnect = true;
	}

	public static void StopTrackDisconnect()
	{
		if (!_isTrackDisconnect)
			return;

		JcConnectionHelper.OnDisconnect.RemoveListener(OnDisconnect);
		_isTrackDisconnect = false;
	}

	public static void Recconect()
	{
		// Removing the listener first keeps a disconnect during the reload from opening another
		// popup.
		StopTrackDisconnect();
		ActionButton.LoadScene("ConnectToServer");
	}

	public static void ShowDisconectError()
	{
		_showErrorDisconnectBeforeLoading = true;
		Recconect();
	}
}
