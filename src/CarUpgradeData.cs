/*
 * Applies upgrades, plus boosters for the player, to a CarX car once on the first FixedUpdate. It
 * builds a car description, adds 75 to its mass and pushes it to the car. For the player, Start
 * fills upgrades from the profile or the local multiplayer list when none was set. For an
 * opponent, setting Time makes the apply step derive a quota and rating from the Opponents tables
 * for the level distance, while setting Quota supplies a quota directly. isOpponent and the
 * upgrade inputs must be set before that first FixedUpdate.
 */
using System;
using System.Linq;
using UnityEngine;


public class CarUpgradeData : MonoBehaviour 
{
	private bool applied = false;

	[NonSerialized]
	public UpgradeData2.UpgradeList upgrades = null;
	
	[NonSerialized]
	public UpgradeData2.Result upgradeData = null;
	
	[NonSerialized]
	public bool isOpponent = false;
	
	[NonSerialized]
	public BoosterData.BoostersContainer boosters = null;

	private bool _calcTime = false;
	private float _time = 0f;
	/// <summary>
	/// Time and Quota share _calcTime, so whichever setter runs last decides whether ApplyOpponent
	/// recomputes the quota.
	/// </summary>
	public float Time { get { return _time; } set { _time = value; _calcTime = true; } }
	public Opponents.Quota Quota { set { _quota = value; _calcTime = false; } }

    private Opponents.Quota _quota;
    private float _raiting;

    public float raiting
    {
        get
        {
            return _raiting;
        }
        set
        {
            _raiting = value;
        }
    }

	/// <summary>
	/// The nitro counts read 0 before an apply has filled upgradeData; the two curve getters need
	/// it filled.
	/// </summary>
	public float nitroDuration { get { return upgradeData == null ? 0f : upgradeData.nitroDuration; } }
	public int nitroCount { get { return upgradeData == null ? 0 : upgradeData.nitroCount; } }
	public CarX.CarDesc.TorqueCurveSample[] nitroCurve { get { return upgradeData.nitroTorque; } }
	public CarX.CarDesc.TorqueCurveSample[] defaultCurve { get { return upgradeData.carDescr.engine.torqueCurveSamples; } }

    public bool hasStartInsurance
	{
		get { return (boosters != null && boosters.Contains(BoosterData.Type.StartInsurance)); }
	}
	
	private void ResolveDependencies()
	{
	}
	
	private void Start()
	{
		ResolveDependencies();
		
		if (upgrades==null)
		{
			CheckAndPreparePlayer();
		}
	}
	
	private void FixedUpdate()
	{
		// applied is set at the end of both apply methods, so this runs once per component.
		if (!this.applied)
		{
			if (this.isOpponent)
			{
				this.ApplyOpponent();
			}
			else
			{
				this.ApplyPlayer();
			}
		}
	}
	
	private void CalculateQuota()
	{
		CarDragRace car = GetComponent<CarDragRace>();

		// The race pool is used only when upgrades exist and have raceMod set. Drag races take the
		// rating from the current tournament when GetCurrentOpponentRating succeeds; slalom always
		// takes it from the pool.
		Opponents opponents = upgrades == null || !upgrades.raceMod ? Opponents.Instance : Opponents.RaceInstance;
        if (Settings.Instance.levelData.raceType != LevelData.RaceType.Slalom)
        {
            int distance = (int)Settings.Instance.levelData.dragDistance;
            _quota = opponents.GetQuota(car.name, distance, _time);
            if (!Tournament.GetCurrentOpponentRating(ref _raiting))
            {
                _raiting = opponents.GetRating(car.name, distance, _time);
            }
            Debug.Log(string.Format("Distance : {0}, Opponent quota : {1}", Opponents.Distance.Names[distance], _quota));
        }
        else
        {
            _quota = opponents.GetQuota(car.name, Settings.Instance.levelData.RaceDistance, _time);
            _raiting = opponents.GetRating(car.name, Settings.Instance.levelData.RaceDistance, _time);
            Debug.Log(string.Format("Distance : {0}, Opponent quota : {1}", Opponents.Distance.Names[Settings.Instance.levelData.RaceDistance], _quota));
        }
    }

