/*
 * Popup shown after a false start: on enable it switches off the result screen's input and the car
 * info panel, then offers one of two relaunches. The first is a free relaunch through a start
 * insurance booster or free false starts; the second is a paid relaunch priced from the booster
 * table. The use and cancel buttons each get two click delegates in Start, so input is restored
 * after their own handler runs. Cancel ends the game through the first current stage.
 */
using UnityEngine;

public class FalseStartScreen : IScreen
{
	public UIButton useBooster;

	public UIButton payAndRelaunch;

	public UIButton cancel;

	public UILabel priceText;

	public UILabel buttonText;

	private Money relaunchPrice;

	private void Start()
	{
		useBooster.AddOnClick(new EventDelegate(Use));
		useBooster.AddOnClick(new EventDelegate(ActivateInput));
		payAndRelaunch.AddOnClick(new EventDelegate(PayAndRelaunch));
		cancel.AddOnClick(new EventDelegate(Cancel));
		cancel.AddOnClick(new EventDelegate(ActivateInput));
	}

	private void ActivateInput()
	{
		if (CarInfoDesk.Instance != null)
		{
			CarInfoDesk.Instance.gameObject.SetActive(true);
		}
		ResultScreen screen = ScreenController.instance.GetScreen<ResultScreen>();
		ScreenInputSupport.SetInput(screen, true);
	}

	private void DeactivateInput()
	{
		if (CarInfoDesk.Instance != null)
		{
			CarInfoDesk.Instance.gameObject.SetActive(false);
		}
		ResultScreen screen = ScreenController.instance.GetScreen<ResultScreen>();
		ScreenInputSupport.SetInput(screen, false);
	}

	private void OnEnable()
	{
		if (!Tournament.current)
		{
			return;
		}
		DeactivateInput();
		if (Tournament.current.boosters.Contains(BoosterData.Type.StartInsurance) || Tournament.current.freeFalseStart)
		{
			useBooster.gameObject.SetActive(true);
			payAndRelaunch.gameObject.SetActive(false);
			cancel.isEnabled = false;
			if ((bool)buttonText)
			{
				int usesLeft = 1;
				int usesTotal = 1;
				if (!Tournament.current.boosters.Contains(BoosterData.Type.StartInsurance))
				{
					// With freeFalseStart 3 and falseStartCount 1 this gives 3 - 1 + 1 = 3, so the
					// label reads USE 3/3.
					usesLeft = Tournament.current.tournamentData.freeFalseStart - Tournament.current.falseStartCount + 1;
					usesTotal = Tournament.current.tournamentData.freeFalseStart;
				}
				else
				{
					usesLeft = Tournament.current.boosters.Amount(BoosterData.Type.StartInsurance);
					usesTotal = 5;
				}
				buttonText.text = string.Format(LocaleContainer.Process("USE {0}/{1}"), usesLeft, usesTotal);
			}
		}
		else
		{
			// The booster table is reloaded on demand so the relaunch price lookup below has data.
			if (!UpgradeData2.dataIsLoaded)
			{
				UpgradeData2.ReloadTables();
			}
			relaunchPrice = new Money(0.0, UpgradeData2.boosterData.GetValue("StartInsuranceInRace", "PremiumPrice"));
			priceText.text = relaunchPrice.premium.ToString();
			useBooster.gameObject.SetActive(false);
			payAndRelaunch.gameObject.SetActive(true);
			cancel.isEnabled = true;
		}
	}

	private void Use()
	{
		// UseBooster is called first, so the booster path is attempted even when free false starts
		// are also allowed.
		if (Tournament.current.UseBooster(BoosterData.Type.StartInsurance) || Tournament.current.freeFalseStart)
		{
			Tournament.current.StartStatSaver();
			ScreenController.instance.PopScreen();
			ActionButton.Restart();
		}
	}

	private void PayAndRelaunch()
	{
		// If the premium cannot be spent, the bank opens with this price instead of relaunching.
		if (relaunchPrice.SpendIt(Money.SpendType.FalseStartRelaunch))
		{
			GameEvents.Push(GameEvents.Event.BuyRaceRestart, "Chapter", Career.currentChapter.ToString(), "RaceNumber", Tournament.current.RoundPlayed().ToString(), "Purchased", "FalseStart", "Lvl", Fame.instance.level.ToString());
			// LaunchRestart is set only on the paid path; the booster path starts the stat saver
			// instead.
			Tournament.current.LaunchRestart = true;
			ScreenController.instance.PopScreen();
			ActionButton.Restart();
		}
		else
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.FalseStartRelaunch, relaunchPrice);
		}
	}

	private void Cancel()
	{
		StagesManager.CurrentStages()[0].GameOver();
	}
}
