/*
 * Plays the car starter clip on a new sound object set to destroy itself after playing; the clip
 * is loaded once and cached.
 */
using UnityEngine;

public class PlaySoundCarStarter {

	private static AudioClip starterClip;

	public static void Play(string carName = ""){

		// If the load fails, nothing plays, and the next call tries again.
		if (starterClip == null) {
			starterClip = ResourcesLoader.Load<AudioClip> ("car_starter");
		}

		if (starterClip != null) {
			var go = new GameObject ("StarterSound");
			var sound = go.AddComponent<UndestroyableSound> ();
			sound.sound = starterClip;
			sound.destroyAfterPlay = true;
		}
	}
}
