/*
 * GlyphData holds one character's packing result: its filtered size, atlas node and rects. The
 * comparer orders glyphs by filtered area.
 */
using System.Collections.Generic;
using UnityEngine;


public class FontFilterWarmUp : MonoBehaviour
{
}

public class GlyphData
{	
	public GlyphData(char c)	{	Char = c;	}
	
	// Result of a sampling
	public char											Char				{get; private set;}
	public bool											Flipped				{get; set;}
	public int											FilteredWidth		{get; set;}
	public int											FilteredHeight		{get; set; }
	public AtlasNode	AtlasNode			{get; set; }
	public bool											ExistsInAtlas		{get; set; }

	public Rect											Rect				{ get; set; }
	public Rect NormalizedRect												{ get; set; }
}

internal class GlyphDataSizeComparer : IComparer<GlyphData>
{
	public int Compare(GlyphData x, GlyphData y)
	{
		// Sorts ascending by area: 4x5 against 3x3 gives 20-9=11, so the larger glyph sorts last.
		return (x.FilteredWidth * x.FilteredHeight) - (y.FilteredWidth * y.FilteredHeight);
	}
}
