/*
 * Progress is the fraction of the listed levels that the profile's stats mark as won.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievCompleteLevels : Achiev
{
    public List<string> sequences = new List<string>();
    public List<string> levels = new List<string>();

    public override float Progress()
    {
        
        int doneCount = 0;

        var dict = Settings.Instance.profile.Stats;

        foreach (var level in levels) {
            // Levels missing from the stats count as not won, so 2 won of 4 listed gives 0.5.
            if (dict.ContainsKey(level) && dict[level].IsWon)
                doneCount++;
        }


        return doneCount/(float)levels.Count;
    }
}
