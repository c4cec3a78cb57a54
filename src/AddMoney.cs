/*
 * Button that opens the bank screen for the configured money type from the current screen; on
 * enable it enables the button and replays its animation clip if there is one.
 */
using UnityEngine;

public class AddMoney : MonoBehaviour
{
	UIButton _cachedButton;

	#region Inspector Variables

	[SerializeField]
	Money.Type type = Money.Type.Premium;

	#endregion


	#region Methods

	void Awake()
	{
		_cachedButton = GetComponent<UIButton>();
	}

	void OnEnable()
	{
		// This uses the Unity object's implicit bool, so a missing ScreenController deactivates
		// this object.
		gameObject.SetActive(ScreenController.instance);
		var isBankScreen = ScreenController.instance && ScreenController.instance.currentScreen == "Bank";
		isBankScreen = false;
		if (_cachedButton)
		{
			_cachedButton.isEnabled = !isBankScreen;
		}
		if (GetComponent<Animation>())
		{
			if (isBankScreen)
			{
				GetComponent<Animation>().Stop();
			}
			else if (GetComponent<Animation>().clip)
			{
				GetComponent<Animation>().Play(GetComponent<Animation>().clip.name);
			}
		}
	}

	void OnClick()
	{
		if (_cachedButton && _cachedButton.isEnabled)
		{
			var curScreen = ScreenController.instance.current;
			ScreenController.instance.ShowBank(curScreen.name, this.type);
		}
	}
	#endregion
}
