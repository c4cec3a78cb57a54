/*
 * Tracks blueprint parts collected toward cars and hands out cars once enough parts are in. Counts
 * live in the profile's blueprint list, one record per car, with separate street and race tallies.
 * CarModification picks the tally: for blueprint-unlocked and multiplayer-only cars it switches
 * from street to race once the car is owned. CheckMultiplayerBlueprints moves race parts into the
 * street tally of multiplayer-only cars and queues finished ones in carsToGive.
 * ProcessMultiplayerBlueprints later grants the queued cars and clears the queue.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CarBlueprints
{
    /// <summary>
    /// Queue of car models, filled by CheckMultiplayerBlueprints and emptied by
    /// ProcessMultiplayerBlueprints.
    /// </summary>
    public static List<string> carsToGive = new List<string>();

    /// <summary>
    /// A null car stands for the currently selected car's model.
    /// </summary>
    private static string ResolveCarModel(string car) {
        return car == null ? Settings.Instance.currentCar.Model : car;
    }

    private static List<NetworkModel.Blueprint> Blueprints {
        get { return Settings.Instance.profile.Blueprints; }
    }

    /// <summary>
    /// True only for the UsingBlueprints flag, whereas BlueprintsOnlyCar also accepts
    /// multiplayer-only cars.
    /// </summary>
    public static bool GotchaOnlyCar(string car = null) {
        car = ResolveCarModel(car);
        InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(car);
        return carInfo.unlockFlag == InfoCarData.UnlockFlag.UsingBlueprints;
    }

    public static bool BlueprintsOnlyCar(string car = null) {
        car = ResolveCarModel(car);
        InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(car);
        return carInfo.unlockFlag == InfoCarData.UnlockFlag.UsingBlueprints || carInfo.unlockFlag == InfoCarData.UnlockFlag.InMultiplayerOnly;
    }

    public static bool MultiplayerOnlyCar(string car = null) {
        car = ResolveCarModel(car);
        InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(car);
        return carInfo.unlockFlag == InfoCarData.UnlockFlag.InMultiplayerOnly;
    }

    /// <summary>
    /// Checks only the profile's unlocked-cars list, whatever the car's unlock flag.
    /// </summary>
    public static bool IsGotchaOnlyCarLocked(string car) {
        return !Settings.Instance.profile.UnlockedCars.Contains(car);
    }

    public static void UnlockGotchaOnlyCar(string car) {
        if (!CarBlueprints.GotchaOnlyCar(car) || !CarBlueprints.IsGotchaOnlyCarLocked(car))
            return;
        Settings.Instance.profile.UnlockedCars.Add(car);
    }

    /// <summary>
    /// Builds a draw pool for one car class, with each matching car appearing once per missing
    /// part. For example, 10 required and 7 collected adds the model three times, and fully
    /// collected cars are absent. isGotchaOnly selects blueprint-unlocked cars or the rest, and
    /// multiplayer-only cars are always excluded.
    /// </summary>
    public static List<string> GenerateGotcha(InfoCarData.CarClass carClass, bool isGotchaOnly) {
        List<string> str = new List<string>();
        foreach (InfoCarData.CarInfo carInfo in InfoCarData.instance.carInfo) {
            if (carInfo.unlockFlag == InfoCarData.UnlockFlag.InMultiplayerOnly)
                continue;
            if (carInfo.carClass != carClass)
                continue;
            string model = carInfo.id;
            if ((CarBlueprints.GotchaOnlyCar(model) != isGotchaOnly))
                continue;
            for (int index = CarBlueprints.GetBlueprintPartsRequired(model) - CarBlueprints.GetBlueprintPartsCollected(model); index > 0; --index)
                str.Add(model);
        }
        return str;
    }

    public static InfoCarData.CarModification CarModification(string car = null) {
        car = ResolveCarModel(car);
        // Blueprint and multiplayer-only cars count street parts until owned and race parts after;
        // every other car uses race parts.
        if (BlueprintsOnlyCar(car)) {
            return Settings.Instance.HasCar(car) ? InfoCarData.CarModification.Race : InfoCarData.CarModification.Street;
        }
        return InfoCarData.CarModification.Race;
    }

    public static int GetBlueprintPartsCollected(string car = null) {
        car = ResolveCarModel(car);
        // Returns the chosen tally of the first record for this car, or zero when there is no
        // record.
        foreach (NetworkModel.Blueprint blueprint in Blueprints) {
            if (car == blueprint.Car) {
                InfoCarData.CarModification carModification = CarModification(car);
                if (carModification == InfoCarData.CarModification.Street)
                    return blueprint.StreetParts;
                else if (carModification == InfoCarData.CarModification.Race)
                    return blueprint.RaceParts;
            }
        }
        return 0;
    }

    public static int GetBlueprintPartsRequired(string car = null) {
        car = ResolveCarModel(car);
        InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(car);
        if (carInfo != null)
            return carInfo.blueprintCount;
        else
            return 0;
    }

    /// <summary>
    /// Finds or creates the car's record, then adds count to the tally chosen by CarModification;
    /// returns true once that tally reaches the required count.
    /// </summary>
    public static bool AddBlueprintPart(string car = null, int count = 1) {
        car = ResolveCarModel(car);
        NetworkModel.Blueprint blueprint = null;
        foreach (NetworkModel.Blueprint bp in Blueprints) {
            if (car == bp.Car) {
                blueprint = bp;
                break;
            }
        }
        // A new record starts at zero in both tallies and is stored in the profile list, so later
        // calls find it.
        if (blueprint == null) {
            blueprint = new NetworkModel.Blueprint(car, 0, 0);
            Blueprints.Add(blueprint);
        }
        InfoCarData.CarModification carModification = CarModification(car);
        int required = GetBlueprintPartsRequired(car);
        if (carModification == InfoCarData.CarModification.Street) {
            blueprint.StreetParts += count;
            if (blueprint.StreetParts >= required) {
                return true;
            }
        } else if (carModification == InfoCarData.CarModification.Race) {
            blueprint.RaceParts += count;
            if (blueprint.RaceParts >= required) {
                return true;
            }
        }
        return false;
    }

    public static bool IsAllPartsCollected(string car = null) {
        return GetBlueprintPartsCollected(car) >= GetBlueprintPartsRequired(car);
    }

    public static void FillAllBlueprintParts(string car = null) {
        // Tops the current tally up to the requirement, e.g. 4 of 10 adds 6.
        int diff = GetBlueprintPartsRequired(car) - GetBlueprintPartsCollected(car);
        AddBlueprintPart(car, diff);
    }

    public static void ProcessMultiplayerBlueprints() {
        for (int i = 0; i < carsToGive.Count; i++) {
            string car = carsToGive[i];
            // Visual settings are loaded for each queued car; the queue is cleared after the loop
            // whether or not each car was granted.
            CarVisualSettings visualSettings = CarVisualSettings.LoadSettingsByCarName(car, true);
            List<CarVisualPreset> presets = visualSettings.Presets;
            // Takes the first preset that is not race-only. If there is none, the car is skipped.
            CarVisualPreset preset = presets.Find(p => !p.RaceOnly);
            if (preset == null)
                continue;
            int presetId = preset.Id;
            Settings.Instance.AddCar(car, presetId, UpgradeData2.UpgradeGrade.Nothing, false); // Non-race preset wanted
        }

        carsToGive.Clear();
    }

    public static void CheckMultiplayerBlueprints() {
        foreach (NetworkModel.Blueprint blueprint in Blueprints) {
            // Only unowned multiplayer-only cars with race parts qualify; race parts move into the
            // street tally up to the shortfall. For example, 10 required, 6 street and 7 race
            // moves 4, leaving 10 street and 3 race, and the car is queued.
            if (blueprint.RaceParts <= 0 || Settings.Instance.HasCar(blueprint.Car) || !MultiplayerOnlyCar(blueprint.Car))
                continue;
            int required = GetBlueprintPartsRequired(blueprint.Car);
            if (blueprint.StreetParts >= required)
                continue;
            int diff = Mathf.Min(blueprint.RaceParts, required - blueprint.StreetParts);
            blueprint.StreetParts += diff;
            blueprint.RaceParts -= diff;
            if (blueprint.StreetParts >= required) {
                carsToGive.Add(blueprint.Car);
            }
        }
    }
}
