/*
 * Plays feedback animations for the named car's launches, gear shifts and near misses, one at a
 * time. Start subscribes handlers to stage events. When the event's car is the named one, a
 * handler appends a message object to a queue, and the head is played if nothing is playing.
 * Update drops the head once its animation stops and starts the next one. Shift messages are
 * suppressed while the static gear flag is off.
 */
using System.Collections.Generic;
using UnityEngine;

public class Messages : MonoBehaviour
{
	public GameObject perfectLaunchMessage;
	public GameObject perfectShiftMessage;
	public GameObject goodLaunchMessage;
	public GameObject goodShiftMessage;
	public GameObject overRevShiftMessage;
	public GameObject pauseScreen;
	public GameObject nearMiss;

	public string carName = "player";

	List<GameObject> messagesToPlay = new List<GameObject>();

	StagesManager.EventProcessor nearMissProcessor;

	void ResolveDependencies()
	{
		
	}

	/// <summary>
	/// Static, so one GearState call affects every Messages instance at once.
	/// </summary>
	private static bool gearState = true;
	public static void GearState(bool state) { gearState = state; }

	void Start()
	{
		ResolveDependencies();

		nearMissProcessor = new StagesManager.EventProcessor(onNearMiss);

		StagesManager.SetupProcessor(nearMissProcessor, StageBase.StageEvent.NearMiss);
		StagesManager.SetupProcessor(new StagesManager.EventProcessor(OnGoodLaunch), StageBase.StageEvent.GoodLaunch);
		StagesManager.SetupProcessor(new StagesManager.EventProcessor(OnPerfectLaunch), StageBase.StageEvent.PerfectLaunch);
		StagesManager.SetupProcessor(new StagesManager.EventProcessor(OnGoodShift), StageBase.StageEvent.GoodShift);
		StagesManager.SetupProcessor(new StagesManager.EventProcessor(OnPerfectShift), StageBase.StageEvent.PerfectShift);
		StagesManager.SetupProcessor(new StagesManager.EventProcessor(OnRevShift), StageBase.StageEvent.RevShift);
	}

	bool isGearEnabled()
	{
		return gearState;
	}

	bool OnGoodLaunch(CarDragRace car, StageBase.StageEvent e)
	{
		if (car.driverName == carName)
			PlayMessage(goodLaunchMessage);
		return false;
	}

	bool OnPerfectLaunch(CarDragRace car, StageBase.StageEvent e)
	{
		if (car.driverName == carName)
			PlayMessage(perfectLaunchMessage);
		return false;
	}

	bool OnGoodShift(CarDragRace car, StageBase.StageEvent e)
	{
		if (car.driverName == carName && isGearEnabled())
			PlayMessage(goodShiftMessage);
		return false;
	}

	bool OnPerfectShift(CarDragRace car, StageBase.StageEvent e)
	{
		if (car.driverName == carName && isGearEnabled())
			PlayMessage(perfectShiftMessage);
		return false;
	}

	bool OnRevShift(CarDragRace car, StageBase.StageEvent e)
	{
		if (car.driverName == carName && isGearEnabled())
			PlayMessage(overRevShiftMessage);
		return false;
	}


	private bool onNearMiss(CarDragRace car, StageBase.StageEvent evn)
	{
		if (car.driverName == carName)
		{
			PlayMessage(nearMiss);
		}
		return false;
	}

	void PlayMessage(GameObject message)
	{
		// A message is queued even if the same object is already waiting, so one animation can
		// play several times in a row.
		messagesToPlay.Add(message);

		if (!MessageIsPlaying())
			PlayMessage();
	}

	void PlayMessage()
	{
		if (messagesToPlay.Count > 0)
			messagesToPlay[0].GetComponent<Animation>().Play(); 
	}

	bool MessageIsPlaying()
	{
		return messagesToPlay.Count > 0 && messagesToPlay[0].GetComponent<Animation>().isPlaying;
	}

	void Update()
	{
		if (messagesToPlay.Count > 0 && !MessageIsPlaying())
		{
			// Removing the finished head before starting the next keeps index 0 as the message
			// being played; every queued object needs an Animation component.
			messagesToPlay.RemoveAt(0);
			PlayMessage();
		}
	}
}
