/*
 * Holds per race event mode settings for showing the giftgaming button: a 0 to 1 chance, an
 * optional money limit and the mode they apply to. The list is edited on a ScriptableObject asset
 * that the private Instance loads from Resources by name on first use and caches. If no asset is
 * found, an empty in-memory instance is created instead. GetSettingsByRaceMode returns the first
 * entry whose mode matches, or null when none match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class GiftGamingSettingRaceMode
{
    [Range(0, 1f)]
    [Tooltip("Chance for show gamegift button")]
    public float Chance;
    public bool UseMaxMoneyLimit;
    [Tooltip("The maximum money prize for a race in which there is a chance to show gamegift")]
    public int MaxMoneyByRace;
    public LevelsSequence.RaceEventMode RaceEventMode;
}

public class GiftGamingSettings : ScriptableObject
{
    private const string AssetName = "GiftGamingSettings";

    private static GiftGamingSettings _instance;
    public List<GiftGamingSettingRaceMode> SettingsByRaceEventMode;

    private static GiftGamingSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                // The loaded asset stays cached in the static field, so later lookups skip
                // Resources.
                _instance = Resources.Load(AssetName) as GiftGamingSettings;

                if (_instance == null)
                {
                    _instance = CreateInstance<GiftGamingSettings>();
                }
            }

            return _instance;
        }
    }

    public static GiftGamingSettingRaceMode GetSettingsByRaceMode(LevelsSequence.RaceEventMode raceEventMode)
    {
        // With duplicate entries for one mode, only the earliest in the list is used.
        return Instance.SettingsByRaceEventMode.FirstOrDefault(settingByRaceEventMode =>
        {
            return settingByRaceEventMode.RaceEventMode == raceEventMode;
        });
    }

    public static void DirtyEditor()
    {
    }
}
