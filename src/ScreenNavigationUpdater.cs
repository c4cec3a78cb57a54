/*
 * Keeps NGUI key navigation in step with the screen stack when a joystick is connected. On each
 * stack change it refreshes the selection if this object is the current screen, and otherwise
 * clears it. Without a joystick, every UIKeyNavigation below this object is disabled once at
 * Start.
 */
using UnityEngine;

public class ScreenNavigationUpdater : MonoBehaviour
{
	//when screen activated - update UIKeyNavigation nodes
	//when disactivated - lose current selection

	private EventDelegate dlgt;

	[Tooltip("if empty compare gameObject name")]
	[SerializeField]
	private string scriptName;

	private ScreenController screenController
	{
		get { return ScreenController.instance; }
	}

	private void Start()
	{
		if (InputWrapper.isJoystickConnected)
		{
			dlgt = new EventDelegate(UpdateNavigation);
			screenController.onScreenStackChanged.Add(dlgt);

			UIKeyNavigation.UpdateSelection();
		}
		else
		{
			UIKeyNavigation[] navigation = GetComponentsInChildren<UIKeyNavigation>();
			foreach (UIKeyNavigation kn in navigation)
				kn.enabled = false;
		}

	}

	private void UpdateNavigation()
	{
		if (screenController.currentScreen == scriptName || screenController.currentScreen == name)
			UIKeyNavigation.UpdateSelection();
		else
			UICamera.selectedObject = null;

	}

	private void OnDestroy()
	{
		// Skipped when the controller instance no longer exists.
		if (screenController != null)
			screenController.onScreenStackChanged.Remove(dlgt);
	}
}
