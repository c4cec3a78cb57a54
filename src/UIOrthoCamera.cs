/*
 * Keeps the camera orthographic, with a size of half its viewport height in pixels times the
 * transform's vertical scale, so at scale 1 a world unit is one pixel.
 */
using UnityEngine;

/// <summary>
/// Orthographic camera helper script.
/// </summary>

[AddComponentMenu("NGUI/UI/Orthographic Camera"), ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class UIOrthoCamera : MonoBehaviour
{
	Camera mCam;
	Transform mTrans;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		mTrans = transform;
		mCam.orthographic = true;
	}

	void Update ()
	{
		var bottom = mCam.rect.yMin * Screen.height;
		var top = mCam.rect.yMax * Screen.height;

		// A full-screen rect at 1080 pixels high and scale 1 gives 540.
		var orthographicSize = (top - bottom) * 0.5f * mTrans.lossyScale.y;
		if (!Mathf.Approximately(mCam.orthographicSize, orthographicSize))
		{
			mCam.orthographicSize = orthographicSize;
		}
	}
}
