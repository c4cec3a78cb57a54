/*
 * Shows either a reward amount or plain text for a social link, depending on whether its reward
 * was already given. A click opens the link and runs the onClick delegates.
 */
using System.Collections.Generic;
using UnityEngine;

public class OpenSocialUrlButton : MonoBehaviour
{
	public FollowSocialReward urlAndReward;
	public UILabel onlyText;
	public UILabel goldReward;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnEnable()
	{
		if (urlAndReward.GetSocialData().GaveReward)
		{
			if (goldReward)
				goldReward.gameObject.SetActive(false);
			if (onlyText)
				onlyText.gameObject.SetActive(true);
		}
		else
		{
			float gold = 0f;
			// Sums only premium rewards and truncates to int; the format shows, for example, +50,
			// negatives with a minus sign and zero as 0.
			foreach (var reward in urlAndReward.rewards)
				if (reward.type == Reward.Type.Premium)
					gold += reward.premium;
			if (goldReward)
			{
				goldReward.text = ((int)gold).ToString("+#;-#;0");
				goldReward.gameObject.SetActive(true);
			}
			if (onlyText)
				onlyText.gameObject.SetActive(false);
		}
	}

	void OnClick()
	{
		// Switches to the plain text only when opening succeeds; the onClick delegates run either
		// way.
		if (urlAndReward.OpenUrl())
		{
			if (goldReward)
				goldReward.gameObject.SetActive(false);
			if (onlyText)
				onlyText.gameObject.SetActive(true);
		}
		
		EventDelegate.Execute(onClick);
	}
}
