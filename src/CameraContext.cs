/*
 * Holds per-camera post-processing state as public fields with no behaviour of its own: layer and
 * mask constants, effect settings, render textures and a compose material, the culling mask,
 * cached camera identity, and previous-frame camera data for flares. Other code reads and writes
 * these fields directly.
 */
using UnityEngine;


public class CameraContext
{
	// layers

	public const int			PrimaryCameraLayer		= 21;
	public const int			SecondaryCameraLayer	= 22;
	public const int			BothCamerasLayer		= 23;
	public const int			InvisibleLayer			= 24;

	/// <summary>
	/// Each mask sets only the bit of its layer, for example 1 &lt;&lt; 21 = 2097152, so masks can
	/// be OR-ed together into a culling mask.
	/// </summary>
	public const int			PrimaryCameraMask		= 1 << PrimaryCameraLayer;
	public const int			SecondaryCameraMask		= 1 << SecondaryCameraLayer;
	public const int			BothCamerasMask			= 1 << BothCamerasLayer;
	public const int			InvisibleMask			= 1 << InvisibleLayer;

	// VARIABLES

	public Color				additiveLayerColor		= new Color(0f, 0f, 0f, 0f);

	public GpuVisibilityChecker	gpuVisibilityChecker;

	// camera settings

	public float				hdrGamma;				// input color range = [0..hdrMaxIntensity ^ 1/gamma]
	public float				hdrMaxIntensity;		// converted color range = [0..hdrMaxIntensity]
	public float				bloomThreshold;
	public float				bloomIntensity;
	public float				speedOffset;
	public Color				colorize;
	public float				vignetteBeginRadius;
	public float				vignetteExpandRadius;
	public Color				vignetteColor;
	public float				beginRadiusFactor;
	public float				expandRadiusFactor;
	public float				distanceFactor;
	public float				fadeBlackFactor;
	public DistortionWaveEffect	distortionWaveEffect;

	// runtime data

	public RenderTexture		sceneTexture;
	public RenderTexture		preComposedTexture;
	/// <summary>
	/// Two slots, both null until assigned; bloomTexture1_index starts at 0, pointing at the first.
	/// </summary>
	public RenderTexture[]		bloomTexture1			= new RenderTexture[2];
	public int					bloomTexture1_index		= 0;
	public RenderTexture		bloomTexture2;
	public Material				finalComposeMaterial;

	// camera culling

	public int					cullingMask;

	// camera params cache

	public Camera				camera;
	public int					cameraFrameId;

	public Camera				sceneCamera;
	public int					sceneCameraInstanceId;

	// flare

	public Vector3				cameraPrevPosition;
	public Vector3				cameraPrevVelocity;
	public Matrix4x4			cameraPrevViewProj;

	public Mesh					flareMesh;
}
