/*
 * Extends the car card with win, lose and crash markers. SetRaceResult shows only the marker
 * matching the result, and None hides all three.
 */
using UnityEngine;

public class CarTextureWinScreen : CarTexture
{
	[SerializeField]
	private GameObject crash;
	[SerializeField]
	private GameObject win;
	[SerializeField]
	private GameObject lose;

	public void SetRaceResult (RaceResultType type)
	{
		if (win)
		{
			win.SetActive (type == RaceResultType.Win);
		}
		if (lose)
		{
			lose.SetActive (type == RaceResultType.Lose);
		}
		if (crash)
		{
			crash.SetActive (type == RaceResultType.Crash);
		}
	}

	public enum RaceResultType
	{
		None,
		Win,
		Lose,
		Crash
	}
}
