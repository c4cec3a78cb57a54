/*
 * Drives RaceLite as a Fast, player-flagged simulation. Start records the car, upgrades, boosters
 * and distance and registers itself as RaceLite.OpponentsView. It then either instantiates the
 * RaceLite prefab, which starts the race itself, or resets and restarts the existing instance.
 * RaceLite calls OnRaceOver when the race ends, which fills Stats and sets Finished. The remaining
 * getters pass tuning values for start zone, traction control, nitro gear and gear switching back
 * to the race.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceSimulator : IOpponentsView {
    private RaceLite _race;

    private float _startZone = -1;

    private int _nitroGear = -1;
    private float _gearSwitch = 1;

    private bool _useTc;

    private float _processingTime = 0.020f;

    public RaceSimulator(float startZone = -1, bool useTc = false, int nitroGear = -1, float gearSwitch = 1, float processingTime = 0.020f) {
        _nitroGear = nitroGear;
        _startZone = startZone;
        _useTc = useTc;
        _gearSwitch = gearSwitch;
        _processingTime = processingTime;
        
        Fast = true;
        IsPlayer = true;
        Stats = new Opponents.Stats[Opponents.Distance.Lengths.Length];
        // Captured once here; Start instantiates a new race only if it is still null.
        _race = RaceLite.Instance;
    }

    public bool Fast { get; private set; }

    public Opponents.Car Car { get; private set; }

    public int Distance { get; private set; }

    public Opponents.Quota Quota { get; private set; }

    public UpgradeData2.UpgradeList UpgradeList { get; private set; }

    public BoosterData.BoostersContainer BoostersList { get; private set; }

    public bool IsPlayer { get; private set; }

    public bool Finished { get; private set; }

    public Opponents.Stats[] Stats { get; private set; }

    public bool Graphics { get; set; }

    /// <summary>
    /// Estimates the finishing time by integrating the speed polynomial speed + accel·t + accel2·t²
    /// + accel3·t³ in fixedDeltaTime steps until distance is covered. It then interpolates inside
    /// the last step. Example with speed 10, dt 0.02 and distance 0.5: covered goes 0.2, 0.4, 0.6,
    /// lerp = 0.1 / 0.2 = 0.5, and the result is time + 0.05. The loop stops early if the distance
    /// shrinks.
    /// </summary>
    public static float ExtrapolateTime(float time, float distance, double speed, double accel, double accel2 = 0, double accel3 = 0) {
        double computed = 0;
        double previous = 0;
        double covered = 0;
        double prevCovered = 0;
        while (covered < distance) {
            previous = computed;
            computed += Time.fixedDeltaTime;

            double currentSpeed = speed + accel * (computed) + accel2 * (computed) * (computed) + accel3 * computed * computed * computed;
            prevCovered = covered;
            covered = covered + (currentSpeed) * Time.fixedDeltaTime;

            if (covered < prevCovered) {
                Debug.LogError("Extrapolation error");
                break;
            }
        }

        double lerpValue = (covered - distance) / (covered - prevCovered);

        return time + Mathf.Lerp((float)computed, (float)previous, (float)lerpValue);
    }

    public void SetNitroGear(int ng) {
        _nitroGear = ng;
    }

    public void SetGearSwitchParam(float param) {
        _gearSwitch = param;
    }

    public void Start(int distance, string car, UpgradeData2.UpgradeList upgrades, BoosterData.BoostersContainer boosters, bool performanceCalc = false) {
        Finished = false;
        RaceLite.OpponentsView = this;
        Car = new Opponents.Car();
        Car.Name = car;
        UpgradeList = upgrades;
        BoostersList = boosters;
        Distance = distance;

        if (_race == null) {
            // The new prefab's own Start calls StartRace, so only a reused instance is reset and
            // restarted here.
            GameObject race = Object.Instantiate(ResourcesLoader.Load("Opponents/RaceLite")) as GameObject;
            _race = race.GetComponent<RaceLite>();
            _race.performaceCalculate = performanceCalc;
            if (!Graphics) {
                var renderers = new List<Renderer>(race.GetComponentsInChildren<Renderer>());
                renderers.ForEach(x => { x.enabled = false; });
            }
        }
        else {
            _race.performaceCalculate = performanceCalc;
            _race.Reset();
            _race.StartRace();
        }

        // Set after StartRace; StartAsync yields a frame before reading it.
        _race.processingTime = _processingTime;
    }

    /// <summary>
    /// Every distance from index 1 gets the first recorded time, or a fail flag if none was
    /// recorded. The raced distance is then rebuilt separately in the same way.
    /// </summary>
    public void OnRaceOver() {
        for (int i = 1; i < Opponents.Distance.Lengths.Length; ++i) {
            if (Car.RaceData[i].RaceStats.Count > 0)
                Stats[i] = new Opponents.Stats() { Time = Car.RaceData[i].RaceStats[0].time };
            else
                Stats[i] = new Opponents.Stats() { raceFail = true };
        }

        Stats[Distance] = new Opponents.Stats();

        if (Car.RaceData[Distance].RaceStats.Count > 0)
            Stats[Distance].Time = Car.RaceData[Distance].RaceStats[0].time;
        else
            Stats[Distance].raceFail = true;

        Finished = true;
    }

    public void Release() {
    }

    public float GearSwitchCoeff() {
        return _gearSwitch;
    }

    /// <summary>
    /// Returning false makes RaceLite cache the stats in Car.RaceData itself.
    /// </summary>
    public bool ProcessRaceStats(Opponents.Stats stats) {
        return false;
    }

    public float StartZone() {
        return _startZone;
    }

    public bool UseTC() {
        return _useTc;
    }

    public int NitroGear() {
        return _nitroGear;
    }
}
