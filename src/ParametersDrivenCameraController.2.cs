using UnityEngine;

public partial class ParametersDrivenCameraController
{
	/// <summary>
	/// Camera place behind the near car, shifted toward the side the far car is on: the shift grows
	/// with the cars' sideways gap by the side's factor up to its maximum, and the height, depth and
	/// point-of-interest shifts grow with it in step. poiOffset is added to the point-of-interest
	/// shift. Returns the sideways shift, negative to the left.
	/// </summary>
	float computeCameraPositionPoiDeltaX( ref Vector3 cameraPosition, ref float poiDeltaX, float poiOffset )
	{
		float gap = _farPoint != null ? _farPoint.position.x - _nearPoint.position.x : 0;
		float deltaX = 0, deltaY = 0, deltaZ = 0;
		poiDeltaX = 0;
		if( gap > 0 && deltaXRightMax > 0 ) {
			deltaX = Mathf.Min( gap * deltaXRightFactor, deltaXRightMax );
			float k = deltaX / deltaXRightMax;
			deltaY = deltaYRightMax * k;
			deltaZ = deltaZRightMax * k;
			poiDeltaX = deltaXRightPoiMax * k;
		} else if( gap < 0 && deltaXLeftMax > 0 ) {
			deltaX = -Mathf.Min( -gap * deltaXLeftFactor, deltaXLeftMax );
			float k = -deltaX / deltaXLeftMax;
			deltaY = deltaYLeftMax * k;
			poiDeltaX = -deltaXLeftPoiMax * k;
		}
		poiDeltaX += poiOffset;
		cameraPosition = _nearPoint.position + new Vector3( deltaX, y + deltaY, z + deltaZ );
		return deltaX;
	}
}
