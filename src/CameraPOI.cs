using UnityEngine;

/// <summary>
/// Point a camera looks at; a traffic generator hangs it on the agent it creates.
/// </summary>
public class CameraPOI : MonoBehaviour
{
}
