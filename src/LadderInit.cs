using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.ladder;
using UnityEngine;

/// <summary>
/// The online ladder screen: opens the ladder race of the selected level with the opponents of
/// the selected game kept in the profile.
/// </summary>
public class LadderInit : IScreen
{
	public class OpponentInfo
	{
		public Opponent opponent;
		public NetworkModel.OnlineOpponentInfo extInfo;
		public WWW imageUrl;
	}

	public class SelectedLevelInfo
	{
		public LevelData selectedLevel;
		public LevelsSequence selectedSequence;
		public int selectedChapter;
	}

	public static SelectedLevelInfo selectedInfo;
	/// <summary>
	/// The player's avatar.
	/// </summary>
	public static WWW avatarUrl;

	/// <summary>
	/// Sets up a new ladder race (no restarts yet, no result) and shows the screen. The ladder
	/// opponents are matched to the level's opponents by order, under their driver names.
	/// </summary>
	public void PrepareScreen()
	{
		var selected = Settings.Instance.profile.ProgressEvents.OnlineLadder.Selected;
		OnlineLadderController.ladderInfo = selected;
		OnlineLadderController.restartN = 0;
		OnlineLadderController.raceResult = null;
		OnlineLadderController.opponentsInfo = new Dictionary<string, OpponentInfo>();
		if (selected != null && selected.Context != null && selectedInfo != null)
		{
			var opponents = selected.Context.Opponents;
			var levelOpponents = selectedInfo.selectedLevel.opponentData;
			for (int i = 0; i < opponents.Count && i < levelOpponents.Count; i++)
				OnlineLadderController.opponentsInfo[levelOpponents[i].name] = new OpponentInfo { opponent = opponents[i] };
		}

		string avatar = SocialHelper.instance.avatarUrl;
		avatarUrl = string.IsNullOrEmpty(avatar) ? null : new WWW(avatar);

		ScreenController.instance.PushScreen<LadderInit>();
	}
}
