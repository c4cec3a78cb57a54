using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Money, gold, an upgrade card, a blueprint part or a gas unit given for a result. Random card
/// types roll their card once, in randomUpgradeCard, until ResetRandomReward.
/// </summary>
[Serializable]
public class Reward
{
	public enum Type
	{
		Money,
		Premium,
		UpgradeCard,
		UpgradeCardRandom,
		UpgradeCardRandomCategory,
		UpgradeCardRandomGrade,
		UpgradePart,
		Blueprint,
		OneGas
	}

	public Type type;
	public float money;
	public int premium;
	public InfoCarData.CarClass carClass;
	public UpgradeData2.UpgradeCategory upgradeCategory;
	public UpgradeData2.UpgradeGrade upgradeGrade;
	public bool isGoldBluePrint;
	/// <summary>
	/// Rewards above 0 are handed out first, the highest first.
	/// </summary>
	public int priority;

	[NonSerialized]
	private Reward _randomUpgradeCard;
	[NonSerialized]
	private int _cards;

	public Reward()
	{
	}

	public Reward(Type type)
	{
		this.type = type;
	}

	public Reward(Reward src)
	{
		type = src.type;
		money = src.money;
		premium = src.premium;
		carClass = src.carClass;
		upgradeCategory = src.upgradeCategory;
		upgradeGrade = src.upgradeGrade;
		isGoldBluePrint = src.isGoldBluePrint;
		priority = src.priority;
		_cards = src._cards;
		if (src._randomUpgradeCard != null)
			_randomUpgradeCard = new Reward(src._randomUpgradeCard);
	}

	public Reward Copy()
	{
		return new Reward(this);
	}

	public bool IsUpgradeCard
	{
		get
		{
			return type == Type.UpgradeCard || type == Type.UpgradeCardRandom ||
				type == Type.UpgradeCardRandomCategory || type == Type.UpgradeCardRandomGrade;
		}
	}

	public int prizeCardCount
	{
		get { return IsUpgradeCard ? 1 : _cards; }
	}

	/// <summary>
	/// The card a random card type gives: the missing category or grade is rolled on first use.
	/// </summary>
	public Reward randomUpgradeCard
	{
		get
		{
			if (_randomUpgradeCard == null)
			{
				_randomUpgradeCard = new Reward(Type.UpgradeCard);
				_randomUpgradeCard.carClass = carClass;
				_randomUpgradeCard.upgradeCategory = type == Type.UpgradeCardRandom || type == Type.UpgradeCardRandomCategory ?
					(UpgradeData2.UpgradeCategory)UnityEngine.Random.Range((int)UpgradeData2.UpgradeCategory.Engine, (int)UpgradeData2.UpgradeCategory.Max) : upgradeCategory;
				_randomUpgradeCard.upgradeGrade = type == Type.UpgradeCardRandom || type == Type.UpgradeCardRandomGrade ?
					(UpgradeData2.UpgradeGrade)UnityEngine.Random.Range((int)UpgradeData2.UpgradeGrade.Common, (int)UpgradeData2.UpgradeGrade.Max) : upgradeGrade;
			}
			return _randomUpgradeCard;
		}
	}

	public void ResetRandomReward()
	{
		_randomUpgradeCard = null;
	}

	/// <summary>
	/// How rare the prize is: the card grade, or above every grade for gold and blueprints.
	/// </summary>
	public int WantedValue()
	{
		switch (type)
		{
			case Type.Premium:
				return (int)UpgradeData2.UpgradeGrade.Max;
			case Type.Blueprint:
				return (int)UpgradeData2.UpgradeGrade.Max + (isGoldBluePrint ? 2 : 1);
			case Type.UpgradePart:
				return (int)upgradeGrade;
		}
		if (IsUpgradeCard)
			return (int)(type == Type.UpgradeCard ? upgradeGrade : randomUpgradeCard.upgradeGrade);
		return 0;
	}

	/// <summary>
	/// Adds the reward to the profile, twice over with x2; the caller saves the profile.
	/// </summary>
	public void Apply(bool x2)
	{
		int times = x2 ? 2 : 1;
		switch (type)
		{
			case Type.Money:
				Money.AddIt(new Money(money * times, 0));
				break;
			case Type.Premium:
				Money.AddIt(new Money(0, premium * times));
				break;
			case Type.UpgradePart:
				for (int i = 0; i < times; i++)
					Settings.Instance.AddPremiumUpgradeCard(upgradeCategory, upgradeGrade);
				break;
			case Type.Blueprint:
				string car = BlackMarketInfo.GetCarForBlueprint(isGoldBluePrint);
				if (!string.IsNullOrEmpty(car))
					CarBlueprints.AddBlueprintPart(car, times);
				break;
			case Type.OneGas:
				for (int i = 0; i < times; i++)
					InfoCarData.instance.gasData.AddOne();
				break;
			default:
				Reward card = type == Type.UpgradeCard ? this : randomUpgradeCard;
				for (int i = 0; i < times; i++)
					Settings.Instance.AddUpgradeCard(card.carClass, card.upgradeCategory, card.upgradeGrade);
				break;
		}
	}

	/// <summary>
	/// One reward holding the money, gold and card count of the whole list.
	/// </summary>
	public static Reward GetSumReward(List<Reward> rewards)
	{
		var sum = new Reward(Type.Money);
		foreach (var r in rewards)
		{
			sum.money += r.money;
			sum.premium += r.premium;
			sum._cards += r.prizeCardCount;
		}
		return sum;
	}

	public override string ToString()
	{
		switch (type)
		{
			case Type.Money:
				return new Money(money, 0).ToString(" ", true);
			case Type.Premium:
				return new Money(0, premium).ToString(" ", true);
			case Type.UpgradeCard:
			case Type.UpgradePart:
				return string.Format("{0} {1} {2}", carClass, upgradeCategory, upgradeGrade);
		}
		if (IsUpgradeCard)
			return string.Format("{0} {1} {2}", carClass, randomUpgradeCard.upgradeCategory, randomUpgradeCard.upgradeGrade);
		return type.ToString();
	}
}
