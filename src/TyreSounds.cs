/*
 * Inspector data for tyre audio: pitch and volume curves and steering clips.
 */
using UnityEngine;
using System.Collections.Generic;

public class TyreSounds : MonoBehaviour {
	public bool forPlayer;
	public AnimationCurve pitch;
	public AnimationCurve volume;
	public List<CarSound.AudioClipExt> steering;
}
