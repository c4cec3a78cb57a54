/*
 * Registers a music playlist with MusicPlayer while enabled and unregisters it when disabled. Its
 * clips are loaded lazily from a MusicControllerAsset whose path is a fixed platform folder joined
 * with assetName, and the asset is unloaded on disable. priority and id decide the controller's
 * place on MusicPlayer's stack. The fade fields are copied into the player when this controller
 * becomes the top of the stack.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0649

public class MusicController : MonoBehaviour
{
	private MusicControllerAsset _asset;

	// asset path relative to the platform folder
	public string assetName;

	public List<AudioClip> clips
	{
		get
		{
			// The asset is loaded on the first access to clips.
			if (_asset == null)
				_asset = ResourcesLoader.Load<MusicControllerAsset> (assetNameForPlatform);
			return _asset.musicClips;
		}
	}
	public bool loopSingle;

	public float fadeOut = 0.05f;
	public float fadeIn = 0.05f;
	public float longCarFadeOut = 0.4f;
	public float carFadeIn = 0.05f;
	public float pitchFade = -48.0f;
	public float volume = 1.0f;
	public float musicSwitchTime = 1.0f;

	public int priority = 100;
	public int id = -1;

	string assetNameForPlatform
	{
		get
		{
			var platform = "EvtaTix";
			return string.Format ("{0}/{1}", platform, assetName);
		}
	}

	void OnEnable()
	{
		MusicPlayer.Push (this);
	}

	void OnDisable()
	{
		MusicPlayer.Pop (this);
		if (_asset != null)
			ResourcesLoader.UnloadAsset (_asset);
	}
}
