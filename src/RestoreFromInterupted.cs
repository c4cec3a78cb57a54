/*
 * Popup offering to restore an interrupted tournament for a premium price read from the booster
 * table. Enabling it wires the OK and leave buttons, turns off their ActionButton components and
 * shows the price. Buying restores the saved tournament and pushes the underground screen if
 * restoration succeeds. A failed spend opens the bank, and leaving clears the profile's saved
 * tournament and saves the profile.
 */
using System;
using UnityEngine;

public class RestoreFromInterupted : IScreen
{
	public UIButton ok;

	public UIButton leave;

	public UILabel priceLabel;

	[NonSerialized]
	public TournamentData data;

	[NonSerialized]
	public MusicController tournamentMusic;

	private Money restartPrice;

	private EventDelegate onAnotherTry;

	private EventDelegate onLeave;

	private void OnEnable()
	{
		// Delegates are created once and reused across enables.
		if (onAnotherTry == null)
		{
			onAnotherTry = new EventDelegate(BuyAnotherTry);
		}
		if (onLeave == null)
		{
			onLeave = new EventDelegate(Discard);
		}
		ok.AddOnClick(onAnotherTry);
		leave.AddOnClick(onLeave);
		if (!UpgradeData2.dataIsLoaded)
		{
			UpgradeData2.ReloadTables();
		}
		ActionButton[] components = ok.GetComponents<ActionButton>();
		foreach (ActionButton actionButton in components)
		{
			actionButton.enabled = false;
		}
		ActionButton[] components2 = leave.GetComponents<ActionButton>();
		foreach (ActionButton actionButton2 in components2)
		{
			actionButton2.enabled = false;
		}
		restartPrice = new Money(0.0, UpgradeData2.boosterData.GetValue("RestarAfterRace", "PremiumPrice"));
		priceLabel.text = restartPrice.premium.ToString();
	}

	private void BuyAnotherTry()
	{
		// With no saved tournament there is nothing to restore, so the popup just closes without
		// charging.
		if (Settings.Instance.profile.CurrentTournament == null)
		{
			ScreenController.instance.PopScreen();
			return;
		}
		if (restartPrice.SpendIt(Money.SpendType.RestoreUndeground))
		{
			// The popup closes before the tournament is restored, and only a restored tournament
			// pushes the underground screen afterwards.
			ScreenController.instance.PopScreen();
			Tournament.RestoreTournamentData();
			switch (Tournament.RestoreTournament(data, tournamentMusic))
			{
			case Tournament.RestoreResult.Restored:
				ScreenController.instance.PushScreen<UndergroundScreen>(true);
				break;
			}
		}
		else
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.RestoreInterupted, restartPrice);
		}
	}

	private void Discard()
	{
		// Saving right after clearing keeps the stored profile from still holding the abandoned
		// tournament.
		Settings.Instance.profile.CurrentTournament = null;
		Settings.Instance.SaveProfile();
		ScreenController.instance.PopScreen();
	}
}
