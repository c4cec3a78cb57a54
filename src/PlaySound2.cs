/*
 * Plays UI sounds for a widget: a random show clip and a looping background clip when enabled, a
 * press clip when pressed, and a hide clip when disabled. Clips can have volume and pitch set per
 * clip name in the settings dictionary. Unity serializes that dictionary through two parallel
 * lists, filled in OnBeforeSerialize and read back in OnAfterDeserialize. The static disableSound
 * flag mutes every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlaySound2 : MonoBehaviour, ISerializationCallbackReceiver
{
	[System.Serializable]
	public class SoundSettings
	{
		public float volume = 1f;
		public float pitch = 1f;
	}

	private AudioSource _audioSource;
	public List<AudioClip> showSound = new List<AudioClip>();
	public List<AudioClip> pressSound = new List<AudioClip>();
	public List<AudioClip> hideSound = new List<AudioClip>();
	public List<AudioClip> background = new List<AudioClip>();

	[SerializeField][HideInInspector]
	private List<string> settingsKeys = new List<string>();
	[SerializeField][HideInInspector]
	private List<SoundSettings> settingsValues = new List<SoundSettings>();

	// Actual dictionary which is NOT serialized.
	public Dictionary<string, SoundSettings> settings = new Dictionary<string, SoundSettings>();



	static public bool disableSound = false;

	public void OnEnable()
	{
		if (disableSound==true) return;

		PlayRandomSound(showSound);
		if(background.Count>0)
		{
			// The background plays on an AudioSource added to this object the first time one is
			// needed. A clip without a settings entry keeps that source's current volume and
			// pitch.
			var clip =  background.Random();
			audioSource.clip = clip;
			audioSource.loop = true;
            if(settings.ContainsKey(clip.name))
            {
                audioSource.volume = settings[clip.name].volume;
                audioSource.pitch = settings[clip.name].pitch;
            }

            // With sound off the background clip is still assigned but stopped, so the next enable
            // tries again.
            if (Settings.Instance.soundEnabled)
			{
				audioSource.Play();
			}
			else
			{
				audioSource.Stop();
			}
		}
     
    }

    AudioSource audioSource
	{
		get
		{
			if (!_audioSource)
			{
				_audioSource = gameObject.AddComponent<AudioSource>();
			}
			return _audioSource;
		}
	}

	public void OnPress(bool pressed)
	{
		if (disableSound==true) return;

        if(pressed)
        {
            PlayRandomSound(pressSound);
        }
    }

    public void OnClick()
    {
        // A click counts as a press only on TV builds.
        if (Settings.TvVersion == false) return;

        OnPress(true);
    }

	public void OnDisable()
	{
		// While disableSound is set, the background source is not stopped here either.
		if (disableSound==true) return;

		PlayRandomSound(hideSound);
		audioSource.Stop();
   }

	public void PlayRandomSound(List<AudioClip> sounds)
	{
		if (disableSound==true) return;

        var clip = sounds.Random();
        // Only non-null clips are played. Settings are looked up by clip name, so clips with the
        // same name share settings.
        if (clip != null)
        {
            if (settings.ContainsKey(clip.name))
            {
                NGUITools.PlaySound(clip, settings[clip.name].volume, settings[clip.name].pitch);
            }
            else
            {
                NGUITools.PlaySound(clip);
            }
        }
	}
    
	/// <inheritdoc />
	public void OnBeforeSerialize()
	{
		settingsKeys.Clear();
		settingsValues.Clear();

		foreach (var kvp in settings)
		{
			settingsKeys.Add(kvp.Key);
			settingsValues.Add(kvp.Value);
		}
	}

	/// <inheritdoc />
	public void OnAfterDeserialize()
	{
		settings.Clear();

		// Keys and values are paired by index, so both lists must keep the same length. A
		// duplicate key makes Dictionary.Add throw.
		for (int i = 0; i < settingsKeys.Count; i++)
		{
			settings.Add(settingsKeys[i], settingsValues[i]);
		}
	}
}
