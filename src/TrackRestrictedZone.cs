using UnityEngine;

/// <summary>
/// One end of a stretch of the track from where no car may change over to the track to. Two zones
/// with the same from and to, placed along from, close the stretch between them.
/// </summary>
public class TrackRestrictedZone : MonoBehaviour
{
    public CachedSpline from;
    public CachedSpline to;
}
