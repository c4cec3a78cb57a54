/*
 * Coordinates three GPU passes that run visibility checks on screen points and feed the results to
 * a color pass. Each frame UpdateCaches captures the scene camera, FastTransform projects world
 * points, and RequestVisibilityCheck queues a marker quad plus a visibility lookup per point;
 * RenderVisibilityMeshes draws the queued markers, then UpdateVisibilityTexture and
 * UpdateColorTexture run the other two passes. The visibility pass's texcoord table links ids to
 * the color pass.
 */
using UnityEngine;


public class GpuVisibilityChecker
{
	// VARIABLES

	private const int			VisibilityIdMaxCount		= 512;
	public const int			VisibilityMapWidth			= 32;
	public const int			VisibilityMapHeight			= 16;

	/// <summary>
	/// The color map holds one entry per visibility-map texel: 32 * 16 = 512 entries in 4 columns
	/// gives a height of 128.
	/// </summary>
	private const int			ColorMapMaxCount			= VisibilityMapWidth * VisibilityMapHeight;
	public const int			ColorMapWidth				= 4;
	public const int			ColorMapHeight				= ColorMapMaxCount / ColorMapWidth;

	private const int			PatternTextureSize			= 8;
	public const float			PatternTextureSizeHalf		= PatternTextureSize * 0.5f;
	/// <summary>
	/// With an 8-pixel pattern the half size is 4, so this offset is -3.
	/// </summary>
	private const float			PatternUvOffset				= -PatternTextureSizeHalf + 1f;

	private ColorPass			_colorPass;
	private VisibilityPass		_visibilityPass;
	private MarkerPass			_markerPass;

	private Camera _cachedCamera;
	private Matrix4x4 _cachedCameraMatrix;
	private float _cachedCameraPixelWidth;
	private float _cachedCameraPixelHeight;

	// PUBLIC ROUTINES

	public GpuVisibilityChecker()
	{
		_colorPass = new ColorPass();
		_colorPass.Init(ColorMapWidth, ColorMapHeight, 36, ColorMapHeight);

		_visibilityPass = new VisibilityPass();
		_visibilityPass.Init(VisibilityMapWidth, VisibilityMapHeight, VisibilityMapWidth, 36 * 4);

		_markerPass = new MarkerPass();
		_markerPass.Init(VisibilityIdMaxCount, PatternTextureSize, PatternTextureSize);
	}

	public Vector2 GetVisibilityIdTexcoord(int visID)
	{
		return _visibilityPass.texcoord[visID];
	}

	public Vector2 GetColorMapTexcoord(int index)
	{
		return _colorPass.GetTexcoord(index);
	}

	public void SetVisibilityIdForColorPass(int[] visIdTexcoord)
	{
		_colorPass.SetVisibilityId(visIdTexcoord, _visibilityPass.texcoord);
	}

	public void SetColorsForColorPass(Color32[] vertexColor)
	{
		_colorPass.SetColors(vertexColor);
	}

	public void Destroy()
	{
		_markerPass.Destroy();
		_visibilityPass.Destroy();
		_colorPass.Destroy();
	}

