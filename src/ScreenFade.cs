using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fades the camera's picture to black and back through the post processor: fadeValue 0 is clear,
/// 1 is black. FadeIn and FadeOut move it there over fadeTime; setting fadeValue jumps at once.
/// </summary>
public class ScreenFade : MonoBehaviour
{
	static List<ScreenFade> faders = new List<ScreenFade>();

	public float fadeTime = 0.3f;

	float _fadeValue;
	float _target;

	public float fadeValue
	{
		get { return _fadeValue; }
		set
		{
			_fadeValue = _target = value;
			Apply();
		}
	}

	void OnEnable()
	{
		faders.Add(this);
	}

	void OnDisable()
	{
		faders.Remove(this);
	}

	/// <summary>
	/// Both fades switch the fader back on, since a car shower turns it off when it leaves.
	/// </summary>
	public void FadeIn()
	{
		_target = 1f;
		enabled = true;
	}

	public void FadeOut()
	{
		_target = 0f;
		enabled = true;
	}

	/// <summary>
	/// Clears every active fader at once.
	/// </summary>
	public static void DeactivateAllEffects()
	{
		foreach (var fader in faders)
			fader.fadeValue = 0f;
	}

	void Update()
	{
		if (_fadeValue == _target)
			return;
		_fadeValue = Mathf.MoveTowards(_fadeValue, _target, Time.unscaledDeltaTime / fadeTime);
		Apply();
	}

	void Apply()
	{
		if (PostProcessor.instance)
			PostProcessor.instance.FadeBlackFactor = _fadeValue;
	}
}
