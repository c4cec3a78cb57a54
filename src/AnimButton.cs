/*
 * Plays legacy Animation clips for button events: show on enable, press and release, toggle
 * changes and selection. Each event has its own ButtonAnim slot. PlayAnim applies the slot's
 * direction to the clip and plays it in the chosen mode. A slot with no clip plays nothing.
 */
using System;
using UnityEngine;

public class AnimButton : MonoBehaviour
{
	[Serializable]
	public class ButtonAnim
	{
		public enum AnimType
		{
			Default,
			Blend,
			CrossFade,
			Queued
		}

		public AnimationClip animation;
		public bool reverse;
		public AnimType type;
		public float speed = 1f;

		public ButtonAnim() { }
		/// <summary>
		/// Copies all four settings from another slot.
		/// </summary>
		public ButtonAnim(ButtonAnim another)
		{
			animation = another.animation;
			reverse = another.reverse;
			speed = another.speed;
			type = another.type;
		}
	}

	public bool hasSelectedEvent = true;
	public ButtonAnim onClick;
	public ButtonAnim onPress;
	public ButtonAnim onRelease;
	public ButtonAnim onShow;

	public ButtonAnim onToggle;
	public ButtonAnim onUntoggle;

	[NonSerialized, HideInInspector]
	public bool lastToggle;

	private Animation _anim;

	/// <summary>
	/// Fetches the Animation component on first use and again whenever the cached one is null.
	/// </summary>
	private Animation cachedAnimation
	{
		get
		{
			if (_anim == null)
				_anim = GetComponent<Animation>();
			return _anim;
		}
	}

	public void PlayAnim(ButtonAnim data, bool blend = false)
	{
		if (data.animation == null)
			return;
		var animName = data.animation.name;
		// Applies the reverse flag to the clip's state before it is played.
		cachedAnimation[animName].SetupAnimDirection(data.reverse);
		switch (data.type)
		{
			case ButtonAnim.AnimType.Blend:
				cachedAnimation.Blend(animName);
				break;
			case ButtonAnim.AnimType.CrossFade:
				cachedAnimation.CrossFade(animName);
				break;
			case ButtonAnim.AnimType.Queued:
				cachedAnimation.PlayQueued(animName);
				break;
			// Default, and any type not listed above, plays the clip at once.
			default:
				cachedAnimation.Play(animName);
				break;
		}
	}

	void OnEnable()
	{
		if (enabled)
			PlayAnim(onShow);
	}

	void OnPress(bool pressed)
	{
		if (!enabled)
			return;
		if (pressed)
			PlayAnim(onPress);
		else if (!pressed)
			PlayAnim(onRelease);
	}

	public void OnToggle()
	{
		var toggle = GetComponent<UIToggle>();
		// lastToggle holds the value last animated, so a repeated notification with an unchanged
		// value plays nothing.
		if (toggle == null || toggle.value == lastToggle)
			return;
		if (toggle.value)
			PlayAnim(onToggle);
		else
			PlayAnim(onUntoggle);
		lastToggle = toggle.value;
	}

	public void OnSelect(bool selected)
	{
		// Selection reuses the toggle clips; hasSelectedEvent turns this off.
		if (!hasSelectedEvent)
			return;
		if (selected)
			PlayAnim(onToggle);
		else
			PlayAnim(onUntoggle);
	}
}
