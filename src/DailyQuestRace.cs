/*
 * Counts finished races, optionally limited to one race mode and to wins only, and can steer the
 * map screen to the pin for its game mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestRace : DailyQuest 
{
	public List<LevelsSequence> levels = new List<LevelsSequence>();
	public LevelsSequence.RaceEventMode raceMode;
	public MapPin.GameMode gameMode;
	public bool win;
	
	public override bool isAvailable
	{
		get
		{
			// Find returns a LevelsSequence, and Unity's implicit bool conversion makes this true
			// when any listed level has an available chapter.
			return levels.Find(a => a.ChapterIsAvailable(false));
		}
	}

	protected virtual void OnEnable()
	{
		EventsServer.onRaceFinish += OnRaceFinish;
	}

	protected virtual void OnDisable()
	{
		EventsServer.onRaceFinish -= OnRaceFinish;
	}

	void OnRaceFinish()
	{
		LevelData currentRaceData = Settings.Instance.levelData;
		// RaceEventMode.Last means any mode; otherwise a race with no sequence, or with a
		// different mode, is ignored.
		if(raceMode != LevelsSequence.RaceEventMode.Last)
		{
			if(currentRaceData.levelsSequence == null || currentRaceData.levelsSequence.mode != raceMode)
			{
				return;
			}
		}
		if(win && !Race.Instance.GetResult())
		{
			return;
		}

		AddNumberEvents(1);
	}

	MapPin FindMapPin()
	{
		if(!ScreenController.instance)
		{
			return null;
		}
		
		MapScreen screen = ScreenController.instance.GetScreen<MapScreen>(true);
		List<MapLevelSelector> maps = screen.mapSelector.maps;
		// Maps are searched from last to first, so the highest-index map with an available pin
		// wins; its index is kept in mapIdx for the coroutine.
		for(int mapIdx = maps.Count - 1; mapIdx >= 0; --mapIdx)
		{
			MapPin pin = maps[mapIdx].GetPinByMode(gameMode);

			if(pin != null && pin.isAvailable)
			{
				this.mapIdx = mapIdx;
				return pin;
			}
		}
		
		return null;
	}

	int mapIdx;

	public override void ShowQuestOnMap()
	{
		// Stopping earlier coroutines keeps two navigations from interleaving.
		StopAllCoroutines();
		StartCoroutine(_ShowQuestOnMap());
	}

	IEnumerator _ShowQuestOnMap()
	{
		if(!ScreenController.instance.IsTop<MapScreen>())
		{
			ScreenController.instance.PushScreen<MapScreen>(true, true);
		}

		// Waits one frame so a freshly pushed map screen is set up before pins are searched, and
		// waits again after changing page before selecting the pin.
		yield return null;

		MapScreen screen = ScreenController.instance.GetScreen<MapScreen>(true);

		MapPin pin = FindMapPin();

		if (pin)
		{
			screen.mapSelector.SetPage(mapIdx);
			yield return null;
			screen.mapSelector.currentMap.SelectPinByMode(gameMode);
		}
	}
}
