/// <summary>
/// Outcome of showing a rewarded video: failed, cancelled or succeeded.
/// </summary>
public enum RewardedVideoShowResult
{
	Failed,
	Cancelled,
	Succeeded
}
