/*
 * A screen whose button, when assigned, opens the privacy policy page in the browser.
 */
using UnityEngine;

public class PolicyUpdate : IScreen
{
	public UIButton urlButton;

	void Start()
	{
		if (urlButton)
			urlButton.onClick.Add(new EventDelegate(OpenUrl));
	}

	private void OpenUrl()
	{
		Application.OpenURL("http://studio.example/about-us/privacy-policy/");
	}
}
