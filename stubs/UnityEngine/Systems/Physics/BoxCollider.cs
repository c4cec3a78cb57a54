// Stand-in for Unity's BoxCollider: a box (centre, size) whose bounds follow its transform.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => WorldBox(center, size);
    }
}
