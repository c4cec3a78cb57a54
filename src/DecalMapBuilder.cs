/*
 * Renders a car's decal layers into paint-map render textures by projecting each decal, per view,
 * onto the body fill mesh. The three projection materials are static and shared by every builder.
 * An edit runs in this order: beginEdit, then cacheLayers (bakes the layers below and above the
 * edited one into two caches), then validateLayer (redraws only the edited layer into the paint
 * map), then endEdit (frees the caches). precomputeForAllViews instead draws every layer of every
 * view into a new texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CarVisual;

public class DecalMapBuilder
{
	/// <summary>
	/// Axis lengths of the projection plane in world units. Plane coordinates therefore run from 0
	/// to 1 along each axis.
	/// </summary>
	private const float projectionPlaneWidth = 4f;
	private const float projectionPlaneHeight = 2f;
	private const float aaOffset = 0.0016125f;

	private static bool _isInited;
	private static Material _prevLayersCacheMaterial;
	private static Material _nextLayersCacheMaterial;
	private static Material _currLayerMaterial;

	private Transform _bodyTransform;
	private Mesh _decalFillMesh;
	private RenderTexture _prevLayersCacheMap;
	private RenderTexture _nextLayersCacheMap;
	private Texture _staticPaintMap;

	public DecalMapBuilder(Transform bodyTransform, Mesh fillMesh)
	{
		this._bodyTransform = bodyTransform;
		this._decalFillMesh = fillMesh;

		// Outside play mode the materials are rebuilt on every construction. In play mode only the
		// first builder creates them, and later builders reuse the statics.
		if (!_isInited || !Application.isPlaying)
		{
			_prevLayersCacheMaterial = new Material(Shader.Find("Decal/ProjectDecalToTexturePrev"));
			_nextLayersCacheMaterial = new Material(Shader.Find("Decal/ProjectDecalToTextureNext"));
			_currLayerMaterial = new Material(Shader.Find("Decal/ProjectDecalToTexture"));

			var texScaleOffset = GpuInfo.instance.GetTexScaleOffset(QualityManager.paintMapSize, QualityManager.paintMapSize);
			MaterialUtils.setVector(ShaderPropertyIds.inst.TexcoordScaleOffset, texScaleOffset, new Material[] { _prevLayersCacheMaterial, _nextLayersCacheMaterial, _currLayerMaterial });
			_isInited = true;
		}
	}

	/// <summary>
	/// Allocates both caches at the paint-map size and binds them to the current-layer material as
	/// its previous and next layer textures. Must run before cacheLayers and validateLayer.
	/// </summary>
	public void beginEdit(Texture staticPaintMap)
	{
		this._prevLayersCacheMap = new RenderTexture(QualityManager.paintMapSize, QualityManager.paintMapSize, 0, RenderTextureFormat.ARGB32);
		this._prevLayersCacheMap.filterMode = FilterMode.Point;

		this._nextLayersCacheMap = new RenderTexture(QualityManager.paintMapSize, QualityManager.paintMapSize, 0, RenderTextureFormat.ARGB32);
		this._nextLayersCacheMap.filterMode = FilterMode.Point;

		MaterialUtils.setTexture(ShaderPropertyIds.inst.PrevLayerTexture, _prevLayersCacheMap, new Material[] { _currLayerMaterial });
		MaterialUtils.setTexture(ShaderPropertyIds.inst.NextLayerTexture, _nextLayersCacheMap, new Material[] { _currLayerMaterial });

		this._staticPaintMap = staticPaintMap;
	}

	/// <summary>
	/// The caches are unbound from the shared material before they are destroyed, so the material
	/// keeps no reference to a destroyed texture.
	/// </summary>
	public void endEdit()
	{
		_staticPaintMap = null;

		MaterialUtils.setTexture(ShaderPropertyIds.inst.PrevLayerTexture, null, new Material[] { _currLayerMaterial });
		MaterialUtils.setTexture(ShaderPropertyIds.inst.NextLayerTexture, null, new Material[] { _currLayerMaterial });

		UnityEngine.Object.DestroyImmediate(_prevLayersCacheMap);
		UnityEngine.Object.DestroyImmediate(_nextLayersCacheMap);

		DecalLibrary.instance.UnloadAll();
	}

	/// <summary>
	/// Returns a new texture cleared to opaque black, with every view's layers drawn in order using
	/// the next-layers material. The caller owns the returned texture. Decal content is unloaded
	/// before returning.
	/// </summary>
	public RenderTexture precomputeForAllViews(CarDecalLayers layers)
	{
		var result = new RenderTexture(QualityManager.paintMapSize, QualityManager.paintMapSize, 0, RenderTextureFormat.ARGB32);
		result.filterMode = FilterMode.Point;
		result.wrapMode = TextureWrapMode.Clamp;
		FullScreenRenderer.setRT(result);
		GL.Clear(false, true, new Color(0.0f, 0.0f, 0.0f, 1.0f));
		for (int view = 0; view < (int)DecalView.Count; ++view)
		{
			var decalInfoList = layers.GetLayersForView(view);
			renderDecalMeshes(decalInfoList, (DecalView)(view), 0, decalInfoList.Count, _nextLayersCacheMaterial);
		}
		FullScreenRenderer.setRT(null);
		DecalLibrary.instance.UnloadAll();

		return result;
	}

	public void validateLayer(RenderTexture paintMap, CarDecalLayers layers, DecalView decalView, int layerIndexToUpdate, Texture ambientOcclusion)
	{
		// A negative index redraws nothing and leaves the paint map untouched.
		if(layerIndexToUpdate >= 0)
		{
			FullScreenRenderer.setRT(paintMap);
			// The paint map is drawn over without being cleared, and MarkRestoreExpected tells
			// Unity this is intended.
			paintMap.MarkRestoreExpected();

			_currLayerMaterial.SetTexture("_AoMap", ambientOcclusion);

			var decalInfoList = layers.GetLayersForView((int)(decalView));
			// Render it once
			int endLayerIndex = layerIndexToUpdate + 1; 
			renderDecalMeshes(decalInfoList, decalView, layerIndexToUpdate, endLayerIndex, _currLayerMaterial);

			FullScreenRenderer.setRT(null);
		}
	}

	public void cacheLayers(CarDecalLayers layers, DecalView decalView, int layerIndexToSkip)
	{
		Graphics.Blit(_staticPaintMap, _prevLayersCacheMap); // Copy static paint map to RT (it is our initial paint map for all views)

		FullScreenRenderer.setRT(_prevLayersCacheMap);
		_prevLayersCacheMap.MarkRestoreExpected();
		for (int view = 0; view < (int)DecalView.Count; ++view)
		{
			var decalInfoList = layers.GetLayersForView(view);

			// For the edited view only the layers below layerIndexToSkip go in; other views
			// contribute all their layers. Example with 5 layers and skip 2: layers 0 and 1 go
			// here, 3 and 4 go to the next cache, and validateLayer draws layer 2.
			int layersCount = ((int)(decalView) != view) ? decalInfoList.Count : layerIndexToSkip;
			renderDecalMeshes(decalInfoList, (DecalView)(view), 0, layersCount, _prevLayersCacheMaterial);
		}
		FullScreenRenderer.setRT(null);

		FullScreenRenderer.setRT(_nextLayersCacheMap);
		// Cleared to opaque black rather than seeded from the static map, so this cache holds only
		// the layers above the edited one.
		GL.Clear(false, true, new Color(0.0f, 0.0f, 0.0f, 1.0f));

		var decalInfoList2 = layers.GetLayersForView((int)(decalView));
		int startLayerIndex = layerIndexToSkip + 1;
		int endLayerIndex = decalInfoList2.Count;
		// Skipped when the edited layer is the topmost, which leaves the cache just cleared.
		if (startLayerIndex < endLayerIndex)
		{
			renderDecalMeshes(decalInfoList2, decalView, startLayerIndex, endLayerIndex, _nextLayersCacheMaterial);
		}

		FullScreenRenderer.setRT(null);
	}

	/// <summary>
	/// Builds the view's plane from the body's current transform. RIGHT uses forward and up, and
	/// LEFT mirrors forward. Side views are shifted back by half the width only, so plane point
	/// (0.5, 0) on RIGHT is the body position. Other views use -forward and right and are centred
	/// on the body on both axes.
	/// </summary>
	public ProjectionPlane getProjectionPlane(DecalView decalView)
	{
		ProjectionPlane plane = null;
		var origin = _bodyTransform.position;
		if (decalView == DecalView.RIGHT)
		{
			var axisX = _bodyTransform.forward;
			var axisY = _bodyTransform.up;
			plane = new ProjectionPlane(origin - axisX * 0.5f * projectionPlaneWidth, axisX * projectionPlaneWidth, axisY * projectionPlaneHeight);
		}
		else if (decalView == DecalView.LEFT)
		{
			var axisX = -_bodyTransform.forward;
			var axisY = _bodyTransform.up;
			plane = new ProjectionPlane(origin - axisX * 0.5f * projectionPlaneWidth, axisX * projectionPlaneWidth, axisY * projectionPlaneHeight);
		}
		else
		{
			var axisX = -_bodyTransform.forward;
			var axisY = _bodyTransform.right;
			plane = new ProjectionPlane(origin - axisX * 0.5f * projectionPlaneWidth - axisY * 0.5f * projectionPlaneHeight, axisX * projectionPlaneWidth, axisY * projectionPlaneHeight);
		}
		return plane;
	}

	private Matrix4x4 getDecalProjector(Decal decal, CarDecalDesc decalInfo, ProjectionPlane projectionPlane)
	{
		var center = new Vector2(decalInfo.x, decalInfo.y);
		// A flipped decal gets a negative width, which mirrors its u axis. The height is the width
		// divided by the decal's aspect.
		var size = new Vector2((decalInfo.flipped ? -1f : 1f) * decalInfo.scale, decalInfo.scale / decal.aspect);
		return projectionPlane.worldToDecal(center, size, decalInfo.angle);
	}

	/// <summary>
	/// Sends two small diagonal offsets through the projector's linear part and stores their x and
	/// y components in AAOffset. The offsets lie in the two body-local axes the view projects
	/// across. MultiplyVector ignores translation.
	/// </summary>
	private static void SetAaOffset(Material material, DecalView decalView, ref Matrix4x4 projector)
	{
		Vector3 offset0, offset1;
		if (decalView == DecalView.LEFT || decalView == DecalView.RIGHT)
		{
			offset0 = new Vector3(0f, aaOffset, aaOffset);
			offset1 = new Vector3(0f, aaOffset, -aaOffset);
		}
		else
		{
			offset0 = new Vector3(aaOffset, 0f, aaOffset);
			offset1 = new Vector3(aaOffset, 0f, -aaOffset);
		}
		offset0 = projector.MultiplyVector(offset0);
		offset1 = projector.MultiplyVector(offset1);
		material.SetVector(ShaderPropertyIds.inst.AAOffset, new Vector4(offset0.x, offset0.y, offset1.x, offset1.y));
	}

	private void renderDecalMeshes(List<CarDecalDesc> viewInfo, DecalView decalView, int layerIndexBegin, int layerIndexEnd, Material material)
	{
		int renderTextureIndex = (int)(decalView);
		var projectionPlane = getProjectionPlane(decalView);

		for (int i = layerIndexBegin; i < layerIndexEnd; i++)
		{
			var decalInfo = viewInfo[i];
			var decal = DecalLibrary.instance.FindDecal(decalInfo.packId, decalInfo.decalId);
			decal.LoadContent();

			// The plane matrix is applied after localToWorld, so the projector maps body-local
			// points into decal space.
			var projector = getDecalProjector(decal, decalInfo, projectionPlane) * _bodyTransform.localToWorldMatrix;
			SetAaOffset(material, decalView, ref projector);
			decal.SetMaterial(material, decalInfo, projector);

			// The view index selects which submesh of the fill mesh is drawn.
			Graphics.DrawMeshNow(_decalFillMesh, _bodyTransform.localToWorldMatrix, renderTextureIndex);
		}
	}
}
