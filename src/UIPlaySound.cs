using UnityEngine;

/// <summary>
/// Very simple sound player. Just attach to a collider and specify a sound to play when it's hovered over.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Play Sound")]
public class UIPlaySound : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	[Range(0f, 1f)] public float volume = 1f;
	[Range(0f, 2f)] public float pitch = 1f;

	void OnHover (bool isOver)
	{
		// NGUI events arrive via SendMessage, which also reaches disabled components, hence the
		// explicit enabled checks.
		if (enabled)
		{
			// && binds tighter than ||, so each line pairs one hover state with its trigger.
			if (isOver && trigger == Trigger.OnMouseOver ||
				!isOver && trigger == Trigger.OnMouseOut)
			{
				NGUITools.PlaySound(audioClip, volume, pitch);
			}
		}
	}

	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if (isPressed && trigger == Trigger.OnPress ||
				!isPressed && trigger == Trigger.OnRelease)
			{
				NGUITools.PlaySound(audioClip, volume, pitch);
			}
		}
	}

	void OnClick ()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			NGUITools.PlaySound(audioClip, volume, pitch);
		}
	}
}
