/*
 * Extension methods that switch input on or off for a button, a toggle's BoxCollider through
 * ScreenController.ScreenInput, or a whole screen through its own input flag.
 */
using UnityEngine;

public static class ScreenInputSupport
{
	public static void SetInput(this UIButton btn, bool state)
	{
		ScreenController.ScreenInput.SetButtonInput(btn, state);
	}

	public static void SetInput(this UIToggle toggle, bool state)
	{
		ScreenController.ScreenInput.SetColliderInput(toggle.GetComponent<BoxCollider>(), state);
	}

	public static void SetInput(this IScreen screen, bool inputAccept)
	{
		screen.input.inputAccept = inputAccept;
	}
}
