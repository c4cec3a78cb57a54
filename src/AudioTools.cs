/*
 * Audio helpers for playing one-shot clips and for setting up AudioSources. AnimationSoundEvent
 * plays either a chosen clip or a random clip from its list at its volume through
 * NGUITools.PlaySound. The random path goes through AudioTools.PlayRandomSound, which asks a
 * shared Randomer for an index so that one list does not give the same index twice in a row.
 * CopyTo copies playback and spatial settings from one AudioSource onto another.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationSoundEvent : MonoBehaviour
{
    public float volume = 1.0F;
    public List<AudioClip> audioClips = new List<AudioClip>();

    /// <summary>
    /// An index out of range or an empty slot is ignored silently, so an animation event with a bad
    /// clip number plays nothing.
    /// </summary>
    public void Play(int clipNumber)
    {
        if (clipNumber >= 0 && clipNumber < audioClips.Count && audioClips[clipNumber] != null)
        {
            NGUITools.PlaySound(audioClips[clipNumber], volume);
        }
    }

    public void PlayRandom()
    {
        AudioTools.PlayRandomSound(audioClips, volume);
    }
}

public static class AudioTools
{
    public class Randomer
    {
        /// <summary>
        /// Maps each list's hash code to the last index returned for that list; the entry is
        /// created on the first draw.
        /// </summary>
        private Dictionary<int, int> lastValues = new Dictionary<int, int>();

        public Randomer() { }

        public int GetNextIdx(System.Collections.IList list)
        {
            int idx = Random.Range(0, list.Count);
            int hash = list.GetHashCode();
            if (lastValues.ContainsKey(hash))
            {
                if (lastValues[hash] == idx)
                {
                    // When the draw repeats the last index, it steps to the next index and wraps.
                    // With 3 items and a last index of 2, a draw of 2 becomes 0. A list with one
                    // item always yields 0.
                    idx = (idx != list.Count - 1) ? (idx + 1) : 0;
                }
                lastValues[hash] = idx;
            }
            else
            {
                lastValues.Add(hash, idx);
            }
            return idx;
        }
    }

    /// <summary>
    /// All callers share one Randomer, so repeat avoidance is tracked per list across the whole
    /// program.
    /// </summary>
    public static Randomer randomer = new Randomer();

    public static void PlayRandomSound(List<AudioClip> sounds)
    {
        PlayRandomSound(sounds, 1.0F, 1.0F);
    }
    public static void PlayRandomSound(List<AudioClip> sounds, float volume)
    {
        PlayRandomSound(sounds, volume, 1.0F);
    }
    public static void PlayRandomSound(List<AudioClip> sounds, float volume, float pitch)
    {

        // A null or empty list plays nothing. A null entry that is drawn is skipped, not drawn
        // again.
        if (sounds != null && sounds.Count > 0)
        {
            int idx = randomer.GetNextIdx(sounds);

            if (sounds[idx] != null)
            {
                NGUITools.PlaySound(sounds[idx], volume, pitch);
            }
        }
    }

    /// <summary>
    /// With setClip false the target keeps its own clip but takes every other listed setting,
    /// including the playback position (time and timeSamples).
    /// </summary>
    public static void CopyTo(this AudioSource src, AudioSource trg, bool setClip = true)
    {
        trg.dopplerLevel = src.dopplerLevel;
        trg.maxDistance = src.maxDistance;
        trg.minDistance = src.minDistance;
        if (setClip)
        {
            trg.clip = src.clip;
        }
        trg.panStereo = src.panStereo;
        trg.spatialBlend = src.spatialBlend;
        trg.pitch = src.pitch;
        trg.volume = src.volume;
        trg.playOnAwake = src.playOnAwake;
        trg.spread = src.spread;
        trg.loop = src.loop;
        trg.rolloffMode = src.rolloffMode;
        trg.bypassEffects = src.bypassEffects;
        trg.bypassListenerEffects = src.bypassListenerEffects;
        trg.bypassReverbZones = src.bypassReverbZones;
        trg.ignoreListenerPause = src.ignoreListenerPause;
        trg.ignoreListenerVolume = src.ignoreListenerVolume;
        trg.mute = src.mute;
        trg.priority = src.priority;
        trg.time = src.time;
        trg.timeSamples = src.timeSamples;
        trg.velocityUpdateMode = src.velocityUpdateMode;
        trg.volume = src.volume;
    }
}
