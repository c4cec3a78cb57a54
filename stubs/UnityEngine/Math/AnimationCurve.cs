// Stand-in for Unity's AnimationCurve: keys sorted by time, Hermite evaluation, clamped outside the keys.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null)
            {
                foreach (Keyframe key in keys)
                {
                    AddKey(key);
                }
            }
        }

        public AnimationCurve()
        {
        }

        // A copy of the keys, in time order.
        public Keyframe[] keys => m_Keys.ToArray();

        /// <summary>
        /// This stub has no keys setter, RemoveKey or MoveKey, unlike Unity's AnimationCurve, so
        /// keys can only be added.
        /// </summary>
        public int length => m_Keys.Count;

        // Inserts in time order; returns the index, or -1 when a key already has this time.
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_Keys.Count && m_Keys[index].time < key.time)
            {
                index++;
            }
            if (index < m_Keys.Count && m_Keys[index].time == key.time)
            {
                return -1;
            }
            m_Keys.Insert(index, key);
            return index;
        }

        // Adds a key whose tangents are smoothed against its neighbours, as Unity does.
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index < 0 || m_Keys.Count < 2)
            {
                return index;
            }
            float slope;
            if (index == 0)
            {
                slope = Slope(m_Keys[0], m_Keys[1]);
            }
            else if (index == m_Keys.Count - 1)
            {
                slope = Slope(m_Keys[index - 1], m_Keys[index]);
            }
            else
            {
                slope = 0.5f * Slope(m_Keys[index - 1], m_Keys[index]) + 0.5f * Slope(m_Keys[index], m_Keys[index + 1]);
            }
            Keyframe added = m_Keys[index];
            added.inTangent = slope;
            added.outTangent = slope;
            m_Keys[index] = added;
            return index;
        }

        private static float Slope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            return dx != 0f ? (b.value - a.value) / dx : 0f;
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            // Outside the keys the end values are always held; this stub has no preWrapMode or
            // postWrapMode, unlike Unity, where a curve can also loop or ping-pong.
            if (count == 1 || time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            if (time >= m_Keys[count - 1].time)
            {
                return m_Keys[count - 1].value;
            }
            int hi = 1;
            while (m_Keys[hi].time < time)
            {
                hi++;
            }
            Keyframe k0 = m_Keys[hi - 1];
            Keyframe k1 = m_Keys[hi];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                // A stepped (constant) segment holds the left value.
                return k0.value;
            }
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
