/*
 * Popup showing either the win or the lose item. A win sets the money from the current tournament
 * if there is one, and sets crates to 0, which hides the crate label.
 */
using UnityEngine;

public class UndergroundTTVStageEndPopup : IScreen
{
	[SerializeField] private UndergroundTTVStageItem win;
	[SerializeField] private UndergroundTTVStageItem lose;

	public void ShowWin()
	{
		Show(true);
		if(Tournament.current)
		{
			int money = Tournament.current.GetMoneyReward();
			win.SetMoney(money);
		}
		win.SetCrates(0);
	}

	public void ShowLose()
	{
		Show(false);
	}

	private void Show(bool isWin)
	{
		win.SetActive(isWin);
		lose.SetActive(!isWin);
	}
}
