/*
 * Fills one row of the race result table. The first Setup builds the row from finished race stats.
 * The second builds it from a network car record and hides every race outcome. SetupEmpty shows
 * only a car, its rating and its name. Each path clears the car icon, then asks the thumbnail
 * cache for an image, and the callback assigns it when ready. UpdateRecordState decides whether
 * the new-record badge appears, using the race type from the current level data.
 */
using UnityEngine;
using CarVisual;

public class ResultScreenPlayerRecord : MonoBehaviour {
	public UILabel driverName;
	public UILabel carName;
	public UILabel raceTime;
	public UILabel reactionTime;
	public UILabel reactionLabel;
	public UILabel breakDownLabel;
	public UILabel disqualifiedLabel;
	public UILabel bustedLabel;
	public UILabel newRecordLabel;
	public UILabel timeIsUpLabel;
	public CarRaitingLabel raitingLabel;
	public CarClassLabel classLabel;
	public UITexture carIcon;
	public GameObject greenBack;
	public GameObject redBack;
	public GameObject playerWinnerMark;
	public GameObject opponentWinnerMark;
	public UITexture avatar;
	public UILabel rank;
	public bool skipCustomForOpponents = false;
	
	public bool isPlayer {get; protected set;}
	
	public LevelData levelData {
		get {
			return Settings.Instance.levelData;
		}
	}
	
	public InfoCarData.CarClass playerCarClass {
		get {
			return InfoCarData.CurrentCarClass();
		}
	}
	
	/// <summary>
	/// Label visibility follows a fixed order. The time-is-up state is computed first, because the
	/// race time, reaction, breakdown and disqualified labels are all hidden when it holds.
	/// </summary>
	public void Setup (ResultScreenModificator modificator,
					   RaceStats.DriverStats driverStat, RaceStats.CarStats stats,
					   float rating, bool showReaction, bool playerWin,
					   string storyName) {
		InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName (stats.carName);
		driverName.text = storyName;
		carName.text = info.fullName;
		isPlayer = driverStat.isPlayer;

		var playerLost = false;
		if (timeIsUpLabel) {
			// The player ran out of time when they neither succeeded nor crashed. If timeIsUpLabel
			// is not assigned, playerLost stays false and this state is not shown.
			playerLost = isPlayer && !stats.success && !stats.crashed;
			timeIsUpLabel.gameObject.SetActive (playerLost);
		}

		raceTime.text = stats.raceTime.ToString ("F3");
		raceTime.gameObject.SetActive (driverStat.success && !playerLost);
		if (reactionLabel) {
			reactionLabel.gameObject.SetActive (showReaction && !playerLost);
			reactionTime.gameObject.SetActive (showReaction && !playerLost);
			reactionTime.text = stats.reactionTime.ToString ("F3");
		}

		// Busted takes priority: it hides breakdown and disqualified. Otherwise, a failed run with
		// a false start shows disqualified, and any other failure shows breakdown.
		if (bustedLabel && driverStat.isPlayer && modificator.Busted()) {
			bustedLabel.gameObject.SetActive (true);
			breakDownLabel.SetActiveSafe(false);
			disqualifiedLabel.SetActiveSafe(false);
		} else {
			breakDownLabel.SetActiveSafe(!driverStat.success && !stats.falseStart && !playerLost);
			disqualifiedLabel.SetActiveSafe(!driverStat.success && stats.falseStart);
		}
		
		raitingLabel.rating = rating;
		classLabel.carClass = info.carClass;
		
		// Clearing the icon first stops a previous row's image from staying visible until the
		// thumbnail callback arrives.
		carIcon.mainTexture = null;
		CarVisualSettings settings = CarVisualSettings.LoadSettingsByCarName (stats.carName);
		if (settings != null) {
			CarVisualPreset preset;

			// An opponent using the custom paint is shown with the first preset marked UseInRandom
			// when skipCustomForOpponents is set. Otherwise the preset is looked up by the stored
			// id.
			if (stats.carPresetId == Settings.customPresetId && skipCustomForOpponents && !driverStat.isPlayer) {
				preset = settings.Presets.Find(p => p.UseInRandom);
			} else {
				preset = CarPaintDescHelper.Get(settings.Presets, stats.carPresetId); 
			}

			// If no preset matched, the raw preset id is kept. However, no thumbnail is requested
			// in that case.
			var presetId = preset != null ? preset.Id : stats.carPresetId;

			var dailyRaces = Settings.Instance.levelData.levelsSequence.mode == LevelsSequence.RaceEventMode.DailyRaces;

			if (driverStat.isPlayer && !dailyRaces) {
				// Outside daily races, the player's row shows the paint of the profile's current
				// car instead of the id stored in the race stats.
				presetId = Settings.Instance.profile.Cars.Find(c => c.Model == Settings.Instance.profile.CurrentCar).PaintId;
			}

			if (preset != null) {
				InfoCarData.instance.carThumbnails.GetThumbnailForCar (stats.carName, presetId, res => {
					carIcon.mainTexture = res;
				});
			}
		}
		
		// Only the player's row gets a background. It is green when the player won and red when
		// they lost, and opponent rows get neither.
		greenBack.SetActive (isPlayer&&playerWin);
		redBack.SetActive (isPlayer&&!playerWin);

		// A record is only checked for the player's successful run, and only when the race counts
		// for stats.
		UpdateRecordState (!Race.IgnoreStats () && driverStat.isPlayer && stats.success, stats.raceTime);

		if (playerWinnerMark) {
			playerWinnerMark.SetActive (isPlayer && playerWin);
		}

		if (opponentWinnerMark) {
			// The opponent winner mark appears on opponent rows whenever the player did not win.
			opponentWinnerMark.SetActive (!isPlayer && !playerWin);
		}
	}
	
