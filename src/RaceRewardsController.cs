/*
 * Tracks how well the player drives a race and turns it into money. Each frame Update grades
 * launches and upshifts through the car's RPM interpolator and raises stage events. The handlers
 * that Start registers with StagesManager tally those events per RaceReward. When RaceOver
 * arrives, level rewards and skill money are applied and the profile is saved. Skill money is
 * scaled by per-class rates from a RaceRewardsData asset, so Start must resolve the player car
 * before any money is computed.
 */
using System.Collections.Generic;

using UnityEngine;

using CarX;
using dependency;

/// <summary>
/// Money rates for one car class: SkillReward is what a perfect launch and perfect shifts pay in
/// total, NearMiss is paid per near miss and Jump per unit of summed JumpDuration.
/// </summary>
[System.Serializable]
public class CarClassRewardsData {
	[SerializeField] private InfoCarData.CarClass _class;

	[SerializeField] private CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat _skillReward;
	[SerializeField] private CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat _nearMiss;
	[SerializeField] private CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat _jump;

	[SerializeField]
	public float tmp_skillReward;

	[SerializeField]
	public float tmp_nearMiss;

	[SerializeField]
	public float tmp_jump;

	public InfoCarData.CarClass Class {
		get { return _class; }
		set { _class = value; }
	}

	public float SkillReward {
		get { return _skillReward; }
		set { _skillReward = value; }
	}

	public float NearMiss {
		get { return _nearMiss; }
		set { _nearMiss = value; }
	}

	public float Jump {
		get { return _jump; }
		set { _jump = value; }
	}
}

public class RaceRewardsController : MonoBehaviour, IRaceRewardsController {
	/// <summary>
	/// Per-reward tally for this race: counts for launches, shifts and near misses, and total
	/// JumpDuration for jumps. An entry exists only after its first event.
	/// </summary>
	private Dictionary<RaceReward, float> _raceRewardsValues = new Dictionary<RaceReward, float>();
	private Race _race;
	private CarDragRace _playerCar;
	private RaceStats _raceStats;
	private WinConditionalController _winController;
	private int _lastGear;

	[SerializeField]
	private RaceRewardsData _raceRewardsData;

	private CarClassRewardsData _classData;

	/// <summary>
	/// shifts counts every graded gear change after the launch, bad ones included, and is the
	/// denominator in GetRewardValue.
	/// </summary>
	private int shifts, shiftsPerfect, shiftsGood;

	private CarRpmInterpolator carRpm;

	private void ResolveDependencies() {
		_race = Race.Instance;
		_playerCar = CarDragRace.holder.Resolve("player");
		_raceStats = RaceStats.Instance;
	}

	private void OnEnable() {
		DependencyInjectionExt.RegisterDependency<IRaceRewardsController>(this, string.Empty);
		ResolveDependencies();
		if (_race != null) {
			_winController = _race.GetComponent<WinConditionalController>();
		}
	}

	private void OnDestroy() {
		DependencyInjectionExt.UnregisterDependency<IRaceRewardsController>(this, string.Empty);
	}

	/// <summary>
	/// Finds the class rates matching the player car's class; Find yields null when no entry
	/// matches, which GetAdditionalMoneyReward reports as an error.
	/// </summary>
	private void Start() {
		shifts = 0;
		shiftsPerfect = 0;
		shiftsGood = 0;
		ResolveDependencies();
		if (_winController == null && _race != null) {
			_winController = _race.GetComponent<WinConditionalController>();
		}
		StagesManager.SetupProcessor(OnGoodLaunch, StageBase.StageEvent.GoodLaunch);
		StagesManager.SetupProcessor(OnPerfectLaunch, StageBase.StageEvent.PerfectLaunch);
		StagesManager.SetupProcessor(OnJump, StageBase.StageEvent.Jump);
		StagesManager.SetupProcessor(OnNearMiss, StageBase.StageEvent.NearMiss);
		StagesManager.SetupProcessor(OnGoodShift, StageBase.StageEvent.GoodShift);
		StagesManager.SetupProcessor(OnPerfectShift, StageBase.StageEvent.PerfectShift);
		StagesManager.SetupProcessor(OnRaceOver, StageBase.StageEvent.RaceOver);

		_classData = _raceRewardsData.ClassRewardsData.Find(x => x.Class == InfoCarData.instance.CarInfoByName(_playerCar.carName).carClass);
	}

