using System;
using UnityEngine;

/// <summary>
/// An offer to race-upgrade one of the player's cars: the parts in modsList plus money, for the
/// price of a shop product. OnUpdateOfferLure tells when it starts or ends.
/// </summary>
[Serializable]
public class OfferUpgradeCarLure : OfferBase
{
	public int addCommon;
	public int addPremium;
	public UpgradeData2.UpgradeList modsList = new UpgradeData2.UpgradeList(true);

	public event Action<OfferUpgradeCarLure> OnUpdateOfferLure;

	private bool _running;

	public Money addMoney
	{
		get { return new Money(addCommon, addPremium); }
	}

	/// <summary>
	/// This offer while it runs for a car the player owns, else null.
	/// </summary>
	public OfferUpgradeCarLure GetRunningLure()
	{
		return IsRunning() && Settings.Instance.HasCar(GetOfferData().CarName) ? this : null;
	}

	/// <summary>
	/// Raises OnUpdateOfferLure when the offer has started or ended since the last check.
	/// </summary>
	public void Check()
	{
		bool running = GetRunningLure() != null;
		if (running != _running)
		{
			_running = running;
			if (OnUpdateOfferLure != null)
			{
				OnUpdateOfferLure(GetRunningLure());
			}
		}
	}

	/// <summary>
	/// What the product saves the player, for the offer's own car only.
	/// </summary>
	public string GetSavingPrice(string carModel)
	{
		NetworkModel.OfferData data = GetOfferData();
		return data != null && data.CarName == carModel ? product.GetSavingPriceFetty() : string.Empty;
	}

	/// <summary>
	/// Adds the money, and fits each part of modsList over a weaker one in the same slot of the car.
	/// </summary>
	protected override void Give()
	{
		Money.AddIt(addMoney);
		NetworkModel.Car car = Settings.Instance.GetMyCar(GetOfferData().CarName);
		UpgradeData2.UpgradeList upgrades = new UpgradeData2.UpgradeList(car.Upgrades);
		for (UpgradeData2.UpgradeCategory category = UpgradeData2.UpgradeCategory.Engine; category < UpgradeData2.UpgradeCategory.Max; category++)
		{
			for (int i = 0; i < upgrades.maxUpgradeCount; i++)
			{
				int grade = modsList.values(category)[i].Grade;
				if (grade > upgrades.values(category)[i].Grade)
				{
					upgrades.SetUpgrade(category, (UpgradeData2.UpgradeGrade)grade, i);
				}
			}
		}
		upgrades.turboCharged |= modsList.turboCharged;
		upgrades.nitroSystem |= modsList.nitroSystem;
		car.Upgrades = upgrades.ToNetworkModel();
	}
}
