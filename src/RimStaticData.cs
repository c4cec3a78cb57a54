using UnityEngine;

/// <summary>
/// A rim as the customization bundle holds it: one version for the garage and a lighter one for
/// drag races.
/// </summary>
public class RimStaticData : ScriptableObject
{
	public CarRim rimGarage;
	public CarRim rimDragRace;
}
