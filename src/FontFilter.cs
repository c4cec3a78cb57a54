/*
 * Turns label glyph geometry into a two-layer mesh for filtered text effects such as outline, blur
 * and shadow. UpdateAtlas first asks the font to render the needed characters and adds them to a
 * per-filter atlas. UpdateGlyphsGeometry then binds the atlas texture to the material and rewrites
 * the label's vertex, UV and color buffers in place. Setting FilterParams pushes the font texture
 * into the material and, for inner effects, a shadow offset and mask. The material and atlas are
 * created lazily on first access and destroyed by Release.
 */
using System;
using UnityEngine;

public class FontFilter
{
    private static readonly Vector4 Vector4_zero = Vector4.zero;
    /// <summary>
    /// Mask with only x set, used in inner mode; outer mode uses the all-zero vector for both mask
    /// and shadow offset.
    /// </summary>
    private static readonly Vector4 Vector4_xone = new Vector4(1f, 0f, 0f, 0f);

    private static Material _filterMaterial;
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

    /// <summary>
    /// Per-filter material, created on first use with hide flags so it is never saved with a scene.
    /// </summary>
    private Material _material;
    private FontFilterAtlas _fontFilterAtlas;
    private FilterParams _filterParams;

    /// <summary>
    /// Last atlas texture bound to the material, compared by reference so SetTexture runs only when
    /// the atlas render texture has been replaced.
    /// </summary>
    private Texture _atlasCache;

    public FontFilter(FontFilterManager manager)
    {
        if(manager == null)
        {
            throw new ArgumentNullException();
        }
    }
    
    public Material Material
    {
        get
        {
            if(_material == null)
            {
                _material = new Material(Shader.Find("Hidden/Font"));
                _material.hideFlags = HideFlags.HideAndDontSave;
            }
            return _material;
        }
    }

    public FilterParams FilterParams 
    {
        get
        {
            return _filterParams;
        }
        // Setting the params reconfigures the material at once, so this setter must run before
        // geometry is built. For inner effects the shadow offset is scaled into (x, -y, y, -x).
        // Example: offset (2, 3) with InvertDownsampleFactor 0.5 gives (1, -1.5, 1.5, -1).
        set
        {
            _filterParams = value;
            
            ShaderPropertyIds dict = ShaderPropertyIds.inst;
            Material material = Material;
            material.SetTexture(dict.MainTex, _filterParams.Font.material.GetTexture(dict.MainTex));

            if(FilterParams.Inner)
            {
                material.SetVector(dict.ShadowOffset, _filterParams.InvertDownsampleFactor *
                    new Vector4(_filterParams.ShadowOffset.x, -_filterParams.ShadowOffset.y, _filterParams.ShadowOffset.y, -_filterParams.ShadowOffset.x));
                material.SetVector(dict.Mask, Vector4_xone);
            }
            else
            {
                material.SetVector(dict.ShadowOffset, Vector4_zero);
                material.SetVector(dict.Mask, Vector4_zero);
            }
        }
    }

