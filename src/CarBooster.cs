/*
 * Shows or hides each serialized booster icon based on whether its type is in the installed
 * boosters; when fakeFirstOpponentIcon is set, the first icon is shown regardless.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarBooster : MonoBehaviour
{
	[SerializeField]
	private List<UndergroundScreen.BoosterIcon> boosters = new List<UndergroundScreen.BoosterIcon>();

	public void SetBoosters(BoosterData.BoostersContainer boostersInstalled, bool fakeFirstOpponentIcon = false)
	{
		for (int i = 0; i < boosters.Count; i++)
		{
			UndergroundScreen.BoosterIcon boosterIcon = boosters[i];
			boosterIcon.icon.gameObject.SetActive(boostersInstalled.Contains(boosterIcon.type) || (i == 0 && fakeFirstOpponentIcon));
		}
	}
}
