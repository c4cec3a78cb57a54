/*
 * In play mode, Awake replaces the shared materials of each MeshRenderer and SkinnedMeshRenderer
 * under this object with copies, one per distinct original. Renderers that shared a material
 * therefore share its copy. MaterialSetuper children receive the original-to-copy map so their
 * references follow, and OnDestroy destroys the copies.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialInstanceCreator : MonoBehaviour
{
	private Material[] newMaterialsArray;

	private void Awake()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		var renderList = GetComponentsInChildren<Renderer>();

		// Maps each original to its copy; two renderers using material A cause one Instantiate.
		Dictionary<Material, Material> batch_instance = new Dictionary<Material, Material>();

		foreach (var render in renderList)
		{
			if (!(render is MeshRenderer || render is SkinnedMeshRenderer))
			{
				continue;
			}

			Material[] pOldMaterialArray = render.sharedMaterials;

			Material[] pNewMaterialArray = new Material[pOldMaterialArray.Length];

			for (int i = 0; i < pOldMaterialArray.Length; i++)
			{
				Material mat_old = pOldMaterialArray[i];
				if (mat_old == null)
				{
					// Null slots stay at their index so material slots still line up with
					// submeshes.
					pNewMaterialArray[i] = null;
					continue;
				}
				
				Material mat_new = null;

				if (!batch_instance.TryGetValue(mat_old, out mat_new))
				{
					mat_new = Instantiate(mat_old);
					batch_instance.Add(mat_old, mat_new);
				}

				pNewMaterialArray[i] = mat_new;
			}
			// sharedMaterials gives back an array copy, so the whole new array must be assigned
			// for the change to apply.
			render.sharedMaterials = pNewMaterialArray;
		}

		MaterialSetuper[] materialSetuperArray = GetComponentsInChildren<MaterialSetuper>();
		foreach (var item in materialSetuperArray)
		{
			item.PatchMaterialRef(batch_instance);
		}
		newMaterialsArray = new Material[batch_instance.Values.Count];
		{
			int i = 0;
			foreach (var item in batch_instance.Values)
			{
				newMaterialsArray[i++] = item;
			}
		}
	}

	private void OnDestroy()
	{
		// Destroys only the copies gathered in Awake; the original materials are untouched.
		for (int i = 0; i < newMaterialsArray.Length; i++)
		{
			DestroyImmediate(newMaterialsArray[i]);
		}
	}
}
