// Stand-in for Unity's GradientColorKey: one colour stop of a Gradient (time 0..1).
namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }
}
