/*
 * Turns horizontal swipes into press events for its EventProxy listener, registering with the
 * Swipe component resolved at Start.
 */
using UnityEngine;
using System.Collections.Generic;
using dependency;

public class SwipeProxy : EventProxy, SwipeListener
{
	Swipe swipe;

	public AnimationCurve swipeLengthDependOnScreenWidth_InInch;
	public AnimationCurve swipeStrenghtInTime;

	public float maxTime;
	public float zoneStart;
	public float zoneEnd = 1;

	public GUIText text;

	float dpi = 100f;

	void Start() {
		DependencyInjectionExt.ResolveObject(this, out swipe);

		dpi = Screen.dpi > 0 ? Screen.dpi : 100;

		base.Start();
		swipe.Add(this);
	}

	void OnDestroy()
	{
		swipe.Remove(this);
	}

    public bool SwipeUpdate(SwipeInfo swipe)
    {
        // The threshold is in pixels: screen width in inches goes through the curve and back to
        // pixels; 1080 px at 400 dpi is 2.7 in, and a curve value of 0.5 gives 200 px.
        var dist = swipeLengthDependOnScreenWidth_InInch.Evaluate(Screen.width / dpi) * dpi;
        var width = Mathf.Clamp(swipe.end.x, zoneStart * Screen.width, zoneEnd * Screen.width) - Mathf.Clamp(swipe.start.x, zoneStart * Screen.width, zoneEnd * Screen.width);

        // Past maxTime the swipe is claimed without a press, so SwipeEnd is also skipped for it.
        if (swipe.duration > maxTime)
            return true;

        if (Mathf.Abs(width) < dist)
            return false;

        // The sign follows swipe direction, and the magnitude is clamped to at most 1 and kept
        // above zero, so the sent pressure is never zero.
        var strenghtAtTime = (width < 0 ? -1 : 1) * Mathf.Clamp(swipeStrenghtInTime.Evaluate(swipe.duration), 2*Mathf.Epsilon, 1);

        if (text != null)
            text.text = strenghtAtTime.ToString();

        if (text)
            text.text = strenghtAtTime.ToString();

        listener.OnPress(id, true, strenghtAtTime);

        return true;
    }

    public void SwipeEnd(SwipeInfo swipe)
    {
    }
}
