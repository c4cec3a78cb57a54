/*
 * Serialized store of car classes, an upgrade grade, and cached per-car items holding a rating,
 * car id and race times.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarInfoPrecache : MonoBehaviour
{
	[System.Serializable]
	public class Item
	{
		public float		rating;
		public string		carId;
		public float[]		raceTimes;
	}

	public List<InfoCarData.CarClass> classes;
	public List< Item > cache;
	public UpgradeData2.UpgradeGrade installUpgrades = UpgradeData2.UpgradeGrade.Race;


	void Start()
	{}

	void Update()
	{}
}
