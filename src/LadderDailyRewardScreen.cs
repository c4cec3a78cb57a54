/*
 * A screen with two labels, place and reward, and no behavior of its own.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using com.cyrevex.dragracing;
using com.cyrevex.dragracing.protocol.ladder;
using dependency;
using UnityEngine;

public class LadderDailyRewardScreen : IScreen
{
    public UILabel place;
    public UILabel reward;
}
