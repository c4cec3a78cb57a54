/*
 * Derives the sizes of a text filter effect from a SearchKey and binds the key's font to a
 * FontTextureCache entry. The constructor computes the downsample factor first because Extend uses
 * it, then the shadow extent, and sums both into FilterRadius. SearchKey holds the effect settings
 * with a hash cached at Init, so equal keys compare and hash alike.
 */
using UnityEngine;

public class FilterParams
{
    private SearchKey _key;

    private FontTextureCache.Entry _fontTextureCache;
    
    public FilterParams(SearchKey key)
    {
        // Must be assigned first, because every property below reads through the key.
        _key = key;

        _fontTextureCache = FontTextureCache.GetOrCreateForFont(Font);

        // For blur radius 5: the next power of two is 8, log2 gives 3, and the next power of two
        // of that is 4. The factor is 4 and the inverse 0.25. Radii of 1 or less use 1.
        DownsampleFactor = (BlurRadius <= 1) ? 1 :
            Mathf.NextPowerOfTwo((int)Mathf.Log(Mathf.NextPowerOfTwo(BlurRadius), 2));
        InvertDownsampleFactor = 1.0f / DownsampleFactor;

        // Blur 5 and outline 1 with factor 4 give 5*4 + 1 + 2 + 4 = 27. Without an outline, the
        // factor term drops.
        Extend = BlurRadius * BlurExtend + OutlineRadius + Padding + ((OutlineRadius <= 0) ? 0 : DownsampleFactor);
        // Only inner shadows add room; an offset of (3, 4) gives ceil(5) = 5.
        ShadowExtend = (Inner) ? Mathf.CeilToInt(ShadowOffset.magnitude) : 0;

        FilterRadius = Extend + ShadowExtend;
    }

    public SearchKey Key { get { return _key; } }

    public Font Font { get { return _key.Font; } }

    public FontStyle FontStyle { get { return _key.FontStyle; } }

    public int FontSize { get { return _key.FontSize; } }

    public int BlurRadius { get { return _key.BlurRadius; } }

    public int OutlineRadius { get { return _key.OutlineRadius; } }

    public bool RoundOutline { get { return _key.RoundOutline; } }

    public float BlurStrength { get { return _key.BlurStrength; } }

    public bool Inner { get { return _key.Inner; } }

    public Vector4 ShadowOffset { get { return _key.ShadowOffset; } }

    public int FilterRadius { get; private set; }

    public int ShadowExtend { get; private set; }

    public int Extend { get; private set; }

    public int DownsampleFactor { get; private set; }

    public float InvertDownsampleFactor { get; private set; }

    public void RequestCharactersInTexture(string glyphs, int size, FontStyle fontStyle)
    {
        _fontTextureCache.RequestCharactersInTexture(glyphs, size, fontStyle);
    }

    public class SearchKey
    {
        /// <summary>
        /// Must run before the key is hashed or compared. The font must be non-null because its
        /// hash is taken.
        /// </summary>
        public void Init(Font font, FontStyle style, int fontSize, int blurRadius, int outlineRadius, bool roundOutline, float blurStrength, bool inner, Vector2 shadowOffset)
        {
            Font = font;
            FontStyle = style;
            FontSize = fontSize;
            BlurRadius = blurRadius;
            OutlineRadius = outlineRadius;
            RoundOutline = roundOutline;
            BlurStrength = blurStrength;
            Inner = inner;
            ShadowOffset = shadowOffset;

            // The hash is cached here, and the setters are private, so it stays valid until Init
            // runs again.
            _hashCode = Font.GetHashCode() ^ (int)FontStyle ^ FontSize ^ BlurRadius ^ OutlineRadius ^
                        RoundOutline.GetHashCode() ^ BlurStrength.GetHashCode() ^
                        Inner.GetHashCode() ^ ShadowOffset.GetHashCode();
        }
        
        
        public SearchKey CreateCopy()
        {
            SearchKey key = new SearchKey();

            key.Font = Font;
            key.FontStyle = FontStyle;
            key.FontSize = FontSize;
            key.BlurRadius = BlurRadius;
            key.OutlineRadius = OutlineRadius;
            key.RoundOutline = RoundOutline;
            key.BlurStrength = BlurStrength;
            key.Inner = Inner;
            key.ShadowOffset = ShadowOffset;

            // Copies the cached hash instead of recomputing it; the fields are identical, so the
            // hash matches.
            key._hashCode = _hashCode;

            return key;
        }
        
        public override bool Equals(object obj)
        {
            if (obj != null && obj is SearchKey)
            {
                SearchKey key = (SearchKey)obj;

                // Compares all nine settings; Font uses Unity's object equality.
                return (Font == key.Font) &&
                        FontStyle == key.FontStyle &&
                        FontSize == key.FontSize &&
                        BlurRadius == key.BlurRadius &&
                        OutlineRadius == key.OutlineRadius &&
                        RoundOutline == key.RoundOutline &&
                        BlurStrength == key.BlurStrength &&
                        Inner == key.Inner &&
                        ShadowOffset == key.ShadowOffset;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return _hashCode;
        }

        public Font Font { get; private set; }

        public FontStyle FontStyle { get; private set; }

        public int FontSize { get; private set; }

        public int BlurRadius { get; private set; }

        public int OutlineRadius { get; private set; }

        public bool RoundOutline { get; private set; }

        public float BlurStrength { get; private set; }

        public bool Inner { get; private set; }

        /// <summary>
        /// Built from the Vector2 passed to Init, so z and w are zero.
        /// </summary>
        public Vector4 ShadowOffset { get; private set; }
        
        private int _hashCode;
    }

    /// <summary>
    /// Multiplier applied to BlurRadius in Extend.
    /// </summary>
    public const int BlurExtend = 4;
    /// <summary>
    /// Constant margin added to Extend.
    /// </summary>
    public const int Padding = 2;
}
