/*
 * Holds an inspector-set list of black-market rewards and exposes its count and indexed access.
 */
using System.Collections.Generic;
using UnityEngine;
public class BlackMarketRewards: MonoBehaviour
{
    [SerializeField]
    public List<Reward> rewards = null;

    public BlackMarketRewards() {}
	
    public int Count 
    {
        get {return this.rewards.Count;}
    }
	
    public Reward Get(int index) 
    {
        return rewards[index];
    }
}
