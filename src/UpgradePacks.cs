/*
 * Maps each car class to its upgrade packs; GetPackByClass returns the packs of the first entry
 * whose class matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradePacks : MonoBehaviour
{
	[Serializable]
	public class PackRef
	{
		public InfoCarData.CarClass carClass;

		public List<UpgradePack> packs;
	}

	public List<PackRef> packs = new List<PackRef>();

	public List<UpgradePack> GetPackByClass(InfoCarData.CarClass carClass)
	{
		return packs.Find((PackRef a) => a.carClass == carClass).packs;
	}
}
