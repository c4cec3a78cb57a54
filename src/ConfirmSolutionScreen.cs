/*
 * Shows a support solution's message with confirm and cancel buttons; the static solution must be
 * set before the screen is pushed, and both buttons pop the screen and clear it, confirm applying
 * it first and cancel dropping the profile's pending request id.
 */
using UnityEngine;

public class ConfirmSolutionScreen : IScreen
{
	[SerializeField]
	private UIButton ok;

	[SerializeField]
	private UIButton cancel;

	[SerializeField]
	private UILabel message;

	public static NetworkModel.Support.Solution solution
	{
		get;
		set;
	}

	private void Awake()
	{
		ok.AddOnClick(new EventDelegate(OnOk));
		cancel.AddOnClick(new EventDelegate(OnCancel));
	}

	public override void OnPush()
	{
		base.OnPush();
		if (solution.Message != null)
		{
			message.text = solution.Message;
		}
		else
		{
			message.text = string.Empty;
		}
	}

	private void OnOk()
	{
		ScreenController.instance.PopScreen(1);
		SupportRequest.ApplySolution(solution);
		solution = null;
	}

	private void OnCancel()
	{
		ScreenController.instance.PopScreen(1);
		Settings.Instance.profile.ServiceData.RequestId = null;
		solution = null;
	}
}
