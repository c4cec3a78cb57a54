/*
 * Holds the tuning for skill rewards: a weight per RaceReward and a list of money rates per car
 * class. RaceRewardsController reads the weights through GetRewardWeight and picks the class rates
 * that match the player car.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RaceRewardsWeight {
	[SerializeField] private RaceReward _reward;
	[SerializeField] private int _weight;

	public RaceRewardsWeight(RaceReward reward, int weight) {
		_reward = reward;
		_weight = weight;
	}

	public RaceReward Reward {
		get { return _reward; }
	}

	public int Weight {
		get { return _weight; }
		set { _weight = value; }
	}
}

public class RaceRewardsData : ScriptableObject {
	[SerializeField] private List<RaceRewardsWeight> _rewardWeights;
	[SerializeField] private List<CarClassRewardsData> _classRewardsData;

	public List<RaceRewardsWeight> RewardWeights {
		get { return _rewardWeights; }
	}

	public List<CarClassRewardsData> ClassRewardsData {
		get { return _classRewardsData; }
	}

	/// <summary>
	/// When the asset loads, fills missing lists with defaults: weight 1 for both launch and both
	/// shift rewards. It then drops null entries and entries whose class is not a defined enum
	/// value, and adds a zero-rate entry for each class still missing.
	/// </summary>
	void OnEnable() {
		if (_classRewardsData == null) {
			_classRewardsData = new List<CarClassRewardsData>();
		}

		if (_rewardWeights == null) {
			_rewardWeights = new List<RaceRewardsWeight>(4);
			_rewardWeights.Add(new RaceRewardsWeight(RaceReward.GoodLaunch, 1));
			_rewardWeights.Add(new RaceRewardsWeight(RaceReward.PerfectLaunch, 1));
			_rewardWeights.Add(new RaceRewardsWeight(RaceReward.GoodShift, 1));
			_rewardWeights.Add(new RaceRewardsWeight(RaceReward.PerfectShift, 1));
		}

		var carClasses = new List<InfoCarData.CarClass>();
		var carClassesValues = Enum.GetValues(typeof(InfoCarData.CarClass));
		foreach (var enumValue in carClassesValues) {
			carClasses.Add((InfoCarData.CarClass)enumValue);
		}

		// Walks backwards so that RemoveAt does not shift indices still to be visited.
		for (int i = _classRewardsData.Count - 1; i > -1; i--) {
			if (_classRewardsData[i] == null) {
				_classRewardsData.RemoveAt(i);
			}
			else if (!carClasses.Exists(x => x == _classRewardsData[i].Class)) {
				_classRewardsData.RemoveAt(i);
			}
		}

		foreach (var enumValue in carClasses) {
			if (!_classRewardsData.Exists(x => x.Class == enumValue)) {
				var data = new CarClassRewardsData();
				data.Class = enumValue;
				_classRewardsData.Add(data);
			}
		}
	}

	/// <summary>
	/// A reward without an entry weighs 1. If two entries share a reward, Find takes the first.
	/// </summary>
	public int GetRewardWeight(RaceReward reward) {
		int weight = 1;
		var rewardWeight = _rewardWeights.Find(x => x.Reward == reward);
		if (rewardWeight != null) {
			weight = rewardWeight.Weight;
		}
		return weight;
	}

}
