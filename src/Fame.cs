/*
 * Tracks player fame stored in the profile and converts it to levels along a quadratic curve. A
 * level-up raises an event, applies the default level rewards at once and queues copies to hand
 * out later through TakeAllRewards. Race results add fame from a table keyed by finishing position
 * and difficulty. The instance is created on demand from a loaded prefab and kept across scenes.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Fame : MonoBehaviour 
{
	static bool enable = true;
	static Fame _instance;

	public float fame
	{
		get
		{
			return (float)Settings.Instance.profile.CareerData.Fame;
		}
		set
		{
			// Assigning to fame adds the value to the stored total instead of replacing it.
			AddFame(value);
		}
	}

	public int level
	{
		get
		{
			return GetLevelByFame(fame);
		}
	}

	public static Fame instance
	{
		get
		{
			if(_instance == null && enable)
			{
				GameObject fameTemplate = ResourcesLoader.Load("Fame") as GameObject;
				GameObject go = Instantiate(fameTemplate, Vector3.zero, Quaternion.identity);
				DontDestroyOnLoad(go); 
				_instance = go.GetComponent<Fame>();
			}

			return _instance;
		}
	}

	void OnDestroy()
	{
		if(_instance == this)
		{
			// Once the original instance is destroyed, the instance getter no longer creates a new
			// one.
			enable = false;
		}
	}

	[Serializable]
	public class FameData
	{
		public LevelData.RaceDifficulty	difficulty;
		public int	 	position; 
		public ObscuredFloat 	fameValue;
	}

	public List<FameData>	fameData	= new List<FameData>();
	public List<Reward>		defaultLevelReward	= new List<Reward>();
	public float			progressionFactor	= 25f;
	List<Reward>			newLevelRewards = new List<Reward>();

	public bool newLevel
	{
		get
		{
			return newLevelRewards.Count > 0;
		}
	}

	public FameData GetFameData(int position, LevelData.RaceDifficulty difficulty)
	{
		return fameData.Find(a => a.difficulty == difficulty && a.position == position);
	}

	public void UpdateFame(List<RaceStats.DriverStats> stats, LevelData levelData)
	{
		if(levelData == null)
		{
			return;
		}

		LevelData.RaceDifficulty difficulty = levelData.GetRaceDifficulty();

		stats.Sort();
		
		// The player's index in the sorted stats is the position looked up in the table; a player
		// without success gets no fame.
		int position = stats.FindIndex(a => a.isPlayer && a.success);
		
		if(position < 0)
		{
			return;
		}
		
		FameData fame = GetFameData(position, difficulty);

		if(fame != null)
		{
			AddFame(fame.fameValue);
		}
	}

	public void AddFame(float value)
	{
		int prevLevel = level;
		Settings.Instance.profile.CareerData.Fame += value;
		if(level > prevLevel)
		{
			GameEvents.Push(GameEvents.Event.LevelUp, new string[]{ "Lvl", level.ToString() });
			
			newLevelRewards.AddRange(defaultLevelReward);
			// Applies only this level-up's rewards; older pending ones were applied when added.
			LevelData.ApplyRewards(defaultLevelReward);
		}
		Settings.Instance.SaveProfile();
	}

	public int GetLevelByFame(float fameValue)
	{
		// Inverse of GetFameByLevel, where fame = factor·L·(L−1). With factor 25, fame 150 gives
		// (−1+√25)/2 = 2, floored plus one is level 3, and GetFameByLevel(3) is 150.
		float level = (-1 + Mathf.Sqrt(1 + (4 * fameValue) / progressionFactor)) / 2;
		return Mathf.FloorToInt(level) + 1;
	}

	public float GetFameByLevel(int level)
	{
		return progressionFactor * level * (level - 1);
	}

	public float GetFameProgress()
	{
		int currentLevel = level;
		
		float currentFame = GetFameByLevel(currentLevel);
		float nextFame = GetFameByLevel(currentLevel + 1);

		// Fraction of the way from the current level's threshold to the next; at fame 200 on level
		// 3 (150 to 300) this is 1/3.
		return (fame - currentFame) / (nextFame - currentFame);
	}
	
	public List<Reward> TakeAllRewards()
	{
		List<Reward> result = new List<Reward>();
		
		foreach(Reward reward in newLevelRewards)
		{
			// Returns copies and empties the queue, so each level-up reward is handed out once and
			// newLevel then reads false.
			result.Add(reward.Copy());
		}

		newLevelRewards.Clear();

		return result;
	}
}
