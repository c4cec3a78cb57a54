using System.Collections.Generic;
using UnityEngine;
using dependency;

/// <summary>
/// Start of the race. The marker with an empty trackId is the common one; a marker whose trackId
/// is a track number starts that track. markers are the cars' start places, in car order; fromStart
/// tells whether the track is searched from its start or its end for the start position.
/// </summary>
public class StartMarker : MonoBehaviour
{
    public string trackId = string.Empty;
    public bool fromStart = true;
    public List<Transform> markers = new List<Transform>();

    void Awake()
    {
        this.RegisterDependency(trackId);
    }

    void OnDestroy()
    {
        this.UnregisterDependency(trackId);
    }
}
