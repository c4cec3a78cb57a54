/*
 * Picks random black-market rewards by weighted roulette selection: a car class for an upgrade
 * part, an upgrade category for a class, and a car for a blueprint. Each picker first sums its
 * weights, then subtracts each candidate's share from one uniform draw until the value reaches
 * zero, so the weight helpers run twice per candidate. Weights come from the highest unlocked map,
 * the championship schedule and the player's profile. The pack types hold crate price, currency
 * and count data.
 */
using UnityEngine;
using System;

public static class BlackMarketInfo
{
    public const float SPECIAL_BLUEPRINT_CAR_PROBABILITY = 0.6f;

    /// <summary>
    /// Maps the highest available map index onto the class enum as an offset from CLASS_E, so map 0
    /// gives CLASS_E and map 2 gives the class two steps after it in enum order.
    /// </summary>
    public static InfoCarData.CarClass maxAvailableCarClass
    {
        get 
        {
            var mss = ScreenController.instance.GetScreen<MapScreen>(true);
            var map = mss.mapSelector.maxAvailableMap;

            var k = (int)InfoCarData.CarClass.CLASS_E + map;
            return (InfoCarData.CarClass)k;
        }
    }

    
    /// <summary>
    /// Weights each category by the number of Nothing-grade slots it has, summed over the profile's
    /// cars of this class, then draws one category; Drivetrain is returned if the draw passes every
    /// category.
    /// </summary>
    public static UpgradeData2.UpgradeCategory GetMostPossibleCategoryForCarClass(InfoCarData.CarClass carClass )
    {        
        int m = 0;        
        foreach (var car in Settings.Instance.profile.Cars)
        {
            if (InfoCarData.CarClassByName(car.Model) == carClass)
            {
                var ul = new UpgradeData2.UpgradeList(car.Upgrades);
                for (UpgradeData2.UpgradeCategory c = UpgradeData2.UpgradeCategory.Engine; c < UpgradeData2.UpgradeCategory.Max; ++c)
                {
                    m += ul.Count(c, UpgradeData2.UpgradeGrade.Nothing);
                }                
            }
        }        

        var rnd = UnityEngine.Random.value;
        foreach (var car in Settings.Instance.profile.Cars)
        {
            if (InfoCarData.CarClassByName(car.Model) == carClass)
            {
                var ul = new UpgradeData2.UpgradeList(car.Upgrades);                
                for (UpgradeData2.UpgradeCategory c = UpgradeData2.UpgradeCategory.Engine; c < UpgradeData2.UpgradeCategory.Max; ++c)
                {
                    rnd -= (float)ul.Count(c, UpgradeData2.UpgradeGrade.Nothing) / (float)m;
                    if (rnd <= 0)
                    {
                        return c;
                    }
                }
            }
        }

        return UpgradeData2.UpgradeCategory.Drivetrain;
    }

	/// <summary>
	/// Draws a class from CLASS_E up to but not including CLASS_U, in proportion to
	/// GetWeightForCarClassUpgradeParts; All is returned if the draw passes every class.
	/// </summary>
	public static InfoCarData.CarClass GetMostPossibleCarClassForUpgradePart()
	{
		int weight = 0;
		for (int carClass = (int)InfoCarData.CarClass.CLASS_E; carClass < (int)InfoCarData.CarClass.CLASS_U; ++carClass)
        {
			weight += GetWeightForCarClassUpgradeParts((InfoCarData.CarClass)carClass);
        }
		
		float rnd = UnityEngine.Random.value;
		for (int carClass = (int)InfoCarData.CarClass.CLASS_E; carClass < (int)InfoCarData.CarClass.CLASS_U; ++carClass)
		{
			float w = GetWeightForCarClassUpgradeParts((InfoCarData.CarClass)carClass);
			float p = w / weight;
			rnd -= p;
			if (rnd <= 0)
			{
				return (InfoCarData.CarClass)carClass;
			}
        }
		
		return InfoCarData.CarClass.All;
	}
	
