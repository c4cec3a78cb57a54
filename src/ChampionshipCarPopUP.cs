/*
 * Popup for choosing a championship car. It embeds CarBuyNotInStore for buying and shows a select
 * button once the player owns the car. Buying and selecting share one path: it sets the profile's
 * current car, prepares the tournament opponents again, and returns to the underground screen if
 * that screen is in the stack; otherwise it repaints the rules screen and pops this popup. Repaint
 * must run first to set the car id.
 */
using System;
using UnityEngine;

public class ChampionshipCarPopUP : IScreen
{
	[SerializeField]
	private CarBuyNotInStore carBuy;
	[SerializeField]
	private UIButton selectBtn;

	private String _carID;

	private void Awake ()
	{
		selectBtn.AddOnClick(selectBtn_onclick);
		carBuy.onBuyCar += onBuyCar;
	}

	private void onBuyCar (string carID)
	{
		selectBtn_onclick ();
	}

	private void selectBtn_onclick ()
	{
		var updated = UpdateUnderground ();
		if (!updated)
		{
			var rulesScreen = ScreenController.instance.GetScreen<ChampionshipRulesScreen> (true);
			if (rulesScreen != null)
			{
				rulesScreen.Repaint ();
			}
			ScreenController.instance.PopScreen (1);
		}
	}

	/// <summary>
	/// Returns true only when it popped back to the underground screen. The current car is set in
	/// every case, even with no current tournament.
	/// </summary>
	private bool UpdateUnderground ()
	{
		Settings.Instance.profile.CurrentCar = _carID;
		if (!Tournament.current)
		{
			return false;
		}
		Tournament.PrepareOpponents (Tournament.current, false);
		if (ScreenController.instance.ScreenInStack<UndergroundScreen> ())
		{
			ScreenController.instance.PopScreenTo<UndergroundScreen> ();
			var screen = ScreenController.instance.current as UndergroundScreen;
			screen.Repaint ();
			return true;
		}
		return false;
	}

	public void Repaint (string carID)
	{
		_carID = carID;
		carBuy.Repaint(_carID);
		var isPlayerCar = Settings.Instance.HasCar (_carID);
		selectBtn.gameObject.SetActive (isPlayerCar);
	}
}
