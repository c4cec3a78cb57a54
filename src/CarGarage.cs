/*
 * Reads a car's paint colour from the first "_doors" child's shared material, using _Color unless
 * its alpha isn't 1, then _SpecularColor2; returns black when anything is missing.
 */
using UnityEngine;

public class CarGarage : MonoBehaviour
{
	[SerializeField] private GameObject _geometry;

	public GameObject geometry		{get{ return _geometry;}}

	public Color		GetPaintColor()
	{
		var doorsGO = geometry.GetFirstChildByNamePart("_doors");
		if (doorsGO == null)
			return Color.black;
		var doors = doorsGO.GetComponent<MeshRenderer>();
		if (doors == null) 
			return Color.black;
		var material = doors.sharedMaterial;
		if (material == null)
			return Color.black;
		var resultColor = material.GetColor("_Color");
		if (resultColor.a != 1.0f)
			resultColor = material.GetColor("_SpecularColor2");
		return resultColor;
	}
}
