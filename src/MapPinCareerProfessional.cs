/*
 * Career pro pin whose rewards come from the CareerProfReward on its levels object. It counts as
 * completed only when the chapter is done and its reward has been collected. That flag lives in
 * the profile, keyed by the levels object's name, and OnCollected sets it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapPinCareerProfessional : MapPin, IHaveRewards
{
    [SerializeField]
    private GameObject HideOnComplete;

    public CareerProfReward rewardData
    {
        get
        {
            return levels.GetComponent<CareerProfReward>();
        }
    }

    public List<Reward> rewards
    {
        get
        {
            return rewardData.rewards.Copy();
        }
    }

    public override bool isCompleted
    {
        get
        {
            return base.isCompleted && collected;
        }
    }

    private bool collected
    {
        get
        {
            var deictionary = Settings.Instance.profile.ProgressEvents.CareerProCollectedRewards;
            // A missing key counts as not collected.
            return deictionary.ContainsKey(levels.name) && deictionary[levels.name];
        }

        set
        {
            var deictionary = Settings.Instance.profile.ProgressEvents.CareerProCollectedRewards;
            // Adds the key on first write and overwrites it later, so one entry exists per
            // chapter.
            if (deictionary.ContainsKey(levels.name))
                deictionary[levels.name] = value;
            else
                deictionary.Add(levels.name, value);
        }
    }

    public void OnCollected()
    {
        collected = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (HideOnComplete)
        {
            // The object is refreshed only on enable, so a collection made while the pin is
            // enabled shows on the next enable.
            HideOnComplete.SetActive(!isCompleted);
        }
    }
}
