/*
 * Hands out shared FontFilter instances keyed by the full set of filter settings, and tracks which
 * labels use which filter. A filter is released once its last label detaches. A single hidden
 * instance is created on demand by Manager; in the editor it is torn down and rebuilt whenever
 * play mode changes. GetFontFilter fills a reused static search key, finds or creates the matching
 * filter, then rebinds the label. _filterLabels and _labelFilter are kept as inverse maps of each
 * other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FontFilterManager : ScriptableObject
{
    private static FontFilterManager _instance;

    private static Material _material;
    public static Material Material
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

    private Dictionary<FontFilter, LinkedList<UILabel>> _filterLabels;
    private Dictionary<UILabel, FontFilter> _labelFilter;
    private Dictionary<FilterParams.SearchKey, FontFilter> _fontFilterCache;

    private static bool _playMode;
    public static FontFilterManager Manager
    {
        get
        {
            // Entering or leaving play mode in the editor releases all filters and destroys the
            // instance, so objects from one mode are not reused in the other.
            if(Application.isEditor && Application.isPlaying != _playMode && _instance != null)
            {
                _instance.Release();
                DestroyImmediate(_instance);
                _instance = null;
                _playMode = Application.isPlaying;
            }
            if(_instance == null)
            {
                _instance = CreateInstance<FontFilterManager>();
                _instance.hideFlags = HideFlags.HideAndDontSave;
                _playMode = Application.isPlaying;
            }
            return _instance;
        }
    }

    private Dictionary<FilterParams.SearchKey, FontFilter> FontFilterCache
    {
        get
        {
            if(_fontFilterCache == null)
            {
                _fontFilterCache = new Dictionary<FilterParams.SearchKey, FontFilter>();
            }
            return _fontFilterCache;
        }
    }

    private Dictionary<FontFilter, LinkedList<UILabel>> FilterLabels
    {
        get
        {
            if(_filterLabels == null)
            {
                _filterLabels = new Dictionary<FontFilter, LinkedList<UILabel>>();
            }
            return _filterLabels;
        }
    }

    private Dictionary<UILabel, FontFilter> LabelFilter
    {
        get
        {
            if(_labelFilter == null)
            {
                _labelFilter = new Dictionary<UILabel, FontFilter>();
            }
            return _labelFilter;
        }
    }

    /// <summary>
    /// One key object is reused for every lookup. It is mutated on each call, so a copy is what
    /// gets stored in the cache.
    /// </summary>
    private static FilterParams.SearchKey searchKey = new FilterParams.SearchKey();

    private FontFilter FontFilterFindOrCreate(FilterParams.SearchKey searchKey)
    {
        FontFilter result = null;
        if(!FontFilterCache.TryGetValue(searchKey, out result))
        {
            // The copy keeps the cached key from changing when the shared key is next
            // reinitialised.
            searchKey = searchKey.CreateCopy();
            result = new FontFilter(_instance);
            result.FilterParams = new FilterParams(searchKey);
            FontFilterCache.Add(searchKey, result);
        }

        return result;
    }

    /// <summary>
    /// A new label is mapped and appended. A label moving to a different filter first detaches from
    /// the old one, which may release that filter. Rebinding to the same filter changes nothing.
    /// </summary>
    private void UpdateRelations(UILabel label, FontFilter fontFilter)
    {
        FontFilter currentFontFilter = null;
        if(!LabelFilter.TryGetValue(label, out currentFontFilter))
        {
            LabelFilter.Add(label, fontFilter);
            if(!FilterLabels.ContainsKey(fontFilter))
            {
                FilterLabels.Add(fontFilter, new LinkedList<UILabel>());
            }
            FilterLabels[fontFilter].AddLast(label);
        }
        else
        {
            if(fontFilter != currentFontFilter)
            {
                TryReleaseFontFilter(label, currentFontFilter);
                LabelFilter[label] = fontFilter;
                if(!FilterLabels.ContainsKey(fontFilter))
                {
                    FilterLabels.Add(fontFilter, new LinkedList<UILabel>());
                }
                FilterLabels[fontFilter].AddLast(label);
            }
        }
    }

    /// <summary>
    /// Requires the label to be currently mapped to fontFilter. The filter is released when this
    /// removes its last label.
    /// </summary>
    private void TryReleaseFontFilter(UILabel label, FontFilter fontFilter)
    {
        LinkedList<UILabel> labelsWithFontFilter = FilterLabels[fontFilter];
        labelsWithFontFilter.Remove(label);
        LabelFilter.Remove(label);
        if(labelsWithFontFilter.Count == 0)
        {
            ReleaseFontFilter(fontFilter);
        }
    }

    /// <summary>
    /// The filter is removed from the cache by its params key before its GPU objects are freed, so
    /// later lookups create a new one.
    /// </summary>
    private void ReleaseFontFilter(FontFilter fontFilter)
    {
        FontFilterCache.Remove(fontFilter.FilterParams.Key);
        FilterLabels.Remove(fontFilter);
        fontFilter.Release();
    }

    private void Release()
    {
        foreach(FontFilter fontFilter in FontFilterCache.Values)
        {
            fontFilter.Release();
        }
    }
	
	void OnDestroy()
    {
        Release();
        _instance = null;
	}

    void OnDisable()
    {
        Release();
        _instance = null;
    }
    
    public FontFilter GetFontFilter(UILabel label, Font font, FontStyle style, int fontSize, int blurRadius, int outlineRadius, bool roundOutline, float blurStrength, bool inner, Vector2 shadowOffset)
    {
        if(label == null)
        {
            Debug.LogError("Null argument exception");
        }
        // The static key is overwritten here, so a key held from an earlier call must not be
        // relied on.
        searchKey.Init(font, style, fontSize, blurRadius, outlineRadius, roundOutline, blurStrength, inner, shadowOffset);
        FontFilter result = FontFilterFindOrCreate(searchKey);
        UpdateRelations(label, result);
        return result;
    }

    public void ReleaseFontFilter(UILabel label)
    {
        if(label == null)
        {
            throw new ArgumentNullException();
        }
        // A label with no filter is ignored.
        if(!LabelFilter.ContainsKey(label))
        {
            return;
        }
        FontFilter fontFilter = LabelFilter[label];
        TryReleaseFontFilter(label, fontFilter);
    }
}
