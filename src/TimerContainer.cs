using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a countdown as hours, minutes and seconds, with a bar of the time left when asked, and
/// raises OnComplete each time it reaches zero.
/// </summary>
public class TimerContainer : MonoBehaviour
{
	public UILabel label;
	public UISprite bar;

	public event Action OnComplete;

	public void StartTimer(int seconds, bool showBar)
	{
		float end = Time.unscaledTime + seconds;
		StartTimer(() => Mathf.CeilToInt(end - Time.unscaledTime), showBar);
	}

	/// <summary>
	/// secondsLeft is read again every frame, and the bar is filled by its part of the first value
	/// read.
	/// </summary>
	public void StartTimer(Func<int> secondsLeft, bool showBar = false)
	{
		StopAllCoroutines();
		if (bar)
			bar.gameObject.SetActive(showBar);
		StartCoroutine(Count(secondsLeft, showBar));
	}

	public void SetTime(float seconds)
	{
		TimeSpan time = TimeSpan.FromSeconds(Mathf.Max(0f, seconds));
		label.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
	}

	IEnumerator Count(Func<int> secondsLeft, bool showBar)
	{
		int total = secondsLeft();
		bool completed = false;
		while (true)
		{
			int left = secondsLeft();
			SetTime(left);
			if (showBar && bar && total > 0)
				bar.fillAmount = Mathf.Clamp01((float)left / total);
			if (left > 0)
			{
				completed = false;
			}
			else if (!completed)
			{
				completed = true;
				if (OnComplete != null)
					OnComplete();
			}
			yield return null;
		}
	}
}
