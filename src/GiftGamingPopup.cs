/*
 * A popup screen that reports a web view area when pushed and closes through a button shown after
 * a delay. On push, it passes the screen area above the bottom widget to screenOnPushAction. The
 * close button calls screenOnCloseAction and then pops the screen.
 */
using System;
using System.Collections;
using UnityEngine;

public class GiftGamingPopup : IScreen
{
	public UIButton closeButton;
	public Action<Rect> screenOnPushAction;
	public Action screenOnCloseAction;

	public UIWidget botUiWidget;
	public UIRoot uiRoot;

	void Start()
	{
		closeButton.AddOnClick(ClosePopup());
		// Stays hidden until ShowCloseButtonAfterDelay's wait ends.
		closeButton.SetActiveSafe(false);
	}

	public override void OnPush()
	{
		if (screenOnPushAction != null)
			screenOnPushAction(GetWebViewRect());
		base.OnPush();
	}

	public void ShowCloseButtonAfterDelay(float delay)
	{
		StartCoroutine(ShowCloseButtonAfterDelayAsync(delay));
	}
	
	
	private Rect GetWebViewRect()
	{
		// Converts the widget height from UI units to pixels. For example, an activeHeight of 720
		// on a 1080-pixel screen gives 0.667, so a 120-unit widget becomes 180 pixels, leaving a
		// rect 900 pixels tall.
		float contentScaleFactor = (float)uiRoot.activeHeight / (float)Screen.height;
		float relativeHeight = botUiWidget.height / contentScaleFactor;
		Rect webViewRect = new Rect(Vector2.zero, new Vector2(Screen.width, Screen.height - relativeHeight));
		return webViewRect;
	}

	IEnumerator ShowCloseButtonAfterDelayAsync(float delay)
	{
		yield return new WaitForSeconds(delay);
		ShowCloseButton();
	}

	void ShowCloseButton()
	{
		closeButton.SetActiveSafe(true);
	}

	private EventDelegate ClosePopup()
	{
		return new EventDelegate(() =>
		{
			if (screenOnCloseAction != null)
				screenOnCloseAction();
			ScreenController.instance.PopScreen();
		});
	}
}