	/// <summary>
	/// Example: the highest available class that is also the current car's class scores 10 + 50 +
	/// 30 = 90, while a class above the highest available one starts at 0.
	/// </summary>
	static int GetWeightForCarClassUpgradeParts(InfoCarData.CarClass carClass)
	{
        int w = (int)carClass <= (int)BlackMarketInfo.maxAvailableCarClass ? 10 : 0;
		if (BlackMarketInfo.maxAvailableCarClass == carClass)
		{
            w += 50; //most possible class
		}
		if (Championship.IsChampionshipDayForCar(carClass) && Settings.Instance.HasCarClass(carClass))
		{
            w += 30; //tournament bonus
        }
		if (InfoCarData.CarClassByName(Settings.Instance.profile.CurrentCar) == carClass)
        {
            w += 30; //bonus for current car class
        }
		
		return w;
	}
	
    /// <summary>
    /// Scans classes upward and uses only the first one whose gotcha list is non-empty; if the draw
    /// passes every car in that list, the scan moves on to the next class, and an empty string
    /// means no car was picked.
    /// </summary>
    public static string GetCarForBlueprint(bool isGotchaOnly)
    {
		for (int carClass = (int)InfoCarData.CarClass.CLASS_E; carClass < (int)InfoCarData.CarClass.CLASS_U; ++carClass)
        {
            var gotChaList = CarBlueprints.GenerateGotcha((InfoCarData.CarClass)carClass, isGotchaOnly);
            if (gotChaList.Count > 0)
            {
                int weight = 0;
				
				foreach (var car in gotChaList)
				{
					weight += GetWeightForCarBlueprint(car);
                }
				
				float rnd = UnityEngine.Random.value;
				foreach (var car in gotChaList)
				{
					float w = GetWeightForCarBlueprint(car);
					float p = w / weight;
					
                    // The share of a special car is raised to at least
                    // SPECIAL_BLUEPRINT_CAR_PROBABILITY, so a special car first in the list is
                    // picked with probability 0.6 or more.
                    if (IsBlueprintSpecialCar(car))
					{
						if (p < SPECIAL_BLUEPRINT_CAR_PROBABILITY)
						{
							p = SPECIAL_BLUEPRINT_CAR_PROBABILITY;
						}
					}
					
					rnd -= p;
					if (rnd <= 0)
					{
						return car;
					}
				}
            }
        }
        return string.Empty;       
    }

    public static bool AvailableBlueprint(bool isGotchaOnly)
    {
        return !string.IsNullOrEmpty(GetCarForBlueprint(isGotchaOnly));
    }
	
	/// <summary>
	/// A base of 3 plus the parts already collected, so a car with 2 parts weighs 5 and cars nearer
	/// completion are favoured.
	/// </summary>
	static int GetWeightForCarBlueprint(string carId)
	{
		int w = 3;
		w += CarBlueprints.GetBlueprintPartsCollected(carId);
		
		return w;
	}
	
	/// <summary>
	/// A car counts as special only if it is today's bonus car, the player does not own it, and its
	/// class is no higher than maxAvailableCarClass.
	/// </summary>
	static bool IsBlueprintSpecialCar(string carId)
	{
        return Championship.IsBonusCarToday(carId) && !Settings.Instance.HasCar(carId) && (int)InfoCarData.CarClassByName(carId) <= (int)maxAvailableCarClass;
	}
}

[Serializable]
public class BlackMarketPack
{
    public Money.Type priceType;
    public Money price;
    public int count;
    public int showCratesCount { get; set; }

    public BlackMarketPack() { }

    public static BlackMarketPack Copy(BlackMarketPack pack)
    {
        BlackMarketPack result = new BlackMarketPack();
        result.price = pack.price;
        result.priceType = pack.priceType;
        result.count = pack.count;
        result.showCratesCount = pack.showCratesCount;
        return result;
    }
}

public class BlackMarketPacks: MonoBehaviour
{
    public BlackMarketPack ironX1;
    public BlackMarketPack ironX10;
    public BlackMarketPack platinumX1;
    public BlackMarketPack platinumX10;
	
	public BlackMarketPacks() {}
}
