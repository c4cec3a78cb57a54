/*
 * Keeps a particle system's renderer disabled while nothing can be drawn. The renderer is switched
 * off in Awake; each frame it should be on only while the system is not stopped or still has live
 * particles, and the cached flag limits writes to frames where that changes.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystemRenderer))]
[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemOptimizer : MonoBehaviour
{
    private ParticleSystem particleSystem;
    private ParticleSystemRenderer particleSystemRenderer;

    bool isRenderingEnabled = false;

    void Awake()
    {
        particleSystem = GetComponent<ParticleSystem>();
        particleSystemRenderer = GetComponent<ParticleSystemRenderer>();

        particleSystemRenderer.enabled = false;
    }
    
    void Update()
    {
        bool shouldRenderBeEnabled = !particleSystem.isStopped || particleSystem.particleCount > 0;

        if(shouldRenderBeEnabled != isRenderingEnabled)
        {
            particleSystemRenderer.enabled = shouldRenderBeEnabled;
            isRenderingEnabled = shouldRenderBeEnabled;
        }
    }
}
