/*
 * Empty component that gives the static Playtem code somewhere to run coroutines.
 */
using UnityEngine;

public class Helper : MonoBehaviour
{
}
