/*
 * Holds a list of rewards on this component, hidden from the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class CareerProfReward : MonoBehaviour 
{
	[HideInInspector]
	public List<Reward> rewards = new List<Reward>();
}
