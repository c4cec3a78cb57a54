using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the race's active stages and hands stage events to the processors set up for them, then
/// to the active stages unless a processor took the event.
/// </summary>
public class StagesManager : MonoBehaviour
{
	/// <summary>
	/// Returns true when it has handled the event, so the stages do not get it.
	/// </summary>
	public delegate bool EventProcessor(CarDragRace car, StageBase.StageEvent sevent);

	public static StagesManager instance;

	static List<StageBase> _stages = new List<StageBase>();
	static Dictionary<StageBase.StageEvent, List<EventProcessor>> _processors = new Dictionary<StageBase.StageEvent, List<EventProcessor>>();

	/// <summary>
	/// The car that raised the last event that came with a car.
	/// </summary>
	public CarDragRace lastEventFrom;
	/// <summary>
	/// The followers of the last stage that ended, for a next stage that takes them over.
	/// </summary>
	public FollowerBase prevFollower;
	public FollowerBase[] prevFolowers;
	/// <summary>
	/// Second player's copies of the first player's controllers in split screen.
	/// </summary>
	public Dictionary<CarController, CarController> SecondInstancies = new Dictionary<CarController, CarController>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance != this)
			return;
		instance = null;
		_stages.Clear();
		_processors.Clear();
	}

	public static List<StageBase> CurrentStages()
	{
		return _stages;
	}

	public static void SetupProcessor(EventProcessor processor, StageBase.StageEvent sevent)
	{
		List<EventProcessor> list;
		if (!_processors.TryGetValue(sevent, out list))
		{
			list = new List<EventProcessor>();
			_processors.Add(sevent, list);
		}
		list.Add(processor);
	}

	public static void RemoveProcessor(EventProcessor processor, StageBase.StageEvent sevent)
	{
		List<EventProcessor> list;
		if (_processors.TryGetValue(sevent, out list))
			list.Remove(processor);
	}

	public static void ProcessEvent(StageBase.StageEvent sevent, CarDragRace car = null)
	{
		if (instance)
		{
			instance.OnEvent(sevent, car);
			return;
		}
		Dispatch(sevent, car);
	}

	public void OnEvent(StageBase.StageEvent sevent, CarDragRace car = null)
	{
		if (car != null)
			lastEventFrom = car;
		Dispatch(sevent, car);
	}

	static void Dispatch(StageBase.StageEvent sevent, CarDragRace car)
	{
		List<EventProcessor> list;
		if (_processors.TryGetValue(sevent, out list))
		{
			bool handled = false;
			foreach (var processor in new List<EventProcessor>(list))
				handled |= processor(car, sevent);
			if (handled)
				return;
		}
		foreach (var stage in new List<StageBase>(_stages))
			stage.OnEvent(sevent, car);
	}

	public void StageStarted(StageBase stage)
	{
		if (!_stages.Contains(stage))
			_stages.Add(stage);
	}

	public void StageEnded(StageBase stage)
	{
		if (!_stages.Remove(stage))
			return;
		prevFollower = stage.FollowerAccessor;
		prevFolowers = stage._stageFollowers;
	}

	public bool StageActive(StageBase stage)
	{
		return _stages.Contains(stage);
	}
}
