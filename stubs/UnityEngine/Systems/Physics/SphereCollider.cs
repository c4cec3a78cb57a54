// Stand-in for Unity's SphereCollider: a sphere-shaped collider; the game only finds and removes it.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
    }
}
