/*
 * Keeps a render texture holding every cached glyph for one filter setting, each padded by the
 * filter radius and post-processed on the GPU. Add gathers new non-whitespace characters into the
 * glyph cache, and only when something is new runs layout, resize and PackAtlas. PackAtlas draws
 * the glyphs from the font texture into a ping-pong texture pair, applies outline then blur
 * passes, and copies the result into the atlas. Init must run before Add or GetGlyphData because
 * it sets the params, font texture and cache. In play mode a hidden listener object with a
 * LostDeviceWatcher is linked back to this atlas.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FontFilterAtlas : ScriptableObject 
{
    /// <summary>
    /// Pass indices select shader passes by position in the filter material for SetPass and Blit.
    /// </summary>
    private class Pass
    {
        public const int Copy = 0;
        public const int Outline = 1;
        public const int Blur = 2;
        public const int CopyAtlas = 3;
        public const int CopyInvert = 4;
    }
    
    private class BlurQuality
    {
        public const int Low = 4;
        public const int Medium = 8;
        public const int High = 16;
    }

    private const int MaxAtlasSize = 2048;
    private const int InitFontAtlasSize = 128;
    /// <summary>
    /// Chosen once per process: RGB565 when the device supports it, otherwise ARGB32.
    /// </summary>
    private static RenderTextureFormat _atlasFormat;
    
    private static Material _filterMaterial;

    private FilterParams _filterParams;

    private RenderTexture _atlas;

    private AtlasNode _root;

    /// <summary>
    /// GPU size is the font-space size divided by DownsampleFactor and clamped by UpdateAtlasSize.
    /// </summary>
    private int _gpuAtlasWidth;
    private int _gpuAtlasHeight;

    private int _fontAtlasWidth;
    private int _fontAtlasHeight;

    private Dictionary<Char, GlyphData> _glyphDataCache;

    private Texture _fontTexture;

    private GameObject _atlasListener;

    /// <summary>
    /// Growth state for ExtendAtlasSize: which side grows next and by how many pixels.
    /// </summary>
    private bool _extendWidth;
    private int _extent = 32;

    static FontFilterAtlas()
    {
        if(SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565))
        {
            _atlasFormat = RenderTextureFormat.RGB565;
        }
        else
        {
            _atlasFormat = RenderTextureFormat.ARGB32;
        }
    }

    private static Material FilterMaterial
    {
        get
        {
            if(_filterMaterial == null)
            {
                _filterMaterial = new Material(Shader.Find("Hidden/FontFilters"));
                _filterMaterial.hideFlags = HideFlags.DontSave;
            }

            return _filterMaterial;
        }
    }

    public RenderTexture Atlas
    {
        get
        {
            return _atlas;
        }
    }

    /// <summary>
    /// The GPU size is zeroed so the next ResizeAtlas always creates a texture; font-space size
    /// restarts at 128x128.
    /// </summary>
    private void ResetAtlasSize()
    {
        _gpuAtlasWidth = 0;
        _gpuAtlasHeight = 0;
        _fontAtlasWidth = InitFontAtlasSize;
        _fontAtlasHeight = InitFontAtlasSize;
    }

    /// <summary>
    /// Returns true if any character was added. Filtered size is the glyph's pixel size in the font
    /// texture plus the radius on both sides. Example: uv width 0.05 on a 512-wide texture gives 25
    /// px, and radius 3 makes it 31. A character without char info is still cached with default
    /// sizes, so it is not looked up again.
    /// </summary>
    private bool UpdateGlyphCache(string text)
    {
        bool isNewGlyph = false;
        foreach(Char c in text)
        {
            if(!Char.IsWhiteSpace(c) && !_glyphDataCache.ContainsKey(c))
            {
                CharacterInfo charInfo;
                GlyphData gd = new GlyphData(c);
                if(_filterParams.Font.GetCharacterInfo(c, out charInfo, _filterParams.FontSize, _filterParams.FontStyle))
                {
                    gd.FilteredWidth = (int)(charInfo.uv.width * _fontTexture.width) + _filterParams.FilterRadius * 2;
                    gd.FilteredHeight = (int)(Mathf.Abs(charInfo.uv.height) * _fontTexture.height) + _filterParams.FilterRadius * 2;
                    gd.Flipped = charInfo.flipped;
                }
                else
                {
                    Debug.LogError("Can't find char info for " + c);
                }
                _glyphDataCache.Add(c, gd);
                isNewGlyph = true;
            }
        }

        return isNewGlyph;
    }

    private void UpdateAtlas()
    {
        LayoutGlyphCache();
        ResizeAtlas();
        PackAtlas();
	}

    /// <summary>
    /// Fits the size and creates the root node only on the first layout after Init or Release;
    /// later calls keep the existing root.
    /// </summary>
    private void LayoutGlyphCache()
    {
        if(_root == null)
        {
            FitAtlasSize();
        
           _root = new AtlasNode(new Rect(0, 0, _fontAtlasWidth, _fontAtlasHeight));
        }

		Debug.LogError("This code should be unreachable!!!");
    }

    private void CopyGlyphs(RenderTexturePair rtPair)
    {
        // Values are converted to font-texture UV units so glyph padding and atlas extent can be
        // compared with charInfo.uv directly.
        float radiusU = (float)_filterParams.FilterRadius / (float)_fontTexture.width;
        float radiusV = (float)_filterParams.FilterRadius / (float)_fontTexture.height;
        float atlasWidthU = (float)_fontAtlasWidth / (float)_fontTexture.width;
        float atlasHeightV = (float)_fontAtlasHeight / (float)_fontTexture.height;

        List<Vector4> vL = new List<Vector4>();
        List<Vector4> vR = new List<Vector4>();

        foreach(KeyValuePair<Char, GlyphData> entry in _glyphDataCache)
        {
            GlyphData glyphData = entry.Value;
            CharacterInfo charInfo;
            if(_filterParams.Font.GetCharacterInfo(glyphData.Char, out charInfo, _filterParams.FontSize, _filterParams.FontStyle))
            {
                Rect r = glyphData.AtlasNode.Rect;
                float x = r.x / _fontTexture.width;
                float y = glyphData.AtlasNode.Rect.y / _fontTexture.height;
                vR.Add(new Vector4(charInfo.uv.xMin - radiusU - x, charInfo.uv.yMax - radiusV - y, atlasWidthU, atlasHeightV));
                vL.Add(new Vector4(charInfo.uv.xMin, charInfo.uv.yMax, charInfo.uv.width, Mathf.Abs(charInfo.uv.height)));
            }
            else
            {
                Debug.LogError("Can't find char info for " + glyphData.Char);
                continue;
            }

            glyphData.ExistsInAtlas = true;
        }

        Vector4 center = new Vector4(2.0f, 2.0f, -1.0f, -1.0f);
        Vector3[] vers = new Vector3[vL.Count * 4];
        Vector2[] vuvs = new Vector2[vL.Count * 4];
        int[] tris = new int[vL.Count*6];

        for(int i = 0; i < vL.Count; i++)
        {
            Vector4 L = vL[i];
            Vector4 R = vR[i];
            // Maps font UV u to clip x as (u - R.x) / R.z * 2 - 1. Example: atlas 256 wide, font
            // texture 512, radius 4, node x 64, uMin 0.1 gives -0.46875, which is atlas pixel 68
            // (node x plus radius).
            Vector4 map = new Vector4(center.x / R.z, center.y / R.w, -R.x / R.z * center.x + center.z, -R.y / R.w * center.y + center.w);

            vuvs[i * 4] = new Vector2(L.x, L.y);
            vuvs[i * 4 + 1] = new Vector2(L.x + L.z, L.y);
            vuvs[i * 4 + 2] = new Vector2(L.x + L.z, L.y + L.w);
            vuvs[i * 4 + 3] = new Vector2(L.x, L.y + L.w);
            for(int j = 0; j < 4; j++)
            {
                vers[i * 4 + j].x = vuvs[i * 4 + j].x * map.x + map.z;
                vers[i * 4 + j].y = vuvs[i * 4 + j].y * map.y + map.w;
            }
            // Two triangles per quad: corners 0-1-2 and 0-2-3.
            tris[i * 6] =     i * 4;
            tris[i * 6 + 1] = i * 4 + 1;
            tris[i * 6 + 2] = i * 4 + 2;
            tris[i * 6 + 3] = i * 4;
            tris[i * 6 + 4] = i * 4 + 2;
            tris[i * 6 + 5] = i * 4 + 3;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vers;
        mesh.uv = vuvs;
        mesh.triangles = tris;
        
        RenderTexture.active = rtPair.First;
        // Inner mode clears to cyan and uses the inverting copy pass; otherwise the target is
        // cleared to transparent.
        GL.Clear(false,true, _filterParams.Inner ? Color.cyan : Color.clear);
        FilterMaterial.mainTexture = _fontTexture;
        FilterMaterial.SetPass(_filterParams.Inner ? Pass.CopyInvert : Pass.Copy);
        Graphics.DrawMeshNow(mesh, Matrix4x4.identity);

        // The mesh is a temporary per pack and is destroyed right after drawing.
        UnityEngine.Object.DestroyImmediate(mesh);
    }

    private void PackAtlas()
    {
        RenderTexturePair rtPair = new RenderTexturePair();
        rtPair.Create(_atlas.width, _atlas.height, _atlasFormat);
        // Every filter pass swaps the pair after blitting, so the latest result is always in
        // First. The finally block resets the active target and frees the pair even if a pass
        // throws.
        try
        {
            CopyGlyphs(rtPair);

            if(_filterParams.OutlineRadius > 0)
            {
                OutlineFilter(rtPair);
            }

            if(_filterParams.BlurRadius > 0)
            {
                BlurFilter(rtPair);
            }

            FilterMaterial.SetVector("_Offset", new Vector4(0, 0, 1f, 1f));
            RenderTexture.active = _atlas;
            GL.Clear(false, true, Color.clear);

            Graphics.Blit(rtPair.First, _atlas, FilterMaterial, Pass.CopyAtlas);
        }
        finally
        {
            RenderTexture.active = null;
            rtPair.Release();
        }
    }

    private void FitAtlasSize()
    {
        // The size estimate compares total padded glyph area with atlas area only. The atlas grows
        // until its area strictly exceeds that total.
        int fontSquare = 0;
        foreach(GlyphData glyphData in _glyphDataCache.Values)
        {
            fontSquare += glyphData.FilteredWidth * glyphData.FilteredHeight;
        }

        while(fontSquare >= _fontAtlasWidth * _fontAtlasHeight)
        {
            ExtendAtlasSize();
        }
        UpdateAtlasSize();
    }

    private void ExtendAtlasSize()
    {
        // From 128x128 with step 32, growth runs 128x192, 128x256, 192x256, 256x256, and then
        // 128x384 once the step doubles to 64. Height grows until it is twice the width, then
        // width grows until square, and each square doubles the step.
        if(_fontAtlasHeight == 2 * _fontAtlasWidth)
        {
            _extendWidth = true;
        }
        else if(_fontAtlasHeight == _fontAtlasWidth)
        {
            _extent *= 2;
            _extendWidth = false;
        }
        if(!_extendWidth)
        {
            _fontAtlasHeight += _extent;
        }
        else
        {
            _fontAtlasWidth += _extent;
        }
    }

    private bool UpdateAtlasSize()
    {
        bool sizeLimitExceeding = false;
        // At most one side is clamped to 2048, and the other side is then halved. Example: font
        // size 4096x2048 with factor 1 becomes 2048x1024.
        _gpuAtlasWidth = _fontAtlasWidth / _filterParams.DownsampleFactor;
        _gpuAtlasHeight = _fontAtlasHeight / _filterParams.DownsampleFactor;
        if(_gpuAtlasHeight > MaxAtlasSize)
        {
            sizeLimitExceeding = true;
            _gpuAtlasHeight = MaxAtlasSize;
            _gpuAtlasWidth /= 2;
            Debug.LogWarning("Font filter atlas height more than " + MaxAtlasSize);
        }
        else if(_gpuAtlasWidth > MaxAtlasSize)
        {
            sizeLimitExceeding = true;
            _gpuAtlasWidth = MaxAtlasSize;
            _gpuAtlasHeight /= 2;
            Debug.LogWarning("Font filter atlas width more than " + MaxAtlasSize);
        }

        return sizeLimitExceeding;
    }

    private void ResizeAtlas()
    {
        // Recreating the texture is skipped while the size is unchanged. When it is recreated,
        // FontFilter notices the new reference and rebinds it.
        if(_atlas != null && _atlas.width == _gpuAtlasWidth && _atlas.height == _gpuAtlasHeight)
        {
            return;
        }

        UnityEngine.Object.DestroyImmediate(_atlas);
        _atlas = new RenderTexture(_gpuAtlasWidth, _gpuAtlasHeight, 0, _atlasFormat);
        _atlas.name = "FontFilterAtlas." + _filterParams.Font.name + "." + _filterParams.FontStyle + "." + _filterParams.FontSize;
    }
    
    private void OutlineFilter(RenderTexturePair rtPair)
    {
        // The w component carries the downsample scale. Round outlines change the x and y weights
        // to 0.1 and 0.3.
        Vector4 outlineParams = new Vector4(1f, 1f, 1f, _filterParams.InvertDownsampleFactor);
        if(_filterParams.RoundOutline)
        {
            outlineParams.x = 0.1f;
            outlineParams.y = 0.3f;
        }
        
        FilterMaterial.SetVector("_OutlineParams", outlineParams);

        // One blit per unit of outline radius, each growing the shape from the previous result.
        for(int i = 0; i < _filterParams.OutlineRadius; i++)
        {
            RenderTexture.active = rtPair.Second;
            GL.Clear(false, true, Color.clear);
            Graphics.Blit(rtPair.First, rtPair.Second, FilterMaterial, Pass.Outline);
            rtPair.Swap();
        }
    }

    private void BlurFilter(RenderTexturePair rtPair)
    {
        FilterMaterial.SetVector("_Strength", new Vector4(1f, 1f, 1f, 1f));
        // Eight passes with linearly growing offsets. Example: BlurRadius 4 and scale 1 give
        // offsets 0.5, 1.0, ... up to 4.0. Strength stays 1 until the last pass, which applies
        // BlurStrength.
        int blurQuality = BlurQuality.Medium;
        float normalizedBlurRadius = (float)_filterParams.BlurRadius / (float)blurQuality;
        float offset = normalizedBlurRadius * _filterParams.InvertDownsampleFactor;
        
        for(int i = 0; i < blurQuality; i++)
        {
            FilterMaterial.SetVector("_BlurOffsets", new Vector4(offset, offset, 0, 0));
            if(i == blurQuality - 1)
            {
                FilterMaterial.SetVector("_Strength", new Vector4(_filterParams.BlurStrength, _filterParams.BlurStrength, _filterParams.BlurStrength, _filterParams.BlurStrength));
            }
            RenderTexture.active = rtPair.Second;
            GL.Clear(false, true, Color.clear);
            Graphics.Blit(rtPair.First, rtPair.Second, FilterMaterial, Pass.Blur);
            rtPair.Swap();
            offset += normalizedBlurRadius * _filterParams.InvertDownsampleFactor;
        }
    }

    private void OnDisable()
    {
        Release();
    }

    private void AttachAtlasListener()
    {
        // Only in play mode and only once per atlas. Listeners share one hidden holder, found by
        // name and kept across scene loads.
        if(_atlasListener == null && Application.isPlaying)
        {
            GameObject listenersHolder = GameObject.Find("__AtlasListeners");
            if(listenersHolder == null)
            {
                listenersHolder = new GameObject("__AtlasListeners");
                listenersHolder.hideFlags = HideFlags.HideInHierarchy;
                GameObject.DontDestroyOnLoad(listenersHolder);
            }
            _atlasListener = new GameObject("Listener");
            _atlasListener.transform.parent = listenersHolder.transform;
            LostDeviceWatcher ldw = _atlasListener.AddComponent<LostDeviceWatcher>();
            ldw.FontFilterAtlas = this;
            GameObject.DontDestroyOnLoad(_atlasListener);
        }
    }

    public void Init(FilterParams filterParams)
    {
        _filterParams = filterParams;
        _fontTexture = _filterParams.Font.material.mainTexture;
        _glyphDataCache = new Dictionary<Char, GlyphData>();
        ResetAtlasSize();
        // The atlas is hidden and never saved, so its lifetime is managed by Release and
        // OnDisable.
        this.hideFlags = HideFlags.HideAndDontSave;
        AttachAtlasListener();
    }

    public void Add(string text)
    {
        if(UpdateGlyphCache(text))
        {
            UpdateAtlas();
        }
    }

    /// <summary>
    /// An unknown character logs a warning and gets a fresh, uncached GlyphData for '#'.
    /// </summary>
    public GlyphData GetGlyphData(Char c)
    {
        GlyphData result = null;
        if(!_glyphDataCache.TryGetValue(c, out result))
        {
            Debug.LogWarning(String.Format("Can't find glyph data for character {0}. Update glyph set.", c));
            return new GlyphData('#');
        }
        return result;
    }

    /// <summary>
    /// The filter material is static and shared by all atlases; destroying it here leaves the
    /// getter to recreate it on next use. Clearing _root makes the next layout refit the size.
    /// </summary>
    public void Release()
    {
        _root = null;
        UnityEngine.Object.DestroyImmediate(_atlas);
        UnityEngine.Object.DestroyImmediate(_filterMaterial);
        if(Application.isPlaying && _atlasListener != null)
        {
            UnityEngine.Object.DestroyImmediate(_atlasListener);
        }
    }

    /// <summary>
    /// Redraws glyphs into the existing atlas with no layout or resize step.
    /// </summary>
    public void RepackAtlas()
    {
        Debug.LogError("This code should be unreachable");
        PackAtlas();
    }
 }
