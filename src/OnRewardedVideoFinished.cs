/// <summary>
/// Callback invoked with the failed, cancelled or succeeded result of a rewarded video.
/// </summary>
public delegate void OnRewardedVideoFinished(RewardedVideoShowResult result);
