/*
 * Each frame, picks a pair of texture quadrants and a blend between them from the wheel's spin
 * value, plus a camera-dependent UV rotation and anisotropy strength, and pushes them to every
 * child MeshRenderer through one shared property block.
 */
using UnityEngine;

public class WheelSpin : MonoBehaviour
{
	private const float DesiredFrameTime = 0.033f;

	private CarX.IWheel wheel;

	MaterialPropertyBlock	propertyBlock;
	MeshRenderer[]			renderers;

	// Use this for initialization
	void Awake()
	{
		// Without a CARXWheelAccessor, wheel stays null and Update sets nothing.
		var wheelAccessor = GetComponent<CARXWheelAccessor>();
		if (wheelAccessor != null)
		{
			wheel = wheelAccessor.wheel;
		}

		propertyBlock = new MaterialPropertyBlock();
		renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
	}

	// Update is called once per frame
	void Update()
	{
		// Cleared first so values from the previous frame are replaced rather than piled up.
		propertyBlock.Clear();

		if (wheel != null)
		{
			// Bands at 20, 60 and 100 each ramp speedFactor from 0 to 1; e.g. 40 lands in the
			// second band with 0.5, blending the two quadrants equally.
			var wheelSpin = wheel.w * DesiredFrameTime * Mathf.Rad2Deg;

			//Normal -> Spin -> Light -> Spin -> Normal
			var speedFactor = 1.0f;
			if (wheelSpin < 20.0f)
			{
				speedFactor = wheelSpin / 20.0f;
				propertyBlock.AddVector("_WheelsOffset", new Vector4(0.0f, 0.0f, 0.5f, 0.0f));
			}
			else if (wheelSpin < 60.0f)
			{
				speedFactor = (wheelSpin - 20.0f) / 40.0f;
				propertyBlock.AddVector("_WheelsOffset", new Vector4(0.5f, 0.0f, 0.0f, -0.5f));
			}
			else if (wheelSpin < 100.0f)
			{
				speedFactor = (wheelSpin - 60.0f) / 40.0f;
				propertyBlock.AddVector("_WheelsOffset", new Vector4(0.0f, -0.5f, 0.5f, -0.5f));
			}
			else
			{
				propertyBlock.AddVector("_WheelsOffset", new Vector4(0.5f, -0.5f, 0.5f, -0.5f));
				speedFactor = 1.0f;
			}

			var speedFactor1 = 1.0f - speedFactor;
			var speedFactor2 = speedFactor;
			propertyBlock.AddVector("_WheelsFactor1", new Vector4(speedFactor1, speedFactor1, speedFactor1, speedFactor1));
			propertyBlock.AddVector("_WheelsFactor2", new Vector4(speedFactor2, speedFactor2, speedFactor2, speedFactor2));

			//Spin +/- 30 degree anisotropy
			float anisotropyAngle = Vector3.Dot(Camera.main.transform.right, this.transform.right);

			// The dot product, in [-1,1], is used directly as the angle; the two vectors below
			// rotate UVs about (0.5, 0.5).
			float angle_rad = anisotropyAngle;
			float cos_a = Mathf.Cos(angle_rad);
			float sin_a = Mathf.Sin(angle_rad);

			//Kick value above zero only when in that region
			float anisotropyAlpha = Mathf.Clamp01(wheelSpin / 60.0f) * (1.0f - 0.5f * Mathf.Abs(anisotropyAngle));
			// E.g. spin 30 with a dot of 0 gives 0.5; a dot of ±1 halves the value.
			propertyBlock.AddFloat("_AnisotropyAlpha", anisotropyAlpha);
			propertyBlock.AddVector("_AnisotropyRotate1", new Vector4(cos_a, -sin_a, 0.5f - 0.5f * cos_a + 0.5f * sin_a, 0.0f));
			propertyBlock.AddVector("_AnisotropyRotate2", new Vector4(sin_a, cos_a, 0.5f - 0.5f * sin_a - 0.5f * cos_a, 0.0f));

			foreach (var r in this.renderers)
			{
				r.SetPropertyBlock(propertyBlock);
			}
		}
	}
}
