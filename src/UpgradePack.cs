/*
 * Draws the contents of an upgrade pack. Each pack list yields at most one weighted reward, copied
 * count times. Each entry of numCardOfDifferentCategories then contributes that many distinct
 * categories from a fresh shuffle. Those categories are handed out in order to the random-category
 * upgrade cards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradePack : MonoBehaviour
{
	[Serializable]
	public class PossibleReward
	{
		public Reward reward = new Reward();

		public float possibility = 1f;

		public int count = 1;
	}

	[Serializable]
	public class PackList
	{
		public List<PossibleReward> possibleRewards = new List<PossibleReward>();
	}

	public string title;

	public InfoCarData.CarClass carClass;

	public Money.Type priceType;

	public Money price;

	public List<PackList> packList = new List<PackList>();

	public List<int> numCardOfDifferentCategories = new List<int>();

	public List<Reward> GetRewards()
	{
		List<Reward> list = new List<Reward>();
		foreach (PackList pack in packList)
		{
			// One roll per list, minus the running weights; e.g. weights 0.5 and 0.5 with roll 0.7
			// give 0.2 then -0.3, so the second reward wins, and if the weights sum below the roll
			// the list adds nothing.
			float roll = UnityEngine.Random.value;
			for (int i = 0; i < pack.possibleRewards.Count; i++)
			{
				roll -= pack.possibleRewards[i].possibility;
				if (roll <= 0f)
				{
					Reward reward = pack.possibleRewards[i].reward;
					for (int j = 0; j < pack.possibleRewards[i].count; j++)
					{
						list.Add(reward.Copy());
					}
					break;
				}
			}
		}
		List<UpgradeData2.UpgradeCategory> chosenCategories = new List<UpgradeData2.UpgradeCategory>();
		foreach (int item in numCardOfDifferentCategories)
		{
			List<UpgradeData2.UpgradeCategory> shuffledCategories = new List<UpgradeData2.UpgradeCategory>();
			for (UpgradeData2.UpgradeCategory upgradeCategory = UpgradeData2.UpgradeCategory.Engine; upgradeCategory < UpgradeData2.UpgradeCategory.MaxCategory; upgradeCategory++)
			{
				shuffledCategories.Add(upgradeCategory);
			}
			shuffledCategories = shuffledCategories.Shuffle();
			// Each value must not exceed the number of categories from Engine up to MaxCategory,
			// because it indexes one shuffled list.
			for (int i2 = 0; i2 < item; i2++)
			{
				chosenCategories.Add(shuffledCategories[i2]);
			}
		}
		foreach (Reward reward in list)
		{
			// Once the chosen categories run out, the remaining random-category cards keep the
			// category they already had.
			if (reward.type == Reward.Type.UpgradeCardRandomCategory && chosenCategories.Count > 0)
			{
				reward.upgradeCategory = chosenCategories[0];
				reward.randomUpgradeCard.upgradeCategory = chosenCategories[0];
				chosenCategories.RemoveAt(0);
			}
		}
		return list;
	}
}
