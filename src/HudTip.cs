/*
 * Shows and hides one HUD hint object in one of four ways: toggling it active, playing or
 * rewinding an animation clip, flipping a WidgetVisibility flag, or setting an Animator "fx" bool.
 * It hides the hint again after tipTime seconds. Each instance registers itself in Awake under a
 * key built from its tip type and player id, and the static GetTip and ShowTip look it up by the
 * same key, so other scripts can drive a tip without holding a reference.
 */
using dependency;
using UnityEngine;
using System;

public class HudTip : MonoBehaviour
{
	public enum TipStyle
	{
		activate,
		animation,
		visibilty,
		animatorFx
	};
	
	public enum TipType
	{
		PressDrift,
		GoLeft,
		GoRight,
		Brake,
		PressGear,
		PressStart,
		Nitro,
		GreenZone,
		OverRev,
		Launch,
		Ready,
        ShiftUp,
        PressGearHand,
        PressStartHand,
        NitroHand,
        PseudoGas,
        Last
	};

	/// <summary>
	/// Show and Hide both put the clip on this layer, so PlayMode.StopSameLayer stops only other
	/// clips on that layer.
	/// </summary>
	private const int animLayer = 99;
	
	public TipType tipType;
	public TipStyle tipStyle;
	public float tipTime = 2f;
	public GameObject tipObject;
	public AnimationClip anim;
	public int playerId;

	bool _isVisible = false;
	public bool isVisible
	{
		get { return _isVisible; }
		set
		{
			// Assigning the current value again does nothing, so callers can assign every frame
			// without restarting the animation or the hide timer.
			if (value != _isVisible)
			{
				_isVisible = value;
				if (value)
					Show();
				else
					Hide();
			}
		}
	}
	
	float elapsed = 0;
	private Animation tipObject_animation = null;
	
	void Awake()
	{
		// The key is the type name, with the player id appended only when it is nonzero: Nitro for
		// player 0 becomes "Nitro", and for player 2 it becomes "Nitro2". OnDestroy and GetTip
		// build the same string.
		this.RegisterDependency(playerId != 0 ? tipType.ToString() + playerId.ToString() : tipType.ToString());
	
		// Ensures that Show and Hide find a WidgetVisibility component on the tip object.
		if (tipStyle == TipStyle.visibilty && tipObject.GetComponent<WidgetVisibility>() == null)
		{
			tipObject.AddComponent<WidgetVisibility>();
		}
	}

	void OnEnable()
	{
		
		tipObject_animation = tipObject == null ? null : tipObject.GetComponent<Animation>();
	}
	
	public void Show()
	{
		_isVisible = true;
		switch (tipStyle)
		{
			case TipStyle.activate:
				tipObject.SetActive(true);
				break;
			case TipStyle.animation:
				tipObject_animation[anim.name].layer = animLayer;
				tipObject_animation.Play(anim.name, PlayMode.StopSameLayer);
				break;
			case TipStyle.visibilty:
				tipObject.GetComponent<WidgetVisibility>().visible = true;
				break;
			case TipStyle.animatorFx:
				tipObject.GetComponent<Animator>().SetBool("fx", true);
				break;
		}
		// Restarts the countdown that Update compares with tipTime.
		elapsed = 0;
	}
	
	void Update()
	{
		elapsed += Time.deltaTime;
		// A tipTime of zero or less keeps the tip up until Hide is called. Otherwise Hide runs
		// again on each frame after expiry until Show resets elapsed.
		if (tipTime > 0 && elapsed >= tipTime)
		{
			Hide();
		}
		
		if (isVisible && tipObject_animation != null && tipObject_animation.clip != null)
		{
			// Counters slow motion so the clip plays at real-time pace: timeScale 0.5 gives speed
			// 2, and timeScale 0 gives speed 0.
			tipObject_animation[tipObject_animation.clip.name].speed = Time.timeScale > 0 ? 1.0f / Time.timeScale : 0.0f;
		}
	}
	
	public void Hide()
	{
		_isVisible = false;
		switch (tipStyle)
		{
			case TipStyle.activate:
				tipObject.SetActive(false);
				break;
			case TipStyle.animation:
				// Jumping to normalizedTime 1 and sampling applies the clip's final frame before
				// the clip is stopped.
				AnimationState state = tipObject_animation[anim.name];
				state.layer = animLayer;
				state.normalizedTime = 1;
				tipObject_animation.Play(anim.name, PlayMode.StopSameLayer);
				tipObject_animation.Sample();
				tipObject_animation.Stop(anim.name);
				break;
			case TipStyle.visibilty:
				tipObject.GetComponent<WidgetVisibility>().visible = false;
				break;
			case TipStyle.animatorFx:
				tipObject.GetComponent<Animator>().SetBool("fx", false);
				break;
		}
	}
	
	void OnDestroy()
	{
        // Removes the same key that was registered in Awake.
        this.UnregisterDependency(playerId != 0 ? tipType.ToString() + playerId.ToString() : tipType.ToString());
	}
	
	static public HudTip GetTip(TipType type, int playerId)
	{
		HudTip tip;
		(new UnityEngine.Object()).ResolveObject<HudTip>(out tip, playerId != 0 ? type.ToString() + playerId.ToString() : type.ToString());
		return tip;
	}
	
	static public void ShowTip(TipType type, int playerId)
	{
		HudTip tip = GetTip(type, playerId);
		if (tip)
		{
			tip.isVisible = true;
		}
	}
}
