// Stand-in for Unity's AudioSource: holds its settings and a play position that runs in real time; no sound comes out.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        bool paused;
        float startedAt;
        float position;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float panStereo { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

        float ClipLength => clip != null ? clip.length : 0f;

        // Seconds played since the start (less a delay still running); a non-looping clip ends at its length.
        float Elapsed()
        {
            if (!playing || paused)
                return position;
            // The position runs at one second per second whatever the pitch, unlike Unity, where a
            // pitch of 2 plays the clip through twice as fast.
            float t = position + Time.unscaledTime - startedAt;
            if (!loop && t >= ClipLength && t > 0f)
            {
                playing = false;
                position = 0f;
                return 0f;
            }
            return t;
        }

        public bool isPlaying
        {
            get
            {
                Elapsed();
                return playing && !paused;
            }
        }

        public float time
        {
            get
            {
                float t = Mathf.Max(0f, Elapsed());
                return loop && ClipLength > 0f ? t % ClipLength : t;
            }
            set
            {
                position = value;
                startedAt = Time.unscaledTime;
            }
        }

        public int timeSamples
        {
            // Samples are counted at the clip's fixed 44100 a second in this stub, whereas in
            // Unity they count at the clip's own frequency.
            get { return clip != null ? (int)(time * clip.frequency) : 0; }
            set { time = clip != null ? (float)value / clip.frequency : 0f; }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        // Starts after the delay, from a time set while stopped (a playing source starts over); until then the
        // position counts up from minus the delay.
        public void PlayDelayed(float delay)
        {
            if (clip == null)
                return;
            position = (playing ? 0f : position) - delay;
            playing = true;
            paused = false;
            startedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0f;
        }

        public void Pause()
        {
            if (!playing || paused)
                return;
            position = Elapsed();
            paused = true;
        }

        public void UnPause()
        {
            if (!paused)
                return;
            paused = false;
            startedAt = Time.unscaledTime;
        }
    }
}
