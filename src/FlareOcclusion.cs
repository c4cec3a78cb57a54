/*
 * Serializable holder for an occluded flag and a scale that defaults to 1.
 */
using System;

[Serializable]
public class FlareOcclusion
{
	public bool occluded;

	public float occlusionScale = 1f;
}
