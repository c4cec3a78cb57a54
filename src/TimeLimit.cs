using System;
using UnityEngine;

/// <summary>
/// Time limit of a stage: counts down from data.timeout while the stage is active and raises
/// TimeEnded for the player's car when it runs out.
/// </summary>
public class TimeLimit : MonoBehaviour
{
	[Serializable]
	public class Data
	{
		public float timeout;
	}

	public static TimeLimit instance;

	public Data data = new Data();
	/// <summary>
	/// The level's own limit: it stays the shown limit after its stage has ended.
	/// </summary>
	public bool isMainTimeLimit;

	float _start;
	bool _ended;

	public static void Clear()
	{
		instance = null;
	}

	public float GetTime()
	{
		return Mathf.Max(0f, data.timeout - (Time.time - _start));
	}

	void OnEnable()
	{
		_start = Time.time;
		_ended = false;
	}

	void OnDisable()
	{
		if (instance == this && !isMainTimeLimit)
			instance = null;
	}

	void Update()
	{
		if (_ended || GetTime() > 0f)
			return;
		_ended = true;
		var player = CarDragRace.holder.Resolve("player");
		if (player && StagesManager.instance)
			StagesManager.instance.OnEvent(StageBase.StageEvent.TimeEnded, player);
	}
}
