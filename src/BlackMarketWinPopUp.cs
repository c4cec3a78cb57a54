using UnityEngine;

/// <summary>
/// Shows a rare black market reward on its own; the button closes it.
/// </summary>
public class BlackMarketWinPopUp : IScreen
{
	public UndegroundPrizeBox box;
	public UIButton okButton;

	void Awake()
	{
		okButton.onClick.Add(new EventDelegate(PopMe));
	}

	public void Show(Reward reward)
	{
		box.reward = reward;
		box.Open();
	}
}
