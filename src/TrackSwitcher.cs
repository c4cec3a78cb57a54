/*
 * Makes this car mirror the primary car's lane. tracksList is paired end-to-end, and every frame
 * until finished, whenever the primary car's desired track is a listed one, this car is switched
 * to the paired track.
 */
using UnityEngine;
using System.Collections;
using dependency;

public class TrackSwitcher : CarController
{
  public System.Collections.Generic.List<CachedSpline> tracksList;
  public string primaryCarName = "player";

  int[] tracksMap;
  CarDragRace primaryCar;

  void DoPrepare()
  {
    // Tracks missing from tracksList map to -1, and CheckTrack ignores them.
    tracksMap = new int[track.TracksNum];
    for (int i = 0; i < track.TracksNum; i++)
    {
      tracksMap[i] = -1;
    }

    for (int i = 0; i < tracksList.Count; i++)
    {
      var main_track_id = track.FindTrack(tracksList[i]);
      // Pairs entries end-to-end: with tracks A, B, C listed, A maps to C, B to B and C to A.
      var target_track_id = track.FindTrack(tracksList[tracksList.Count - 1 - i]);
      tracksMap[main_track_id] = target_track_id;
    }
  }

  public override void SetActive(bool state)
  {
    base.SetActive(state);
    if (state)
    {
      DoPrepare();
      primaryCar = CarDragRace.holder.Resolve(primaryCarName);
      StartCoroutine(CheckTrack());

      var radio = this.ResolveType<RadioCarTip>(string.Empty, false);
      if (radio != null)
      {
        radio.Init(car.transform);
      }
    }
  }

  IEnumerator CheckTrack()
  {
    while(!isFinished)
    {
      if (primaryCar.desiredTrack.trackId != -1)
      {
        int desired = tracksMap[primaryCar.desiredTrack.trackId];
        if (desired != -1 && car.desiredTrack.trackId != desired)
        {
          car.SetTrackId(desired);
        }
      }
      yield return null;
    }
  }
}
