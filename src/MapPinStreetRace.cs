/*
 * Street race pin whose bar shows points earned toward the next prize stage. Points are win counts
 * per level times a per-difficulty value. The stage index is kept in the profile by the levels
 * object's name and advances on OnCollected.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapPinStreetRace : MapPin, IHaveRewards
{
    public UISprite rewardBar;

    public StreetRacePoints streetRaceData;

    public override float progress01
    {
        get
        {
            // Clamped because the raw ratio can be negative or above 1 once earned points pass the
            // current threshold.
            return Mathf.Clamp01(GetProgress());
        }
    }

    public List<Reward> rewards
    {
        get
        {
            return streetRaceData.rewards.Copy();
        }
    }

    private int streetRaceStage
    {
        get
        {
            Dictionary<string, int> deictionary = Settings.Instance.profile.CareerData.StreetRaceStages;
            if (deictionary.ContainsKey(levels.name))
            {
                return deictionary[levels.name];
            }
            // A chapter without an entry starts at stage 0.
            return 0;
        }
        set
        {
            Dictionary<string, int> deictionary = Settings.Instance.profile.CareerData.StreetRaceStages;
            if (deictionary.ContainsKey(levels.name))
                deictionary[levels.name] = value;
            else
                deictionary.Add(levels.name, value);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        rewardBar.fillAmount = progress01;
    }

    float GetPoints()
    {
        Dictionary<string, NetworkModel.LevelStats> stats = Settings.Instance.profile.Stats;
        float r = 0;
        foreach (var level in levels.levelsSequence)
        {
            // Levels without stats and levels of difficulty 0 add nothing.
            if (stats.ContainsKey(level.name) && level.difficulty != 0)
            {
                NetworkModel.LevelStats s = stats[level.name];
                r += s.WinCount * streetRaceData.pointsByDifficulty[level.difficulty];
            }
        }
        return r;
    }

    float GetProgress()
    {
        var points = GetPoints();
        List<float> needPoints = streetRaceData.needPointsForPrize;
        int currNeedPoints = 0;
        // Subtracts the thresholds of stages already collected, and past the end of the list the
        // last threshold repeats. With needs [10,20], stage 3 and 55 points, the result is
        // 55-10-20-20 = 5, then 5/20 = 0.25.
        for (int i = 0; i < streetRaceStage; i++)
        {
            currNeedPoints = Mathf.Min(i, needPoints.Count - 1);
            points -= needPoints[currNeedPoints];
        }
        currNeedPoints = Mathf.Min(streetRaceStage, needPoints.Count - 1);
        return points / needPoints[currNeedPoints];
    }

    public void OnCollected()
    {
        streetRaceStage++;
    }
}
