using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tournaments of a pin played one after another, each once its winsToPass is reached.
/// </summary>
public class TournamentSequence : MonoBehaviour
{
	public List<TournamentData> sequence = new List<TournamentData>();
}
