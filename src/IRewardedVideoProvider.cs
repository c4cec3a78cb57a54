/// <summary>
/// Rewarded video source: warm up, check availability, then show with a completion callback.
/// </summary>
public interface IRewardedVideoProvider
{
    void WarmUp();
    bool IsVideoAvailable { get; }
    bool ShowVideo(OnRewardedVideoFinished onVideoFinished);
}
