/*
 * Groups every ParticleSystem under this object so they start and stop together, each side with an
 * optional delay or emission fade set by startType/endType and their params. Awake records each
 * system with its emission rate, which the fades scale from. Stop bumps _startId so that a pending
 * delayed or fading start ends early.
 */
using UnityEngine;
using System.Collections.Generic;

public class FxSet : MonoBehaviour
{
	public enum FadeType
	{
		Instant,
		Fade,
		TimeOffset,
	}
	public bool duplicate;
	public FadeType startType;
	public float startParam;
	public FadeType endType;
	public float endParam;
	
	bool _isPlaying;
	
	// Bumped by Stop so that pending start coroutines know they have been superseded.
	int _startId;
	
	/// <summary>
	/// Pairs each system with its emission rate read in Awake. SetIntensity multiplies this
	/// baseline, so any rate set after Awake is lost at the next fade.
	/// </summary>
	internal List<Tuple<ParticleSystem, float>> partSystems = new List<Tuple<ParticleSystem, float>>();
	
	/// <summary>
	/// Walks the hierarchy depth first, root included.
	/// </summary>
	void Collect(GameObject root)
	{
		var partSystem = root.GetComponent<ParticleSystem>();
		if( partSystem != null)
		{
			partSystems.Add(Tuple.Create(partSystem, partSystem.emissionRate));
		}

		foreach(var transform in root.transform)
		{
			Collect((transform as Transform).gameObject);
		}
	}
	
	void Awake()
	{
		_isPlaying = false;
		Collect(gameObject);
	}

	public void Stop()
	{
		++_startId;
		switch(endType)
		{
		case FadeType.Instant:
			StopNow();
			break;
		case FadeType.TimeOffset:
			StartCoroutine(StopOffset());
			break;
		case FadeType.Fade:
			StartCoroutine(StopFade());
			break;
		}
	}
	
	System.Collections.IEnumerator StopOffset()
	{
		yield return new WaitForSeconds(endParam);
		StopNow();
	}
	
	/// <summary>
	/// Emission drops from full to zero over endParam, stepping by Time.fixedDeltaTime each frame;
	/// for example, endParam 1 with a step of 0.02 takes 50 frames. Full rate is restored after
	/// stopping so the next Play starts from the baseline.
	/// </summary>
	System.Collections.IEnumerator StopFade()
	{
		var time = 0.0f;
		while(time < endParam)
		{
			

			yield return null;
			time += Time.fixedDeltaTime;
			SetIntensity(1.0f - (time / endParam));
		}
		StopNow();
		SetIntensity(1.0f);
	}
	
	public void StopNow()
	{
		_isPlaying = false;

		foreach(var p in partSystems)
		{
			p._1.Stop();
		}
	}

	private void SetIntensity(float intensity)
	{
		_isPlaying = false;
		
		foreach(var p in partSystems)
		{
			p._1.emissionRate = intensity * p._2;
		}
	}

	public void Play()
	{
		switch(startType)
		{
		case FadeType.Instant:
			PlayNow();
			break;
		case FadeType.TimeOffset:
			StartCoroutine(StartOffset());
			break;
		case FadeType.Fade:
			StartCoroutine(PlayFade());
			break;
		}
	}
	
	void PlayNow()
	{
		_isPlaying = true;

		foreach(var p in partSystems)
		{
			p._1.Play();
		}
	}
	
	System.Collections.IEnumerator StartOffset()
	{
		var id = _startId;
		yield return new WaitForSeconds(startParam);
		if(id == _startId)
			PlayNow();
	}
	
	System.Collections.IEnumerator PlayFade()
	{
		var time = 0.0f;
		var id = _startId;
		SetIntensity(0.0f);
		PlayNow();
		while(time < startParam)
		{
			yield return null;
			// A Stop since this began ends the ramp at full rate, leaving any fade-out to Stop.
			if(id != _startId)
			{
				SetIntensity(1.0f);
				yield break;
			}
			time += Time.fixedDeltaTime;
			SetIntensity(time / startParam);
		}
		PlayNow();
		SetIntensity(1.0f);
	}
	
	/// <summary>
	/// Gets a value indicating whether this instance is playing.
	/// </summary>
	/// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
	public bool isPlaying { get { return _isPlaying; } }
	
	/// <summary>
	/// Sets speed factor for the whole set of FX.
	/// </summary>
	/// <value>The playback speed.</value>
	public float playbackSpeed
	{
		set
		{
			var count = partSystems.Count;
			for(int i = 0; i != count; ++i)
				partSystems[i]._1.playbackSpeed = value;
		}
	}

	/// <summary>
	/// Write-only like playbackSpeed: each collected system receives the value.
	/// </summary>
	public float startLifetime
	{
		set
		{

			var count = partSystems.Count;
			for(int i = 0; i != count; ++i)
				partSystems[i]._1.startLifetime = value;
		}
	}
}
