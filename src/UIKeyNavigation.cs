using System.Collections;
using UnityEngine;

/// <summary>
/// This script can be used to quickly define how to handle arrow key navigation on a per-object basis.
/// This script replaces UICamera.nextPressed script but isn't as destructive as UICamera.nextPressed script, since this script deals with selection.
/// It can be used on both buttons and input fields.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Key Navigation")]
public class UIKeyNavigation : MonoBehaviour
{
	public enum Constraint
	{
		None,
		Vertical,
		Horizontal,
		Explicit,
	}
	
	/// <summary>
	/// Holds only navigation items that were visible one frame after being enabled. Automatic
	/// neighbour search looks only at this list.
	/// </summary>
	public static BetterList<UIKeyNavigation> list = new BetterList<UIKeyNavigation>();
	
	/// <summary>
	/// Used by the navigation logic to auto-select objects that have the 'StartsSelected' flag set when the navigation gets enabled.
	/// </summary>
	public static void UpdateSelection ()
	{
		// Selection is cleared right away, but the item marked startsSelected is selected only
		// after a one-frame delay.
		UICamera.selectedObject = null;
		
		// Loop through all objects and reset their selection
		for (int i = 0; i < list.size; ++i)
		{
			UIKeyNavigation nav = list[i];
			
			nav.CheckSelection();
		}
	}
	
	public static void SelectKeyNavigation (UIKeyNavigation key)
	{
		if(key == null)
			return;
		
		// At most one item keeps startsSelected, so a later UpdateSelection restores this choice.
		UICamera.selectedObject = null;
		// Loop through all objects and reset their selection
		foreach(UIKeyNavigation nav in list)
			nav.startsSelected = false;				
		key.startsSelected = true;
		
		if (key.enabled) {
			key.CheckSelection ();
		}
	}
	
	// Reference to the behaviors we will be modifying. Set from the inspector.
	public Constraint constraint;
	public UIKeyNavigation onUp;
	public UIKeyNavigation onDown;
	public UIKeyNavigation onLeft;
	public UIKeyNavigation onRight;
	
	public GameObject onClick;
	public bool startsSelected = false;
	public bool autoDeselectToggle = false;
	public bool autoFindNeighbor = false;

	BoxCollider _collider;
	public bool checkVisibility = true;
	public bool autoSelectToggle = true;
	
	void Start ()
	{
		_collider = GetComponent<BoxCollider> ();
	}
	
	void OnEnable ()
	{
		StartCoroutine (WaitAndEnable());
	}

	IEnumerator WaitAndEnable ()
	{
		// Registration waits one frame. An item still invisible at that point is not added until
		// it is enabled again.
		yield return null;

		if (checkVisibility && !NGUITools.IsVisibleWidget (gameObject))
			yield break;
			
		list.Add (this);
		CheckSelection();
	}
	
	void CheckSelection ()
	{
		if (checkVisibility && !NGUITools.IsVisibleWidget (gameObject))
			return;

		if (startsSelected) {
			StartCoroutine (WaitOneFrameAndSelect ());
		}
	}

	IEnumerator WaitOneFrameAndSelect()
	{
		yield return null;
		// Switching to the controller scheme before selecting makes NGUI treat this as gamepad
		// navigation rather than a pointer selection.
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		SelectGO (this);
	}
	
	void OnDisable ()
	{
		// Remove this script to the master list of key navigation objects
		list.Remove(this);
	}
	
	/// <summary>
	/// Determine the object to the left
	/// </summary>
	
	UIKeyNavigation GetLeft()
	{
		if (isActiveKey(onLeft))
			return onLeft;
		else if (constraint == Constraint.Vertical || constraint == Constraint.Explicit)
			return null;
		// An inactive explicit neighbour is skipped by asking it for its own left neighbour.
		// Automatic search runs only when no neighbour is set.
		UIKeyNavigation result = (onLeft != null) ? onLeft.GetLeft() : Get(Vector3.left, true);
		
		return result;
	}
	
	/// <summary>
	/// Determine the object to the right
	/// </summary>
	
	UIKeyNavigation GetRight()
	{
		if (isActiveKey(onRight))
			return onRight;
		else if (constraint == Constraint.Vertical || constraint == Constraint.Explicit)
			return null;
		UIKeyNavigation result = (onRight != null) ? onRight.GetRight() : Get(Vector3.right, true);
		
		return result;
	}
	
	/// <summary>
	/// Determine this the object above
	/// </summary>
	
	UIKeyNavigation GetUp()
	{
		if (isActiveKey(onUp))
			return onUp;
		else if (constraint == Constraint.Horizontal || constraint == Constraint.Explicit)
			return null;
		UIKeyNavigation result = (onUp != null) ? onUp.GetUp() : Get(Vector3.up, false);
		
		return result;
	}
	
	/// <summary>
	/// Determine the object below
	/// </summary>
	
	UIKeyNavigation GetDown()
	{
		if (isActiveKey(onDown))
			return onDown;
		else if (constraint == Constraint.Horizontal || constraint == Constraint.Explicit)
			return null;
		UIKeyNavigation result = (onDown != null) ? onDown.GetDown() : Get(Vector3.down, false);
		
		return result;
	}
	
	/// <summary>
	/// Find the nearest key navigation component in the specified direction.
	/// </summary>
	
