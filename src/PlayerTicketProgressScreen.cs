using UnityEngine;

/// <summary>
/// Shows how many tickets the player's current championship place earns, and what the next prize
/// group gives and how far it is.
/// </summary>
public class PlayerTicketProgressScreen : IScreen
{
	[SerializeField]
	private UILabel ticketsLabel;

	[SerializeField]
	private UILabel nextTicketsLabel;

	[SerializeField]
	private UILabel tillNextLabel;

	[SerializeField]
	private string tillNextFormat = "{0} PLACES TO TOP {1}%";

	public override void OnPush()
	{
		base.OnPush();

		Repaint();
	}

	private void Repaint()
	{
		if (!Championship.isFettyChamp)
			return;

		var championship = Championship.Instance;
		var prizes = championship.Status.Prizes;
		int index = championship.currentPrizeIndex;
		// An unrated player, or one below every prize group, earns no tickets yet.
		ticketsLabel.text = string.Format("x{0}", championship.isRated && index < prizes.Count ? prizes[index].Tickets : 0);

		// The top group has no next group.
		bool hasNext = index > 0 && index <= prizes.Count;
		nextTicketsLabel.gameObject.SetActive(hasNext);
		if (hasNext)
			nextTicketsLabel.text = string.Format("x{0}", prizes[index - 1].Tickets);

		tillNextLabel.text = Championship.GetTillNextPlaceTxt(LocaleContainer.Process(tillNextFormat));
	}
}
