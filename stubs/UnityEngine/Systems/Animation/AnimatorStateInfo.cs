// Stand-in for Unity's AnimatorStateInfo: the state an Animator is in; with no controller it has no length.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }
}
