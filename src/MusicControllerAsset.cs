/*
 * ScriptableObject that only holds a list of music clips and can be created from the asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "MusicController")]
public class MusicControllerAsset : ScriptableObject
{
	public List<AudioClip> musicClips;
}
