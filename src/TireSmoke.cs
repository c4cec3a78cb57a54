/*
 * Plays a wheel's tire-smoke particle set while the wheel reports smoke and the car's start smoke
 * effect is on. Playback speed and particle lifetime scale with car speed. Start moves the emitter
 * to the wheel's contact area and reparents it to the car.
 */
using UnityEngine;

public class TireSmoke: MonoBehaviour
{
    public float playbackSpeedMin = 1.0f;
    public float playbackSpeedMax = 4.0f;
    public float playbackSpeedKoef = 0.02f;

    public float lifeTimeMin = 0.5f;
    public float lifeTimeMax = 1.0f;
    public float lifeTimeKoef = 200f;

    FxSet particles;

    CarDragRace car;
    CarX.WheelAccessor wheelAccessor;

    void Start()
    {
        car = gameObject.GetComponentOnParent<CarDragRace>();
        wheelAccessor = transform.parent.parent.GetComponent<CarX.WheelAccessor>();
        particles = GetComponent<FxSet>();
        if(!particles)
            particles = GetComponentInChildren<FxSet>();

        if(!particles)
        {
            Debug.LogError("FxSet not found!");
            return;
        }


        particles.Stop();
        // Starts at the wheel center, then moves down by the radius and sideways by the width;
        // assigning the parent afterwards keeps this world position.
        transform.position = transform.parent.position;
        transform.position -= transform.up * wheelAccessor.wheel.radius;
        transform.position += transform.right * wheelAccessor.wheel.width;
        transform.parent = car.transform;
        transform.localRotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
    }

    void LateUpdate()
    {
        if(!particles)
        {
            return;
        }

        float speed = car.carX.speedKMH;

        particles.playbackSpeed = Mathf.Clamp(speed * playbackSpeedKoef, playbackSpeedMin, playbackSpeedMax);
        // Example: at 100 km/h, playback is 2 and lifetime 200/100 = 2, clamped to 1.0. At 0 km/h
        // the division gives infinity, which is clamped to lifeTimeMax.
        particles.startLifetime = Mathf.Clamp(lifeTimeKoef / speed, lifeTimeMin, lifeTimeMax);
        bool smokeMustBeEnabled = wheelAccessor.wheel.GetSmoke() && car.SmokeOnStartEffectEnabled;
        if (particles.isPlaying != smokeMustBeEnabled)
        {
            if (smokeMustBeEnabled)
            {
                particles.Play();
            }
            else
            {
                particles.Stop();
            }
        }
    }
}
