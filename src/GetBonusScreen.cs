/*
 * Bonus popup: ShowBonusScreen sums the premium of premium-type rewards, shows it truncated to an
 * integer (2.5 and 1.8 show 4), and pushes the screen; OK pops it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetBonusScreen : IScreen
{
	public UILabel premiumLabel;
	public UIButton okButton;

	void Awake()
	{
		okButton.onClick.Add(new EventDelegate(() => { PopMe(); }));
	}

	public static IScreen ShowBonusScreen(List<Reward> rewards)
	{
		GetBonusScreen gbs = ScreenController.instance.GetScreen<GetBonusScreen>(true);

		float premium = 0f;

		foreach (Reward reward in rewards)
		{
			if (reward.type == Reward.Type.Premium)
				premium += reward.premium;
		}

		gbs.premiumLabel.text = ((int)(premium)).ToString();

		return ScreenController.instance.PushScreen(gbs, false, true);
	}
}
