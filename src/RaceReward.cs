/// <summary>
/// Kinds of race reward: launches, shifts, near misses and jumps.
/// </summary>
public enum RaceReward
{
    GoodLaunch,
    PerfectLaunch,
    GoodShift,
    PerfectShift,
    NearMiss,
    Jump
}
