/*
 * Holds Inspector-set nitro audio data (start, looping and stop clip lists, an optional pitch
 * curve, fade times and nitroDomination) with no behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class NitroSounds : MonoBehaviour {
	public bool forPlayer;

	// Parameters
	public bool usePitch;
	public AnimationCurve pitch;

	public List<CarSound.AudioClipExt> start;
	public List<CarSound.AudioClipExt> works;
	public List<CarSound.AudioClipExt> stop;

	public float fadeIn = 0.5f;
	public float fadeOut = 0.33f;
	public float nitroDomination = 1.0f;
}
