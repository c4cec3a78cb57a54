using UnityEngine;

/// <summary>
/// Base of the rewarded video SDK providers: each provider type has one instance, made and warmed
/// up on first use on its own GameObject that outlives scene loads.
/// </summary>
public abstract class RewardedVideoProvider<T> : MonoBehaviour, IRewardedVideoProvider where T : RewardedVideoProvider<T>
{
    static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                // The object is named after the provider, so SDKs that answer by message find it.
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
                _instance.WarmUp();
            }
            return _instance;
        }
    }

    public abstract void WarmUp();

    public abstract bool IsVideoAvailable { get; }

    public abstract bool ShowVideo(OnRewardedVideoFinished onVideoFinished);
}
