/*
 * Keeps a texture as encoded image bytes and decodes it on first read of texture, either straight
 * from a downsampled image or, at full size, by blitting that image through a wavelet shader into
 * a RenderTexture. Decoded textures are held by weak reference, and each instance that decodes
 * registers in a static list that Unload, UnloadUnusedAssets and the per-frame restore walk. The
 * first decode also creates CompressedTextureListener, whose Update re-renders lost
 * RenderTextures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompressedTexture : ScriptableObject
{
    // Stored on disk and in memory
    [SerializeField] byte[] _downsampledImage;
    [SerializeField] byte[] _waveletChain;
    [SerializeField] string _name;
    [SerializeField] string _sourceTextureGUID;
    [SerializeField] int _quantization;
    [SerializeField] TextureWrapMode _wrapMode;
    [SerializeField] FilterMode _filterMode;
    [SerializeField] int _width;
    [SerializeField] int _height;

    /// <summary>
    /// Weak so this asset does not by itself keep the decoded texture's managed wrapper alive; a
    /// null target reads as no texture.
    /// </summary>
    System.WeakReference _textureRef;

    // Textures for decompression
    static Texture2D _factorsTex;

    static Material _decompressMaterial;

    static List<CompressedTexture> _compressedTexturesList = new List<CompressedTexture>();

    Texture _texture
    {
        get
        {
            return _textureRef == null ? null : _textureRef.Target as Texture;
        }

        set
        {
            _textureRef = new WeakReference(value);
        }
    }

	public static bool IsSD { get; set; }

    public static void RestoreAfterGfxDeviceLost()
    {
        foreach (var compressedTexture in _compressedTexturesList)
        {
            compressedTexture.Restore();
        }
    }

    public static bool Unload(Texture texture)
    {
        if (texture == null)
            return false;
        for (int i = 0; i < _compressedTexturesList.Count; ++i)
        {
            if (_compressedTexturesList[i]._texture == texture)
            {
                _compressedTexturesList[i].CleanUp();
                return true;
            }
        }
        return false;
    }

    public static void UnloadUnusedAssets()
    {
        // An entry counts as unused when its texture was collected or destroyed; entries are
        // gathered first because CleanUp removes from the list being walked.
        List<CompressedTexture> toDelete = new List<CompressedTexture>();
        for (int i = 0; i < _compressedTexturesList.Count; ++i)
        {
            if (_compressedTexturesList[i]._texture == null)
            {
                toDelete.Add(_compressedTexturesList[i]);
            }
        }
        foreach (var compressedTexture in toDelete)
        {
            compressedTexture.CleanUp();
        }
    }

    public Texture texture
    {
        get
        {
            if (_texture != null)
            {
                return _texture;
            }
			CompressedTextureListener.Touch();
            // Registration on each decode is guarded against duplicates, so Unload can later find
            // this asset by its texture.
            if (!_compressedTexturesList.Contains(this))
            {
                _compressedTexturesList.Add(this);
            }
            Texture texture = null;
            if (IsSD)
            {
                // SD decodes only the downsampled image and drops the wavelet chain, so this asset
                // cannot later decode HD; the downsampled image stays for a rebuild.
                ReleaseImageData(ref _waveletChain);
                texture = CreateDecompressedTextureSD();
            }
            else
            {
                texture = CreateDecompressedTextureHD();
            }
            texture.wrapMode = _wrapMode;
            texture.filterMode = _filterMode;
            _texture = texture;
            return _texture;
        }
    }

    public void CleanUp()
    {
        if (_compressedTexturesList.Contains(this))
        {
            _compressedTexturesList.Remove(this);
        }

        if (_texture != null)
        {
            DestroyImmediate(_texture);
        }

        // After the texture is destroyed, the asset itself is unloaded from memory.
        Resources.UnloadAsset(this);
    }

    public Texture2D CreateDecompressedTextureSD()
    {
		// The 4×4 size is a placeholder: LoadImage resizes to the encoded image, and its second
		// argument drops the CPU-side copy.
		Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        tex.name = _name;
        tex.LoadImage(_downsampledImage, true);
        return tex;
    }

    public RenderTexture CreateDecompressedTextureHD()
    {
        RenderTexture renderTexture = new RenderTexture(_width, _height, 0, RenderTextureFormat.ARGB32);
        renderTexture.name = _name;
        renderTexture.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
        DecompressTextureHD(renderTexture);
        return renderTexture;
    }

    public void DecompressTextureHD(RenderTexture renderTexture)
    {
        renderTexture.DiscardContents();

		Texture2D tex00 = new Texture2D(4, 4, TextureFormat.ARGB32, false);
		tex00.LoadImage(_downsampledImage, true);
        tex00.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
        // Clamp and point sampling make the shader read exact texels of both inputs.
        tex00.wrapMode = TextureWrapMode.Clamp;
        tex00.filterMode = FilterMode.Point;
        
		Texture2D tex01 = new Texture2D(4, 4, TextureFormat.ARGB32, false);
		tex01.LoadImage(_waveletChain, true);
        tex01.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
        tex01.wrapMode = TextureWrapMode.Clamp;
        tex01.filterMode = FilterMode.Point;

        decompressMaterial.SetTexture("_WaveletTex", tex01);
        // The factors texture repeats, so scaling by half the size lays one 2×2 tile over each 2×2
        // pixel block; integer division makes a width of 5 scale by 2.
        decompressMaterial.SetVector("_FactorsTexScale", new Vector4(_width / 2, _height / 2, 0, 0));
        // The active render target is saved and restored so the blit leaves the caller's target
        // untouched; both temporary textures are destroyed afterwards.
        RenderTexture previousActive = RenderTexture.active;
        RenderTexture.active = renderTexture;
        Graphics.Blit(tex00, renderTexture, decompressMaterial);
        RenderTexture.active = previousActive;

        DestroyImmediate(tex01);
        DestroyImmediate(tex00);
    }

    void Restore()
    {
        RenderTexture renderTexture = _texture as RenderTexture;
        // Only a RenderTexture reporting IsCreated false, meaning its contents were lost, is
        // rendered again; SD Texture2D results are left alone.
        if (renderTexture != null && !renderTexture.IsCreated())
        {
            DecompressTextureHD(renderTexture);
        }
    }

    void ReleaseImageData(ref byte[] data)
    {
        data = null;
    }

    static Material decompressMaterial
    {
        get
        {
            if (_decompressMaterial == null)
            {
                var shader = Shader.Find("Hidden/DecompressWavelet");
                _decompressMaterial = new Material(shader);
				// Built once alongside the material: a fixed 2×2 point-filtered, repeating pattern
				// handed to the shader as _FactorsTex.
				_factorsTex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                _factorsTex.filterMode = FilterMode.Point;
                _factorsTex.wrapMode = TextureWrapMode.Repeat;
                _factorsTex.SetPixel(0, 0, new Color(1, 1, 1, 1));
                _factorsTex.SetPixel(1, 0, new Color(1, 1, 0, 0));
                _factorsTex.SetPixel(0, 1, new Color(1, 0, 1, 0));
                _factorsTex.SetPixel(1, 1, new Color(1, 0, 0, 1));
                _factorsTex.Apply(false, true);

                _decompressMaterial.SetTexture("_FactorsTex", _factorsTex);
            }
            return _decompressMaterial;
        }
    }
}
