using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sounds of a traffic car: the pass sounds a racing car plays when overtaking it, and a klaxon
/// that, once the horn is enabled, sounds when the car has to slow for something less than
/// klaxonTime seconds ahead.
/// </summary>
public class TrafficSounds : MonoBehaviour
{
    public List<CarSound.AudioClipExt> passSounds = new List<CarSound.AudioClipExt>();
    public AudioSource klaxon;
    public float klaxonTime = 1.5f;

    bool hornEnabled;

    /// <summary>
    /// The same pass sounds whichever car passes.
    /// </summary>
    public List<CarSound.AudioClipExt> GetPassSound(Transform opponent)
    {
        return passSounds;
    }

    public void EnableHorn()
    {
        hornEnabled = true;
    }

    /// <summary>
    /// safeInfo is Obstacles.GetSafeTime's answer: the time to the nearest obstacle ahead first.
    /// </summary>
    public void CheckKlaxon(Tuple<float, Obstacles.ObstacleDirection, IObstacle, bool> safeInfo, float speedCoeff)
    {
        if (hornEnabled && klaxon && !klaxon.isPlaying && safeInfo._1 < klaxonTime && speedCoeff > 0f)
            klaxon.Play();
    }
}
