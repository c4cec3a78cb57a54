using System.Collections.Generic;
using UnityEngine;

public class UIKeyBindingEvent : UIInputEnable
{
	public KeyCode keyCode;
	public List<EventDelegate> listeners = new List<EventDelegate>();
	public bool enableOnTVOS = true;

	/// <summary>
	/// Check the input on every update.
	/// </summary>

	protected override void Update_Impl ()
	{
		// Fires once per key release, and only while enableInput is true.
		if (Joystick.GetKeyUp(keyCode)) EventDelegate.Execute(listeners);
	}
}
