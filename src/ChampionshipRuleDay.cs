/*
 * Serialized holder for a list of ChampionshipRule rows, with no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChampionshipRuleDay : MonoBehaviour
{
    [SerializeField]
    public List<ChampionshipRule> ruleList = new List<ChampionshipRule>();
}
