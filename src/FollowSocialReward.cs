/*
 * Grants a one-time reward for visiting a social page. Opening the url sets a flag on this page's
 * record in the saved profile. About a second later, CheckReward applies the rewards once and
 * shows them. The record is keyed by the GameObject's name, and its OpenUrl and GaveReward flags
 * persist through SaveProfile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FollowSocialReward : MonoBehaviour
{
    public enum SocialType
    {
        Facebook,
        Twitter,
        Youtube,
        Instagram,
        Last
    }

    public SocialType type;
    public string url;
    public List<Reward> rewards = new List<Reward>();

    /// <summary>
    /// The key comes from the GameObject's name, not from the type field, so two components with
    /// the same name share one record.
    /// </summary>
    public string social { get { return name; } }

    public NetworkModel.SocialData GetSocialData()
    {
        Dictionary<string, NetworkModel.SocialData> data = Settings.Instance.profile.Account.Social;
        string key = social.ToString();
        // The record is created on first use, so callers always get a stored object whose changes
        // reach the profile.
        if (!data.ContainsKey(key))
            data.Add(key, new NetworkModel.SocialData(key));
        return data[key];
    }

    public bool OpenUrl()
    {
        // When offline, a message is shown, no coroutine starts and the caller gets false.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            MsgBox.ShowMsgBoxNetworkNotReachable();
            return false;
        }
        CoroutineStarter.StartCoroutine(_OpenUrl());
        return true;
    }

    IEnumerator _OpenUrl()
    {
        Application.OpenURL(url);
        NetworkModel.SocialData data = GetSocialData();
        data.OpenUrl = true;
        Settings.Instance.SaveProfile();
        // Counts down one second of unscaled time, so the wait still ends when the time scale is
        // zero.
        float time = 1;
        while (time > 0) {
            time -= Time.unscaledDeltaTime;
            yield return null;
        }
        CheckReward();
    }

    public void CheckReward()
    {
        NetworkModel.SocialData data = GetSocialData();
        // GaveReward is set and saved before the bonus screen appears, so any later call finds the
        // flag and grants nothing.
        if (data.OpenUrl && !data.GaveReward) {
            data.GaveReward = true;
            foreach (Reward reward in rewards) {
                reward.Apply(false);
            }
            Settings.Instance.SaveProfile();
            if (rewards.Count > 0) {
                GetBonusScreen.ShowBonusScreen(rewards);
            }
        }
    }
}
