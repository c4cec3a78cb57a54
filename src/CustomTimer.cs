using UnityEngine;

/// <summary>
/// Shows one of the game's countdowns (TimerEvents) on a TimerContainer.
/// </summary>
public class CustomTimer : MonoBehaviour
{
	public TimerEvents timerEvent = TimerEvents.WorkshopProgress;
	public TimerContainer timer;

	TimerEventsContainer.TimerAction _action;

	/// <summary>
	/// True while no countdown is running.
	/// </summary>
	public bool IsNull
	{
		get { return _action == null || _action.value <= 0f; }
	}

	public void Init()
	{
		_action = TimerEventsContainer.Get(timerEvent);
		_action.Init();
	}

	void Update()
	{
		if (_action != null && timer)
			timer.SetTime(_action.value);
	}
}
