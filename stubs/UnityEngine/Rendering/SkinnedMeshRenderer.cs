// Stand-in for Unity's SkinnedMeshRenderer: the renderer of a skinned mesh (only its type is asked here).
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
