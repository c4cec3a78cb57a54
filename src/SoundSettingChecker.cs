/*
 * Mutes and restores every AudioSource on objects carrying this component, using a static list
 * that SetSound walks. Awake registers only objects with at least one source, records their
 * volumes, and mutes at once if Settings.Instance.soundEnabled is false. OnDestroy unregisters the
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundSettingChecker : MonoBehaviour
{
  private AudioSource[] sources;

  private float[] volumes;

  private bool muted;

  private static List<SoundSettingChecker> activeObjects = new List<SoundSettingChecker>();

  public static void SetSound(bool state)
  {
    for (int index = SoundSettingChecker.activeObjects.Count - 1; index >= 0; --index)
      SoundSettingChecker.activeObjects[index].UpdateState(state);
  }

  private void Awake()
  {
    this.sources = this.gameObject.GetComponents<AudioSource>();
    if (this.sources == null || this.sources.Length == 0)
      return;
    SoundSettingChecker.activeObjects.Add(this);
    this.volumes = new float[this.sources.Length];
    for (int index = this.sources.Length - 1; index >= 0; --index)
      this.volumes[index] = this.sources[index].volume;
    if (Settings.Instance.soundEnabled)
      return;
    this.UpdateState(false);
  }

  private void UpdateState(bool state)
  {
    // Only a change is put in force: a second mute would record 0 as the volume to restore.
    if (state != this.muted)
      return;
    this.muted = !state;
    for (int index = this.sources.Length - 1; index >= 0; --index)
    {
      if (state)
      {
        this.sources[index].volume = this.volumes[index];
      }
      else
      {
        // Volumes are read again at mute time, so a volume changed after Awake is the one that
        // gets restored.
        this.volumes[index] = this.sources[index].volume;
        this.sources[index].volume = 0.0f;
      }
    }
  }

  private void OnDestroy()
  {
    SoundSettingChecker.activeObjects.Remove(this);
  }
}
