/*
 * Scales its object by how far the camera's aspect is from a target ratio, either a preset or
 * width divided by height. defaultScale is the base, and the scale rule can clamp the factor. This
 * runs only in Start.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode()]
public class AspectAligner : MonoBehaviour
{
	public enum Aspect
	{
		a16x9,
		a4x3,
	}

	public enum ScaleRule
	{
		Default,
		Maximum,
		Minimum,
	}

	/// <summary>
	/// Preset width-to-height ratios.
	/// </summary>
	private Dictionary<Aspect, float> aspectValues = new Dictionary<Aspect, float>()
	{
		{Aspect.a16x9, 16f/9f},
		{Aspect.a4x3, 4f/3f},
	};

	public Aspect aspect;
	[SerializeField]
	private bool customAspect;
	[SerializeField]
	private int width;
	[SerializeField]
	private int height;
	[SerializeField]
	private bool captureCurrent;

	[SerializeField]
	private ScaleRule rule;

	public Vector3 defaultScale = Vector3.one;

	private float lastAspect;

	// Use this for initialization
	void Start()
	{
		UpdateAspect();
	}

	private float GetAspect()
	{
		if (customAspect)
			return (float)width / (float)height;
		return aspectValues[aspect];
	}

	private void UpdateAspect()
	{
		var camera = NGUITools.FindCameraForLayer(gameObject.layer);
		// Skips the work when the camera aspect is unchanged since the last call.
		if (camera && Mathf.Abs(lastAspect - camera.aspect) > Mathf.Epsilon)
		{
			lastAspect = camera.aspect;

			float base_aspect = GetAspect();
			// For example, a 4:3 camera (1.333) against a 16:9 target (1.778) gives 0.75; Maximum
			// raises this to 1, and Minimum keeps 0.75.
			float aspectDiff = camera.aspect / base_aspect;

			switch (rule)
			{
				case ScaleRule.Default:
					break;
				case ScaleRule.Maximum:
					aspectDiff = Mathf.Max(1f, aspectDiff);
					break;
				case ScaleRule.Minimum:
					aspectDiff = Mathf.Min(1f, aspectDiff);
					break;
			}

			gameObject.transform.localScale = defaultScale * aspectDiff;
		}
	}
}
