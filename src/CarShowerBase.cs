/*
 * Holds state shared by the car display components: the 3D logo, the appear sounds, and the last
 * screen seen, which limits the appear sound to screen changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarShowerBase : MonoBehaviour
{
	protected string lastScreen = string.Empty;

	public GameObject logo3D;

	public List<AudioClip> appearSounds = new List<AudioClip>();

	protected bool needFadeOutSound
	{
		get
		{
			return ScreenController.instance == null || ScreenController.instance.currentScreen != lastScreen;
		}
	}

	protected void UpdateLastScreen()
	{
		lastScreen = ((!ScreenController.instance) ? string.Empty : ScreenController.instance.currentScreen);
	}
}
