using UnityEngine;

/// <summary>
/// How much open sky lights the car, 1 in the open and 0 under cover such as a tunnel; the car's
/// shadow fades with it. It changes gradually as the car goes in or out.
/// </summary>
public class CarAmbient : MonoBehaviour
{
	private const float CoverHeight = 50f;
	private const float FadeSpeed = 2f;

	public float Ambient { get; private set; } = 1f;

	/// <summary>
	/// A traffic car taken from the pool starts in the open again.
	/// </summary>
	public void SetupNewTraffic(TrafficAgent agent)
	{
		Ambient = 1f;
	}

	private void Update()
	{
		RaycastHit hit;
		bool covered = Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.up), out hit, CoverHeight);
		float step = FadeSpeed * Time.deltaTime;
		Ambient = Mathf.Clamp(covered ? Ambient - step : Ambient + step, 0f, 1f);
	}
}
