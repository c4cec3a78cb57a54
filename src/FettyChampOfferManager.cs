using System;
using UnityEngine;

/// <summary>
/// Sells the car of the current championship week for the cash and gold of its offer.
/// </summary>
public static class FettyChampOfferManager
{
	/// <summary>
	/// Buys the week car with its first street preset and makes it current; without the money the
	/// bank opens. onResult gets whether the car was bought.
	/// </summary>
	public static void BuyCurrentWeekOffer(Action<bool> onResult)
	{
		FettyChampSetting.WeekCar weekCar = Championship.fettyChampSettings.currentWeekCar;
		Money price = new Money(weekCar.offer.cash, weekCar.offer.gold);
		bool bought = false;
		if (!Settings.Instance.HasCar(weekCar.id))
		{
			if (price.SpendIt(Money.SpendType.ChampionshipDayCar))
			{
				CarVisualSettings visualSettings = CarVisualSettings.LoadSettingsByCarName(weekCar.id, true);
				int presetId = visualSettings.Presets.Find(p => !p.RaceOnly).Id;
				Settings.Instance.AddCar(weekCar.id, presetId, UpgradeData2.UpgradeGrade.Nothing, false, false);
				Settings.Instance.profile.CurrentCar = weekCar.id;
				Settings.Instance.SaveProfile();
				bought = true;
			}
			else
			{
				ScreenController.instance.ShowBank(ScreenController.Transition2Bank.FettyChampNeedSpecificCar, price);
			}
		}
		if (onResult != null)
		{
			onResult(bought);
		}
	}
}
