using UnityEngine;
using dependency;

/// <summary>
/// Finish line of the race; TrackControl moves it to the race distance and measures to it.
/// </summary>
public class EndMarker : MonoBehaviour
{
    void Awake()
    {
        this.RegisterDependency(string.Empty);
    }

    void OnDestroy()
    {
        this.UnregisterDependency(string.Empty);
    }
}
