/*
 * Looks up a traffic agent by name on start when none is assigned, then optionally enables its
 * horn.
 */
using dependency;
using UnityEngine;

public class TrafficManipulator : MonoBehaviour
{
	public string agentName;
	public TrafficAgent agent;

	public bool enableHorn;
	// Use this for initialization
	void Start () {
		if (!agent)
			this.ResolveObject(out agent, agentName, false);
		
		if (agent && enableHorn)
		{
			agent.EnableHorn();
		}
	}
}