    public float RandomTime(float from = 0.5f, float to = 1f)
    {
        CarDragRace car = GetComponent<CarDragRace>();

        Opponents opponents = !upgrades.raceMod ? Opponents.Instance : Opponents.RaceInstance;
        Opponents.RaceCache carCache = null;
        if (Settings.Instance.levelData.raceType != LevelData.RaceType.Slalom)
        {
            int distance = (int)Settings.Instance.levelData.dragDistance;
            carCache = opponents.GetRaceCache(car.name, distance);
        }
        else
        {
            carCache = opponents.GetRaceCache(car.name, Settings.Instance.levelData.RaceDistance);
        }

        // Without race stats there is no time range, so an error is logged and 0 returned.
        if (carCache == null || carCache.RaceStats.Count <= 0)
        {
            Debug.LogError("Unable get random time, invalid car race cache");
            return 0;
        }

        float from_t;
        float to_t;

        Opponents.QuotaStat quotaStat = carCache.RaceStats[0];
        from_t = quotaStat.Time;
        to_t = carCache.RaceStats.Last().Time;
        // Picks a time between the first and last stats entries; with 10 and 14 and a random
        // fraction of 0.75, the result is 13.
        return Mathf.Lerp(from_t, to_t, UnityEngine.Random.Range(from, to));
    }

    void UpdateMass(CarX.CarDesc descr)
    {
		const float massOffset = 75f;
		
        descr.weight.mass += massOffset;
        // The description and the physics body get the same 75, so they stay in step.
        GetComponent<Rigidbody>().mass += massOffset;
    }

	private void CheckAndPreparePlayer()
	{
		CarDragRace car = GetComponent<CarDragRace>();
		if (car != null && car.isPlayerCar)
		{
			if (upgrades == null)
			{
				// The profile's cars are searched unless in split screen or ATV mode, where the
				// local multiplayer list is used instead; either list is matched by model against
				// the object's name.
				var stcarRecord = !Settings.SplitScreen && !Settings.isATVMode ?
					Settings.Instance.profile.Cars.Find(a => a.Model == car.name) :
					Settings.Instance.LocalMultiplayerCars.Find(a => a.Model == car.name);


                if (stcarRecord != null)
				{
					upgrades = new UpgradeData2.UpgradeList(stcarRecord.Upgrades);
				}
				else
				{
					upgrades = new UpgradeData2.UpgradeList(false);
					Debug.LogWarning("Can't find upgrade data for car " + car.name);
				}
			}

            if (boosters == null && Tournament.current)
            {
                boosters = Tournament.current.boosters;
            }
		}
	}
	
	public void ApplyPlayer()
	{
		if (upgrades == null)
		{
			CheckAndPreparePlayer();
		}
		
		CarX.Car carX = GetComponent<CarX.Car>();
		upgradeData = UpgradeData2.ApplyUpgrades(carX, upgrades, null);
		
		if (boosters != null)
		{
			// Boosters act on the result of the upgrades, so they layer over the upgraded values.
			upgradeData = BoosterData.ApplyBoosters(boosters, upgradeData);
		}
		
		UpdateMass(upgradeData.carDescr);
		
		carX.SetCarDesc( upgradeData.carDescr, true );
		carX.ApplyCarDesc();
		
		this.applied = true;
	}
	
	public void ApplyOpponent()
	{
		if (_calcTime) { CalculateQuota(); };
		
		CarX.Car carX = GetComponent<CarX.Car>();
		upgradeData = UpgradeData2.ApplyUpgrades(carX, upgrades, _quota);
		
		UpdateMass(upgradeData.carDescr);
		
		carX.SetCarDesc( upgradeData.carDescr, true );
		carX.ApplyCarDesc();
		
		this.applied = true;
	}
}
