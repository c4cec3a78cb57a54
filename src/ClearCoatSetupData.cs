/*
 * Plain data bundle of Unity shading inputs for clear-coat paint: two specular layers, colours and
 * tiled maps.
 */
using UnityEngine;

public struct ClearCoatSetupData
{
	public Vector4 fresnelConstants;

	public ReflectionType reflectionType;

	public float shininess1;

	public Color specularColor1;

	public float shininess2;

	public Color[] specularColor2;

	public Color[] diffuseColor;

	public Texture2D diffuseMap;

	public Texture2D specularMap;

	public int diffSpecTileCount;
}
