/*
 * Helpers that assign one texture or vector by shader property id to every material in an array.
 * An empty array changes nothing.
 */
using UnityEngine;

public class MaterialUtils
{
	public static void setTexture(int propertyId, Texture texture, Material[] materials)
	{
		foreach (var material in materials)
		{
			material.SetTexture(propertyId, texture);
		}
	}

	public static void setVector(int propertyId, Vector4 vector, Material[] materials)
	{
		foreach (var material in materials)
		{
			material.SetVector(propertyId, vector);
		}
	}
}
