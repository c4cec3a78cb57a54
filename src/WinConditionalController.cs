using dependency;
using UnityEngine;

/// <summary>
/// Judges the race by the level's win conditionals: Race wants the player first, Time wants the
/// player's time within the conditional's arg seconds.
/// </summary>
public class WinConditionalController : MonoBehaviour
{
	public enum Type
	{
		Race,
		Time
	}

	void Awake()
	{
		DependencyInjectionExt.RegisterDependency<WinConditionalController>(this, string.Empty);
	}

	void OnDestroy()
	{
		DependencyInjectionExt.UnregisterDependency<WinConditionalController>(this, string.Empty);
	}

	/// <summary>
	/// All conditionals must hold with needCompleteAllConditionals, else one is enough; with none
	/// the player only has to finish.
	/// </summary>
	public bool CheckWinConditionals()
	{
		var drivers = RaceStats.Instance.GetDriversStats();
		var player = drivers.Find(d => d.isPlayer);
		if (player == null || !player.success)
			return false;

		LevelData level = Settings.Instance.levelData;
		if (level == null || level.winConditionals.Count == 0)
			return true;

		bool all = true, any = false;
		foreach (var conditional in level.winConditionals)
		{
			bool won = conditional.type == Type.Race ? drivers[0] == player : player.raceTime <= conditional.arg;
			all &= won;
			any |= won;
		}
		return level.needCompleteAllConditionals ? all : any;
	}
}
