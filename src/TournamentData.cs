using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An underground tournament: its level, entry price, how opponents are made for each round, and
/// the rewards of each round.
/// </summary>
public class TournamentData : MonoBehaviour
{
	[Serializable]
	public class RoundReward
	{
		public List<Reward> rewards = new List<Reward>();
	}

	/// <summary>
	/// Seconds added to the player's best time for an opponent, or factors of what boosters save.
	/// </summary>
	[Serializable]
	public class TimeRange
	{
		public float minTime;
		public float maxTime;
	}

	/// <summary>
	/// An opponent whose quota is above minQuota shows a fake booster with this probability.
	/// </summary>
	[Serializable]
	public class FakeBooster
	{
		public float minQuota;
		public float probability;
	}

	public LevelData tournamentLevel;
	public Money price = new Money();
	/// <summary>
	/// Wins needed before the next tournament of a TournamentSequence is played.
	/// </summary>
	public int winsToPass = 1;
	public int racesCountToWin;
	public bool tutorialTournament;
	public int freeFalseStart;
	public int freeRestart;
	public float timeOffsetOnLaunchTutor;

	/// <summary>
	/// By opponent, the weakest first.
	/// </summary>
	public List<TimeRange> opponentTimes = new List<TimeRange>();
	public List<TimeRange> opponentBoostersTimeFactors = new List<TimeRange>();
	public List<TimeRange> opponentReactionTimes = new List<TimeRange>();
	public List<FakeBooster> fakeBoosters = new List<FakeBooster>();
	public float[] raceOpponentProbability = new float[0];

	public List<RoundReward> roundRewards = new List<RoundReward>();
	public List<float> rewardCoef_New = new List<float>();
	/// <summary>
	/// Prizes the boxes of the prize screen are filled from.
	/// </summary>
	public List<Reward> cardRewards = new List<Reward>();

	public Money GetTournamentPrice()
	{
		return new Money(price);
	}

	/// <summary>
	/// count prizes drawn from cardRewards, each a separate copy for the tournament's car class.
	/// </summary>
	public List<Reward> GetRandomCardRewards(int count)
	{
		var result = new List<Reward>();
		for (int i = 0; i < count && cardRewards.Count > 0; i++)
		{
			Reward reward = cardRewards.Random().Copy();
			reward.carClass = tournamentLevel.carClass;
			result.Add(reward);
		}
		return result;
	}
}
