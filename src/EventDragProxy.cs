/*
 * Forwards each drag and press event it receives to every listed object, skipping null or
 * destroyed entries; listeners without a handler are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventDragProxy : MonoBehaviour 
{
	public List<GameObject> listeners = new List<GameObject>();

	void OnDrag (Vector2 delta)
	{
		foreach(var listener in listeners)
		{
			if(listener)
				listener.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnPress(bool isDown)
	{
		foreach(var listener in listeners)
		{
			if(listener)
				listener.SendMessage("OnPress", isDown, SendMessageOptions.DontRequireReceiver);
		}
	}
}
