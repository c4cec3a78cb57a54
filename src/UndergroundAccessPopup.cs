/*
 * Popup whose texts and buttons depend on the static accessType: a GoToChamp popup shows the race
 * and back buttons, and other kinds show only OK. It also shows championship prize images when the
 * championship has started. Otherwise, if the player is signed in, it shows a countdown to the
 * start. Character textures are loaded on each repaint and unloaded on disable.
 */
using System.Collections;
using UnityEngine;

public class UndergroundAccessPopup : IScreen
{
	public enum AccessType
	{
		None = 0,
		Underground = 1,
		MapScreen = 2,
		GoToChamp = 3,
	}
	[SerializeField]
	private UITexture personFettyTexure;

	[SerializeField]
	private UITexture personMontyTexure;

	[Space(5f)]
	[SerializeField]
	private GameObject mapText;

	[SerializeField]
	private GameObject undergroundText;

	[SerializeField]
	private GameObject goToChampText;

	[Header("Prize")]
	[SerializeField]
	private GameObject rootPrize;

	[SerializeField]
	private UIWebTexture url1;

	[SerializeField]
	private UIWebTexture url2;

	[SerializeField]
	private UIWebTexture url3;

	[Header("Timer")]
	[SerializeField]
	private GameObject rootChampNextTimer;

	[SerializeField]
	private TimerContainer champNextTimer;

	[Header("Buttons")]
	[SerializeField]
	private UIButton okBtn;

	[SerializeField]
	private UIButton raceBtn;

	[SerializeField]
	private UIButton backBtn;

	private bool _inited;

	public static AccessType accessType = AccessType.Underground;

	private void Start()
	{
		raceBtn.AddOnClick(new EventDelegate(onRaceClick));
		// Unity calls OnEnable before Start on first activation, so _inited makes OnEnable skip
		// that first call and Start does the first repaint.
		_inited = true;
		Repaint();
	}

	private void onRaceClick()
	{
		// Inside a tournament the popup just closes; otherwise the screen stack is unwound to the
		// garage and the map is opened.
		if (Tournament.current != null)
		{
			ScreenController.instance.PopScreen();
			return;
		}
		ScreenController.instance.PopScreenTo<GarageMenu>();
		ScreenController.instance.PushScreen<MapScreen>(true);
		CoroutineStarter.StartCoroutine(WaitAndRestoreMapPin());
	}

	private IEnumerator WaitAndRestoreMapPin()
	{
		// The 0.2 second wait gives the freshly pushed map screen time before its cached
		// tournament pin is restored.
		yield return new WaitForSeconds(0.2f);
		MapScreen.CachePin(MapPin.GameMode.Tournament);
		MapScreen map = ScreenController.instance.GetScreen<MapScreen>();
		map.RestoreCachedPin();
	}

	private void OnEnable()
	{
		if (_inited)
		{
			Repaint();
		}
	}

	private void Repaint()
	{
		Debug.Log("UndergroundAccessPopup.Repaint = " + accessType);
		personFettyTexure.mainTexture = ResourcesLoader.Load<Texture>("LoadingTextures/Char_Fetty_Wap");
		personMontyTexure.mainTexture = ResourcesLoader.Load<Texture>("LoadingTextures/Char_Monty");
		mapText.SetActive(accessType == AccessType.MapScreen);
		goToChampText.SetActive(accessType == AccessType.GoToChamp);
		undergroundText.SetActive(accessType == AccessType.Underground);
		bool started = Championship.Instance.Started;
		if ((bool)rootPrize)
		{
			rootPrize.SetActive(started);
		}
		rootChampNextTimer.SetActive(!started);
		if (started)
		{
			if (rootPrize != null)
			{
				Championship.ChampionshipInfo info = Championship.Instance.Info;
				// Missing championship info hides the prize root and logs an error instead of
				// loading URLs.
				if (info != null)
				{
					url1.Load(info.prizeUrl1);
					url2.Load(info.prizeUrl2);
					url3.Load(info.prizeUrl3);
				}
				else
				{
					rootPrize.SetActive(false);
					Debug.LogError("Championship info is null !!!");
				}
			}
		}
		else if (SocialHelper.instance.isSignIn)
		{
			rootChampNextTimer.SetActive(true);
			// StartsInSeconds is passed through a lambda, so it is read whenever the timer asks
			// rather than fixed now.
			champNextTimer.StartTimer(() => (int)Championship.Instance.StartsInSeconds);
		}
		else
		{
			rootChampNextTimer.SetActive(false);
		}
		okBtn.gameObject.SetActive(accessType != AccessType.GoToChamp);
		raceBtn.gameObject.SetActive(accessType == AccessType.GoToChamp);
		backBtn.gameObject.SetActive(accessType == AccessType.GoToChamp);
	}

	private void OnDisable()
	{
		UnloadTexture(personFettyTexure);
		UnloadTexture(personMontyTexure);
	}

	private void UnloadTexture(UITexture uitexture)
	{
		// The texture is detached from the widget before it is unloaded, so the UI holds no
		// reference to the freed asset.
		Texture mainTexture = uitexture.mainTexture;
		uitexture.mainTexture = null;
		ResourcesLoader.UnloadAsset(mainTexture);
	}
}
