/// <summary>
/// Race reward money queries: per reward, for the race, in total, and an extra money reward.
/// </summary>
public interface IRaceRewardsController 
{
    float GetRaceRewardMoney();
    float GetRewardValue(RaceReward reward);
    float GetRewardMoney(RaceReward reward);
    float GetTotalRewardMoney();
    Reward GetAdditionalMoneyReward();
}
