/*
 * Keeps wind particle emitters a fixed x distance beside the car at ground height. Once Enable has
 * been called, their emission rate scales with car speed.
 */
using CarX;
using UnityEngine;

[AddComponentMenu("Vfx/Wind")]
public class VfxWind : MonoBehaviour
{
    [SerializeField] private float cutoutSpeedMin = 50.0f;
    [SerializeField] private float cutoutSpeedMax = 150.0f;
    [SerializeField] private float emitterMaxIntensity = 100.0f;
    [SerializeField] private float distance = 50f;
    [SerializeField] private ParticleSystem[] emitters;

    private bool _isActive;
    private Car _carX;

    public void Enable()
    {
        _isActive = true;
    }

    void Awake()
    {
        _carX = gameObject.GetComponentOnParent<CarDragRace>().carX;
    }

    void Start()
    {
    }

    void OnEnable()
    {
        // Emitters are only started here, so they play when the component becomes enabled after
        // Enable has been called.
        if (_isActive)
        {
            foreach (var emitter in emitters)
            {
                emitter.Play(true);
            }
        }
    }

    void Update()
    {
        if (!_isActive)
        {
            return;
        }

        var position = _carX.transform.position;
        transform.position = new Vector3(position.x + distance, 0, position.z);

        // Example: 100 mph between 50 and 150 gives 0.5, an emission rate of 50 at the default
        // intensity.
        float emissionRate = Mathf.Clamp01((_carX.speedMPH - cutoutSpeedMin) / (cutoutSpeedMax - cutoutSpeedMin));
        foreach (var emitter in emitters)
        {
            emitter.emissionRate = emissionRate * emitterMaxIntensity;
        }
    }
}
