/*
 * Declares an empty MonoBehaviour and a component holding seven public bool flags.
 */
using UnityEngine;


public class CameraSettuper : MonoBehaviour
{
}

public class CameraSettuperButtons : MonoBehaviour
{
	public bool BurnValues;
	public bool RemoveKey;
	public bool MoveToNext;
	public bool MoveToPrev;
	public bool Restore;
	public bool CopyFromAlternative;
	public bool Finish;
}
