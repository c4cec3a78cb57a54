/*
 * Measures upgrades on the best single car. For each owned car it counts upgrade cards at or above
 * the chosen grade across seven categories, keeps the highest car total, and divides it by seven
 * times the per-category maximum.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievInstallUpgrades : Achiev
{

    public UpgradeData2.UpgradeGrade grade;


    private int Count(List<NetworkModel.UpgradeCard> upgrades) {
        int count = 0;

        int num = upgrades.Count;
        for (int i = 0; i < num; i++) {
            var u = upgrades[i];
            // Cards with a raw grade of 8 or more are left out even when they are above the
            // threshold.
            if (grade <= (UpgradeData2.UpgradeGrade)u.Grade && u.Grade < 8)
                count++;
        }

        return count;
    }


    public override float Progress()
    {
        int count = 0;

        foreach (var car in Settings.Instance.profile.Cars){
            int curr = 0;
            curr += Count(car.Upgrades.Engine);
            curr += Count(car.Upgrades.Induction);
            curr += Count(car.Upgrades.Intake);
            curr += Count(car.Upgrades.Drivetrain);
            curr += Count(car.Upgrades.Weight);
            curr += Count(car.Upgrades.Tires);
            curr += Count(car.Upgrades.Nitro);

            // Takes the best car rather than a sum, so upgrades spread over several cars do not
            // add together.
            count = Mathf.Max(count, curr);
        }

        // Fraction of the total: seven categories times the per-category maximum.
        return count / (7f * UpgradeData2.UpgradeList.maxRaceUpgrades);
    }
}
