using System;
using UnityEngine;

/// <summary>
/// Moves the TV remote's focus between the TvOSNavigation frames of one screen, with the focus
/// border following, and clicks the focused control.
/// </summary>
public class TvOSInputController : UIInputEnable
{
	/// <summary>
	/// Seconds a held swipe waits before the focus moves on again.
	/// </summary>
	const float RepeatDelay = 0.25f;

	public Joystick.JoysicId joystickType = Joystick.JoysicId.All;

	/// <summary>
	/// Raised on the first frame the screen is shown, when its controls exist.
	/// </summary>
	public event Action initHandler;

	public TvOSNavigation selected { get; private set; }

	float timer;

	void Start()
	{
		if (initHandler != null)
			initHandler();
	}

	public float GetHorizontal()
	{
		return Joystick.GetAxis(UIAxesList.AxesName.LeftStickHorizontal, joystickType);
	}

	/// <summary>
	/// Seconds since the focus last moved.
	/// </summary>
	public float GetTimer()
	{
		return timer;
	}

	public void ResetTimer()
	{
		timer = 0f;
	}

	public void ResetController()
	{
		selected = null;
		ResetTimer();
		TvOSControl.Instance.ResetPosition();
	}

	/// <summary>
	/// Focuses the first usable control in the screen's hierarchy order; with none, clears the
	/// focus.
	/// </summary>
	public void SetFirstActiveControl()
	{
		foreach (var nav in GetComponentsInChildren<TvOSNavigation>())
		{
			if (IsUsable(nav))
			{
				Select(nav, false);
				return;
			}
		}
		ResetController();
	}

	public void Select(TvOSNavigation navigation, bool withTween = true)
	{
		selected = navigation;
		ResetTimer();
		TvOSControl.Instance.SetPosition(navigation, withTween);
	}

	public void Select(UIButton button, bool withTween = true)
	{
		Select(button.gameObject, withTween);
	}

	/// <summary>
	/// Focuses the control's own frame, the first one below it.
	/// </summary>
	public void Select(GameObject control, bool withTween = true)
	{
		Select(control.GetComponentInChildren<TvOSNavigation>(true), withTween);
	}

	protected override void Update_Impl()
	{
		timer += Time.unscaledDeltaTime;
		if (selected == null)
			return;

		if (Joystick.GetKeyUp(KeyCode.JoystickButton0))
		{
			selected.transform.parent.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return;
		}

		float h = GetHorizontal();
		float v = Joystick.GetAxis(UIAxesList.AxesName.LeftStickVertical, joystickType);
		if (selected.isFixed || timer < RepeatDelay || Mathf.Max(Mathf.Abs(h), Mathf.Abs(v)) <= InputWrapper.JOYSTICK_DEADZONE)
			return;

		ResetTimer();
		// The stronger axis picks the direction.
		var next = Find(Mathf.Abs(h) >= Mathf.Abs(v) ? new Vector3(Mathf.Sign(h), 0f, 0f) : new Vector3(0f, Mathf.Sign(v), 0f));
		if (next != null)
			Select(next);
	}

	/// <summary>
	/// The nearest usable frame within 45 degrees of the direction; the distance across the
	/// direction counts double, so frames in line win.
	/// </summary>
	TvOSNavigation Find(Vector3 direction)
	{
		Vector3 from = Center(selected);
		TvOSNavigation result = null;
		float best = float.MaxValue;
		foreach (var nav in GetComponentsInChildren<TvOSNavigation>())
		{
			if (nav == selected || !IsUsable(nav))
				continue;
			Vector3 offset = Center(nav) - from;
			if (Vector3.Dot(direction, offset.normalized) < 0.707f)
				continue;
			if (direction.x != 0f)
				offset.y *= 2f;
			else
				offset.x *= 2f;
			if (offset.sqrMagnitude < best)
			{
				best = offset.sqrMagnitude;
				result = nav;
			}
		}
		return result;
	}

	static Vector3 Center(UIWidget widget)
	{
		Vector3[] corners = widget.worldCorners;
		return (corners[0] + corners[2]) * 0.5f;
	}

	/// <summary>
	/// A control counts when it takes screen input and, if it is a button, is enabled.
	/// </summary>
	static bool IsUsable(TvOSNavigation nav)
	{
		GameObject control = nav.transform.parent.gameObject;
		UIButton button = control.GetComponent<UIButton>();
		return (button == null || button.isEnabled) && ScreenController.ScreenInput.GetInput(control);
	}
}
