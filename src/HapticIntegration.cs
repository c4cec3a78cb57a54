using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vibration feedback. One-shot effects play at once; race effects (nitro, slip, red zone, ...)
/// are held as active with their strength while the race effects run, and drop when they stop.
/// Nothing plays while vibration is switched off or the device has no vibrator.
/// </summary>
public static class HapticIntegration
{
	public enum GameEvent
	{
		Nitro,
		Slip,
		Warmup,
		Redzone,
		Landing,
		Collision,
		GearSwitch,
		NearMiss,
		Shoot,
		UpgradePut
	}

	public enum RacingStage
	{
		STAGE_POWER,
		STAGE_RACE,
		STAGE_FINISH
	}

	private static bool vibraEnabled = true;
	private static bool raceEffects;
	private static RacingStage stage;
	private static CarDragRace vehicle;
	private static readonly Dictionary<GameEvent, float> activeEvents = new Dictionary<GameEvent, float>();

	public static bool HasVibra()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	private static bool CanPlay
	{
		get { return vibraEnabled && HasVibra(); }
	}

	/// <summary>
	/// Takes the player's vibration option before the first effect.
	/// </summary>
	public static void PreloadHapticEffects()
	{
		UpdateVibraState(Settings.Instance.vibraEnabled);
	}

	public static void UpdateVibraState(bool enabled)
	{
		vibraEnabled = enabled;
		if (!enabled)
		{
			activeEvents.Clear();
		}
	}

	public static void InitVehicleVibra(CarDragRace car)
	{
		vehicle = car;
		raceEffects = true;
	}

	/// <summary>
	/// Race effects end at the finish.
	/// </summary>
	public static void UpateStage(RacingStage newStage)
	{
		stage = newStage;
		if (stage == RacingStage.STAGE_FINISH)
		{
			activeEvents.Clear();
		}
	}

	/// <summary>
	/// An effect vibrates when it becomes active; value is its current strength.
	/// </summary>
	public static void SetEvent(GameEvent gameEvent, bool active, float value = 0f)
	{
		if (active && raceEffects && CanPlay && stage != RacingStage.STAGE_FINISH)
		{
			if (!activeEvents.ContainsKey(gameEvent))
			{
				Handheld.Vibrate();
			}
			activeEvents[gameEvent] = value;
		}
		else
		{
			activeEvents.Remove(gameEvent);
		}
	}

	/// <summary>
	/// The wheels stopping to spin ends the slip effect.
	/// </summary>
	public static void UpdateVehicleSpining(bool isSpinning)
	{
		if (!isSpinning)
		{
			activeEvents.Remove(GameEvent.Slip);
		}
	}

	public static void PlayBuiltinEffect(GameEvent gameEvent)
	{
		if (CanPlay)
		{
			Handheld.Vibrate();
		}
	}

	public static void PlayUpgradeEffect()
	{
		PlayBuiltinEffect(GameEvent.UpgradePut);
	}

	/// <summary>
	/// Returns whether race effects were running. allowUpdateState false only silences them, so
	/// RestoreRaceEffects brings them back; releaseVehicle also forgets the player's car.
	/// </summary>
	public static bool StopRaceEffects(bool allowUpdateState = true, bool releaseVehicle = false)
	{
		bool wasRunning = raceEffects;
		activeEvents.Clear();
		if (allowUpdateState)
		{
			raceEffects = false;
			stage = RacingStage.STAGE_POWER;
		}
		if (releaseVehicle)
		{
			vehicle = null;
		}
		return wasRunning;
	}

	public static void RestoreRaceEffects()
	{
		raceEffects = vehicle != null;
	}
}
