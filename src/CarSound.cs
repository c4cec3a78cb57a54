/*
 * Drives a car's audio from its simulation state. Start builds one AudioSource per effect under
 * soundSource and copies levels from template AudioSources on the settings transforms. Engine
 * layers are registered separately through Add. FixedUpdate then updates the starter, tyre,
 * engine, turbo and nitro sounds on every second physics step. A source's final volume is its own
 * level times masterVolume, its masterFactor and a global factor that Update builds from the jump
 * coroutine's FactorWrap entries, and UpdateVolume pushes that product to every registered source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarSound : MonoBehaviour
{
	/// <summary>
	/// Serializable so clip lists can be edited in the inspector. Pitch is stored in semitones and
	/// volume in decibels, and both are converted to linear values only when read.
	/// </summary>
	[System.Serializable]
	public class AudioClipExt
	{
		public AudioClip clip;
		public bool overrideValues;

		/// <summary>
		/// Semitones: ±48 spans four octaves either way, and 12 converts to 1.05946^12 ≈ 2.0.
		/// </summary>
		[Range(-48f, 48f)]
		[SerializeField]
		private float pitch;

		/// <summary>
		/// Decibels, where 0 is unity gain; -20 dB converts to 10^(-1) = 0.1.
		/// </summary>
		[SerializeField]
		[Range(-100f, 0f)]
		private float volume;

		[HideInInspector]
		public CarEngineSound _source;

		/// <summary>
		/// Offsets added by the Pitch and Volume getters. Only Apply stores them, and only on its
		/// forced or override path, so otherwise the values from an earlier Apply remain.
		/// </summary>
		private float wwisePitchAdd;
		private float wwiseVolumeAdd;

		public AudioClipExt(AudioClip clip) { this.clip = clip; }
		public AudioClipExt(AudioClip clip, CarEngineSound source) { _source = source; this.clip = clip; }

		public float VolumeSrc { get { return volume; } }
		public float PitchSrc { get { return pitch; } }

		/// <summary>
		/// When linked to a CarEngineSound, replaces the serialized values with that component's
		/// current pitch and volume; BlendSounds calls this before every engine blend.
		/// </summary>
		public void Update()
		{
			if (_source)
			{
				pitch = _source.pitch;
				volume = _source.volume;
			}
		}

		public void SetupExternal(float pitch, float volume)
		{
			this.pitch = pitch;
			this.volume = volume;
		}

		/// <summary>
		/// With forceApply or overrideValues, the clip's own converted levels plus offsets are
		/// used; otherwise the source gets the defaults AudioSourceExt captured from its template.
		/// Master scaling is applied afterwards by the caller.
		/// </summary>
		public void Apply(AudioSource source, float defaultVolume, float defaultPitch, bool forceApply = false, float wwisePitchAdd = 0, float wwiseVolumeAdd = 0)
		{
			source.clip = clip;
			if (forceApply || overrideValues)
			{
				this.wwisePitchAdd = wwisePitchAdd;
				this.wwiseVolumeAdd = wwiseVolumeAdd;
				source.pitch = Pitch;
				source.volume = Volume;
			}
			else
			{
				source.pitch = defaultPitch;
				source.volume = defaultVolume;
			}
		}

		/// <summary>
		/// The delta is in semitones and is added before conversion; the stored offsets play no
		/// part here.
		/// </summary>
		public float PitchWithDelta(float delta)
		{
			return PitchConvert(pitch + delta);
		}

		public float VolumeWithDelta(float delta)
		{
			// Clamping to -96.3..0 dB keeps the gain between about 0.0000153 and 1. For example,
			// -6 dB with a delta of -3 gives -9 dB ≈ 0.355.
			return VolumeConvert(Mathf.Clamp(volume + delta, -96.3f, 0f));
		}

		public float Pitch { get { return PitchConvert(pitch + wwisePitchAdd); } }
		public float Volume { get { return VolumeConvert(volume + wwiseVolumeAdd); } }

		/// <summary>
		/// 1.05946 approximates the twelfth root of two, the equal-tempered semitone ratio.
		/// </summary>
		public static float PitchConvert(float semitones) { return Mathf.Pow(1.05946f, semitones); }
		/// <summary>
		/// Amplitude decibels to a linear gain: 10^(dB/20).
		/// </summary>
		public static float VolumeConvert(float volumeInDb) { return Mathf.Pow(10f, volumeInDb / 20f); }
	}

	/// <summary>
	/// Pairs one AudioSource with its candidate clips. It remembers the level before master scaling
	/// so master changes can be reapplied without compounding.
	/// </summary>
	private class AudioSourceExt
	{
		public AudioSource source;
		public List<AudioClipExt> clips;
		/// <summary>
		/// Overwritten in the constructor with the source's values, which by then hold the copied
		/// template settings.
		/// </summary>
		public float defaultVolume = 1f;
		public float defaultPitch = 1f;

		/// <summary>
		/// Pre-master level that UpdateMasterVolume multiplies from, so repeated master updates
		/// never stack.
		/// </summary>
		private float currentVolume;
		private float currentPitch;

		/// <summary>
		/// Extra per-source multiplier, set by the tyre skid, turbo boost, nitro and jump code.
		/// </summary>
		public float masterFactor = 1;

		public AudioSourceExt(AudioSource src, List<AudioClipExt> lst)
		{
			source = src;
			clips = lst;
			currentVolume = defaultVolume = src.volume;
			currentPitch = defaultPitch = src.pitch;
		}

		public bool isPlaying { get { return source.isPlaying; } }

		/// <summary>
		/// Does nothing when there are no clips. The index comes from AudioTools.randomer, the
		/// clip's levels are applied and recorded as current, and then master volume, masterFactor
		/// and a 0/1 sound-enabled gate scale the result. A delay under Mathf.Epsilon plays at
		/// once.
		/// </summary>
		public void PlayRandom(float masterVolume, float masterPitch, float delay = 0f, bool force = false, float wwisePitchAdd = 0f, float wwiseVolumeAdd = 0f)
		{
			if (clips == null || clips.Count == 0)
				return;

			AudioClipExt clip = clips[AudioTools.randomer.GetNextIdx(clips)];
			clip.Apply(source, defaultVolume, defaultPitch, force, wwisePitchAdd, wwiseVolumeAdd);
			currentVolume = source.volume;
			currentPitch = source.pitch;
			source.volume *= masterVolume * masterFactor * (Settings.Instance.soundEnabled ? 1f : 0f);
			source.pitch *= masterPitch;
			if (delay > Mathf.Epsilon)
			{
				source.PlayDelayed(delay);
			}
			else
			{
				source.Play();
			}
		}

		public void Update(float masterVolume, float masterPitch, float volume, float pitch)
		{
			currentVolume = volume;
			currentPitch = pitch;
			// The soundEnabled gate zeroes the volume outright when sound is switched off.
			source.volume = volume * masterVolume * masterFactor * (Settings.Instance.soundEnabled ? 1f : 0f);

			source.pitch = pitch * masterPitch;
			// Engine layers start muted in Add; this unmutes them once their computed volume rises
			// above epsilon.
			source.mute = source.volume < Mathf.Epsilon;
		}

		/// <summary>
		/// Reapplies master values to the stored level. For example, current 0.5 × master 0.8 ×
		/// factor 0.5 gives 0.2.
		/// </summary>
		public void UpdateMasterVolume(float masterVolume, float masterPitch)
		{
			source.volume = currentVolume * masterVolume * masterFactor * (Settings.Instance.soundEnabled ? 1f : 0f);
			source.pitch = currentPitch * masterPitch;
		}

		public void Stop() { source.Stop(); }
	}

	/// <summary>
	/// Linear 0..1 envelope driven by Update through FadeIn, Play, FadeOut and Stopped.
	/// </summary>
	public class Fading
	{
		public enum State
		{
			FadeIn = 0,
			Play = 1,
			FadeOut = 2,
			Stopped = 3
		}
		private float _fadeVolume = 0f;
		private State state = State.Stopped;
		/// <summary>
		/// Envelope units per second, set to 1/duration; a 0.2 s fade gives 5 per second.
		/// </summary>
		private float fadeSpeed = 1f;

		public Fading(State state = State.Stopped, float fadeVolume = 0f)
		{
			this.state = state;
			this._fadeVolume = fadeVolume;
		}

		public bool IsActive { get { return state == State.FadeIn || state == State.Play; } }
		public bool IsChanging { get { return state == State.FadeIn || state == State.FadeOut; } }
		/// <summary>
		/// A non-positive duration stops immediately and stops the optional source. A positive
		/// duration ramps down from the current value, not from 1.
		/// </summary>
		public void FadeOut(float duration, AudioSource source = null)
		{
			if (duration > 0f)
			{
				fadeSpeed = 1f / duration;
				state = State.FadeOut;
			}
			else
			{
				state = State.Stopped;
				_fadeVolume = 0f;
				if ((bool)source)
					source.Stop();
			}
		}
		/// <summary>
		/// Without resetVolume the fade resumes from the current value, so an interrupted fade-out
		/// turns smoothly upward. A non-positive duration jumps straight to full volume.
		/// </summary>
		public void FadeIn(float duration, AudioSource source = null, bool resetVolume = false)
		{
			if (duration > 0f)
			{
				fadeSpeed = 1f / duration;
				state = State.FadeIn;
				if (resetVolume)
					_fadeVolume = 0f;
			}
			else
			{
				state = State.Play;
				_fadeVolume = 1f;
			}
		}

		public float Volume { get { return _fadeVolume; } }

		/// <summary>
		/// Steps the envelope by deltaTime·fadeSpeed and returns it. A fade-out ends below
		/// Mathf.Epsilon, clamping to 0 and stopping the given source; a fade-in clamps at 1 and
		/// switches to Play.
		/// </summary>
		public float Update(float deltaTime, AudioSource source = null)
		{
			switch (state)
			{
				case State.Play:
					break;
				case State.FadeOut:
					_fadeVolume -= deltaTime * fadeSpeed;
					if (_fadeVolume < Mathf.Epsilon)
					{
						_fadeVolume = 0f;
						if (source != null)
							source.Stop();
						state = State.Stopped;
					}
					break;
				case State.FadeIn:
					_fadeVolume += deltaTime * fadeSpeed;
					if (_fadeVolume >= 1f)
					{
						_fadeVolume = 1f;
						state = State.Play;
					}
					break;
				case State.Stopped:
				default:
					break;
			}
			return _fadeVolume;
		}
	}

	/// <summary>
	/// Named handles to the effect sources. The sounds list holds every source CreateSound made, so
	/// master updates and OnDestroy reach them all, and passSounds is the pool that StartPass uses.
	/// </summary>
	private class Sounds
	{
		public AudioSourceExt StarterSound;
		public AudioSourceExt GearSound;
		public AudioSourceExt GearSoundFX;
		public AudioSourceExt TurboSound;
		public AudioSourceExt TurboBlowSound;
		public AudioSourceExt TyreSound;
		public AudioSourceExt SteeringSound;
		public AudioSourceExt NitroStartSound;
		public AudioSourceExt NitroSound;
		public AudioSourceExt NitroStopSound;
		public AudioSourceExt JumpSounds;
		public AudioSourceExt LandingSounds;
		public AudioSourceExt CollisionSounds;
		public AudioSourceExt nearMissSound;

		public List<AudioSourceExt> sounds = new List<AudioSourceExt>();
		public List<AudioSourceExt> passSounds = new List<AudioSourceExt>();
	}

	/// <summary>
	/// Reference wrapper: the jump coroutine changes its factor in place while Update reads it
	/// through _masterExtFactors.
	/// </summary>
	public class FactorWrap
	{
		public float factor = 1f;
	}

	[SerializeField]
	public AudioClipExt starterSound;
	[SerializeField]
	public AudioClipExt tyreSound;
	[SerializeField]
	public List<AudioClipExt> gearSounds;
	[SerializeField]
	public List<AudioClipExt> gearFxSounds;
	[SerializeField]
	public AudioClipExt turboSound;
	[SerializeField]
	public List<AudioClipExt> turboBlowSounds;
	[SerializeField]
	public List<AudioClipExt> nitroSounds;
	[SerializeField]
	public List<AudioClipExt> nitroStartSounds;
	[SerializeField]
	public List<AudioClipExt> nitroStopSounds;
	[SerializeField]
	public AdditionalSounds additionalSounds;
	/// <summary>
	/// Passed as force to the tyre PlayRandom, so the tyre clip's own levels apply even without
	/// overrideValues.
	/// </summary>
	public bool isForceTyre;

	private Sounds _sources = new Sounds();

	private float _masterVolume = 1f;
	/// <summary>
	/// Product of every FactorWrap factor, recomputed each Update; it is 1 when the list is empty.
	/// </summary>
	private float _masterExtFactor = 1f;
	private float _masterPitch = 1f;

	public bool fadeIn;
	private List<FactorWrap> _masterExtFactors = new List<FactorWrap>();
	public float fadeStep = 0.5f;

	/// <summary>
	/// Volume multiplier that InitMasterParams applies to non-player cars.
	/// </summary>
	[SerializeField]
	private float _opponentVolumeKoef = 0.45f;
	public Transform starterSettings;
	public Transform engineSettings;
	public Transform gearSettings;
	public Transform gearFxSettings;
	public Transform turboSettings;
	public Transform turboBlowSettings;
	public Transform nitroSettings;
	public Transform tyreSettings;
	public Transform steeringSettings;
	[SerializeField]
	public float masterAtJump = 0.5f;
	private bool _init = false;
	/// <summary>
	/// Blow-off ratio from the previous update, used so the blow-off sound starts only on a rising
	/// ratio.
	/// </summary>
	private float _blowOffPrev = 0f;

	private float _nitroElapsed = 0.0f;
	private AnimationCurve _nitroPitchCurve;

	private float nitroFadeIn;
	private float nitroFadeOut;
	private Fading nitroFading = new Fading(Fading.State.Stopped);
	/// <summary>
	/// Fraction of master volume the car ducks to while nitro runs; 0.8 takes a master of 1.0 down
	/// to 0.8.
	/// </summary>
	private float nitroDomination = 0.8f;
	private NitroActivation nitroActivation;

	private TyreSounds tyreSoundsSet;

	/// <summary>
	/// Both curves are read at the seconds elapsed since the shift timer reset. Their outputs are
	/// semitone and decibel deltas for the engine layers.
	/// </summary>
	public AnimationCurve pitchAfterGear;
	public AnimationCurve volumeAfterGear;
	public float shiftTimeFactor = 0.8f;

	private CarX.Car _car;
	private CarDragRace _carDR;
	private CarRpmInterpolator _carRpm;
	private List<AudioSourceExt> engineSounds = new List<AudioSourceExt>();
	public bool debugEngineSound;

	private Animation _soundAnim;
	private CarX.IWheel _wheel1;
	private CarX.IWheel _wheel2;


	private float engineVolume = 1f;
	private Fading engineFading = new Fading(Fading.State.Stopped);

	[Range(0f, 10000f)]
	public float debugEngineRpm;

	/// <summary>
	/// Toggles between 0 and 1 so FixedUpdate does its work only on every second step.
	/// </summary>
	private int updateFrame = 1;
	/// <summary>
	/// -1 means no track has been seen yet, so the first update never triggers the steering sound.
	/// </summary>
	private int prevTrack = -1;
	private string clipName;

	private bool inJump;

	/// <summary>
	/// Setting the master volume pushes it to all sources immediately.
	/// </summary>
	public float masterVolume { get { return _masterVolume; } set { _masterVolume = value; UpdateVolume(); } }
	public float masterVolumeExt { get { return _masterVolume * _masterExtFactor; } }
	/// <summary>
	/// The setter takes semitones and stores a ratio, so InitMasterParams' value of 0 becomes 1.0.
	/// </summary>
	public float masterPitch { get { return _masterPitch; } set { _masterPitch = AudioClipExt.PitchConvert(value); UpdateVolume(); } }
	public GameObject soundSource { get; set; }
	public Fading EngineFading { get { return engineFading; } }

	/// <summary>
	/// Creates the layer on the owner's GameObject from the engine template chosen by
	/// SoundsSettingsHolder. It starts playing silently, and later AudioSourceExt.Update calls
	/// unmute it when the volume rises. CreateSound also registers it in _sources.sounds.
	/// </summary>
	public void Add(CarEngineSound owner, AudioClipExt clip)
	{
		var source = CreateSound(owner.name, clip, true, SoundsSettingsHolder.updateEngine(engineSettings), owner.gameObject);
		source.source.volume = 0f;
		source.source.mute = true;
		source.source.Play();
		engineSounds.Add(source);
	}

	/// <summary>
	/// Passing true before Start runs makes Start return early without building any sources.
	/// Together with enabled, the flag gates FixedUpdate.
	/// </summary>
	public void PlaySound(bool play)
	{
		_init = play;
		this.enabled = play;
	}

	/// <summary>
	/// Must run before any source is created, because CreateAudioSource parents to soundSource. In
	/// split screen a child object receives a copy of the car's animation clip and the car's own
	/// Animation is disabled; otherwise sounds attach to the car itself.
	/// </summary>
	public void Awake()
	{
		var carDR = gameObject.GetComponent<CarDragRace>();
		carDR.csound = this;
		_carDR = carDR;
		_car = carDR.GetComponent<CarX.Car>();
		_soundAnim = _car.GetComponent<Animation>();

		if (Settings.SplitScreen)
		{
			soundSource = new GameObject("DetachedCarSound_" + name);
			soundSource.transform.parent = transform;
			soundSource.transform.localPosition = Vector3.zero;

			var anim = soundSource.AddComponent<Animation>();
			anim.AddClip(_soundAnim.clip, _soundAnim.clip.name);
			anim.clip = _soundAnim.clip;
			anim.clip = _car.GetComponent<Animation>().clip;
			anim.playAutomatically = true;
			_soundAnim.enabled = false;

			_soundAnim = anim;
		}
		else
		{
			soundSource = gameObject;
		}
	}

	/// <summary>
	/// Runs in this order: master levels, rpm source, gear-change subscription, rear wheels, then
	/// all effect sources. Tyre and nitro data come only from components whose forPlayer matches
	/// this car.
	/// </summary>
	public void Start()
	{
		if (_init)
			return;

		// FixedUpdate later samples this clip by the name captured here.
		if (_soundAnim)
		{
			clipName = _soundAnim.clip.name;
			_soundAnim.Play();
		}

		InitMasterParams();
		_carRpm = _carDR.rpmInterpolator;
		_car.onGearChange += OnGearChange;
		_wheel1 = _car.GetWheel(CarX.WheelIndex.BackLeft);
		_wheel2 = _car.GetWheel(CarX.WheelIndex.BackRight);

		_sources.StarterSound = CreateSound("StarterSound", starterSound, false, starterSettings);
		_sources.GearSound = CreateSound("GearSound", gearSounds, false, gearSettings);
		_sources.GearSoundFX = CreateSound("GearSoundFX", gearFxSounds, false, gearFxSettings, null, true);
		_sources.TurboSound = CreateSound("TurboSound", turboSound, true, turboSettings);
		_sources.TurboBlowSound = CreateSound("TurboBlowSound", turboBlowSounds, false, turboBlowSettings);

		List<AudioClipExt> steeringClips = new List<AudioClipExt>();
		// When several TyreSounds components match, the last match wins, unlike the nitro loop,
		// which stops at the first.
		if (tyreSettings) 
		{
			var twr = tyreSettings.GetComponents<TyreSounds>();	
			for (int i = 0; i < twr.Length; ++i)
			{
				var tyreSounds = twr [i];
				if (tyreSounds.forPlayer != _carDR.isPlayerCar)
					continue;
				
				tyreSoundsSet = tyreSounds;
				steeringClips = new List<AudioClipExt> (tyreSounds.steering);
			}
		}

		_sources.TyreSound = CreateSound("TyreSound", tyreSound, true, tyreSettings);
		_sources.SteeringSound = CreateSound("TyreSound", steeringClips, false, steeringSettings);

		if (nitroSettings) {
			var twr = nitroSettings.GetComponents<NitroSounds>();	
			for (int i = 0; i < twr.Length; ++i) {
				var sounds = twr [i];
                
				if (sounds.forPlayer != _carDR.isPlayerCar)
					continue;
                
				// Replaces the inspector lists with new lists copied from the matching NitroSounds
				// component.
				nitroStartSounds = new List<AudioClipExt>(sounds.start);
				nitroSounds = new List<AudioClipExt>(sounds.works);
				nitroStopSounds = new List<AudioClipExt>(sounds.stop);
				nitroFadeIn = sounds.fadeIn;
				nitroFadeOut = sounds.fadeOut;
				nitroDomination = sounds.nitroDomination;
				// Without usePitch the curve stays null and the nitro loop keeps its clip pitch.
				if (sounds.usePitch)
					_nitroPitchCurve = sounds.pitch;
				break;
			}
		}

		_sources.NitroStartSound = CreateSound("NitroStartSound", nitroStartSounds, false, nitroSettings);
		_sources.NitroSound = CreateSound("NitroSound", nitroSounds, true, nitroSettings);
		_sources.NitroStopSound = CreateSound("NitroStopSound", nitroStopSounds, false, nitroSettings);

		// engineVolume scales the engine fade envelope in UpdateEngineSound.
		if (engineSettings)
		{
			var src = engineSettings.GetComponent<AudioSource>();
			engineVolume = src.volume;
		}

		// The envelope climbs at 5 per second, reaching full volume after 0.2 s of engine updates.
		engineFading.FadeIn(0.2f);

		// Only player cars load and instantiate AdditionalSounds from resources. Without it, the
		// jump, landing, collision, near-miss and pass sources are never created.
		if (!additionalSounds && _carDR.isPlayerCar)
		{
			var aUD = ResourcesLoader.Load("Sounds/AdditionalSounds");
			if (aUD)
			{
				additionalSounds = (Object.Instantiate(aUD, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<AdditionalSounds>();
			}
		}

		if (additionalSounds)
		{
			var source = additionalSounds.GetComponent<AudioSource>();
			var settings = !source ? null : source.transform;
			// Pass sources start without a clip, with the warning suppressed; StartPass supplies
			// the clips later.
			for (int i = 0; i < additionalSounds.passSoundsCount; i++)
				_sources.passSounds.Add(CreateSound("PassSound_" + i, (AudioClipExt)null, false, settings, null, true));

			_sources.nearMissSound = CreateSound("NearMissSound", additionalSounds.nearMiss, false, settings);
			_sources.JumpSounds = CreateSound("JumpSound", additionalSounds.jumpSounds, false, settings);
			_sources.CollisionSounds = CreateSound("CollisionSound", additionalSounds.collisionSounds, false, settings);
			_sources.LandingSounds = CreateSound("LandingSound", additionalSounds.landingSounds, false, settings);
			masterAtJump = additionalSounds.soundFactorAtJump;
		}

		_init = true;
	}

	private IEnumerator delayedDebug()
	{
		yield return new WaitForSeconds(3);
		debugEngineSound = true;
	}


	/// <summary>
	/// Zero semitones gives a pitch ratio of 1. An opponent with level volume 0.8 gets 0.45 × 0.8 =
	/// 0.36.
	/// </summary>
	private void InitMasterParams()
	{
		masterPitch = 0f;
		masterVolume = (_carDR.isPlayerCar ? 1f : _opponentVolumeKoef) * (!Settings.Instance.levelData ? 1f : Settings.Instance.levelData.carsMasterVolume);
	}

	/// <summary>
	/// Wraps a single clip in a one-element list so the list overload does all the work.
	/// </summary>
	private AudioSourceExt CreateSound(string name, AudioClipExt clip, bool loop, Transform settings, GameObject receiver = null, bool warningSupressed = false)
	{
		var c = name;
		List<AudioClipExt> temp = new List<AudioClipExt>();
		temp.Add(clip);
		return CreateSound(c, temp, loop, settings, receiver, warningSupressed);
	}
		
	/// <summary>
	/// Uses the first clip, copies the template AudioSource when settings has one, and sets clip
	/// and loop again after the copy so these values win. Defaults are captured before any clip
	/// override is applied, so they hold the template levels.
	/// </summary>
	private AudioSourceExt CreateSound(string name, List<AudioClipExt> clips, bool loop, Transform settings, GameObject receiver = null, bool warningSupressed = false)
	{
		var clip = (clips == null || clips.Count <= 0) ? null : clips[0];
		var c = clip == null ? null : clip.clip;
		var source = CreateAudioSource(c, name, loop, 1, receiver);
		if (settings)
		{
			AudioSource og = settings.GetComponent<AudioSource>();
			if (og)
				AudioTools.CopyTo(og, source, true);
		}

		source.clip = c;
		source.loop = loop;

		AudioSourceExt newSource = new AudioSourceExt(source, clips);
		_sources.sounds.Add(newSource);
		if (clip != null && clip.overrideValues)
		{
			source.volume = clip.Volume;
			source.pitch = clip.Pitch;
		}
		return newSource;
	}

	/// <summary>
	/// Pushes the master to every registered source, or 0 when sound is off. It works from each
	/// source's stored level, so calling it every frame does not compound.
	/// </summary>
	private void UpdateVolume()
	{
		for (int i = _sources.sounds.Count, j = 0; j < i; ++j)
		{
			var sound = _sources.sounds[j];
			sound.UpdateMasterVolume(!Settings.Instance.soundEnabled ? 0f : masterVolumeExt, masterPitch);
		}
	}

	/// <summary>
	/// Runs once per player jump, guarded by inJump. Over 0.1 s the global factor falls toward
	/// masterAtJump while the jump loop's factor rises to its inverse; with 0.5, global is 0.5 and
	/// the jump factor is 2, so the loop stays at full level. After landing it plays the landing
	/// sound and reverses the fade.
	/// </summary>
	private IEnumerator ProcessJump()
	{
		inJump = true;
		FactorWrap factor = new FactorWrap();
		Fading fading = new Fading();
		float duration = 0;
		_sources.JumpSounds.PlayRandom(masterVolumeExt, masterPitch);
		_sources.JumpSounds.source.loop = true;

		_masterExtFactors.Add(factor);

		// The 0.1 floor caps the compensation at 10×.
		var jumpSoundFactor = 1f / Mathf.Max(0.1f, masterAtJump);

		fading.FadeIn(0.1f);
		while (fading.IsChanging)
		{
			float fadeValue = fading.Update(Time.deltaTime);
			factor.factor = Mathf.Lerp(1f, masterAtJump, fadeValue);
			_sources.JumpSounds.masterFactor = Mathf.Lerp(0f, jumpSoundFactor, fadeValue);
			duration += Time.deltaTime;
			yield return null;
		}

		while (_carDR.InJump)
		{
			duration += Time.deltaTime;
			yield return null;
		}

		fading.FadeOut(0.1f);

		// Jumps shorter than 0.3 s scale down the jump loop during the fade-out; 0.15 s gives 0.5.
		var jumpCoeff = Mathf.Clamp01(duration / 0.3f);
		_sources.LandingSounds.PlayRandom(masterVolumeExt, masterPitch);
		HapticIntegration.SetEvent(HapticIntegration.GameEvent.Landing, true);
		while (fading.IsChanging)
		{
			duration += Time.deltaTime;
			float fadeValue = fading.Update(Time.deltaTime);
			factor.factor = Mathf.Lerp(1f, masterAtJump, fadeValue);
			// As the fade-out raises the global factor back to 1, this inverse keeps the landing
			// sound at unreduced level.
			_sources.LandingSounds.masterFactor = 1f / factor.factor;

			_sources.JumpSounds.masterFactor = jumpCoeff * Mathf.Lerp(0f, jumpSoundFactor, fadeValue);
			yield return null;
		}
		_sources.JumpSounds.Stop();

		// Removing the wrapper returns the global factor to 1 on the next Update.
		_masterExtFactors.Remove(factor);
		inJump = false;
	}

	/// <summary>
	/// For engine layers, the destroyed GameObject is the owner's, since Add created them on it.
	/// remove is false because changing a list inside foreach throws, so the list is cleared
	/// afterwards.
	/// </summary>
	private void OnDestroy()
	{
		foreach (var sound in _sources.sounds)
		{
			DestroyAudioSource(sound, false);
		}
		_sources.sounds.Clear();
	}
	
	/// <summary>
	/// Logs a warning when the clip is null unless warningSupressed is set. The source gets 3D
	/// rolloff from 10 to 50 units, does not play on awake and sits at soundSource's local origin.
	/// </summary>
	private AudioSource CreateAudioSource(AudioClip clip, string objName, bool loop, float volume, GameObject receiver, bool warningSupressed = false)
	{
		if (clip == null && !warningSupressed)
			Debug.LogWarning("Not found audio clip for object '" + objName + "' in car " + _car.name);
		
		var go = receiver != null ? receiver : new GameObject();
		AudioSource source = go.AddComponent<AudioSource>();

		source.minDistance = 10;
		source.maxDistance = 50;
		source.clip = clip;
		source.loop = loop;
		source.name = objName;
		source.volume = volume;
		source.pitch = 1;
		source.playOnAwake = false;
		source.transform.parent = soundSource.transform;
		source.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
		source.transform.localPosition = Vector3.zero;
		source.transform.localRotation = Quaternion.identity;

		return source;
	}

	private void DestroyAudioSource(AudioSourceExt sound, bool remove)
	{
		if (sound != null)
		{
			if (sound.source)
			{
				GameObject.Destroy(sound.source.gameObject);
			}
			if(remove)
				_sources.sounds.Remove(sound);
		}
	}

	private static void DestroyAudioSource(Component source) 
	{ 
	    if (source != null) 
	    { 
	        GameObject.Destroy(source.gameObject); 
	    }
	}

	public void UpdateStarterSound()
	{
		// Starts the starter only if it is not already playing; it is never stopped here when the
		// starter value drops.
		if (_car.starter > 0f)
		{
			if (_sources.StarterSound != null && !_sources.StarterSound.isPlaying)
			{
				_sources.StarterSound.PlayRandom(masterVolumeExt, masterPitch);
			}
		}
	}

	/// <summary>
	/// Subscribed in Start; the haptic effect fires only for the player car and only for gear
	/// indices above 0.
	/// </summary>
	private void OnGearChange(int i)
	{
		if (!SoundsSettingsHolder.GearSound())
			return;
		
		PlayGearSound();
		if (_carDR && _carDR.isPlayerCar && i > 0)
			HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.GearSwitch);
	}

	public void PlayCollisionSound()
	{
		if(_sources.CollisionSounds != null)
			_sources.CollisionSounds.PlayRandom(masterVolumeExt, masterPitch);
	}

	/// <summary>
	/// The gear clunk plays only for the player car; blow-off plays on any turbo car when it is not
	/// already playing.
	/// </summary>
	public void PlayGearSound()
	{
		if (_carDR.isPlayerCar)
		{
			_sources.GearSound.PlayRandom(masterVolumeExt, masterPitch);
		}
		if (_car.engineTurboCharged)
		{
			var source = _sources.TurboBlowSound;
			if (source != null && !source.isPlaying)
			{
				source.PlayRandom(masterVolumeExt, masterPitch);
			}
		}
	}

	public void PlayGearFxSound()
	{
		if (enabled)
		{
			if (_carDR.isPlayerCar)
			{
				_sources.GearSoundFX.PlayRandom(masterVolumeExt, masterPitch);
			}
		}
	}

	/// <summary>
	/// Work happens on every second physics step, so deltaTime is doubled; a fixedDeltaTime of 0.02
	/// means updates every 0.04 s.
	/// </summary>
	public void FixedUpdate ()
	{
		if (!_init || !enabled || _sources.sounds.Count == 0)
			return;

		// Starting from 1, the first call yields 0 and does the work.
		updateFrame = ++updateFrame % 2;

		if (updateFrame % 2 == 1)
			return;

		var deltaTime = Time.fixedDeltaTime * 2;

		if (fadeIn)
		{
			// fadeStep is volume per second; 0.5 takes a master of 1 down to 0 in 2 s.
			masterVolume = Mathf.Max(0f, masterVolume - fadeStep * deltaTime);
		}

		float carRpm = _carRpm != null ? _carRpm.rpm : _car.rpm;

		if (_soundAnim)
		{
			_soundAnim.Play();
			// The clip is evaluated at a time equal to the rpm, so 3000 rpm samples at 3000 s, and
			// Sample applies it at once.
			_soundAnim[clipName].time = carRpm;
			_soundAnim.Sample();
		}

		UpdateStarterSound();
		UpdateTyreSound();
		UpdateEngineSound(carRpm, deltaTime);
		UpdateTurboSound();
		UpdateNitroSound(deltaTime);
	}

	private void Update()
	{
		int c;

		// Starts the jump coroutine once on takeoff, for the player car only.
		if (_carDR.isPlayerCar && !inJump && _carDR.InJump)
		{
			StartCoroutine(ProcessJump());
		}

		_masterExtFactor = 1f;
		// One active wrapper at 0.5 makes masterVolumeExt half the master volume.
		c = _masterExtFactors.Count;
		for (int i = 0; i < c; i++)
		{
			var factor = _masterExtFactors[i];
			_masterExtFactor *= factor.factor;
		}

		UpdateVolume();
	}

	private void UpdateTyreSound()
	{
		var source = _sources.TyreSound;
		// Skid level from the louder rear wheel is set as the source's master factor, so it scales
		// the tyre source.
		var skid = Mathf.Clamp01(Mathf.Max(_wheel1.GetSkidVolume(),_wheel2.GetSkidVolume()));
		source.masterFactor = skid;
		// Playback starts or stops on masterVolume × skid, not on the final source volume.
		var volume = masterVolume * skid;
		if (volume > Mathf.Epsilon && !source.isPlaying)
		{
			source.PlayRandom(masterVolumeExt, masterPitch, 0f, isForceTyre);
		}
		else if (volume <= Mathf.Epsilon && source.isPlaying)
		{
			source.Stop();
		}

		// A change in the desired track id triggers the steering sound once.
		if (prevTrack != -1 && prevTrack != _carDR.desiredTrack.trackId)
		{
			if (tyreSoundsSet)
			{
				// The speed curve's value goes in as a semitone offset on the forced path.
				float pitch = tyreSoundsSet.pitch.Evaluate(_car.speedKMH);
				float volumeDelta = tyreSoundsSet.pitch.Evaluate(_car.speedKMH);
				_sources.SteeringSound.PlayRandom(masterVolumeExt, masterPitch, 0f, true, pitch, volumeDelta);
			}
			else
			{
				_sources.SteeringSound.PlayRandom(masterVolumeExt, masterPitch);
			}
		}
		prevTrack = _carDR.desiredTrack.trackId;
	}

	private void UpdateTurboSound()
	{
		var source = _sources.TurboSound;
		var turboBlow = _sources.TurboBlowSound;

		// Zeroed every step, so the turbo is audible only when the branch below rescales it.
		source.source.volume = 0f;
		if (_car.engineTurboCharged && _car.speedKMH > 10f)
		{
			float rpmRatio;
			float boostRatio;
			float blowOffRatio;

			_car.GetEngineTurboParams(out rpmRatio, out boostRatio, out blowOffRatio);
			// For example, boostRatio 0.1 becomes 0.5 and then a factor of 0.35; any ratio of 0.2
			// or more gives 0.7.
			var boost = boostRatio*5f;
			if (boost > 1f) boost = 1f;
			source.masterFactor = boost*0.7f;
			if (!source.isPlaying)
				source.PlayRandom(masterVolumeExt, masterPitch);

			source.UpdateMasterVolume(masterVolumeExt, masterPitch);
			// Replaces the master-scaled pitch: a ratio of 0.1 gives 0.2 + 0.7 = 0.9.
			source.source.pitch = 0.2f + boostRatio*7f;

			if (blowOffRatio > _blowOffPrev && !turboBlow.isPlaying)
				turboBlow.PlayRandom(masterVolumeExt, masterPitch);

			_blowOffPrev = blowOffRatio;
		}
		else
		{
			if (source.isPlaying)
				source.Stop();
		}
	}

	/// <summary>
	/// Activation plays the start and loop sounds and ducks the master from its current value to
	/// nitroDomination of it over nitroFadeIn. The nitro sources get masterInitial/current, such as
	/// 1/0.8 = 1.25, to cancel the duck. Release ramps back, fades and stops the loop, and plays
	/// the stop sound.
	/// </summary>
	private void UpdateNitroSound(float deltaTime)
	{
		float globalVol = masterVolume;

		if (_carDR.IsNitroChargeActive)
		{
			_nitroElapsed += deltaTime;
			if (!nitroFading.IsActive)
			{
				_sources.NitroStartSound.PlayRandom(masterVolumeExt, masterPitch);
				_sources.NitroSound.PlayRandom(masterVolumeExt, masterPitch);
				nitroFading.FadeIn(nitroFadeIn);
			}

			if (nitroActivation == null)
			{
				nitroActivation = new NitroActivation(masterVolume, masterVolume * nitroDomination, nitroFadeIn);
			}
			nitroActivation.Update(deltaTime, out globalVol);
			var globalCorrector = nitroActivation.masterInitial/globalVol;
			_sources.NitroSound.masterFactor = globalCorrector;
			_sources.NitroStartSound.masterFactor = globalCorrector;
			_sources.NitroStopSound.masterFactor = globalCorrector;

			if (_nitroPitchCurve != null)
				_sources.NitroSound.source.pitch = _nitroPitchCurve.Evaluate(_nitroElapsed);
			masterVolume = globalVol;
		}
		else
		{
			if (nitroFading.IsActive)
			{
				if (nitroActivation != null)
				{
					// Reverse ramp from the current ducked value back to the original master.
					nitroActivation = new NitroActivation(masterVolume, nitroActivation.masterInitial, nitroFadeOut);
				}
				nitroFading.FadeOut(nitroFadeOut, _sources.NitroSound.source); // fade to zero only when out all nitro charge
				_sources.NitroStartSound.Stop();
				_sources.NitroStopSound.PlayRandom(masterVolumeExt, masterPitch);
			}
			_nitroElapsed = 0.0f;

			if (nitroActivation != null)
			{
				// When the ramp finishes it returns false, the final value has already been
				// written, and the ramp is dropped.
				if (!nitroActivation.Update(deltaTime, out globalVol))
				{
					nitroActivation = null;
				}
			}
		}
		
		// Assigning through the setter pushes the value to all sources; without a ramp it is
		// unchanged.
		masterVolume = globalVol;
		// Fading.Update stops the nitro loop's source when its fade-out ends.
		_sources.NitroSound.UpdateMasterVolume(masterVolumeExt * nitroFading.Update(deltaTime, _sources.NitroSound.source), masterPitch);
	}

	/// <summary>
	/// Linear master ramp; Update returns false once the timer reaches duration, and a zero
	/// duration yields the target on the first call.
	/// </summary>
	private class NitroActivation
	{
		internal float masterInitial;
		internal float masterDesired;
		private float duration;
		private float timer;

		internal NitroActivation(float initial, float desired, float duration)
		{
			this.masterInitial = initial;
			this.masterDesired = desired;
			this.duration = duration;
			timer = 0;
		}

		internal bool Update(float deltaTime, out float value)
		{
			timer += deltaTime;
			if (timer >= duration)
			{
				value = masterDesired;
				return false;
			}
			value = Mathf.Lerp(masterInitial, masterDesired, timer / duration);
			return true;
		}
	}

	/// <summary>
	/// Resets the timer after shiftTimeFactor × the gear delay, so 0.8 × 0.5 s means the curves
	/// restart 0.4 s into the shift.
	/// </summary>
	private IEnumerator ShiftEffect()
	{
		shiftEffectEnabled = true;
		yield return new WaitForSeconds(shiftTimeFactor * _car.gearShiftingDelay);
		shiftEffectTimer = 0f;
	}

	private bool shiftEffectEnabled;
	/// <summary>
	/// Starting at 100 means the curves are read at 100 s until the first shift resets the timer.
	/// </summary>
	private float shiftEffectTimer = 100f;

	private void UpdateEngineSound(float rpm, float deltaTime)
	{
		int count, i;
		AudioSourceExt source;
        
		// With the engine off, every layer is silenced and no fade or shift handling runs.
		if (!_car.isEngineWorks && !debugEngineSound)
		{
			count = engineSounds.Count;
			for (i = 0; i < count; ++i)
			{
				source = engineSounds[i];
				source.source.volume = 0;
			}
			return;
		}

		engineFading.Update(deltaTime);

		if (_car.isShifting)
		{
			// Allows only one coroutine per shift; the flag clears once shifting ends.
			if (!shiftEffectEnabled)
				StartCoroutine(ShiftEffect());
		}
		else
		{
			shiftEffectEnabled = false;
		}
		shiftEffectTimer += deltaTime;

		var pitchDelta = pitchAfterGear.Evaluate(shiftEffectTimer);
		var volumeDelta = volumeAfterGear.Evaluate(shiftEffectTimer);

		count = engineSounds.Count;
		for (i = 0; i < count; ++i)
		{
			source = engineSounds[i];
			BlendSounds(masterVolumeExt, engineVolume * engineFading.Volume, source, pitchDelta, volumeDelta, -1);
		}
	}

	public void OnNearMiss()
	{
		_sources.nearMissSound.PlayRandom(masterVolumeExt, masterPitch);
		HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.NearMiss);
	}

	/// <summary>
	/// Every idle pass source receives the same clip list and starts playing.
	/// </summary>
	public void StartPass(List<AudioClipExt> sounds)
	{
		int c = _sources.passSounds.Count;
		for (int i = 0; i < c; i++)
		{
			var src = _sources.passSounds[i];
			if(src.isPlaying)
				continue;
			
			src.clips = sounds;
			src.PlayRandom(masterVolumeExt, masterPitch);
		}
	}

	/// <summary>
	/// Only the first clip is used. Its dB level plus the delta is clamped, converted and
	/// multiplied by totalVolume, so -6 dB × 0.5 ≈ 0.25. Pitch uses the class's masterPitch, since
	/// the masterVolume parameter shadows only the volume.
	/// </summary>
	private void BlendSounds(float masterVolume, float totalVolume, AudioSourceExt sound, float deltaPitch, float deltaVolume, int id)
	{
		sound.clips [0].Update ();
		var volume = sound.clips[0].VolumeWithDelta(deltaVolume) * totalVolume;
		var pitch = sound.clips[0].PitchWithDelta(deltaPitch);

		sound.Update(masterVolume, masterPitch, volume, pitch);
	}
}
