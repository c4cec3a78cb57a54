/*
 * After init and after each opponent list change, waits 0.3 s. If the underground screen is still
 * on top, it focuses the get button when no opponent is selected (index below 0), or the race
 * button otherwise.
 */
using System.Collections;

public class TvOSUndergroundScreenMediator : TvOSScreenMediator
{
	private UndergroundScreen undergroundScreen { get { return screen as UndergroundScreen; } }

	protected override void OnInited()
	{
		base.OnInited();
		StartCoroutine(WaitAndSelectButton());
		undergroundScreen.opponentList.AddListener(OnChangeOpponentList);
	}

	private void OnChangeOpponentList()
	{
		StartCoroutine(WaitAndSelectButton());
	}
	
	private IEnumerator WaitAndSelectButton()
	{
		yield return new UnityEngine.WaitForSeconds(0.3f);
		if (!screenController.IsTop<UndergroundScreen>()) { yield break; }
		if (undergroundScreen.opponentList.selected < 0)
		{
			inputController.Select(undergroundScreen.getButton);
		}
		else
		{
			inputController.Select(undergroundScreen.raceButton);
		}
	}
}
