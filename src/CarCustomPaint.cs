/*
 * Describes an extra painted part that CarPaint collects from its children: clear coat, fill mesh
 * and material, all drawn into the shared paint map.
 */
using UnityEngine;

public class CarCustomPaint : MonoBehaviour, ICopyConstructible<CarCustomPaint> {
	public ClearCoatDesc clearCoatDesc = null;
    public Mesh carPaintFillMesh = null;
    public Material material = null;
	
	
	// Use this for initialization
	void Awake () {
        if (Application.isPlaying)
        {
            // In play mode the renderer's material replaces the serialized one.
            material = GetComponent<MeshRenderer>().sharedMaterial;
        }
	}

    public void CopyFrom(CarCustomPaint source)
    {
		// An existing clear coat description is kept.
		if (clearCoatDesc == null)
		{
        	clearCoatDesc = source.clearCoatDesc;
		}
        carPaintFillMesh = source.carPaintFillMesh;
        material = source.material;
    }
}
