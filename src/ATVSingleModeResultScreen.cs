/*
 * Result screen for a single-mode race. Activation hides the HUD and the generic result screen,
 * finds the player's and the opponent's driver names in RaceStats, puts the FettyWap side on the
 * left, and shows each side's result. Exit clears shared screen data and returns to the map screen
 * in the garage; the again button loads the garage with the current level.
 */
using UnityEngine;
using static CarList;

public class ATVSingleModeResultScreen : IScreen {

	[SerializeField]
	CarTextureWinScreen carLeft;

	[SerializeField]
	CarTextureWinScreen carRight;
	
	[SerializeField]
	public UIButton exitBtn;

	[SerializeField]
	public UIButton againBtn;

	void Start() 
	{
		this.exitBtn.AddOnClick (new EventDelegate (Exit));
		this.againBtn.AddOnClick (new EventDelegate (LoadGarage));
	}

	void Exit() 
	{
		// With the type reset to None, an ATVFettyOrMontySelection in OnStart mode skips its
		// start-time trigger.
		ATVPlayer.current = ATVPlayerType.None;
		Settings.Instance.SharedData.Clean();
		Settings.Instance.SharedData.Push("Screen", "MapScreen_3dmap");
		ActionButton.LoadScene("Garage");
	}
		
	public void LoadGarage() 
	{
		ATVPlayer.current = ATVPlayerType.None;
		ActionButton.LoadScene ("Garage", Settings.Instance.levelData);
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

		var raceStats = RaceStats.Instance;
		var playerName = GetPlayerDriverName();
		var opponentName = GetOpponentDriverName();
		// Example: if the player picked Monty, the opponent's stats go left and the player's go
		// right.
		var leftName  = ATVPlayer.current == ATVPlayerType.FettyWap ? playerName : opponentName;
		var rightName = ATVPlayer.current == ATVPlayerType.FettyWap ? opponentName : playerName;
		var leftStats = raceStats.GetCarStats(leftName);
		var rightStats = raceStats.GetCarStats(rightName);


		var isLeftWon = LocalMultiplayerResultScreen.isWiner(leftStats, rightStats);
		var isRightWon = LocalMultiplayerResultScreen.isWiner(rightStats, leftStats);
		carLeft.SetRaceResult(LocalMultiplayerResultScreen.GetRaceResultType(leftStats, isLeftWon));
		carRight.SetRaceResult(LocalMultiplayerResultScreen.GetRaceResultType(rightStats, isRightWon));


	}

	string GetPlayerDriverName()
	{
		return GetDriverName(true);
	}

	string GetOpponentDriverName()
	{
		return GetDriverName(false);
	}

	/// <summary>
	/// Scans every driver; if several match, the last player or last non-player is kept, and a
	/// missing one stays empty.
	/// </summary>
	string GetDriverName(bool isPlayer)
	{
		var raceStats = RaceStats.Instance;
		var driversStats = raceStats.GetDriversStats();
		var playerName = string.Empty;
		var oponentName = string.Empty;
		for(var i = 0; i < driversStats.Count; i++)
		{
			if(driversStats[i].isPlayer)
				playerName = driversStats[i].driverName;
			else
				oponentName = driversStats[i].driverName;
		}

		return isPlayer ? playerName : oponentName;
	}
}
