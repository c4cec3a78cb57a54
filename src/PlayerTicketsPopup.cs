using UnityEngine;

/// <summary>
/// Lists the championship ticket codes the player holds, one a line.
/// </summary>
public class PlayerTicketsPopup : IScreen
{
	[SerializeField]
	private UILabel countLabel;

	[SerializeField]
	private UILabel ticketsLabel;

	public override void OnPush()
	{
		base.OnPush();

		countLabel.text = string.Format("x{0}", Championship.ticketsCount);
		ticketsLabel.text = Championship.tickets != null ? string.Join("\n", Championship.tickets) : string.Empty;
	}
}