    public FontFilterAtlas FontFilterAtlas 
    {
        // The atlas is initialised from FilterParams on first access, so FilterParams must already
        // be set by then; later changes to FilterParams do not reach an existing atlas.
        get
        {
            if(_fontFilterAtlas == null)
            {
                _fontFilterAtlas = ScriptableObject.CreateInstance<FontFilterAtlas>();
                _fontFilterAtlas.Init(this.FilterParams);
            }
            return _fontFilterAtlas;
        }
    }

    
    /// <summary>
    /// Expects the buffers to already hold four vertices per non-whitespace character, from index 0
    /// in text order. For each such character it appends a copy of that quad at the end of the
    /// buffers, giving two layers per glyph. The original quad gets the top z and upper color, and
    /// the copy gets the bottom z and lower color. The back quad (the original in outer mode, the
    /// copy in inner mode) is then grown by the filter radius, moved by the shadow offset, and
    /// given atlas UVs.
    /// </summary>
    private void UpdateGeometry(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, Color32 color, Color32 effectColor, UILabel.BlendingType blendType, bool blendGlyphs)
    {
        int vertexIndex = verts.size;
        int glyphLength = text.Length;

        float glyphOffsetNormal = 3.5f; //No blending
        float glyphOffsetBlending = 1.5f; //Blending
        // Z offsets: 3.5 for the front layer and 1.5 for the back layer. Additive blending lowers
        // the front to 2.5, and with blendGlyphs also lowers the back to 0.5. In outer mode the
        // original quad sits at z+3.5 and the copy at z+1.5; inner mode swaps them.
        float currentGlyphOffset = glyphOffsetNormal;
        float backShadowGlyphOffset = glyphOffsetBlending;
        if(blendType == UILabel.BlendingType.Additive)
        {
            currentGlyphOffset--;
            if(blendGlyphs)
            {
                backShadowGlyphOffset--;
            }
        }
        float topOffset = !FilterParams.Inner ? currentGlyphOffset : backShadowGlyphOffset;
        float bottomOffset = !FilterParams.Inner ? backShadowGlyphOffset : currentGlyphOffset;
        float filterRadius = FilterParams.FilterRadius;

        //mechanism of counting uv, horizontal and vertical lens of border. it's need for shadow offset
        float shadowXOffset = FilterParams.ShadowOffset.x;
        float shadowYOffset = FilterParams.ShadowOffset.y;
        // Example: radius 4 and shadow offset (2, -1) give left -2, right 6, bottom -5, top 3, so
        // the back quad is 8 units larger on each axis and shifted by the offset.
        float leftDispl = -filterRadius + shadowXOffset;
        float rightDispl = filterRadius + shadowXOffset;
        float bottomDispl = -filterRadius + shadowYOffset;
        float topDispl = filterRadius + shadowYOffset;

        //upper and lower colors
        Color32 upper = !FilterParams.Inner ? effectColor : color;
        Color32 lower = !FilterParams.Inner ? color : effectColor;

        //separate vector index for shadow 
        int backVertexIndex = !FilterParams.Inner ? 0 : vertexIndex;
        // vertStackSize walks the label's own quads, while forwardVertexIndex walks the appended
        // copies starting at the old buffer end.
        int forwardVertexIndex = vertexIndex;

        int vertStackSize = 0;

        //create mesh and add UV coords for every glyph. 
        for(int i = 0; i < glyphLength; ++i)
        {
            Char currentChar = text[i];
            if(Char.IsWhiteSpace(currentChar))
            {
                continue;
            }
            GlyphData glyphData = FontFilterAtlas.GetGlyphData(currentChar);
            Rect rect = glyphData.Rect;
            verts.ReserveFast(4);
            uvs.ReserveFast(4);
            cols.ReserveFast(4);

            // The arrays are fetched after the reserve calls, so the writes below go to the
            // current backing storage.
            Vector3[] vertsBuffer = verts.buffer;
            Vector2[] uvsBuffer = uvs.buffer;
            Color32[] colorsBuffer = cols.buffer;

            // Flipped glyphs use a fixed base z of 4 instead of the vertex's own z.
            float z = glyphData.Flipped ? 4 : vertsBuffer[vertStackSize].z;
            float topZ = z + topOffset;
            float bottomZ = z + bottomOffset;
            
            if(!FilterParams.Inner)
            {
                // Outer mode copies the font UVs to the new quad because it stays plain text. In
                // inner mode the copy is the back quad and receives atlas UVs below.
                uvsBuffer[forwardVertexIndex] = uvsBuffer[vertStackSize];
                uvsBuffer[forwardVertexIndex + 1] = uvsBuffer[vertStackSize + 1];
                uvsBuffer[forwardVertexIndex + 2] = uvsBuffer[vertStackSize + 2];
                uvsBuffer[forwardVertexIndex + 3] = uvsBuffer[vertStackSize + 3];
            }

            vertsBuffer[forwardVertexIndex] = vertsBuffer[vertStackSize];
            vertsBuffer[vertStackSize].z = topZ;
            vertsBuffer[forwardVertexIndex].z = bottomZ;
            colorsBuffer[vertStackSize] = upper;
            colorsBuffer[forwardVertexIndex] = lower;
            ++vertStackSize;
            ++forwardVertexIndex;

            vertsBuffer[forwardVertexIndex] = vertsBuffer[vertStackSize];
            vertsBuffer[vertStackSize].z = topZ;
            vertsBuffer[forwardVertexIndex].z = bottomZ;
            colorsBuffer[vertStackSize] = upper;
            colorsBuffer[forwardVertexIndex] = lower;
            ++vertStackSize;
            ++forwardVertexIndex;

            vertsBuffer[forwardVertexIndex] = vertsBuffer[vertStackSize];
            vertsBuffer[vertStackSize].z = topZ;
            vertsBuffer[forwardVertexIndex].z = bottomZ;
            colorsBuffer[vertStackSize] = upper;
            colorsBuffer[forwardVertexIndex] = lower;
            ++vertStackSize;
            ++forwardVertexIndex;

            vertsBuffer[forwardVertexIndex] = vertsBuffer[vertStackSize];
            vertsBuffer[vertStackSize].z = topZ;
            vertsBuffer[forwardVertexIndex].z = bottomZ;
            colorsBuffer[vertStackSize] = upper;
            colorsBuffer[forwardVertexIndex] = lower;
            ++vertStackSize;
            ++forwardVertexIndex;

            // Corner order is bottom-left, top-left, top-right, bottom-right. Atlas v runs
            // opposite to y, so bottom corners take rect.yMax.
            vertsBuffer[backVertexIndex].x += leftDispl;
            vertsBuffer[backVertexIndex].y += bottomDispl;            
            uvsBuffer[backVertexIndex].x = rect.xMin;
            uvsBuffer[backVertexIndex].y = rect.yMax;
            ++backVertexIndex;
            vertsBuffer[backVertexIndex].x += leftDispl;
            vertsBuffer[backVertexIndex].y += topDispl;
            uvsBuffer[backVertexIndex].x = rect.xMin;
            uvsBuffer[backVertexIndex].y = rect.yMin;
            ++backVertexIndex;
            vertsBuffer[backVertexIndex].x += rightDispl; 
            vertsBuffer[backVertexIndex].y += topDispl;
            uvsBuffer[backVertexIndex].x = rect.xMax;
            uvsBuffer[backVertexIndex].y = rect.yMin;
            ++backVertexIndex;
            vertsBuffer[backVertexIndex].x += rightDispl; 
            vertsBuffer[backVertexIndex].y += bottomDispl;
            uvsBuffer[backVertexIndex].x = rect.xMax;
            uvsBuffer[backVertexIndex].y = rect.yMax;
            ++backVertexIndex;

            // For flipped glyphs the UVs of the second and fourth corners are swapped, transposing
            // the atlas image onto the quad.
            if(glyphData.Flipped)
            {
                Vector2 up = uvsBuffer[backVertexIndex - 3];
                uvsBuffer[backVertexIndex - 3] = uvsBuffer[backVertexIndex - 1];
                uvsBuffer[backVertexIndex - 1] = up;
            }
        }
    }

