/*
 * Shows one cell per booster type for the current tournament, where the player can buy a booster
 * or see the ones they already own with a countdown or a remaining count. Repaint reads
 * currentBoosters and sets each cell's animator flags, buy button, descriptions and icon, and it
 * rebinds the purchase handlers on every pass. BuyBooster spends the price, adds the booster,
 * writes the boosters into the profile, logs a purchase event, saves, and then repaints. When a
 * timed booster is owned, a coroutine refreshes its timer label every frame and repaints once the
 * booster expires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UndergroundBoosterScreen : IScreen
{
	[Serializable]
	public class BoosterCell
	{
		public BoosterData.Type boosterType;

		public Animator animator;

		public UIButton buyButton;

		public UIWidget ownInfo;

		[NonSerialized]
		internal UILabel timer;

		public UISprite icon;

		public GameObject unavailable;

		public UILabel defaultDescr;

		public UILabel versusDescr;
	}

	public UIButton raceButton;

	[SerializeField]
	public ToggleSelector toggleSelector;

	[Space(10f)]
	public List<BoosterCell> cells = new List<BoosterCell>();

	private int runnerId;

	/// <summary>
	/// With no current tournament, every access returns a new empty container, so nothing added
	/// through it carries over to the next access.
	/// </summary>
	public static BoosterData.BoostersContainer currentBoosters => (!(Tournament.current != null)) ? new BoosterData.BoostersContainer() : Tournament.current.boosters;

	private void Awake()
	{
		if ((bool)raceButton)
		{
			raceButton.onClick.Add(new EventDelegate(OnRace));
		}
	}

	private void OnEnable()
	{
		if (!(Tournament.current == null))
		{
			Repaint(fromStart: true);
		}
	}

	/// <summary>
	/// VPBooster is offered only on championship days, and Restart is not offered in versus mode.
	/// ImprovedNitroSystem needs the current car to have the RaceMod or NitroSystem upgrade. Every
	/// other type is always available.
	/// </summary>
	private bool Available(BoosterData.Type boosterType)
	{
		if (boosterType == BoosterData.Type.VPBooster && !Championship.IsChampionshipDay())
		{
			return false;
		}
		if (boosterType == BoosterData.Type.Restart && Tournament.current.VersusMode)
		{
			return false;
		}
		if (boosterType == BoosterData.Type.ImprovedNitroSystem)
		{
			return Settings.Instance.currentCar.Upgrades.RaceMod || Settings.Instance.currentCar.Upgrades.NitroSystem;
		}
		return true;
	}

	public void Repaint()
	{
		Repaint(fromStart: false);
	}

	public void Repaint(bool fromStart)
	{
		bool hasTimer = false;
		foreach (BoosterCell cell in cells)
		{
			int amount = currentBoosters.Amount(cell.boosterType);
			bool owned = currentBoosters.Contains(cell.boosterType);
			bool available = Available(cell.boosterType);
			cell.animator.SetBool("available", available);
			cell.animator.SetBool("fromStart", fromStart);
			cell.animator.SetBool("owned", owned);
			cell.buyButton.gameObject.SetActive(available && !owned);
			// The handlers are cleared before the optional re-add, so repeated repaints never
			// stack several purchase handlers on one button.
			cell.buyButton.onClick.Clear();
			if ((bool)cell.ownInfo)
			{
				cell.ownInfo.gameObject.SetActive(owned);
				if (owned && cell.boosterType == BoosterData.Type.StartInsurance)
				{
					UILabel label = cell.ownInfo.GetComponentInChildren<UILabel>();
					if ((bool)label)
					{
						// Shows the remaining uses against the pack size. An amount of zero leaves
						// the label empty.
						label.text = ((amount != 0) ? $"{amount} / {BoosterData.FlaseStartInsurancePack}" : string.Empty);
					}
				}
				else if (owned)
				{
					// For any other owned booster, the child label becomes a timer that
					// TimeLeftUpdate writes to, and hasTimer makes sure that coroutine starts.
					cell.timer = cell.ownInfo.GetComponentInChildren<UILabel>();
					hasTimer = true;
				}
			}
			if ((bool)cell.unavailable)
			{
				cell.unavailable.SetActive(!available && !owned);
			}
			if (available && !owned)
			{
				cell.buyButton.GetComponentInChildren<UILabel>().text = BoosterData.GetBoosterPrice(cell.boosterType).ToString(" ", true);
				// Copying the type into a local means the purchase closure keeps the value it had
				// at repaint time.
				BoosterData.Type boosterType = cell.boosterType;
				cell.buyButton.onClick.Add(new EventDelegate(delegate
				{
					BuyBooster(boosterType);
				}));
				// When SingleMode is true, the versus description replaces the default one.
				cell.defaultDescr.gameObject.SetActive(!SingleMode(cell.boosterType));
				cell.versusDescr.gameObject.SetActive(SingleMode(cell.boosterType));
			}
			else
			{
				cell.defaultDescr.gameObject.SetActive(value: false);
				cell.versusDescr.gameObject.SetActive(value: false);
			}
			cell.icon.gameObject.SetActive(owned);
		}
		if (hasTimer)
		{
			StartCoroutine(TimeLeftUpdate());
		}
	}

	private IEnumerator TimeLeftUpdate()
	{
		// Incrementing runnerId makes any older updater fail its loop check on its next pass, so
		// repeated repaints leave only the newest coroutine running.
		int currRunner = ++runnerId;
		bool active = true;
		bool repaint = false;
		while (currRunner == runnerId && active && !repaint)
		{
			active = false;
			foreach (BoosterCell cell in cells)
			{
				float time = currentBoosters.TimeLeft(cell.boosterType);
				if (time > Mathf.Epsilon)
				{
					// For example, 125.7 seconds becomes 2 minutes and 5 seconds, which is shown
					// as "2 : 05".
					int mins = (int)time / 60;
					int secs = (int)time % 60;
					if ((bool)cell.timer)
					{
						cell.timer.text = string.Format((secs >= 10) ? "{0} : {1}" : "{0} : 0{1}", mins, secs);
					}
					active = true;
					continue;
				}
				// When an expired cell still holds a timer, its info is hidden and a repaint is
				// requested. This ends the loop after the current frame.
				if ((bool)cell.timer)
				{
					cell.timer = null;
					cell.ownInfo.gameObject.SetActive(value: false);
					repaint = true;
				}
			}
			yield return null;
		}
		if (repaint)
		{
			Repaint();
		}
	}

	public static void PurchaseEvent(BoosterData.Type boosterType)
	{
		// Last stays as the event for any type that the switch does not list.
		GameEvents.Event e = GameEvents.Event.Last;
		switch (boosterType)
		{
		case BoosterData.Type.Nitromethane:
			e = GameEvents.Event.BuyBoosterNitromethane;
			break;
		case BoosterData.Type.StartInsurance:
			e = GameEvents.Event.BuyBoosterInsurance;
			break;
		case BoosterData.Type.Restart:
			e = GameEvents.Event.BuyBoosterProtection;
			break;
		case BoosterData.Type.ImprovedNitroSystem:
			e = GameEvents.Event.BuyBoosterSuperNitro;
			break;
		case BoosterData.Type.VPBooster:
			e = GameEvents.Event.BuyBoosterVP;
			break;
		}
		// RaceNumber is the number of rounds won plus one.
		GameEvents.Push(e, "Type", SingleMode(boosterType) ? "SinglePack" : "MainPack", "Chapter", Career.currentChapter.ToString(), "RaceNumber", (Tournament.current.RoundWon() + 1).ToString(), "Lvl", Fame.instance.level.ToString());
	}

	/// <summary>
	/// VPBooster always counts as the main pack. Every other type follows the tournament's versus
	/// mode.
	/// </summary>
	private static bool SingleMode(BoosterData.Type boosterType)
	{
		if (boosterType == BoosterData.Type.VPBooster)
		{
			return false;
		}
		return Tournament.current.VersusMode;
	}

	private void BuyBooster(BoosterData.Type boosterType)
	{
		// An owned booster is not bought again, but the selector still advances and the cells are
		// still repainted.
		if (!currentBoosters.Contains(boosterType))
		{
			Money boosterPrice = BoosterData.GetBoosterPrice(boosterType);
			if (boosterPrice.SpendIt(Money.SpendType.Booster))
			{
				if (boosterType == BoosterData.Type.StartInsurance)
				{
					// Start insurance is stored as a pack of uses, with no duration and no start
					// time.
					currentBoosters.Add(boosterType, 0f, BoosterData.FlaseStartInsurancePack, 0L);
				}
				else if (!SingleMode(boosterType))
				{
					// A timed booster records its duration, its amount and the current UTC ticks
					// as its start time.
					currentBoosters.Add(boosterType, BoosterData.GetBoosterDuration(boosterType), BoosterData.GetBoosterAmount(boosterType), DateTime.UtcNow.Ticks);
				}
				else
				{
					currentBoosters.AddRound(boosterType);
				}
				// The tournament's boosters are copied into the profile before it is saved.
				Settings.Instance.profile.Boosters = Tournament.current.boosters.AsNetwork(false);
				PurchaseEvent(boosterType);
				Settings.Instance.SaveProfile();
			}
			else
			{
				// If the spend fails, the bank opens, tagged with the booster type and showing the
				// missing price.
				ScreenController.instance.ShowBank("Booster_" + boosterType, boosterPrice);
			}
		}
		if ((bool)toggleSelector)
		{
			toggleSelector.SelectNext();
		}
		Repaint();
	}

	private void OnRace()
	{
		Tournament.current.NextRound();
	}
}
