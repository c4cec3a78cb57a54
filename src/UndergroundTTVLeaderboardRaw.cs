/*
 * Fills one leaderboard row with the name, cut before its last "(", and the rank, written into
 * format. The own-device marker shows only on rows that are not the own place.
 */
using UnityEngine;

/// <summary>
/// Элемент таблицы рекордов в подземке.
/// </summary>
public class UndergroundTTVLeaderboardRaw : MonoBehaviour
{
	[SerializeField]
	private GameObject myPlaceRoot;
	[SerializeField]
	private GameObject myDeviceRoot;
	[SerializeField]
	private UILabel infoLabel;


	public void Show(string nameEntry, int rank, bool isMyPlace, bool isMyDevice, string format)
	{
		if (isMyPlace)
		{
			myPlaceRoot.SetActive(true);
		}
		else
		{
			myPlaceRoot.SetActive(false);
		}
		
		int suffixStart = nameEntry.LastIndexOf("(");
		// For example, "Wolves (12)" gives "Wolves " with the trailing space kept.
		string clanName = suffixStart == -1 ? nameEntry : nameEntry.Substring(0, suffixStart);
		infoLabel.text = string.Format(format, clanName, rank);

		if (myDeviceRoot)
		{
			myDeviceRoot.SetActive(isMyPlace ? false : isMyDevice);
		}
		
	}
}
