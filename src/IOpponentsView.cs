/// <summary>
/// Read-only view of one race opponent: car, upgrades, boosters, quota, gear and nitro settings,
/// plus hooks for processing stats and race end.
/// </summary>
public interface IOpponentsView {
	bool Fast { get;  }
	Opponents.Car Car { get;  }
	int Distance { get;  }
	Opponents.Quota Quota { get;  }

	UpgradeData2.UpgradeList UpgradeList { get; }
	BoosterData.BoostersContainer BoostersList { get; }
	bool IsPlayer { get;  }
	void OnRaceOver();
	float GearSwitchCoeff();
	bool ProcessRaceStats(Opponents.Stats stats);
	float StartZone();
	bool UseTC();
    int NitroGear();
}
