/*
 * Exposes the most recently awoken holder as a static instance. Other code uses it to override the
 * engine sound transform and toggle gear sounds, with fallbacks when no holder exists.
 */
using UnityEngine;

public class SoundsSettingsHolder : MonoBehaviour {
	public AudioSource engineSettings;
	public bool gearSound;
	
	private static SoundsSettingsHolder _instance;
	public static SoundsSettingsHolder Instance {
		get {
			return _instance;
		}
	}
	
	void Awake() {
		_instance = this;
	}
	
	void Destroy() {
		if(_instance == this) {
			_instance = null;
		}
	}
	
	public static Transform updateEngine(Transform engineSounds) {
		return _instance == null || _instance.engineSettings == null ? engineSounds : _instance.engineSettings.transform;
	}
	
	public static bool GearSound()
	{
		// With no holder, gear sound defaults to on.
		return _instance == null || _instance.gearSound;
	}

	void Update () {
	
	}
}
