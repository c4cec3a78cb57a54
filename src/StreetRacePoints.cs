/*
 * Holds the street race point tables set in the inspector: points per difficulty, point thresholds
 * for prizes, and rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;


public class StreetRacePoints : MonoBehaviour

{
	private Dictionary<LevelData.Difficulty, float> _pointsByDifficultyDict;
	[SerializeField]
	private List<WinPoints> _pointsByDifficulty = new List<WinPoints>();
	public List<float> needPointsForPrize = new List<float>();
	[HideInInspector]
	public List<Reward> rewards = new List<Reward>();

	[Serializable]
	public class WinPoints
	{
		public LevelData.Difficulty difficulty;
		public float points;
	}

	public Dictionary<LevelData.Difficulty, float> pointsByDifficulty
	{
		get
		{
			// The per-difficulty list becomes a dictionary on first access and is cached
			// afterwards, so later list edits are not reflected. A duplicate difficulty makes Add
			// throw.
			if (_pointsByDifficultyDict == null)
			{
				_pointsByDifficultyDict = new Dictionary<LevelData.Difficulty, float>();
				foreach (var pointsByDiff in _pointsByDifficulty)
				{
					_pointsByDifficultyDict.Add(pointsByDiff.difficulty, pointsByDiff.points);
				}
			}

			return _pointsByDifficultyDict;
		}
	}
}
