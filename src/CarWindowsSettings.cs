/*
 * Holds the serialized window tint, which defaults to half-transparent black.
 */
using System;
using UnityEngine;

[Serializable]
public class CarWindowsSettings {
	public Color tint = new Color(0f, 0f, 0f, 0.5f);
}
