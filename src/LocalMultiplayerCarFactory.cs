/*
 * Builds the two players' car line-ups for a local split-screen race from the three SplitCars
 * entries of one chapter class. Each base car is copied twice: once into _1 for the left player
 * and once into _2 for the right. Each copy gets a different race-only paint preset, chosen at
 * random. Both lists hold the same models in the same order but usually with different paint.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Class for generating random cars for local multiplayer.
/// </summary>
public static class LocalMultiplayerCarFactory
{
	/// <summary>
	/// Получить рандомные автомобили для игры с локальным мультиплеером.
	/// </summary>
	public static Tuple<List<CarList.CarData>,List<CarList.CarData>> GetCarsByCategory(InfoCarData.CarClass carClass, SplitCars splitCars)
	{
		List<CarList.CarData> list = null;
		// Each chapter maps to its own fixed trio of SplitCars fields, and the list order becomes
		// the slot order of both returned lists.
		switch (carClass)
		{
			case InfoCarData.CarClass.Chapter1:
				list = new List<CarList.CarData> {
					new CarList.CarData(splitCars.car1_8),
					new CarList.CarData(splitCars.car2_8),
					new CarList.CarData(splitCars.car3_8)
				};
				break;
			case InfoCarData.CarClass.Chapter2:
				list = new List<CarList.CarData> {
					new CarList.CarData(splitCars.car1_4),
					new CarList.CarData(splitCars.car2_4),
					new CarList.CarData(splitCars.car3_4)
				};
				break;
			case InfoCarData.CarClass.Chapter3:
				list = new List<CarList.CarData> {
					new CarList.CarData(splitCars.car1_2),
					new CarList.CarData(splitCars.car2_2),
					new CarList.CarData(splitCars.car3_2)
				};
				break;
			case InfoCarData.CarClass.Chapter4:
				list = new List<CarList.CarData> {
					new CarList.CarData(splitCars.car1_1),
					new CarList.CarData(splitCars.car2_1),
					new CarList.CarData(splitCars.car3_1)
				};
				break;
			case InfoCarData.CarClass.Chapter5:
				list = new List<CarList.CarData> {
					new CarList.CarData(splitCars.car1_0),
					new CarList.CarData(splitCars.car2_0),
					new CarList.CarData(splitCars.car3_0)
				};
				break;
		}

		var result = new Tuple<List<CarList.CarData>,List<CarList.CarData>>() { _1 = new List<CarList.CarData>(), _2 = new List<CarList.CarData>() };
		
		foreach (var item in list)
		{
			// Only presets flagged RaceOnly are candidates for either player.
			var rndPresets = item.paintData.Presets.FindAll(p => p.RaceOnly);
			// выбираем пресеты для левой и правой машины.
			var rndIdx = UnityEngine.Random.Range(0, rndPresets.Count);
			var leftCar = new CarList.CarData(item);
			var rndPresetLeft = rndPresets[rndIdx];
			// presetIdx holds the preset's position in the full Presets list, not in the filtered
			// race-only list, so the chosen preset is looked up again in the original list.
			var rndIdxLeft = item.paintData.Presets.FindIndex(p => p == rndPresetLeft);
			leftCar.presetIdx = rndIdxLeft;
			result._1.Add(leftCar);
			var rightCar = new CarList.CarData(item);
			// The right car takes the next race-only candidate, wrapping to the start. With 3
			// candidates and rndIdx 2, the left gets candidate 2 and the right gets (2+1)%3 = 0.
			// With a single candidate both players get the same paint.
			var rndPresetRight = rndPresets[++rndIdx % rndPresets.Count];
			var rndIdxRight = item.paintData.Presets.FindIndex(p => p == rndPresetRight);
			rightCar.presetIdx = rndIdxRight;
			result._2.Add(rightCar);
		}
		
		return result;
	}
}
