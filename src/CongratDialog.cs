using System;
using UnityEngine;

/// <summary>
/// One-button message popup with a title. The screen is shared, so each ShowDialog replaces the
/// text, title and callback of the last one.
/// </summary>
public class CongratDialog : IScreen
{
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UIButton okButton;

	[NonSerialized]
	EventDelegate onOk;
	string defaultTitle;

	void Awake()
	{
		// A dialog shown without a title keeps the one the screen was made with.
		defaultTitle = titleLabel.text;
		okButton.onClick.Add(new EventDelegate(OnOk));
	}

	/// <summary>
	/// The dialog is popped before the callback runs, so a screen the callback pushes lands on top.
	/// </summary>
	void OnOk()
	{
		PopMe();
		if (onOk != null)
			onOk.Execute();
	}

	public static void ShowDialog(string text, EventDelegate.Callback callback)
	{
		ShowDialog(text, new EventDelegate(callback));
	}

	public static void ShowDialog(string text, EventDelegate del = null, string title = null)
	{
		CongratDialog dialog = ScreenController.instance.GetScreen<CongratDialog>(true);
		dialog.messageLabel.text = text;
		dialog.titleLabel.text = title ?? dialog.defaultTitle;
		dialog.onOk = del;
		ScreenController.instance.PushScreen(dialog.name, false, true);
	}
}
