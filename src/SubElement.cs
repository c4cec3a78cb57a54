/*
 * Serializable data record for one element, holding placement, scale, two colors and seven random
 * values that each default to 0.5.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
	public class SubElement
	{
		
		public float position;
		
		public float angle;
		
		public float scale;
		public Color color = Color.white;
		
		public Color colorFinal = Color.white;
		
		/// <summary>
		/// Vector2.zero converts implicitly, so the default offset is (0, 0, 0).
		/// </summary>
		public Vector3 offset = Vector2.zero;
		
		public float random = 0.5f;
		
		public float random2 = 0.5f;
		
		public float RandomScaleSeed = 0.5f;
		
		public float RandomColorSeedR = 0.5f;
		
		public float RandomColorSeedG = 0.5f;
		
		public float RandomColorSeedB = 0.5f;
		
		public float RandomColorSeedA = 0.5f;
	}