	private void Update() {
		if (_playerCar) {
			var carX = _playerCar.carX;
			if (!_playerCar.isFalseStart) {
				// An upshift is graded on the frame the gear first rises above _lastGear while
				// isShifting is set. _lastGear is updated at the end of every frame, so later
				// frames of the same shift no longer match. A grade taken in first gear counts as
				// a launch.
				if (_playerCar.isStarting || carX.isShifting && carX.gear > _lastGear) {
					if (!carRpm) {
						carRpm = _playerCar.rpmInterpolator;
					}
					var launchStage = carX.gear == 1;
					var shiftResult = carRpm.UpdateAndGetShiftGrade();
					switch (shiftResult) {
						case Grade.PERFECT:
							if (launchStage) {
								StagesManager.instance.OnEvent(StageBase.StageEvent.PerfectLaunch, _playerCar);
							} else {
								shiftsPerfect++;
								StagesManager.instance.OnEvent(StageBase.StageEvent.PerfectShift, _playerCar);
							}
							break;
						case Grade.GOOD:
							if (launchStage) {
								StagesManager.instance.OnEvent(StageBase.StageEvent.GoodLaunch, _playerCar);
							} else {
								shiftsGood++;
								StagesManager.instance.OnEvent(StageBase.StageEvent.GoodShift, _playerCar);
							}
							break;
						// A bad grade raises only RevShift, which has no handler here, but it
						// still adds to shifts below and so lowers both shift ratios.
						case Grade.BAD:
							StagesManager.instance.OnEvent(StageBase.StageEvent.RevShift, _playerCar);
							break;
					}
					if(!launchStage) {
						shifts++;
					}
				}
			}
			_lastGear = carX.gear;
		}
	}

	private bool OnGoodLaunch(CarDragRace car, StageBase.StageEvent e) {
		if (!_raceRewardsValues.ContainsKey(RaceReward.GoodLaunch)) {
			_raceRewardsValues.Add(RaceReward.GoodLaunch, 0.0f);
		}
		_raceRewardsValues[RaceReward.GoodLaunch]++;
		return false;
	}

	private bool OnPerfectLaunch(CarDragRace car, StageBase.StageEvent e) {
		if (!_raceRewardsValues.ContainsKey(RaceReward.PerfectLaunch)) {
			_raceRewardsValues.Add(RaceReward.PerfectLaunch, 0.0f);
		}
		_raceRewardsValues[RaceReward.PerfectLaunch]++;
		return false;
	}

	private bool OnJump(CarDragRace car, StageBase.StageEvent e) {
		if (!_raceRewardsValues.ContainsKey(RaceReward.Jump)) {
			_raceRewardsValues.Add(RaceReward.Jump, 0);
		}
		// Jumps add the car's JumpDuration rather than 1.
		_raceRewardsValues[RaceReward.Jump] += car.JumpDuration;
		return false;
	}

	private bool OnNearMiss(CarDragRace car, StageBase.StageEvent e) {
		if (!_raceRewardsValues.ContainsKey(RaceReward.NearMiss)) {
			_raceRewardsValues.Add(RaceReward.NearMiss, 0);
		}
		_raceRewardsValues[RaceReward.NearMiss]++;
		return false;
	}

	private bool OnGoodShift(CarDragRace car, StageBase.StageEvent e) {
		if (!_raceRewardsValues.ContainsKey(RaceReward.GoodShift)) {
			_raceRewardsValues.Add(RaceReward.GoodShift, 0);
		}
		_raceRewardsValues[RaceReward.GoodShift]++;
		return false;
	}

	private bool OnPerfectShift(CarDragRace car, StageBase.StageEvent e) {
		if (!_raceRewardsValues.ContainsKey(RaceReward.PerfectShift)) {
			_raceRewardsValues.Add(RaceReward.PerfectShift, 0);
		}
		_raceRewardsValues[RaceReward.PerfectShift]++;
		return false;
	}

	private bool OnRaceOver(CarDragRace car, StageBase.StageEvent e) {
		SaveRewardsToProfile();
		return false;
	}

	/// <summary>
	/// Level rewards need the win conditions met. Skill money needs only the player's stats to
	/// report success, looked up by driver name "player". The profile is saved either way.
	/// </summary>
	private void SaveRewardsToProfile() {
		if (_winController.CheckWinConditionals()) {
			Settings.Instance.levelData.ApplyRewards();
		}
		var currentCarStats = _raceStats.GetCarStats("player");
		if (currentCarStats.success) {
			GetAdditionalMoneyReward().Apply(false);
		}
		Settings.Instance.SaveProfile();
	}

