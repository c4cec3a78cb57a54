/*
 * Returns the opponents' time modifier: the configured value when the current car's upgrade state
 * matches the rule, otherwise zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelOpponentsModifier : ILevelDataRules
{

	public enum Rule
	{
		PlayerWithUpgrades = 0,
		PlayerWithoutUpgrades = 1
	}

	public Rule rule;
	public float value;

	bool HasSome(List<NetworkModel.UpgradeCard> upgrade)
	{
		// An empty list counts as no upgrades, because TrueForAll returns true on an empty list.
		return !upgrade.TrueForAll(item => item.Grade == 0);
	}

	public override float OpponentsTimeModificator()
	{
		if (rule == Rule.PlayerWithoutUpgrades || rule == Rule.PlayerWithUpgrades)
		{
			var profile = Settings.Instance.profile;
			var carIndex = profile.Cars.FindIndex(c => c.Model == profile.CurrentCar);
			// If the current car is not in the profile, the method falls through to 0.
			if (carIndex != -1)
			{
				var upgrade = profile.Cars[carIndex].Upgrades;
				var hasSomeUpgrade = HasSome(upgrade.Engine) || HasSome(upgrade.Induction) || HasSome(upgrade.Drivetrain) || HasSome(upgrade.Intake) || HasSome(upgrade.Tires) || HasSome(upgrade.Weight) || HasSome(upgrade.Nitro);
				// For example, with PlayerWithUpgrades and one Engine card at grade 1, it returns
				// value; if every grade is 0, it returns 0.
				if (hasSomeUpgrade == (rule == Rule.PlayerWithUpgrades))
					return value;
			}
		}
		return 0;
	}
}
