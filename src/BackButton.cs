/*
 * Each frame, Escape or joystick button 1 clicks the assigned button, but only when it is active
 * and enabled and its collider passes the screen input check.
 */
using UnityEngine;

public class BackButton : MonoBehaviour
{

	public UIButton button;

	// Update is called once per frame
	void Update()
	{
		if (Joystick.GetKeyDown(KeyCode.Escape) || Joystick.GetKeyDown(KeyCode.JoystickButton1))
		{
			if (button.gameObject.activeSelf && button.isEnabled
			    && ScreenController.ScreenInput.GetColliderInput(button.GetComponent<BoxCollider>()))
				button.SendMessage("OnClick");
		}
	}
}
