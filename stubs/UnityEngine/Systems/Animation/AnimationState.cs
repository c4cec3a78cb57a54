// Stand-in for Unity's AnimationState: one clip's place in an Animation; its time runs with game time while it plays.
namespace UnityEngine
{
    public class AnimationState
    {
        float baseTime;
        float anchor;
        float rate = 1f;
        bool playing;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; }
        public string name { get; }
        public float length => clip != null ? clip.length : 0f;
        public int layer { get; set; }

        // Seconds into the clip; a played-through clip stops and rewinds, as a non-looping clip does.
        public float time
        {
            get
            {
                Refresh();
                return playing ? baseTime + (Time.time - anchor) * rate : baseTime;
            }
            set
            {
                baseTime = value;
                anchor = Time.time;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public float speed
        {
            get { return rate; }
            set
            {
                time = time;
                rate = value;
            }
        }

        internal bool isPlaying
        {
            get
            {
                Refresh();
                return playing;
            }
        }

        void Refresh()
        {
            float t = baseTime + (Time.time - anchor) * rate;
            // Every clip stops at its end here, as a state has no wrap mode; in Unity, a state
            // whose wrap mode loops plays on past its length.
            if (playing && (rate >= 0f ? t >= length : t <= 0f))
                Stop();
        }

        internal void Start()
        {
            if (!playing)
            {
                anchor = Time.time;
                playing = true;
            }
        }

        internal void Stop()
        {
            playing = false;
            baseTime = 0f;
        }

        internal AnimationState Copy()
        {
            return new AnimationState(clip, name) { baseTime = baseTime, anchor = anchor, rate = rate, playing = playing };
        }
    }
}
