using UnityEngine;

/// <summary>
/// One layer of a car's engine sound: its clip plays through the car's CarSound, at the pitch and
/// volume its curves give for the engine's rpm.
/// </summary>
public class CarEngineSound : MonoBehaviour
{
	public AudioClip clip;
	public AnimationCurve pitchByRpm = new AnimationCurve();
	[Tooltip("Decibels, -100 to 0")]
	public AnimationCurve volumeByRpm = new AnimationCurve();

	public float pitch { get; private set; }
	public float volume { get; private set; }

	private CarX.Car _car;

	private void Start()
	{
		_car = GetComponentInParent<CarX.Car>();
		CarSound carSound = GetComponentInParent<CarSound>();
		if (carSound != null)
		{
			carSound.Add(this, new CarSound.AudioClipExt(clip, this));
		}
	}

	private void Update()
	{
		if (_car != null)
		{
			pitch = pitchByRpm.Evaluate(_car.rpm);
			volume = volumeByRpm.Evaluate(_car.rpm);
		}
	}
}
