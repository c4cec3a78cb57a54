// Stand-in for Unity's ParticleSystem: play and stop state, and how many particles live, counted from emission rate, bursts and lifetime.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        const int MaxParticles = 1000;

        // Plays from its creation, as with Unity's play-on-awake.
        bool emitting = true;
        float emitFrom = Time.time;
        float emitTo;
        List<(float at, int count)> bursts = new List<(float, int)>();

        public float emissionRate { get; set; } = 10f;
        public float startLifetime { get; set; } = 5f;
        public float playbackSpeed { get; set; } = 1f;

        internal override Component ComponentCopy()
        {
            ParticleSystem copy = (ParticleSystem)base.ComponentCopy();
            copy.bursts = new List<(float, int)>(bursts);
            return copy;
        }

        public bool isStopped => !emitting && particleCount == 0;

        public int particleCount
        {
            // Worked out, not simulated: the emission window clipped to the last lifetime, times
            // rate and speed, plus unexpired bursts; with rate 10, lifetime 5 and speed 1, 2s
            // after play gives 20 and 7s gives 50.
            get
            {
                float now = Time.time;
                float life = playbackSpeed > 0f ? startLifetime / playbackSpeed : float.MaxValue;
                bursts.RemoveAll(b => b.at + life <= now);
                float from = Mathf.Max(emitFrom, now - life);
                float to = emitting ? now : Mathf.Min(emitTo, now);
                float count = Mathf.Max(to - from, 0f) * emissionRate * playbackSpeed;
                foreach (var b in bursts)
                    count += b.count;
                return (int)Mathf.Min(count, MaxParticles);
            }
        }

        public void Emit(int count)
        {
            bursts.Add((Time.time, count));
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.emitting)
                    continue;
                ps.emitting = true;
                ps.emitFrom = Time.time;
            }
        }

        // Emission stops; living particles go on until their lifetime ends.
        public void Stop()
        {
            foreach (ParticleSystem ps in Systems(true))
            {
                if (!ps.emitting)
                    continue;
                ps.emitting = false;
                ps.emitTo = Time.time;
            }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
