/*
 * Plays background music on a persistent singleton that is created on first access and not
 * recreated after it is destroyed. Enabled MusicControllers sit on a static stack ordered by
 * priority, and the top one's clips and fade settings drive playback. Two AudioSources, current
 * and next, cross-fade. CheckNext starts a different clip on next shortly before current ends,
 * then swaps both the sources and their fades. Update scales the volumes by the fades. The player
 * also fades car sounds through Race.Instance, and turns on its own AudioListener when no camera
 * listener is active.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
	private static MusicPlayer _instance;
	// static exit flag. Will be true once the player instance is destroyed
	private static bool _exiting = false;

	public List<AudioClip> musicClips;

	private static List<MusicController> stack = new List<MusicController>();

	public static MusicPlayer Instance
	{
		get
		{
			// After OnDestroy, Instance returns null, so Push and Pop calls during shutdown don't
			// build a new player.
			if (_exiting)
				return null;
			if (_instance)
				return _instance;
			InitInstance ();
			return _instance;                
		}
	}

	private static void InitInstance()
	{
		_instance = new GameObject ("MusicPlayer").AddComponent<MusicPlayer> ();
		DontDestroyOnLoad (_instance.gameObject);
		_instance.listener = _instance.gameObject.AddComponent<AudioListener> ();
		// The listener starts disabled; LateUpdate decides whether it is needed.
		_instance.listener.enabled = false;
		// Create reads volume, which still holds its field default at this point.
		_instance.current = _instance.Create ();
		_instance.next = _instance.Create ();
	}

	void Start()
	{
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
			_exiting = true;
		}
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	AudioSource Create()
	{
		var go = new GameObject ("track");
		go.transform.parent = transform;
		var src = go.AddComponent<AudioSource> ();
		src.loop = false;
		src.volume = this.volume;
		src.playOnAwake = false;
		src.spatialBlend = 0.0f;
		// The tracks keep playing while AudioListener.pause is set.
		src.ignoreListenerPause = true;

		return src;
	}

	public static void Push(MusicController ctrl)
	{
		var inst = Instance;
		if (!inst)
			return;
		inst._Push (ctrl);
	}

	void _Push(MusicController ctrl)
	{
		// A controller already on the stack is ignored, as is one that shares a non-negative id
		// with an entry. An id of -1 turns the id check off.
		var contain = stack.Contains (ctrl) ||
		              ((ctrl.id >= 0) && stack.FindIndex (c => c.id == ctrl.id) != -1);
		if (contain)
			return;
		var idx = stack.Count;
		// The controller is inserted above every entry of equal or lower priority. Into priorities
		// 50, 100, 200, a 100 goes in at index 2, giving 50, 100, 100, 200.
		while (idx > 0 && ctrl.priority < stack [idx - 1].priority)
			idx--;
		stack.Insert (idx, ctrl);
		// A new top starts at once. Otherwise, unless the current track is fading, the current top
		// is popped and the controller below it starts.
		if (idx == stack.Count - 1)
			_instance.DoStart (ctrl);
		else if (!currentTrackFading.IsActive)
			_Pop (stack [stack.Count - 1]);
	}

	public static void Pop(MusicController ctrl)
	{
		var inst = Instance;
		if (!inst)
			return;
		inst._Pop (ctrl);
	}

	MusicController StackLastOrDefault()
	{
		if (stack.Count > 0)
			return stack [stack.Count - 1];
		return null;
	}

	public void _Pop(MusicController ctrl)
	{
		// Removing the top starts the next controller down. Removing any other entry changes
		// nothing audible, and an empty stack leaves the current track as it is.
		if (StackLastOrDefault () == ctrl)
		{
			stack.Remove (ctrl);
			var nw = StackLastOrDefault ();
			if (nw != null)
				DoStart (nw);
		}
		else
			stack.Remove (ctrl);
	}

	private void DoStart(MusicController ctrl)
	{
		CurrentController = ctrl.name;
		// The list is copied, so later changes to the controller's clips do not affect playback.
		musicClips = new List<AudioClip>(ctrl.clips);
		fadeOut = ctrl.fadeOut;
		longCarFadeOut = ctrl.longCarFadeOut;
		carFadeIn = ctrl.carFadeIn;
		pitchFade = ctrl.pitchFade;
		volume = ctrl.volume;
		musicSwitchTime = ctrl.musicSwitchTime;
		loopSingle = ctrl.loopSingle;

		// An AudioSource on the controller's object supplies the settings for both tracks, but not
		// its clip.
		var src = ctrl.GetComponent<AudioSource>();
		if (src)
		{
			src.CopyTo(current, false);
			src.CopyTo(next, false);
		}

		// Auto-advance needs a second clip, or loopSingle to replay a single clip.
		hasNext = (musicClips.Count > 1) || loopSingle; 
		if (musicClips.Count == 0)
		{
			currentTrackFading.FadeOut (musicSwitchTime);
		}     
		else if (!current.isPlaying)
		{
			// When nothing is playing, a random clip starts at zero volume and fades in.
			currentClip = UnityEngine.Random.Range (0, musicClips.Count);
			current.clip = musicClips [currentClip];
			current.volume = 0.0f;
			current.Play ();
			currentTrackFading.FadeIn (musicSwitchTime, null, true);
		}
		else
		{
			// When a track is already playing, currentClip is set to -1. No index matches -1, so
			// the forced CheckNext keeps its random pick and cross-fades to it.
			currentClip = -1;
			CheckNext (true);
		}
	}

	public void FadeIn(bool fadeCarSounds)
	{
		currentTrackFading.FadeIn (fadeIn);
		if (fadeCarSounds)
		{
			carFading.FadeIn (carFadeIn);
			// FadeCarSounds exits at once if a car fade started by FadeOut is still running, and
			// Update carries on with that fade.
			StartCoroutine (FadeCarSounds ());
		}
	}

	public void FadeOut(bool fadeCarSounds)
	{
		currentTrackFading.FadeOut (fadeOut);
		nextTrackFading.FadeOut(fadeOut);
		if (fadeCarSounds)
		{
			carFading.FadeOut (longCarFadeOut);
			carFadingActive = true;
		}
	}

    public string CurrentController = string.Empty;

    void Update()
	{
		if (current != null && current.isPlaying)
		{
			CheckNext ();
			// While music is disabled both volumes are zero and the track fades are not advanced,
			// because their Update calls are skipped.
			current.volume = !Settings.Instance.MusicEnabled ? 0.0f : volume * currentTrackFading.Update (Time.unscaledDeltaTime);
			next.volume = !Settings.Instance.MusicEnabled ? 0.0f : volume * nextTrackFading.Update (Time.unscaledDeltaTime);
		}
		if (carFadingActive)
		{
			var t = Race.Instance;
			if (t && carFading.IsChanging)
			{
				// The car fade advances at one fifth of unscaled time and stops once Race.Instance
				// is gone or the fade has finished.
				var volume = carFading.Update (Time.unscaledDeltaTime / 5.0f);
				t.UpdateCarSounds (volume);
			}
			else
				carFadingActive = false;
		}
	}

	public float fadeOut = 0.05f;
	public float fadeIn = 0.05f;
	public float longCarFadeOut = 0.4f;
	public float carFadeIn = 0.05f;
	public float pitchFade = -48.0f;
	public float volume = 1.0f;
	public float musicSwitchTime = 1.0f;

	public int priority = 100;
	public int id = -1;

	/// <summary>
	/// Each fade belongs to the AudioSource of the same role and is swapped along with it in
	/// CheckNext.
	/// </summary>
	CarSound.Fading currentTrackFading = new CarSound.Fading (CarSound.Fading.State.Play, 1.0f);
	CarSound.Fading nextTrackFading = new CarSound.Fading(CarSound.Fading.State.Stopped, 0.0f);
	CarSound.Fading carFading = new CarSound.Fading (CarSound.Fading.State.Play, 1.0f);

	AudioListener listener;

	private void CheckNext(bool force = false)
	{
		// Triggers when forced, or when hasNext is set, the current fade is active and less than
		// musicSwitchTime remains. A 180 s clip with a 1 s switch time changes at 179 s.
		if (force || hasNext && currentTrackFading.IsActive && current.time > musicClips [currentClip].length - musicSwitchTime)
		{
			var idx = UnityEngine.Random.Range (0, musicClips.Count);
			// A repeat of the current clip steps to the next index. With a single clip and
			// loopSingle this gives index 0 again, so that clip replays.
			if (idx == currentClip)
				idx = (currentClip + 1) % (musicClips.Count);
			next.clip = musicClips [idx];
			next.volume = 0.0f;
			next.Play ();
			currentClip = idx;
			// Fades out the old track and fades in the new one. The swaps then make current and
			// its fade refer to the new track.
			currentTrackFading.FadeOut (musicSwitchTime);
			nextTrackFading.FadeIn(musicSwitchTime);
			this.Swap (ref currentTrackFading, ref nextTrackFading);
			this.Swap (ref current, ref next);
		}
	}

	public bool loopSingle;
	AudioSource current;
	AudioSource next;
	int currentClip;
	bool hasNext;

	bool carFadingActive = false;

	private Camera lastMain;

	void LateUpdate()
	{
        // Split-screen audio has its own listener. lastMain is cleared so the camera check runs
        // again when split-screen ends.
        if (SplitScreenAudioListener.Instance && SplitScreenAudioListener.Instance.enabled)
        {
            listener.enabled = false;
            lastMain = null;
            return;
        }
		
		var main = Camera.main != null ? Camera.main : Camera.current;
		// The check runs again only when the main camera changes, with Camera.current used when
		// there is no main camera. This listener is enabled only if that camera has no enabled
		// AudioListener.
		if (lastMain != main)
		{
			lastMain = main;
			var mainListener = (main != null) ? main.GetComponent<AudioListener>() : null;
			if (mainListener && mainListener.enabled)
			{
				listener.enabled = false;
			}
			else
			{
				listener.enabled = true;
			}
		}
		return;
	}

	private IEnumerator FadeCarSounds()
	{
		if (carFadingActive)
			yield break;

		var player = Race.Instance;
		carFadingActive = true;
		// Steps the car fade once per fixed update until the fade finishes or Race.Instance is
		// gone.
		while (player && carFading.IsChanging)
		{
			yield return new WaitForFixedUpdate ();
			var volume = carFading.Update (Time.fixedDeltaTime);
			player.UpdateCarSounds (volume);
		}
		carFadingActive = false;
	}
}
