/*
 * Keeps one registry of achievement objects that lasts across scenes. It passes game events to the
 * achievements that implement the matching interfaces, and it reports finished achievements to the
 * social layer on every settings save. Achievements join through AddAchiev. The static
 * OnSpendMoney, OnRaceStart and OnRaceDestroy forward to the live instance and do nothing when
 * there is none. CheckAchievements runs as a Settings.Instance.OnSave handler, which is subscribed
 * in Start and removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AllAchievements : MonoBehaviour
{
    private readonly List<Achiev> achievements = new List<Achiev>();
    public static AllAchievements instance { get; protected set; }

    /// <summary>
    /// The first instance wins. A later copy destroys its own GameObject before it touches
    /// instance, so only one registry survives scene loads.
    /// </summary>
    void Awake() {
        if (instance) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void AddAchiev(Achiev achiev) {
        // The Contains guard stops a repeated registration from being notified twice for each
        // event.
        if (!achievements.Contains(achiev)) {
            achievements.Add(achiev);
        }
    }

    void Start() {
        Settings.Instance.OnSave += CheckAchievements;
    }
    void OnDestroy() {
        // Settings may already be gone while objects are torn down, so it is checked before
        // unsubscribing.
        if (Settings.Instance) {
            Settings.Instance.OnSave -= CheckAchievements;
        }
    }

    void CheckAchievements() {
        Debug.Log("CheckAchievements");
        Dictionary<string,float> dict = new Dictionary<string, float>();
        foreach (var achiev in achievements) {
            // Progress is all-or-nothing: a clamped value of 1 maps to 100 and anything lower maps
            // to 0. For example, 0.99 gives 0 and is not sent.
            float progress = Mathf.Clamp01(achiev.Progress()) >= 1 ? 100 : 0;
            // An entry with an empty id is logged and skipped. Only completed entries enter the
            // dictionary, and two completed achievements with the same id would make Add throw.
            if (achiev.id == string.Empty) {
                Debug.LogError(achiev.name + " bad id!");
            } else if (progress > 0) {
                dict.Add(achiev.id, progress);
            }
        }
        if (SocialHelper.instance) {
            SocialHelper.instance.UpdateAchievements(dict);
        }
    }

    protected void _OnSpendMoney(Money price, Money.SpendType spendType) {
        foreach (var achiev in achievements) {
            var spendAchiev = achiev as IAchievSpendMoney;
            if (spendAchiev != null) {
                spendAchiev.OnSpendMoney(price, spendType);
            }
        }
    }

    protected void _OnRaceStart() {
        foreach (var achiev in achievements) {
            var raceAchiev = achiev as IAchievRace;
            if (raceAchiev != null) {
                raceAchiev.OnRaceStart();
            }
        }
    }

    protected void _OnRaceDestroy() {
        foreach (var achiev in achievements) {
            var raceAchiev = achiev as IAchievRace;
            if (raceAchiev != null) {
                raceAchiev.OnRaceDestroy();
            }
        }
    }

    public static void OnSpendMoney(Money price, Money.SpendType spendType) {
        if (instance) {
            instance._OnSpendMoney(price, spendType);
        }
    }

    public static void OnRaceStart() {
        if (instance) {
            instance._OnRaceStart();
        }
    }

    public static void OnRaceDestroy() {
        if (instance) {
            instance._OnRaceDestroy();
        }
    }
}
