/*
 * Static fields carry state between paired calls: LevelLoadStart stores the scene name and a start
 * time that LevelLoadEnd subtracts from, and LevelStarted stores the start that OnRaceComplete
 * measures from; an end called without its start measures from zero.
 */
using UnityEngine;

/// <summary>
/// Logs how long levels take to load and races take to run.
/// </summary>
public static class InfoEvents
{
	static string _level;
	static float _loadStart;
	static float _raceStart;

	public static void LevelLoadStart(string sceneName)
	{
		_level = sceneName;
		_loadStart = Time.realtimeSinceStartup;
		Debug.Log("InfoEvents: loading " + sceneName);
	}

	public static void LevelLoadEnd()
	{
		Debug.Log(string.Format("InfoEvents: {0} loaded in {1:0.00} s", _level, Time.realtimeSinceStartup - _loadStart));
	}

	public static void LevelStarted()
	{
		_raceStart = Time.realtimeSinceStartup;
		Debug.Log("InfoEvents: level started " + _level);
	}

	public static void OnRaceComplete()
	{
		Debug.Log(string.Format("InfoEvents: race complete on {0} after {1:0.00} s", _level, Time.realtimeSinceStartup - _raceStart));
	}
}
