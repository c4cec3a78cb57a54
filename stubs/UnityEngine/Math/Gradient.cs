// Stand-in for Unity's Gradient: colour stops over 0..1 (white to white by default, as in Unity).
namespace UnityEngine
{
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys =
        {
            new GradientColorKey { color = Color.white, time = 0f },
            new GradientColorKey { color = Color.white, time = 1f }
        };

        // A copy of the stops, in time order.
        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = (GradientColorKey[])value.Clone();
        }
    }
}
