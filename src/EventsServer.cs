using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game events the daily quests listen to. Each starts with an empty handler, so raising one
/// with no listener is safe.
/// </summary>
public static class EventsServer
{
	public static Action<List<NetworkModel.UpgradeCard>> onInstallParts = delegate { };

	public static Action onRaceFinish = delegate { };

	public static Action<BlackMarketPack> onOpenBlackMarketBox = delegate { };

	public static Action onStartTournament = delegate { };

	public static Action<InfoCarData.CarClass, UpgradeData2.UpgradeCategory, UpgradeData2.UpgradeGrade> onUpgradePartImproved = delegate { };

	/// <summary>
	/// Drops handlers whose component was destroyed without unsubscribing, e.g. with the last
	/// scene; each one dropped is logged.
	/// </summary>
	public static void CheckIntegrity()
	{
		onInstallParts = Clean(onInstallParts);
		onRaceFinish = Clean(onRaceFinish);
		onOpenBlackMarketBox = Clean(onOpenBlackMarketBox);
		onStartTournament = Clean(onStartTournament);
		onUpgradePartImproved = Clean(onUpgradePartImproved);
	}

	private static T Clean<T>(T handlers) where T : class
	{
		Delegate result = handlers as Delegate;
		foreach (Delegate handler in result.GetInvocationList())
		{
			var target = handler.Target as UnityEngine.Object;
			if (handler.Target is UnityEngine.Object && target == null)
			{
				Debug.LogWarning("EventsServer: dropped a handler of a destroyed " + handler.Method.DeclaringType.Name);
				result = Delegate.Remove(result, handler);
			}
		}
		return result as T;
	}
}
