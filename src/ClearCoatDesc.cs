/*
 * Asset describing one clear-coat finish: reflection, maps, Fresnel and reflection factors, two
 * specular lobes and diffuse color, read by ClearCoatLibrary.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

public class ClearCoatDesc : ScriptableObject {
	public ReflectionType reflectionType;
	
	public Texture2D diffuseMap;
	public Texture2D specularMap;
	public float fresnelFactor = 1f;
	public float reflectionFactor = 1f;
	public float reflectionAmplifier = 1f;
	
	public float shininess1 = 1f;
	public Color specularColor1 = Color.white;
	public float shininess2 = 5f;
	public Color specularColor2 = Color.white;
	public Color diffuseColor = Color.white;
	public int diffSpecMapTileCount = 1;
}
