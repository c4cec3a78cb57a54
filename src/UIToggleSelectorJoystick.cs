using UnityEngine;

/// <summary>
/// Moves the selection of the ToggleSelector beside it with a joystick axis: one step a push, and
/// again every repeatDelay seconds while the stick is held.
/// </summary>
[RequireComponent(typeof(ToggleSelector))]
public class UIToggleSelectorJoystick : UIInputEnable
{
	public UIAxesList.AxesName axis = UIAxesList.AxesName.LeftStickHorizontal;
	public float repeatDelay = 0.3f;

	ToggleSelector toggleSelector;
	float nextStepTime;

	void Awake()
	{
		toggleSelector = GetComponent<ToggleSelector>();
	}

	protected override void Update_Impl()
	{
		float value = Joystick.GetAxis(axis, Joystick.JoysicId.All);
		if (Mathf.Abs(value) <= InputWrapper.JOYSTICK_DEADZONE)
		{
			// A released stick steps at once on the next push.
			nextStepTime = 0f;
			return;
		}
		if (Time.unscaledTime < nextStepTime)
			return;

		nextStepTime = Time.unscaledTime + repeatDelay;
		if (value > 0f)
			toggleSelector.SelectNext();
		else
			toggleSelector.SelectPrev();
	}
}
