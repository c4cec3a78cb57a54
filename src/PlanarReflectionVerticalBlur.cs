/*
 * After the attached camera renders, this vertically blurs the camera's target texture into a
 * render texture it owns. It then publishes the result as a global shader texture for reflection
 * shaders. The texture and material are built on enable at the reflection size from QualityManager
 * and destroyed on disable.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class PlanarReflectionVerticalBlur : MonoBehaviour
{
	RenderTexture m_ReflectionTexture = null;
    Material vblurMaterial;
	Camera _camera;

	void OnEnable()
	{
		if ( ! m_ReflectionTexture )
		{
			// 16-bit depth buffer and RGB565 colour, with no alpha channel.
			m_ReflectionTexture = new RenderTexture(QualityManager.reflectionWidth, QualityManager.reflectionHeight, 16,
												RenderTextureFormat.RGB565);
			m_ReflectionTexture.name = "BlurredReflectionTexture";
			m_ReflectionTexture.isPowerOfTwo = false;
			m_ReflectionTexture.filterMode = FilterMode.Bilinear;
			m_ReflectionTexture.wrapMode = TextureWrapMode.Clamp;
			// DontSave keeps the texture out of saved scenes, since the component also runs in
			// edit mode.
			m_ReflectionTexture.hideFlags = HideFlags.DontSave;
		}

        if (!vblurMaterial)
        {
            vblurMaterial = new Material(Shader.Find("Postprocess/BlurVert"));
            vblurMaterial.SetVector("vtxTransform", new Vector4(2f, 2f, -1f, -1f));
            // The texel size is the reciprocal of the reflection size, e.g. width 512 gives 1/512.
            // It is fixed when the material is built and refreshed only when OnEnable rebuilds it.
            vblurMaterial.SetVector("_TexelSize", new Vector4(1.0f / (float)QualityManager.reflectionWidth, 1.0f / (float)QualityManager.reflectionHeight, 0, 0));
            vblurMaterial.SetVector("uvTransform", new Vector4(1f, 1f, 0, 0));
        }
		_camera = GetComponent<Camera>();
	}

	void OnDisable()
	{
		if (m_ReflectionTexture)
		{
			// After destruction Unity's object check reports these as missing, so the next
			// OnEnable rebuilds both at the current quality size.
			DestroyImmediate(m_ReflectionTexture);
		}

        DestroyImmediate(vblurMaterial);
    }

    public void OnPostRender()
	{
        // Runs after the camera renders each frame, so the blur reads that frame's target texture.
        PostProcessor.instance.Blit(_camera.targetTexture, m_ReflectionTexture, vblurMaterial, 0);

		// Shaders read the blurred result through this global name rather than a per-material
		// binding.
		Shader.SetGlobalTexture("global_PlanarReflectionTex", m_ReflectionTexture);
	}

}
