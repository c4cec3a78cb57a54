/*
 * Plays a clip on an AudioSource it adds itself and keeps the object across scene loads. When
 * destroyAfterPlay is set, it destroys the object in the first Update after a started clip has
 * stopped.
 */
using UnityEngine;

public class UndestroyableSound : MonoBehaviour
{
  public AudioClip sound;
  public float volume = 1f;
  public bool loop;
  public bool playOnAwake = true;
  public bool like2D = true;
  public bool destroyAfterPlay = true;
  private AudioSource _source;
  private bool _wasPlaying;

  public bool isPlaying
  {
    get
    {
      return (bool) this._source && this._source.isPlaying;
    }
  }

  private void Start()
  {
    if (!(bool) this._source)
      this._source = this.gameObject.AddComponent<AudioSource>();
    this._source.clip = this.sound;
    this._source.loop = this.loop;
    this._source.volume = this.volume;
    if (this.like2D)
      this._source.spatialBlend = 0.0f;
    if (this.playOnAwake)
      this.Play();
    Object.DontDestroyOnLoad(this.gameObject);
  }

  public void Play()
  {
    if (!(bool) this._source)
      return;
    // _wasPlaying is set even when sound is disabled, so with destroyAfterPlay the object is
    // destroyed on the next Update without having played.
    if (Settings.Instance.soundEnabled)
      this._source.Play();
    this._wasPlaying = true;
  }

  public void Stop()
  {
    if ((bool) this._source)
      this._source.Stop();
  }

  private void Update()
  {
    if (this.isPlaying || !this._wasPlaying || !this.destroyAfterPlay)
      return;
    Object.DestroyImmediate(this.gameObject);
  }
}