    private void UpdateMaterialParams()
    {
        // ResizeAtlas can replace the atlas render texture when the glyph set grows, so the
        // binding is refreshed whenever the reference differs.
        if(_atlasCache != FontFilterAtlas.Atlas)
        {
            _atlasCache = FontFilterAtlas.Atlas;
            Material.SetTexture(ShaderPropertyIds.inst.FilterTex, _atlasCache);
        }
    }

    public void UpdateAtlas(string glyphSet)
    {
        // The characters are requested in the font texture first, so their char info and pixels
        // exist when the atlas reads them. Add rebuilds the atlas only if at least one character
        // is new.
        FilterParams.RequestCharactersInTexture(glyphSet, FilterParams.FontSize,FilterParams.FontStyle);
        FontFilterAtlas.Add(glyphSet);
    }

    public void UpdateGlyphsGeometry(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, Color color, 
        Color effectColor, Gradient gradient, Gradient effectGradient, UILabel.BlendingType blendType, bool blendGlyphs)
    {
        // The atlas texture is bound before geometry is rewritten, so both are ready for the same
        // frame.
        UpdateMaterialParams();
        UpdateGeometry(text, verts, uvs, cols, color, effectColor, blendType, blendGlyphs);
    }

    /// <summary>
    /// The atlas field is cleared, so a later FontFilterAtlas access would build and initialise a
    /// fresh atlas.
    /// </summary>
    public void Release()
    {
        if(_material != null)
        {
            UnityEngine.Object.DestroyImmediate(_material); 
        }
        if(_fontFilterAtlas != null)
        {
            _fontFilterAtlas.Release();
		    UnityEngine.Object.DestroyImmediate(_fontFilterAtlas);
            _fontFilterAtlas = null;
        }
    }
}
