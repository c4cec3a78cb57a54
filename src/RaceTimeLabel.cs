/*
 * Shows the player's race time as six single-digit labels for minutes, seconds and centiseconds.
 * The labels refresh only after the time has moved by at least 0.01 seconds.
 */
using UnityEngine;

public class RaceTimeLabel : MonoBehaviour
{
	public UILabel minutesLblL;
	public UILabel minutesLblH;
	public UILabel secondsLblL;
	public UILabel secondsLblH;
	public UILabel centisecondsLblL;
	public UILabel centisecondsLblH;

	float lastTime;

	RaceStats stats;

	protected virtual void OnEnable()
	{
		stats = RaceStats.Instance;
	}

	protected virtual float GetTime()
	{
		if (stats != null)
		{
			return stats.GetRaceTime("player");
		}

		return 0;
	}

	protected virtual void Update()
	{
		float raceTime = GetTime();

		if (Mathf.Abs(raceTime - lastTime) >= 0.010f)
		{
			// For 125.5 seconds this gives 2 minutes, 5 seconds and 50 centiseconds, which the six
			// labels show as 0 2, 0 5 and 5 0.
			int totalMinutes = Mathf.FloorToInt(raceTime / 60f);
			int totalSeconds = Mathf.FloorToInt(raceTime % 60f);
			int totalCentiseconds = Mathf.FloorToInt((raceTime % 1f) * 100);

			minutesLblH.text = Mathf.FloorToInt(totalMinutes / 10).ToString();
			minutesLblL.text = Mathf.FloorToInt(totalMinutes % 10).ToString();
			secondsLblH.text = Mathf.FloorToInt(totalSeconds / 10).ToString();
			secondsLblL.text = Mathf.FloorToInt(totalSeconds % 10).ToString();
			centisecondsLblH.text = Mathf.FloorToInt(totalCentiseconds / 10).ToString();
			centisecondsLblL.text = Mathf.FloorToInt(totalCentiseconds % 10).ToString();

			lastTime = raceTime;
		}
	}
}