	public void UpdateCaches()
	{
		_cachedCamera = PostProcessor.instance.SceneCamera;
		_cachedCameraMatrix = _cachedCamera.projectionMatrix * _cachedCamera.worldToCameraMatrix;

		// Rows 0 and 1 become half of themselves plus row 3, so after dividing by w the result is
		// 0.5 * (ndc + 1): clip x from -1..1 maps to viewport 0..1.
		_cachedCameraMatrix.m00 = 0.5f * (_cachedCameraMatrix.m00 + _cachedCameraMatrix.m30);
		_cachedCameraMatrix.m01 = 0.5f * (_cachedCameraMatrix.m01 + _cachedCameraMatrix.m31);
		_cachedCameraMatrix.m02 = 0.5f * (_cachedCameraMatrix.m02 + _cachedCameraMatrix.m32);
		_cachedCameraMatrix.m03 = 0.5f * (_cachedCameraMatrix.m03 + _cachedCameraMatrix.m33);

		_cachedCameraMatrix.m10 = 0.5f * (_cachedCameraMatrix.m10 + _cachedCameraMatrix.m30);
		_cachedCameraMatrix.m11 = 0.5f * (_cachedCameraMatrix.m11 + _cachedCameraMatrix.m31);
		_cachedCameraMatrix.m12 = 0.5f * (_cachedCameraMatrix.m12 + _cachedCameraMatrix.m32);
		_cachedCameraMatrix.m13 = 0.5f * (_cachedCameraMatrix.m13 + _cachedCameraMatrix.m33);

		_cachedCameraPixelWidth = _cachedCamera.pixelWidth;
		_cachedCameraPixelHeight = _cachedCamera.pixelHeight;
	}

	public void FastTransform(out Vector3 screen, out Vector3 viewport, ref Vector3 v)
	{
		// Row 3 gives clip w; points with w at or below 0.001 get off-screen sentinel values
		// instead of a division.
		var clipW = _cachedCameraMatrix.m30 * v.x + _cachedCameraMatrix.m31 * v.y + _cachedCameraMatrix.m32 * v.z + _cachedCameraMatrix.m33;

		if (clipW > 0.001f)
		{
			var inverseClipW = 1f / clipW;

			viewport.x = inverseClipW * (_cachedCameraMatrix.m00 * v.x + _cachedCameraMatrix.m01 * v.y + _cachedCameraMatrix.m02 * v.z + _cachedCameraMatrix.m03);
			viewport.y = inverseClipW * (_cachedCameraMatrix.m10 * v.x + _cachedCameraMatrix.m11 * v.y + _cachedCameraMatrix.m12 * v.z + _cachedCameraMatrix.m13);
			viewport.z = clipW;

			screen.x = viewport.x * _cachedCameraPixelWidth;
			screen.y = viewport.y * _cachedCameraPixelHeight;
			// Row 2 is untouched, so this is NDC depth, capped at 1 and then reduced by 0.0001.
			screen.z = Mathf.Min(inverseClipW * (_cachedCameraMatrix.m20 * v.x + _cachedCameraMatrix.m21 * v.y + _cachedCameraMatrix.m22 * v.z + _cachedCameraMatrix.m23), 1f) - 0.0001f;
		}
		else
		{
			screen.x = -100f;
			screen.y = -100f;
			screen.z = 0f;

			viewport.x = -100f;
			viewport.y = -100f;
			viewport.z = -1000f;
		}
	}

	public void RequestVisibilityCheck(ref Vector3 screenPoint, int visID)
	{
		// Rounding snaps the marker to whole pixels; a point at (100.4, 50.6) becomes (100, 51)
		// and its lookup texcoord (97, 48) after the -3 offset.
		screenPoint.x = Mathf.Round(screenPoint.x);
		screenPoint.y = Mathf.Round(screenPoint.y);

		_markerPass.RequestVisibilityCheck(ref screenPoint);

		Vector2 texcoord;
		texcoord.x = screenPoint.x + PatternUvOffset;
		texcoord.y = screenPoint.y + PatternUvOffset;

		_visibilityPass.RequestVisibilityCheck(texcoord, visID);
	}

	public void RenderVisibilityMeshes(Texture sceneTexture, Camera sceneCamera)
	{
		_markerPass.RenderVisibilityMeshes(sceneTexture, sceneCamera);
	}

	public void UpdateVisibilityTexture(Texture sceneTexture, Texture previousVisTexture)
	{
		_visibilityPass.UpdateTexture(sceneTexture, previousVisTexture);
	}

	public void UpdateColorTexture(Texture visibilityTexture)
	{
		_colorPass.UpdateTexture(visibilityTexture);
	}
}
