/*
 * Each frame places this object on the NGUI camera at a horizontal spot given by RelativePosition
 * and a vertical pixel offset.
 */
using UnityEngine;

public class SnappedIcon : MonoBehaviour
{
	public float RelativePosition { get; set; }

	//offset from nGUICamera, so object scale is adequate
	public Camera nguiCamera;
	public float yOffset = 0;

	void Awake()
	{
		RelativePosition = 0;
	}

	void Start()
	{
	}

	void Update()
	{
		// Maps RelativePosition -1..1 to 0..pixelWidth; for example, 0 on an 800-pixel-wide camera
		// gives x = 400.
		Vector3 screenIconPosition = new Vector3((RelativePosition + 1) * 0.5f * nguiCamera.pixelWidth, yOffset, 0);
		Vector3 projectedIconPosition = nguiCamera.ScreenToWorldPoint(screenIconPosition);
		projectedIconPosition.z = nguiCamera.transform.position.z;
		transform.position = projectedIconPosition;
	}
}
