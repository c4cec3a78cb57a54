/*
 * Coroutines that show championship prize screens when the game state allows. Each one waits,
 * checks championship state, pushes a screen through ScreenController and polls until it is gone,
 * so a caller yielding on it resumes only afterwards. The two winner screens wait for MapScreen to
 * be on top. They count each showing in a saved ShowWinnerScreenTimes capped at
 * MAX_SHOW_SCREEN_TIMES, and static flags limit each to once per process run.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using NetworkModel;

public static class ChampionshipPrizeManager 
{
    /// <summary>
    /// Upper limit on how often each winner screen is shown; the count is saved with the profile.
    /// </summary>
    public const int MAX_SHOW_SCREEN_TIMES = 2;

	/// <summary>
	/// Static flags, so they reset only when the process restarts, not when a new result arrives.
	/// </summary>
	static bool isShowedOnThisRun = false;
	static bool isShowedOnThisRunFettyChampWinner = false;

    public static IEnumerator ShowChampPrizeScreenEnumerator()
	{
		yield return Championship.WAIT_FOR_SECOND;

		ScreenController screenController = ScreenController.instance;
		// Nothing is pushed when there is no prize to show or an underground prize screen is
		// already in the stack.
		if (!ChampionshipCollectPrizesScreen.isValid
			|| screenController.ScreenInStack<UndergroundPrizeScreen>())
			yield break;
		yield return new WaitForSeconds(0.5f);

		screenController.PushScreen<ChampionshipCollectPrizesScreen>(hideOtherScreens: false);

		while (screenController.ScreenInStack<ChampionshipCollectPrizesScreen>())
			yield return Championship.WAIT_FOR_SECOND;
	}

    public static IEnumerator ShowTopWinnerScreenEnumerator()
	{
		yield return Championship.WAIT_FOR_SECOND;

		// Only players who collected a prize with a top 1 percent rank go on.
		if (!Championship.IsCollectedPrize) yield break;
		if (!isTop1PercentWinner()) yield break;

		// Without a code, the request is sent and awaited but no screen is shown in this call. A
		// later call, made after the code arrives, takes the else branch.
		if (!isRecievedChampCode())
		{
	        Debug.Log("GetChampCodeRequestEnumerator");
			ChampionshipResultInfo gp = Championship.ChampionshipResult;
			ChampionshipSupportRequest.Send(gp.ChampID);

			while (!ChampionshipSupportRequest.IsDone())
				yield return Championship.WAIT_FOR_SECOND;
		}
		else
		{
        	yield return ShowTopWinnerScreen_impl();
		}
	}

    static IEnumerator ShowTopWinnerScreen_impl()
    {
        if (isShowedOnThisRun) yield break;

        if (!isRecievedChampCode())
        {
            Debug.LogError("ShowTop1PercentWinnerScreen not recieved code!!!");
            yield break;
        }

        ChampionshipResultInfo gp = Championship.ChampionshipResult;
        ChampionshipFettyPrize fettyPrize = gp.FettyPrize;

        if (fettyPrize == null) yield break;

        // The count lives on the prize and is saved with the profile, so the limit holds across
        // runs.
        bool isMaxShowTimes = fettyPrize.ShowWinnerScreenTimes >= MAX_SHOW_SCREEN_TIMES;
        if (isMaxShowTimes)
        {
            Debug.LogErrorFormat("ShowTop1PercentWinnerScreen screen was showed {0} from {1} ",
                fettyPrize.ShowWinnerScreenTimes, MAX_SHOW_SCREEN_TIMES);
            yield break;
        }

        ScreenController screenController = ScreenController.instance;

        // Waits until the map is the top screen, then until the winner screen leaves the top,
        // before counting the showing.
        while (!screenController.IsTop<MapScreen>())
            yield return Championship.WAIT_FOR_SECOND;

        screenController.PushScreen<ChampionshipTopWinnerScreen>();

        while (screenController.IsTop<ChampionshipTopWinnerScreen>())
            yield return Championship.WAIT_FOR_SECOND;

        fettyPrize.ShowWinnerScreenTimes++;
        Settings.Instance.SaveProfile();

		isShowedOnThisRun = true;

        yield return Championship.WAIT_FOR_SECOND;
    }

    public static IEnumerator ShowFettyChampWinner()
    {
        yield return Championship.WAIT_FOR_SECOND;

        if(isShowedOnThisRunFettyChampWinner) yield break;

        ChampionshipResultInfo gp = Championship.ChampionshipResult;
        ChampionshipFettyPrize fettyPrize = gp.FettyChampWinerPrize;

        if (fettyPrize == null) yield break;

        // A missing code is filled with a random entry from Championship.tickets. The integer
        // Random.Range excludes its upper bound, so the index runs from 0 to ticketsCount minus 1.
        if (string.IsNullOrEmpty(fettyPrize.ChampionshipCode))
        {
            fettyPrize.ChampionshipCode = Championship.tickets[Random.Range(0, Championship.ticketsCount)];
        }

        bool isMaxShowTimes = fettyPrize.ShowWinnerScreenTimes >= MAX_SHOW_SCREEN_TIMES;
        if (isMaxShowTimes)
        {
            Debug.LogErrorFormat("FattyChamp1_WinChampionship screen was showed {0} from {1} ",
                fettyPrize.ShowWinnerScreenTimes, MAX_SHOW_SCREEN_TIMES);
            yield break;
        }

        ScreenController screenController = ScreenController.instance;

        while (!screenController.IsTop<MapScreen>())
            yield return Championship.WAIT_FOR_SECOND;

        screenController.PushScreen<FettyChampWinnerScreen>();
    
        while (screenController.IsTop<FettyChampWinnerScreen>())
            yield return Championship.WAIT_FOR_SECOND;

        fettyPrize.ShowWinnerScreenTimes++;
        Settings.Instance.SaveProfile();

        isShowedOnThisRunFettyChampWinner = true;

        yield return Championship.WAIT_FOR_SECOND;
    }

    public static bool isRecievedChampCode()
    {
        ChampionshipResultInfo gp = Championship.ChampionshipResult;
        ChampionshipFettyPrize fettyPrize = gp.FettyPrize;
        if (fettyPrize == null) return false;
        return !string.IsNullOrEmpty(fettyPrize.ChampionshipCode);
    }

    public static bool isTop1PercentWinner()
    {
        com.cyrevex.dragracing.protocol.championship.ChampionshipResult lastRes = Championship.Instance.LastResult;
        // Any percent at or below 1 counts, so 0 qualifies too.
        return lastRes != null && lastRes.Prize != null && lastRes.Prize.RankInPercent <= 1;
    }
}
