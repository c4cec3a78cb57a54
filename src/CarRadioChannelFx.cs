/*
 * Draws two scrolling lines between source and destination each frame, both lifted by upOffset and
 * the second shifted by smallOffset. The lines are shown only while both ends are set and are
 * hidden once either goes null.
 */
using UnityEngine;

public class CarRadioChannelFx : MonoBehaviour 
{
	public GameObject source;
	public GameObject destination;
	public LineRenderer line1;
	public LineRenderer line2;
	public float scaleByDistance = 0.2f;
	public float animationSpeed = 3f;
	public Vector3 upOffset = new Vector3(0, 0.5f, 0);
	public Vector3 smallOffset = new Vector3(0.1f, 0 , 0.1f);
	private bool isActive;

	void Update () 
	{
		if(source != null && destination != null)
		{
			if(!isActive)
			{
				line1.gameObject.SetActive(true);
				line2.gameObject.SetActive(true);
				isActive = true;
			}
			
			var pos1 = source.transform.position + upOffset;
			var pos2 = destination.transform.position + upOffset;
			line1.SetPosition(0, pos1);
			line1.SetPosition(1, pos2);
			line2.SetPosition(0, pos1 + smallOffset);
			line2.SetPosition(1, pos2 + smallOffset);

			
			// The texture repeat count scales with the span, so at 0.2 a 10 unit gap tiles twice
			// and the pattern keeps its density at any distance.
			var distance = Vector3.Distance(pos1, pos2) * scaleByDistance;
			line1.material.mainTextureScale = new Vector2(distance, 1);
			line2.material.mainTextureScale = new Vector2(distance, 1);

			line1.material.mainTextureOffset -= new Vector2(animationSpeed * Time.deltaTime, 0);
			// The second line scrolls at half speed.
			line2.material.mainTextureOffset -= new Vector2(animationSpeed * Time.deltaTime * 0.5f, 0);
		}
		else if(isActive)
		{
			line1.gameObject.SetActive(false);
			line2.gameObject.SetActive(false);
			isActive = false;
		}
	}
}
