/*
 * Decides whether a championship announcement is due and shows it from a coroutine. ShowEnumerator
 * waits a second and checks that an announcement is available and no prize collection is pending.
 * It then waits until the map screen is on top, records the announcement as shown in the profile
 * and saves it. Finally it pushes the announce screen and waits until that screen leaves the
 * stack.
 */
using System.Collections;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public static class ChampionshipAnnounceManager
{
	public static bool isShowedFettyChampAnnounce;
	public static bool isShowedChampionshipAnnounce;

	/// <summary>
	/// Before the start, the announcement shows once, and reading this property resets the announce
	/// day to -1. Once started, it shows once per championship day, checked against Status.Day. The
	/// static flag also blocks it for the rest of the session.
	/// </summary>
	public static bool isAnounceChampionshipAvailable
	{
		get
		{
			var result = Championship.ChampionshipResult;
			var championship = Championship.Instance;
		    if (championship.Started)
			{
			    if (result.CurrentAnnounceDay == championship.Status.Day) {
			        return false;
			    }
			}
			else
			{
				result.CurrentAnnounceDay = -1;
				if (result.IsShowedAnnounceBeforeChampionship)
				{
					return false;
				}
            }

		    return !isShowedChampionshipAnnounce;
		}
	}

	public static IEnumerator ShowEnumerator ()
	{
		yield return Championship.WAIT_FOR_SECOND;

		var screenController = ScreenController.instance;
		var championship = Championship.Instance;
		var champResult = Championship.ChampionshipResult;
		if (isAnounceChampionshipAvailable && !ChampionshipCollectPrizesScreen.isValid)
		{
			while (!ScreenController.instance.IsTop<MapScreen> ())
			{
				yield return Championship.WAIT_FOR_SECOND;
			}
			yield return Championship.WAIT_FOR_SECOND;

			isShowedChampionshipAnnounce = true;
			isShowedFettyChampAnnounce = true;
			// Recording the before-start flag and the day makes isAnounceChampionshipAvailable
			// return false for the same phase or day next time.
			champResult.IsShowedAnnounceBeforeChampionship = !championship.Started;
			champResult.CurrentAnnounceDay = championship.Status.Day;

			champResult.IsNeedShowFettyChampAnnounce = championship.Started;

			Settings.Instance.SaveProfile ();

			yield return new WaitForSeconds(0.1f);

			// isFettyChamp chooses which of the two announce screens is pushed.
			if (Championship.isFettyChamp)
			{
				yield return PushAnnounce<FettyChampAnnouncementScreen>();
			}
			else
			{
				yield return PushAnnounce<ChampionshipAnnounceScreen>();
			}
		}
	}

	private static IEnumerator PushAnnounce<T>() where T : IScreen
	{
		var screenController = ScreenController.instance;
		screenController.PushScreen<T>();
		while (screenController.ScreenInStack<T>())
		{
			yield return Championship.WAIT_FOR_SECOND;
		}
		yield return null;
	}
}
