/*
 * Stores the chosen ATV player type; every type except FettyWap maps to "monty".
 */
using UnityEngine;

public static class ATVPlayer
{
    public static ATVPlayerType current;

	public static string GetPlayerTypeName(ATVPlayerType player)
	{
		return player == ATVPlayerType.FettyWap ? "fetty" : "monty";
	}
}
