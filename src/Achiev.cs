/*
 * Base for achievement components: each one registers with the parent AllAchievements on Awake and
 * accumulates a double in the profile's achievement counters, keyed by the object name plus id.
 */
using UnityEngine;

public class Achiev : MonoBehaviour
{
    public string id;

    string saveDataName;

    void Awake() {
        saveDataName = name + id;

        GetComponentInParent<AllAchievements>().AddAchiev(this);
    }

    protected void SaveData( double val ) {
        var aData = Settings.Instance.profile.CareerData.AchievementData.Counters;
        // Adds to the stored total instead of replacing it, and a missing key reads back as 0.
        if (aData.ContainsKey(saveDataName)) aData[saveDataName] += val;
        else aData.Add(saveDataName, val);
    }

    protected double GetData() {
        var aData = Settings.Instance.profile.CareerData.AchievementData.Counters;
        return aData.ContainsKey(saveDataName) ? aData[saveDataName] : 0f;
    }

    public virtual float Progress() {
        return 0;
    }
}
