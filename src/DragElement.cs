/*
 * Makes this object follow the first touch, or the held left mouse button, in UI camera space, and
 * fires onRelease once when the press ends. OnEnable clears the released flag and runs one Update
 * at once.
 */
using UnityEngine;

public class DragElement : MonoBehaviour
{
	UIPanel panel;
	
	[System.NonSerialized]
	public System.Collections.Generic.List<EventDelegate> onRelease = new System.Collections.Generic.List<EventDelegate>();
	
	bool released;
	
    void OnEnable()
	{
		released = false;
		Update();
	}
	
	public void Update()
	{
		if (panel == null)
		{
			panel = GetComponentInParent<UIPanel>();
		}

		Vector3 pressPos = Vector3.zero;
		if (Input.touches.Length > 0)
		{
			pressPos = (Vector3)Input.touches[0].position;
		}
		else if (Input.GetMouseButton(0))
		{
			pressPos = Input.mousePosition;
		}
		else
		{
			// Handlers fire only on the first frame with no press.
			if (!released)
			{
				released = true;
				EventDelegate.Execute(onRelease);
			}
			return;
		}
		released = false;

		// Screen pixels become 0..1 viewport coordinates clamped to the screen, so x 1200 on a
		// 1000-pixel-wide screen becomes 1.
		Vector3 endCursorPos = new Vector3(Mathf.Clamp(pressPos.x/Screen.width, 0, 1), Mathf.Clamp(pressPos.y/Screen.height, 0, 1), 0);
		
		transform.position = UICamera.currentCamera.ViewportToWorldPoint(endCursorPos);
	}
}
