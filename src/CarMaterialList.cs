using System.Collections.Generic;

/// <summary>
/// Toggles for the paint finishes; the toggle at an index stands for the finish at the same index
/// of materials.
/// </summary>
public class CarMaterialList : ToggleSelector
{
	public List<ClearCoatType> materials = new List<ClearCoatType>();

	public ClearCoatType currentMaterial
	{
		get { return materials[selected]; }
		set { selected = materials.IndexOf(value); }
	}
}
