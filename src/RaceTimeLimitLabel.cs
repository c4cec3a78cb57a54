/*
 * Shows the remaining TimeLimit time through the inherited digit display. The alarm animation is
 * replayed whenever it has stopped while that time is below alarmTime.
 */
using UnityEngine;

public class RaceTimeLimitLabel : RaceTimeLabel
{
	public AnimationClip alarmAnim;
	public float alarmTime = 15.0f;

	protected override void OnEnable()
	{

	}

	protected override float GetTime()
	{
		if(TimeLimit.instance)
		{
			return TimeLimit.instance.GetTime();
		}

		return 0;
	}
	protected override void Update()
	{
		base.Update();

		if(alarmAnim != null && GetTime() < alarmTime && !GetComponent<Animation>().IsPlaying(alarmAnim.name))
		{
			GetComponent<Animation>().Play(alarmAnim.name);
		}
	}
}
