// Stand-in for Unity's RaycastHit: what a ray struck; rays strike nothing here, so it stays empty.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider collider { get; internal set; }
    }
}
