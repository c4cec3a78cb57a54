using System.Collections;
using UnityEngine;

public class FettyAudioPlayerScreen : IScreen
{
	const string FILE_NAME = "encrypted_android.remy_boyz";
	const string ASSET_NAME = "REMY BOYZ";
	string url { get { return StreamingAssetsFolder.url + FILE_NAME; } }

	const string TIME_FORMAT = "{0:D2}:{1:D2}";

	[SerializeField] GameObject rootPlayer;
	[SerializeField] GameObject rootLoading;

	[SerializeField] UIButton playBtn;
	[SerializeField] UIButton pauseBtn;

	[SerializeField] AudioSource audioSource;
	[SerializeField] UILabel currentTimeTxt;
	[SerializeField] UILabel allTimeTxt;

	[SerializeField] UISlider slider;

	AssetBundle bundle;

	void Start()
	{
		playBtn.AddOnClick(new EventDelegate(OnPlayClick));
		pauseBtn.AddOnClick(new EventDelegate(OnPauseClick));

		slider.onDragFinished += onSliderDragFinished;
	}

	void onSliderDragFinished ()
	{
		// The slider value is a 0..1 fraction of the clip, so 0.25 of a 200 s clip seeks to 50 s.
		audioSource.time = slider.value * audioSource.clip.length;
	}

	bool isAudioClipLoaded = false;
	/// <summary>
	/// Holds the music setting from before activation so OnDeactivate can restore it.
	/// </summary>
	bool isMusicWasEnabled;
	float secondsPlayed = 0;

	public override void Activate()
	{
		isMusicWasEnabled = Settings.Instance.musicEnabled;
		Settings.Instance.musicEnabled = false;

		if (isAudioClipLoaded)
		{
			audioSource.time = secondsPlayed;
			audioSource.Play();
			ShowPauseButton();
		}
		else
		{
			StartCoroutine(LoadCoroutine());
		}
	}

	public override void OnDeactivate()
	{
		Settings.Instance.musicEnabled = isMusicWasEnabled;

		// The position is read before Stop so the next Activate resumes from it.
		secondsPlayed = audioSource.time;
		audioSource.Stop();
	}

	void OnDestroy()
	{
		// Unload(true) also unloads assets loaded from the bundle, so the source's clip reference
		// is cleared as well.
		if (bundle) bundle.Unload(true);
		if (audioSource) audioSource.clip = null;
	}

	void OnPauseClick()
	{
		ShowPlayButton();

		if (isAudioClipLoaded)
		{
			audioSource.Pause();
		}
		else
		{
			Debug.LogError("clip is not loaded!");
		}
	}

	void OnPlayClick()
	{
		ShowPauseButton();

		if (isAudioClipLoaded)
		{
			audioSource.UnPause();
		}
	}

	IEnumerator WaitLoadingAndPlayCoroutine()
	{
		WaitForSeconds waiter = new WaitForSeconds(0.5f);
		while (!isAudioClipLoaded)
		{
			yield return waiter;
		}
		audioSource.Play();
	}

	IEnumerator LoadCoroutine()
	{
		rootPlayer.SetActive(false);
		rootLoading.SetActive(true);

		isAudioClipLoaded = false;

		WWW www = new WWW(url);

		while (www.isDone == false)
		{
			Debug.Log(www.progress);
			yield return www;
		}

		// A failed download is logged and loading stops; the next activation tries again.
		if(string.IsNullOrEmpty(www.error) == false)
		{
			Debug.LogError("ERROR => " + www.error);
			www.Dispose();
			yield break;
		}

		byte[] encrypted = www.bytes;
		byte[] decrypted = Encryptor.DecryptBytes(encrypted);
		bundle = AssetBundle.LoadFromMemory(decrypted);

		decrypted = null;
		encrypted = null;

		AudioClip clip = bundle.LoadAsset<AudioClip>(ASSET_NAME);
		
		// Waits until the clip's audio data is loaded before assigning and playing it.
		while (clip.loadState != AudioDataLoadState.Loaded)
		{
			yield return null;
		}
		
		Debug.LogWarning("LOADED!!!!");
		audioSource.clip = clip;
		audioSource.Play();
		www.Dispose();

		isAudioClipLoaded = true;

		SetTime(currentTimeTxt, 0);
		SetTime(allTimeTxt, (int)audioSource.clip.length);

		rootPlayer.SetActive(true);
		rootLoading.SetActive(false);
		ShowPauseButton();
	}

	void LateUpdate()
	{
		if (isAudioClipLoaded)
		{
			SetTime(currentTimeTxt, (int)audioSource.time);
			slider.value = audioSource.time / audioSource.clip.length;
		}
	}

	void SetTime(UILabel timeTxt, int seconds)
	{
		// Shows minutes and seconds with two digits each, so 125 s shows 02:05.
		timeTxt.text = string.Format(TIME_FORMAT, seconds / 60, seconds % 60);
	}

	void ShowPauseButton()
	{
		ShowButton_impl(false);
	}

	void ShowPlayButton()
	{
		ShowButton_impl(true);
	}

	void ShowButton_impl(bool showPlayButton)
	{
		playBtn.gameObject.SetActive(showPlayButton);
		pauseBtn.gameObject.SetActive(!showPlayButton);
	}
}
