// Stand-in for Unity's Keyframe: one key of an AnimationCurve (time, value and Hermite tangents).
namespace UnityEngine
{
    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
        }

        /// <summary>
        /// Read-only here, unlike Unity, where time and value can both be set.
        /// </summary>
        public float time => m_Time;
        public float value => m_Value;

        public float inTangent
        {
            get => m_InTangent;
            set => m_InTangent = value;
        }

        public float outTangent
        {
            get => m_OutTangent;
            set => m_OutTangent = value;
        }
    }
}