	/// <summary>
	/// This path shows no race outcome, so every result label, background and winner mark is
	/// switched off. The rank label is shown only when rankLabel is not null.
	/// </summary>
	public void Setup (NetworkModel.Car car, string storyName, string rankLabel, bool setupCustom = false) {
		InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName (car.Model);
		driverName.text = storyName;
		carName.text = info.fullName;

		if (timeIsUpLabel) {
			timeIsUpLabel.gameObject.SetActive (false);
		}

		if (rank) {
			rank.gameObject.SetActive (rankLabel != null);
			if (rank != null) {
				rank.text = rankLabel;
			}
		}

		if (reactionLabel) {
			reactionLabel.gameObject.SetActive (false);
		}
		if (reactionLabel) {
			reactionTime.gameObject.SetActive (false);
		}
		if (bustedLabel) {
			bustedLabel.gameObject.SetActive (false);
		}
		if (breakDownLabel) {
			breakDownLabel.gameObject.SetActive (false);
		}
		if (disqualifiedLabel) {
			disqualifiedLabel.gameObject.SetActive (false);
		}

		raitingLabel.rating = (float)car.Rating;
		classLabel.carClass = info.carClass;
		
		carIcon.mainTexture = null;
		CarVisualSettings settings = CarVisualSettings.LoadSettingsByCarName (car.Model);
		if (settings != null) {

			// The stored paint id is used when setupCustom is true or the paint is not the custom
			// preset. A custom paint without setupCustom falls back to the first UseInRandom
			// preset.
			var preset = setupCustom || car.PaintId != Settings.customPresetId ? CarPaintDescHelper.Get(settings.Presets, car.PaintId) : settings.Presets.Find(p => p.UseInRandom); 
			if (preset != null) {
				InfoCarData.instance.carThumbnails.GetThumbnailForCar (car.Model, preset.Id, res => {
					carIcon.mainTexture = res;
				});
			}
		}
		
		if (greenBack) {
			greenBack.SetActive (false);
			redBack.SetActive (false);
		}

		if(newRecordLabel) {
			newRecordLabel.gameObject.SetActive(false);
		}

		if (playerWinnerMark) {
			playerWinnerMark.SetActive (false);
		}
		
		if (opponentWinnerMark) {
			opponentWinnerMark.SetActive (false);
		}
	}
	
	/// <summary>
	/// Only drag, slalom and custom races can show the badge. Any other race type leaves stat
	/// false, and the badge is hidden.
	/// </summary>
	public void UpdateRecordState(bool state, float raceTime)
	{
		if (state)
        {
			bool stat = false;
            if (levelData.raceType == LevelData.RaceType.DragRace)
            {
				stat = RaceStats.IsNewRecord(raceTime, playerCarClass, levelData.dragDistance);
            }
			else if (levelData.raceType == LevelData.RaceType.Slalom)
			{
				stat = RaceStats.IsNewRecord(raceTime, playerCarClass, levelData.RaceDistance);
			}
			else if (levelData.raceType == LevelData.RaceType.Custom)
			{
				// Custom races use a different record key. It is built from the car class name and
				// "Custom_" plus the current chapter, instead of a distance.
				stat = RaceStats.IsNewRecord (raceTime, playerCarClass.ToString(), "Custom_" + Career.currentChapter.ToString());
			}
            newRecordLabel.gameObject.SetActive(stat);
        }
        else
		{
            newRecordLabel.gameObject.SetActive(false);
        }
	}
	
	/// <summary>
	/// Unlike the other paths, carPresetId goes straight to the thumbnail request without a preset
	/// lookup. The request is skipped only when the car has no visual settings.
	/// </summary>
	public void SetupEmpty (float rating, string storyName, string carNameKey, int carPresetId) {
		InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName (carNameKey);
		driverName.text = storyName;
		carName.text = info.fullName;

		if (timeIsUpLabel) {
			timeIsUpLabel.gameObject.SetActive (false);
		}

		raceTime.gameObject.SetActive (false);
		if (reactionLabel) {
			reactionLabel.gameObject.SetActive(false);
			reactionTime.gameObject.SetActive(false);
		}

		breakDownLabel.gameObject.SetActive(false);	
		disqualifiedLabel.gameObject.SetActive(false);
		
		raitingLabel.rating = rating;
		classLabel.carClass = info.carClass;
		
		carIcon.mainTexture = null;
		CarVisualSettings settings = CarVisualSettings.LoadSettingsByCarName (carNameKey);
		if (settings != null) {
			InfoCarData.instance.carThumbnails.GetThumbnailForCar (carNameKey, carPresetId, res => {
				carIcon.mainTexture = res;
			});
		}

		newRecordLabel.gameObject.SetActive(false);

		if (playerWinnerMark) {
			playerWinnerMark.SetActive (false);
		}
		
		if (opponentWinnerMark) {
			opponentWinnerMark.SetActive (false);
		}
	}
}
