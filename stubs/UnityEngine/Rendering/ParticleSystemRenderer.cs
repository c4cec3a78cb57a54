// Stand-in for Unity's ParticleSystemRenderer: the renderer of a ParticleSystem.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
    }
}
