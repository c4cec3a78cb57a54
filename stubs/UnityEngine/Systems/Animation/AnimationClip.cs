// Stand-in for Unity's AnimationClip: a named clip with its length; sampling it moves nothing.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; internal set; }

        public void SampleAnimation(GameObject go, float time)
        {
        }
    }
}
