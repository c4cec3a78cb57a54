/*
 * Fades a UI widget's alpha toward a curve sampled by seconds since the transform last moved; any
 * movement restarts that clock.
 */
using UnityEngine;

public class AlphaByMoving : MonoBehaviour
{
	public AnimationCurve alphaByTime = new AnimationCurve();
	public UIWidget widget;
	
	private Vector3 lastPos;
	private float lastTime;
	
	void Start()
	{
		lastPos = transform.position;
		lastTime = Time.time;
	}
	
	void Update()
	{
		if (widget)
		{
			if (Vector3.Distance(transform.position, lastPos) > Mathf.Epsilon)
			{
				lastTime = Time.time;		
				lastPos = transform.position;
			}
			
			float a = alphaByTime.Evaluate(Time.time - lastTime);
			// Closes only part of the gap each frame: a gap of 0.6 with 0.02 s frames shifts alpha
			// by 0.012.
			widget.alpha += (a - widget.alpha) * Time.deltaTime; 			
		}		
	}
}
