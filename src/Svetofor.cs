/*
 * Drives a start light countdown. StartCounting rescales the counting animation, or an Animator
 * state, to last the requested time. It then creates an AudioSource and marks the sound sequence
 * as pending. The SoundsStart coroutine plays each configured sound at its time, scaled by the
 * same speed. RedLight interrupts the sequence and plays the red-light animation and sound. When
 * owner3d is set, the component registers itself under the key "3d".
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Svetofor : MonoBehaviour {
    [System.Serializable]
    public class Sound {
        public CarSound.AudioClipExt clip;
        public float time;
    }
	
	public AnimationClip counting;
	public AnimationClip redLight;
	
	public List<Sound> sounds;
	public CarSound.AudioClipExt redLightSound;

    public Transform owner3d;
	
	bool redLightEnabled;
	bool started;
	
	public float animLength = -1f;
	
	void Awake () {
        if (owner3d)
            dependency.DependencyInjectionExt.RegisterDependency<Svetofor>(this, "3d");
	}

    void OnDestroy()
    {
        if (owner3d)
            dependency.DependencyInjectionExt.UnregisterDependency<Svetofor>(this, "3d");
    }
	
	float playSpeed = 1f;

    AudioSource soundSource;
	
	bool isSoundEnable;
	public void StartCounting (float time) {
		isSoundEnable = true;

        gameObject.SetActive(true);

        if (GetComponent<Animation>())
        {
            var state = GetComponent<Animation>()[counting.name];

            redLightEnabled = false;

            // The speed compresses the clip into the requested time. A 3 s clip counted over 1.5 s
            // plays at speed 2.
            playSpeed = state.length / time;

            state.speed = playSpeed;
            state.time = 0;
            GetComponent<Animation>().Play(counting.name);
        } else
        {
            var anim = GetComponent<Animator>();

            if (anim)
            {
                // State 1 is set and the Animator is updated at zero delta so the transition is
                // taken at once. The integer then returns to 0, and the new state's length is read
                // afterwards.
                anim.SetInteger("state", 1);
                anim.Update(0);
                anim.SetInteger("state", 0);

                playSpeed = (animLength > 0
                    ? animLength
                    : anim.GetCurrentAnimatorStateInfo(0).length) / time;

                anim.speed = playSpeed;
            }

        }

        // The sound goes on the 3D owner when it is present. Each call adds another AudioSource.
        soundSource = (owner3d ? owner3d.gameObject : gameObject).AddComponent<AudioSource>();
        soundSource.volume = 1;
        soundSource.pitch = 1;
        soundSource.playOnAwake = false;

        started = true;
		
		// If the object was already enabled, OnEnable will not fire again, so it is called here to
		// start the sounds. Otherwise the coroutine starts when the object is next enabled.
		if (alreadyEnabled) OnEnable();
	}
	
	bool alreadyEnabled;
	void OnEnable () {
		if (started) {
			started = false; 
			StartCoroutine (SoundsStart(playSpeed));
		}
		
		alreadyEnabled= true;
	}
	
	IEnumerator SoundsStart (float playSpeed) {
		var timeScale = 1 / playSpeed;
		var toPlay = new List<Sound>(sounds);
		// Sorts by time. Because the difference is scaled by 100 and cast to int, times less than
		// 0.01 apart compare as equal.
		toPlay.Sort((s1,s2)=>(int)((s1.time-s2.time)*100));
		
		float time =0;
		foreach (var s in toPlay) {
			var delta = s.time-time;
			
			if (delta>Mathf.Epsilon) {
				// Sound times are in the clip's own time, so waits are divided by the speed. A
				// sound at 2 s with speed 2 waits 1 s.
				yield return new WaitForSeconds (delta*timeScale);

				time+=delta;
			}
			
			// RedLight sets this flag, which stops later countdown sounds at the next step.
			if (redLightEnabled) break;
			
			Play (s.clip);
		}
		
		isSoundEnable = false;
	}
	
	void Play (CarSound.AudioClipExt clip) {
		// After the sequence ends, isSoundEnable is false. From then on Play does nothing, and
		// that includes a later red-light sound.
		if (!isSoundEnable) return;
		if (!Settings.Instance.soundEnabled) return;
	
		if (clip.clip != null) {
            clip.Apply(soundSource, 1f,  1f, false, 0, 0);
			soundSource.Play();
		}
	}
	
	public void RedLight () {
		redLightEnabled = true;

        if (GetComponent<Animation>())
            GetComponent<Animation>().Play(redLight.name);

        PlayRedLightSound();
	}

    public void PlayRedLightSound()
    {
        Play(redLightSound);
    }
}