	/// <summary>
	/// The most skill money one race can earn in weight units: one perfect launch plus a perfect
	/// shift for each gear. Example: launch weight 1, shift weight 1, 5 gears gives 1 + 5*1 = 6.
	/// </summary>
	private float GetPerfectReward() {
		return _raceRewardsData.GetRewardWeight (RaceReward.PerfectLaunch) +
		_playerCar.carX.numGears * _raceRewardsData.GetRewardWeight (RaceReward.PerfectShift);
	}

	public float GetRaceRewardMoney() {
		if (_winController.CheckWinConditionals()) {
			List<Reward> totalReward = Settings.Instance.levelData.rewards;
			return Reward.GetSumReward(totalReward).money;
		}
		return 0.0f;
	}

	/// <summary>
	/// Shift tallies become a share of graded shifts scaled to the gear count, which puts them on
	/// the same scale as GetPerfectReward. Example: 4 graded shifts, 2 perfect, 5 gears gives 2 / 4
	/// * 5 = 2.5. Other rewards come back as tallied, or 0 if never seen.
	/// </summary>
	public float GetRewardValue(RaceReward reward) {
		float value = 0.0f;
		_raceRewardsValues.TryGetValue(reward, out value);

		// Keeps the divisor nonzero when no shift was graded; this changes the field itself.
		if(shifts == 0) {
			shifts = 1;
		}
		
		if(reward == RaceReward.GoodShift) {
			Debug.Log("Shifts: " + shifts);
			Debug.Log("Shifts Good: " + shiftsGood + " (value = " + value + ")");
			value = value / shifts * _playerCar.carX.numGears;
		}
		
		if(reward == RaceReward.PerfectShift) {
			Debug.Log("Shifts: " + shifts);
			Debug.Log("Shifts Perfect: " + shiftsPerfect + " (value = " + value + ")");
			value = value / shifts * _playerCar.carX.numGears;
		}
		
		return value;
	}

	/// <summary>
	/// Near misses and jumps pay their tally times the class rate. Launch and shift rewards are
	/// weighted and divided by GetPerfectReward, so a perfect run pays exactly SkillReward. With
	/// weights of 1 and 5 gears, a perfect launch gives 1 and 4 perfect shifts give 4 / 4 * 5 = 5,
	/// for a total of 6 = perfectReward. Example: SkillReward 600, value 2.5, weight 1 gives 2.5 *
	/// 600 / 6 = 250.
	/// </summary>
	public float GetRewardMoney(RaceReward reward) {
		if (reward == RaceReward.NearMiss) {
			return GetRewardValue(reward) * _classData.NearMiss;
		}
		if (reward == RaceReward.Jump) {
			return GetRewardValue(reward) * _classData.Jump;
		}

		var value = GetRewardValue(reward);
		int weight = _raceRewardsData.GetRewardWeight(reward);
		var perfectReward = GetPerfectReward();

		if (_classData == null) {
			_classData = _raceRewardsData.ClassRewardsData.Find(x => x.Class == InfoCarData.instance.CarInfoByName(_playerCar.carName).carClass);
		}

		return value * weight * _classData.SkillReward / perfectReward;
	}

	/// <summary>
	/// The six rewards are added only when class rates were found. The total is doubled when double
	/// drop is on, so 250 becomes 500.
	/// </summary>
	public Reward GetAdditionalMoneyReward() {
		var mReward = new Reward(Reward.Type.Money);

		if (_classData != null) {
			mReward.money += GetRewardMoney(RaceReward.PerfectLaunch);
			mReward.money += GetRewardMoney(RaceReward.GoodLaunch);
			mReward.money += GetRewardMoney(RaceReward.NearMiss);
			mReward.money += GetRewardMoney(RaceReward.Jump);
			mReward.money += GetRewardMoney(RaceReward.PerfectShift);
			mReward.money += GetRewardMoney(RaceReward.GoodShift);
		} else {
			Debug.LogError("Unable to find CarClassRewardsData");
		}

		if (Settings.Instance.IsDoubleDrop()) {
			mReward.money *= 2;
		}
		return mReward;
	}

	public float GetTotalRewardMoney() {
		return GetRaceRewardMoney() + GetAdditionalMoneyReward().money;
	}
}
