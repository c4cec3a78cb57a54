/*
 * Inspector references to a traffic visual's two pillars and its CarAmbient.
 */
using UnityEngine;

public class TrafficAgentSubPart : MonoBehaviour
{
    public Transform pillar1;
    public Transform pillar2;
    public CarAmbient agentAmbient;
}
