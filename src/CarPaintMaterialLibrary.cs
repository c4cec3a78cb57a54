/*
 * Builds a car paint material from a finish type and a colour. The finish picks one of six
 * inspector-assigned base materials, which is cloned and then tinted through shader colour
 * properties that differ per finish. A null finish, or a finish whose base slot is unassigned,
 * yields null.
 */
using UnityEngine;
using dr3d.model;

public class CarPaintMaterialLibrary : MonoBehaviour {

	[SerializeField] Material CarbonGloss;
	[SerializeField] Material Gloss;
	[SerializeField] Material Matte;
	[SerializeField] Material Metallic;
	[SerializeField] Material Pearl;
	[SerializeField] Material Normal;
	
	public Material createMaterial( PaintFinishType? materialType, Color color )
	{
		// Stays null when materialType is null or matches none of the six cases, which makes the
		// method return null below.
		Material baseMaterial = null;
        if (materialType.HasValue)
        {
            switch (materialType.Value)
            {
                case PaintFinishType.CARBON_GLOSS:
                    baseMaterial = CarbonGloss;
                    break;
                case PaintFinishType.GLOSS:
                    baseMaterial = Gloss;
                    break;
                case PaintFinishType.MATTE:
                    baseMaterial = Matte;
                    break;
                case PaintFinishType.METALLIC:
                    baseMaterial = Metallic;
                    break;
                case PaintFinishType.PEARL:
                    baseMaterial = Pearl;
                    break;
                case PaintFinishType.NORMAL:
                    baseMaterial = Normal;
                    break;
            }
        }

        if (baseMaterial == null)
            return null;

		// Cloning leaves the shared base asset untouched, so each call returns a new material
		// instance with its own colours.
		Material pMaterial = new Material( baseMaterial );
        if (materialType.HasValue)
        {
            switch (materialType.Value)
            {
                case PaintFinishType.CARBON_GLOSS:
                    pMaterial.SetColor("_Color", color);
                    break;
                case PaintFinishType.GLOSS:
                    pMaterial.SetColor("_Color", color);
                    pMaterial.SetColor("_SpecularColor2", color);
                    break;
                case PaintFinishType.MATTE:
                    pMaterial.SetColor("_Color", color);
                    break;
                case PaintFinishType.METALLIC:
                    pMaterial.SetColor("_Color", color);
                    HSBColor hsb = new HSBColor(color);
                    // Shifts hue by one sixth and wraps back into 0–1; for example a hue of 0.9
                    // becomes 1.0667 and then 0.0667.
                    hsb.h += (1.0f / 6.0f);
                    if (hsb.h >= 1f)
                        hsb.h -= 1f;
                    Color specular2 = hsb.ToColor();

                    pMaterial.SetColor("_SpecularColor2", specular2);
                    break;
                case PaintFinishType.PEARL:
                    // Pearl darkens the main colour to a tenth while the specular gets the full
                    // colour; Unity scales all four channels here, so (1, 0.5, 0, 1) becomes (0.1,
                    // 0.05, 0, 0.1).
                    pMaterial.SetColor("_Color", color * 0.1f);
                    pMaterial.SetColor("_SpecularColor2", color);
                    break;
                case PaintFinishType.NORMAL:
                    pMaterial.SetColor("_Color", color);
                    break;
            }
        }
		return pMaterial;
	}
}
