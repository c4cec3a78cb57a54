using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A chapter's levels in the order they are played: a level opens once every level before it is
/// won, and the chapter opens once the levels of openAfter are won.
/// </summary>
public class LevelsSequence : MonoBehaviour
{
	public enum RaceEventMode
	{
		Story,
		Division,
		ProStreet,
		StreetRaces,
		Underground,
		OnlineLadder,
		StoryBoss,
		DailyRaces,
		Last
	}

	public RaceEventMode mode;
	public int chapter = 1;
	public string chapterName;
	public string description;

	public List<LevelData> levelsSequence = new List<LevelData>();
	/// <summary>
	/// Levels open from the start, whatever was won before them.
	/// </summary>
	public List<LevelData> defaultOpened = new List<LevelData>();
	/// <summary>
	/// Levels that must be won before this chapter opens.
	/// </summary>
	public List<LevelData> openAfter = new List<LevelData>();
	/// <summary>
	/// Keeps the last level open to play again once the chapter is complete.
	/// </summary>
	public bool enableLastLevel;

	/// <summary>
	/// Raised, through the delayed events, when the chapter is completed.
	/// </summary>
	public GameEvents.Event onComplete = GameEvents.Event.Last;
	public List<RaceEventMode> reportProgressOnComplete = new List<RaceEventMode>();

	public static bool LevelIsPlayed(string levelName)
	{
		return Settings.Instance.profile.Stats.ContainsKey(levelName);
	}

	/// <summary>
	/// A level counts as complete once it has been won, even when a later run was lost.
	/// </summary>
	public static bool LevelIsComplete(string levelName)
	{
		NetworkModel.LevelStats stats;
		return Settings.Instance.profile.Stats.TryGetValue(levelName, out stats) && (stats.IsWon || stats.WinCount > 0);
	}

	public bool ChapterIsAvailable(bool ignoreHiddenState)
	{
		if (ignoreHiddenState || CheatMenu.unlockAll)
			return true;
		foreach (var level in openAfter)
		{
			if (!LevelIsComplete(level.name))
				return false;
		}
		return true;
	}

	public bool ChapterIsCompleted()
	{
		return GetCompletedLevels().Count == levelsSequence.Count;
	}

	public List<LevelData> GetCompletedLevels()
	{
		return levelsSequence.FindAll(level => LevelIsComplete(level.name));
	}

	/// <summary>
	/// The first level not won yet, of the given difficulty unless Nothing; the last one when all
	/// are won.
	/// </summary>
	public LevelData LastAvailableLevel(LevelData.Difficulty difficulty = LevelData.Difficulty.Nothing)
	{
		LevelData result = null;
		foreach (var level in levelsSequence)
		{
			if (difficulty != LevelData.Difficulty.Nothing && level.difficulty != difficulty)
				continue;
			result = level;
			if (!LevelIsComplete(level.name))
				break;
		}
		return result;
	}
}