	protected UIKeyNavigation Get (Vector3 myDir, bool horizontal)
	{
		// If automatic selection should be used when no explicit delegate was provided
		if (autoFindNeighbor)
		{
			Transform trans = transform;
			// The search direction follows this object's rotation, so rotated panels navigate
			// along their own axes.
			myDir = trans.TransformDirection(myDir);
			Vector3 myCenter = GetCenter(gameObject);
			
			float mag = float.MaxValue;
			UIKeyNavigation result = null;
			
			for (int i = 0; i < list.size; ++i)
			{
				UIKeyNavigation nav = list[i];
				
				// Don't select this object
				if (nav == this) continue;

				UIButton button = nav.GetComponent<UIButton>();

				// Skip disabled buttons
				if (button != null && !button.isEnabled) continue;

				if (checkVisibility && !NGUITools.IsVisibleWidget (nav.gameObject))
					continue;
				
				// Object must be relatively located in the right direction
				Vector3 otherCenter = GetCenter(nav.gameObject) - myCenter;
				float mult = Vector3.Dot(myDir, otherCenter.normalized);
				
				// 0.707 is about cos 45°, so only candidates within 45° of the search direction
				// qualify.
				if (mult < 0.707f) continue;
				
				// Adjust the magnitude of the resulting vector based on the direction (horizontal or vertical)
				otherCenter = trans.InverseTransformDirection(otherCenter);
				
				// Doubling the off-axis offset favours items in line. In a horizontal search, an
				// offset of (10, 4) scores 100 + 64 = 164, so a candidate at (12, 0) with a score
				// of 144 wins.
				if (horizontal)
					otherCenter.y *= 2f;
				else otherCenter.x *= 2f;
				
				float sqrMag = otherCenter.sqrMagnitude;
				// Equal scores are not skipped, so on a tie the later list entry wins.
				if (sqrMag > mag) continue;
				
				result = nav;
				mag = sqrMag;
			}
			return result;
		}
		return null;
	}
	
	/// <summary>
	/// Calculate the center of the collider on the specified game object.
	/// </summary>
	
	protected static Vector3 GetCenter (GameObject go)
	{
		UIWidget widget = go.GetComponent<UIWidget>();
		
		if (widget != null)
		{
			Vector3[] corners = widget.worldCorners;
			// Corners 0 and 2 are opposite corners, so their midpoint is the widget centre,
			// whatever its pivot.
			return (corners[0] + corners[2]) * 0.5f;
		}
		return go.transform.position;
	}
	
	protected void OnKey(KeyCode key)
	{
		// Keys are ignored unless this item is active and its collider currently accepts screen
		// input.
		if(!isActiveKey(this)) return;

		OnKey_impl(key);
	}

	void OnKey_impl (KeyCode key)
	{
		UIKeyNavigation go = null;

		switch (key)
		{
		case KeyCode.LeftArrow: go = GetLeft(); break;
		case KeyCode.RightArrow: go = GetRight(); break;
		case KeyCode.UpArrow: go = GetUp(); break;
		case KeyCode.DownArrow: go = GetDown(); break;

		case KeyCode.Tab:
			// Shift+Tab tries the directions in the reverse order of plain Tab.
			if (Joystick.GetKey (KeyCode.LeftShift) || Joystick.GetKey(KeyCode.RightShift))
			{
				go = GetLeft();
				if (go == null) go = GetUp();
				if (go == null) go = GetDown();
				if (go == null) go = GetRight();
			}
			else
			{
				go = GetRight();
				if (go == null) go = GetDown();
				if (go == null) go = GetUp();
				if (go == null) go = GetLeft();
			}
			break;
		}
		
		SelectGO (go);
	}
	
	private void SelectGO(UIKeyNavigation go)
	{
		// Set the newly selection object
		if (go != null)
 		{
			go.startsSelected = true;

			if( go.autoDeselectToggle )
			{
				// The flag is read from the target, but the toggle cleared belongs to this object,
				// the one being left.
				var toggle = GetComponent<UIToggle>();
				if( toggle )
					toggle.value = false;
			}

			UICamera.selectedObject = go.gameObject;

			if (go.autoSelectToggle) {
				var toggle = go.GetComponent<UIToggle> ();
				if (toggle)
					toggle.value = true;
			}

			// startsSelected moves to the new target, so a later UpdateSelection returns to it.
			if( go != this )
				startsSelected = false;

			UICenterOnClick cClick = go.GetComponent<UICenterOnClick>();
			if( cClick != null )
				cClick.OnClick();

		}
	}
	
	protected void OnClick () {
		// An active onClick target takes the selection. Otherwise, outside controller mode, a
		// click selects this item.
		if(NGUITools.GetActive(this) && NGUITools.GetActive(onClick)) UICamera.selectedObject = onClick;
		else if(UICamera.currentScheme != UICamera.ControlScheme.Controller) SelectGO(this);
	}
	
	bool isActiveKey(UIKeyNavigation key)
	{
		return (NGUITools.GetActive(key) && ScreenController.ScreenInput.CheckColliderInput(key._collider));
	}
	
	public void CheckFirstOrLast(KeyCode key)
	{
		UIKeyNavigation go = null;
		if(key==KeyCode.RightArrow)go = onLeft;
		if(key==KeyCode.LeftArrow)go = onRight;
		
		// The neighbour checked lies opposite the key, so this item is selected only when it is
		// the end of the row on that side.
		if(go == null) SelectGO(this);
	}
}
