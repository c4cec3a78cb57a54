/*
 * Screen shown on reaching a new fame level. When pushed, it takes all pending fame rewards and
 * shows the new level, the summed premium reward and the gas tank text, then plays one random
 * sound if sound is enabled. The next button pops it.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewFameLevel : IScreen
{
    [SerializeField]
    UILabel newLevelLabel;
    [SerializeField]
    UILabel premiumRewardLabel;
    [SerializeField]
    UIButton nextButton;
    [SerializeField]
    UILabel fullTankLabel;

    public List<AudioClip> sounds;

    void Awake()
    {
        nextButton.onClick.Add(new EventDelegate(() => { ScreenController.instance.PopScreen(); }));
    }
    
    void PlaySounds()
    {

        if (sounds != null && sounds.Count > 0 && Settings.Instance.soundEnabled)
        {
            AudioClip clip = sounds[Random.Range(0, sounds.Count)];
            // A new AudioSource component is added to this object on each call rather than reusing
            // one.
            AudioSource src = gameObject.AddComponent<AudioSource>();

            src.clip = clip;
            src.volume = 1f;
            src.pitch = 1f;
            src.Play();
        }
    }

    void AddReward()
    {
        List<Reward> rewards = Fame.instance.TakeAllRewards();

        Reward sumReward = Reward.GetSumReward(rewards);

        newLevelLabel.text = Fame.instance.level.ToString();
        premiumRewardLabel.text = sumReward.premium.ToString();

        GasData gasData = InfoCarData.instance.gasData;
        int amountInt = Mathf.Max(gasData.GetAmountInt(), gasData.maxGasAmount);
        fullTankLabel.text = string.Format("{0}/{1}", amountInt, gasData.maxGasAmount);
    }

	public override void OnPush()
	{
		AddReward();
		PlaySounds();
	}
}
