/*
 * Shows the result of one local multiplayer race for both players and updates the series score.
 * Activate hides the HUD and the regular ResultScreen and compares the two split players'
 * RaceStats with isWiner. It then adds each win to the counters in SplitCarsTexturesHolder, fills
 * both car panels and starts timers that keep the next button hidden. When the left timer ends,
 * both timers hide, the button appears and OnTimerComplete is raised. The button loads the Garage
 * scene, first swapping the last shared Screen entry for the final result screen once the series
 * is completed.
 */
using System;

using UnityEngine;

public class LocalMultiplayerResultScreen : IScreen 
{
	[SerializeField] private CarTextureWinScreen 	carLeft;
	[SerializeField] private CarTextureWinScreen 	carRight;
	[SerializeField, Space(10)] public UIButton 	nextBtn;
	[SerializeField, Space(10)] private TimerContainer timerLeft;
	[SerializeField] private TimerContainer 		timerRight;
	[SerializeField] private int 					timeout = 5;
	[SerializeField, Space(10)] private UILabel 	winsLeftTxt;
	[SerializeField] private UILabel 				winsRightTxt;
	[SerializeField] private UILabel 				loseLeftTxt;
	[SerializeField] private UILabel 				loseRightTxt;
	
	public event Action OnTimerComplete;
	
	private RaceStats raceStats { get { return RaceStats.Instance; } }

	void Awake()
	{
		// Only the left timer is subscribed, and its completion closes both timers.
		timerLeft.OnComplete += TimerLeft_OnComplete;
		nextBtn.AddOnClick(LoadGarage);
	}
	
	public void LoadGarage()
	{
		if (SplitCarsTexturesHolder.Instance.isCompleted)
		{
			// этот скрин убираем из истории.
			string screenName = ScreenController.GetName<LocalMultiplayerFinalResultScreen>();
			// скрин результатов заменяем на финальный.
			Settings.Instance.SharedData.Pop<string>("Screen");
			Settings.Instance.SharedData.Push<string>("Screen", screenName);
		}
		
		ActionButton.LoadScene("Garage", Settings.Instance.levelData, Settings.Instance.levelData.comicsOnLose);
	}

	private void TimerLeft_OnComplete()
	{
		ShowTimer(timerLeft, false);
		ShowTimer(timerRight, false);
		
		if (OnTimerComplete != null)
		{
			OnTimerComplete();
		}
	}

	public override void Activate()
	{
		base.Activate();
		var hud = ScreenController.instance.GetScreen<HudParts>(false);
		
		if (hud)
		{
			hud.gameObject.SetActive(false);
		}
		
		var resultScreen = ScreenController.instance.GetScreen<ResultScreen>(false);
		
		if (resultScreen)
		{
			resultScreen.gameObject.SetActive(false);
		}

		var statsLeft = raceStats.GetCarStats(Race.SplitPlayerNames[0]);
		var statsRight = raceStats.GetCarStats(Race.SplitPlayerNames[1]);
		
		var winLeft = isWiner(statsLeft, statsRight);
		var winRight = isWiner(statsRight, statsLeft);
		
		// Both flags can be false, when neither player completes or both complete with equal
		// times, and then no counter moves; they are never both true.
		SplitCarsTexturesHolder.Instance.winsLeft += (winLeft) ? 1 : 0;
		SplitCarsTexturesHolder.Instance.winsRight += (winRight) ? 1 : 0;
		
		SetStats(carLeft, statsLeft, SplitCarsTexturesHolder.Instance.carTextureLeft, winLeft);
		SetStats(carRight, statsRight, SplitCarsTexturesHolder.Instance.carTextureRight, winRight);
		
		ShowTimer(timerLeft, true);
		ShowTimer(timerRight, true);

		winsLeftTxt.text = SplitCarsTexturesHolder.Instance.winsLeft.ToString();
		winsRightTxt.text = SplitCarsTexturesHolder.Instance.winsRight.ToString();
		if (loseLeftTxt)
		{
			// Each player's loss count is the other player's win count.
			loseLeftTxt.text = winsRightTxt.text;
		}
		if (loseRightTxt)
		{
			loseRightTxt.text = winsLeftTxt.text;
		}
	}
	
	private void ShowTimer(TimerContainer timer, bool show)
	{
		if (timer)
		{
			timer.gameObject.SetActive(show);
			// The next button is shown exactly when the timers are hidden; with no timer assigned,
			// nothing changes.
			nextBtn.gameObject.SetActive(!show);
			if (show)
			{
				timer.StartTimer(timeout, true);
			}
		}
	}
	
	private void SetStats(CarTextureWinScreen playerRecord, RaceStats.CarStats stats, Texture texture, bool win)
	{
		playerRecord.SetCarNameByID(stats.carName);
		playerRecord.SetRaceResult(GetRaceResultType(stats, win));
		playerRecord.SetTexture(texture);
	}
	
	public static CarTextureWinScreen.RaceResultType GetRaceResultType(RaceStats.CarStats stats, bool win)
	{
		if (win)
		{
			return CarTextureWinScreen.RaceResultType.Win;
		}
		else
		{
			return (stats.crashed) ? CarTextureWinScreen.RaceResultType.Crash : CarTextureWinScreen.RaceResultType.Lose;
		}
	}
	
	public static bool isCompleteRace(RaceStats.CarStats stats)
	{
		return !stats.crashed && stats.success;
	}
	
	/// <summary>
	/// True when stats1 completed without crashing and either beat stats2's time or stats2 did not
	/// complete. Left 10.2 and right 11.0 gives left true and right false, and if both crash, both
	/// are false.
	/// </summary>
	public static bool isWiner(RaceStats.CarStats stats1, RaceStats.CarStats stats2)
	{
		return (isCompleteRace(stats1) && (stats1.raceTime < stats2.raceTime || !isCompleteRace(stats2)));
	}
}
