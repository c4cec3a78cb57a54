/*
 * Counts the target as jumping whenever its rigidbody speed exceeds 1.
 */
using UnityEngine;

public class DriftCameraVolume : BarrelCameraVolume
{
	private float minVelocity = 1.0f;

	protected override bool isJump(Context ctx)
	{
		return ctx.target.rigidbody.velocity.magnitude > minVelocity;
	}

}
