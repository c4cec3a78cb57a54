/*
 * Result screen after each race of a split series. Activation decides the winner from the two
 * split players' stats, adds it to the ATVRaceInfoHolder tallies, shows each side's result and
 * running wins, and starts countdown timers that keep the next button hidden until the left timer
 * ends. Next then shows the final result screen in the garage once the series is complete,
 * otherwise it restarts the race.
 */
using UnityEngine;

using static CarList;

public class ATVSplitModeResultScreen : IScreen {

	[SerializeField]
	CarTextureWinScreen carLeft;

	[SerializeField]
	CarTextureWinScreen carRight;
	
	[Space(10)]
	[SerializeField]
	public UIButton nextBtn;
	
	[Space(10)]
	[SerializeField]
	TimerContainer timerLeft;
	[SerializeField]
	TimerContainer timerRight;


	[Space(10)]
	[SerializeField]
	UILabel winsLeftTxt;
	[SerializeField]
	UILabel winsRightTxt;
	
	[SerializeField]
	UILabel loseLeftTxt;
	[SerializeField]
	UILabel loseRightTxt;

	[SerializeField]
	int timeout = 5;

	public event System.Action OnTimerComplete;

	RaceStats raceStats {get {return RaceStats.Instance;}}

	void Awake()
	{
		this.timerLeft.OnComplete += TimerLeft_OnComplete;
		this.nextBtn.AddOnClick (new EventDelegate (LoadGarage));
	}

	public void LoadGarage() 
	{
		// Example: two wins against a target of 2 ends the series, so the stored screen name is
		// swapped for the final screen's.
		if(ATVRaceInfoHolder.Instance.isCompleted)
		{
			var name = ScreenController.GetName<ATVFinalResultScreen>();
			Settings.Instance.SharedData.Pop("Screen");
			Settings.Instance.SharedData.Push("Screen", name);
			ActionButton.LoadScene ("Garage", Settings.Instance.levelData, Settings.Instance.levelData.comicsOnLose);
		}
		else
		{
			ActionButton.Restart (false);
		}
	}

	void TimerLeft_OnComplete()
	{
		ShowTimer(timerLeft, false);
		ShowTimer(timerRight, false);
		if(OnTimerComplete != null)
		{
			OnTimerComplete();
		}
	}

	public override void Activate()
	{	
		base.Activate();
		
		HudParts hud = ScreenController.instance.GetScreen<HudParts> (false);
		if (hud)
		{
			hud.gameObject.SetActive(false);
		}
		ResultScreen rs = ScreenController.instance.GetScreen<ResultScreen>(false);
		if(rs)
		{
			rs.gameObject.SetActive(false);
		}

		LevelData levelData = Settings.Instance.levelData;
		var left = raceStats.GetCarStats(Race.SplitPlayerNames[0]);
		var right = raceStats.GetCarStats(Race.SplitPlayerNames[1]);

		var isLeftWon = LocalMultiplayerResultScreen.isWiner(left, right);
		var isRightWon = LocalMultiplayerResultScreen.isWiner(right, left);

		var info = ATVRaceInfoHolder.Instance;
		// Each Activate counts one race, so activating twice for the same race would count it
		// twice.
		info.winsLeft += isLeftWon ? 1 : 0;
		info.winsRight += isRightWon ? 1 : 0;

		carLeft.SetRaceResult(LocalMultiplayerResultScreen.GetRaceResultType(left, isLeftWon));
		carRight.SetRaceResult(LocalMultiplayerResultScreen.GetRaceResultType(right, isRightWon));
		
		ShowTimer(timerLeft, true);
		ShowTimer(timerRight, true);
		winsLeftTxt.text = info.winsLeft.ToString();
		winsRightTxt.text = info.winsRight.ToString();
		if(loseLeftTxt)
		{
			// Each side's losses are the other side's wins, e.g. left 2 and right 1 show 1 loss on
			// the left.
			loseLeftTxt.text = winsRightTxt.text;
		}
		if(loseRightTxt)
		{
			loseRightTxt.text = winsLeftTxt.text;
		}

	}

	void ShowTimer(TimerContainer timer, bool show)
	{
		if(timer)
		{
			timer.gameObject.SetActive(show);
			// The next button is visible exactly while the timers are hidden.
			nextBtn.gameObject.SetActive(!show);
			if(show)
			{
				timer.StartTimer(timeout, showBar : true);
			}
		}
	}
}
