/*
 * Splits a ranked population into consecutive groups given as percentages, then finds the player's
 * group, percentile and places to the next group.
 */
using UnityEngine;

public class RanksTable
{
    public delegate int GroupSize(int id);

    private int[] upperBoundParticipants_cache;
    private int participants;
    private int playerRank;
    private int rankInPercents = 100;

    public int placesTillNext { get; private set; }

    public int currentGroupIndex { get; private set; }

    public int currentRankInPercents
    {
        get { return rankInPercents; }
    }

    /// <summary>
    /// Bounds are cumulative: 200 participants with percents 10, 30 and 100 give 20, 60 and 200,
    /// each at least one above the last. A rank of 45 then falls in group 1, 25 places from its
    /// top. A rank of 0 or less counts as last, and a rank past every bound gets index groupsNum.
    /// </summary>
    public void UpdateTable(int groupsNum, GroupSize sizeGetter, int playerRank, int participants)
    {
        if (playerRank <= 0)
        {
            playerRank = participants;
        }
        this.participants = participants;
        this.playerRank = playerRank;

        upperBoundParticipants_cache = new int[groupsNum + 1];
        upperBoundParticipants_cache[0] = 0;
        for (int curId = 0; curId < groupsNum; ++curId)
        {
            int curGroupSize = (int) ((sizeGetter(curId)*participants)/100f);
            upperBoundParticipants_cache[curId + 1] = Mathf.Min(participants,
                                                                Mathf.Max(curGroupSize, upperBoundParticipants_cache[curId] + 1));
        }

        currentGroupIndex = groupsNum;
        for (int i = 0; i < groupsNum; ++i)
        {
            if (playerRank <= upperBoundParticipants_cache[i + 1])
            {
                currentGroupIndex = i;
                break;
            }
        }

        rankInPercents = RankInPercents(playerRank, participants);

        placesTillNext = 0;
        if (currentGroupIndex > 0)
        {
            placesTillNext = playerRank - upperBoundParticipants_cache[currentGroupIndex];
        }
    }

    /// <summary>
    /// Rank 45 of 200 gives 23 and rank 1 gives 1. The 0.001 offset keeps an exact 20 of 200 at 10,
    /// and zero participants are treated as one.
    /// </summary>
    public static int RankInPercents(int playerRank, int participants)
    {
        return Mathf.Clamp(Mathf.CeilToInt(100*(float) playerRank/Mathf.Max(participants, 1) - 0.001f), 1, 100);
    }

    /// <summary>
    /// Negative groups give 0 and groups past the table give participants; UpdateTable must run
    /// first.
    /// </summary>
    public int UpperBound(int group)
    {
        if (group < 0)
        {
            return 0;
        }
        if (group + 1 >= upperBoundParticipants_cache.Length)
        {
            return participants;
        }
        return upperBoundParticipants_cache[group + 1];
    }
}
