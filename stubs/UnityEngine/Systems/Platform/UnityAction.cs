// Stand-in for Unity's UnityAction: a callback with no arguments, as a UnityEvent calls it.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
