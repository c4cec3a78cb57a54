/*
 * Renders static paint data from car materials into a paint-map render texture by drawing meshes
 * straight into it. There are two entry points. applyForAllParts clears the target and walks a
 * whole GameObject hierarchy with the plain material. applyForMeshRenderers draws only the given
 * renderers, without clearing, through the decal material. That material needs a decal texture set
 * by beginPaint first and dropped by endPaint afterwards. Both paths bind the target, draw each
 * qualifying material slot, and then unbind.
 */
using System;
using UnityEngine;
using dependency;

public class StaticPaintMapBuilder : DependencyTarget
{
	/// <summary>
	/// These static fields are shared by every instance, and each construction replaces all three.
	/// </summary>
	private static Texture2D _whiteTexture;

	private static Material _staticPaintMapMaterial;

	private static Material _staticPaintMapMaterialWithDecals;

	[Dependency]
	private CarAssetManager carAssetManager;

	public StaticPaintMapBuilder()
	{
		_whiteTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		_whiteTexture.SetPixel(0, 0, new Color(1f, 1f, 1f, 1f));
		_whiteTexture.Apply();
		_staticPaintMapMaterial = carAssetManager.CreateMaterial("PaintMap/GeneratePaintMapStatic");
		_staticPaintMapMaterialWithDecals = carAssetManager.CreateMaterial("PaintMap/GeneratePaintMapStaticWithDecals");
	}

	public void applyForAllParts(RenderTexture paintMap, GameObject gameObject)
	{
		FullScreenRenderer.setRT(paintMap);
		// Clears only colour, not depth, to opaque black, so parts that are never drawn stay
		// black.
		GL.Clear(false, true, new Color(0f, 0f, 0f, 1f));
		validateAllStaticPaintMapRecursively(gameObject);
		FullScreenRenderer.setRT(null);
	}

	public void beginPaint(Texture precomputedDecalTexture)
	{
		_staticPaintMapMaterialWithDecals.SetTexture("_PrecomputedDecalTexture", precomputedDecalTexture);
	}

	public void applyForMeshRenderers(RenderTexture paintMap, MeshRenderer[] meshRenderers)
	{
		FullScreenRenderer.setRT(paintMap);
		// The target is drawn over without clearing, so earlier content is kept.
		paintMap.MarkRestoreExpected();
		foreach (MeshRenderer instance in meshRenderers)
		{
			validateStaticPaintMapForMeshRenderer(instance, _staticPaintMapMaterialWithDecals);
		}
		FullScreenRenderer.setRT(null);
	}

	public void endPaint()
	{
		_staticPaintMapMaterialWithDecals.SetTexture("_PrecomputedDecalTexture", null);
	}

	private void validateStaticPaintMapForMesh(Material paintMaterial, Material material, Mesh mesh, Mesh shellMesh, int materialIndex)
	{
		paintMaterial.SetTexture("_AoMap", material.GetTexture("_AoMap"));
		paintMaterial.SetTexture("_StaticDecalMap", material.GetTexture("_StaticDecalMap"));
		paintMaterial.SetColor("_StaticDecalColor", material.GetColor("_StaticDecalColor"));
		paintMaterial.SetTexture("_DiffuseMap", material.GetTexture("_DiffuseMap"));
		paintMaterial.SetColor("_Color", material.GetColor("_Color"));
		paintMaterial.SetFloat("_DiffSpecTileCount", material.GetFloat("_DiffSpecTileCount"));
		// A material with no specular map gets the 1x1 white texture instead.
		Texture texture = material.GetTexture("_SpecularMap");
		if (texture == null)
		{
			texture = _whiteTexture;
		}
		paintMaterial.SetTexture("_SpecularMap", texture);
		// As a scale of 2 and an offset of -1, this takes a coordinate of 0 to -1 and 1 to 1.
		paintMaterial.SetVector("_TexcoordScaleOffset", new Vector4(2f, 2f, -1f, -1f));
		paintMaterial.SetPass(0);
		// The mesh is drawn with the identity matrix, and only its submesh for this material slot;
		// the shell mesh always uses submesh 0.
		Graphics.DrawMeshNow(mesh, Matrix4x4.identity, materialIndex);
		if (shellMesh != null)
		{
			Graphics.DrawMeshNow(shellMesh, Matrix4x4.identity, 0);
		}
	}

	private void validateStaticPaintMapForMeshRenderer(MeshRenderer renderer, Material paintMaterial)
	{
		// This also skips renderers that were not MeshRenderers, because the caller's 'as' cast
		// gives null for them.
		if (renderer == null)
		{
			return;
		}
		Mesh mesh = renderer.GetComponent<MeshFilter>().mesh;
		ShellMeshContainer component = renderer.GetComponent<ShellMeshContainer>();
		// When present, the shell mesh array is indexed by material slot, so it needs at least as
		// many entries as the slots that are drawn.
		Mesh[] array = (!(component != null)) ? null : component.meshes;
		Material[] sharedMaterials = renderer.sharedMaterials;
		for (int j = 0; j < sharedMaterials.Length; j++)
		{
			Material material = sharedMaterials[j];
			// Only non-null slots whose shader name contains "CarPaintExtended" are drawn.
			if (!(material == null) && material.shader.name.Contains("CarPaintExtended"))
			{
				validateStaticPaintMapForMesh(paintMaterial, material, mesh, (array != null) ? array[j] : null, j);
			}
		}
	}

	private void validateAllStaticPaintMapRecursively(GameObject parent)
	{
		if (parent.renderer != null)
		{
			validateStaticPaintMapForMeshRenderer(parent.renderer as MeshRenderer, _staticPaintMapMaterial);
		}
		// The walk is depth-first, drawing each parent before its children.
		foreach (Transform item in parent.transform)
		{
			validateAllStaticPaintMapRecursively(item.gameObject);
		}
	}
}
