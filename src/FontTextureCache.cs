using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Process-wide cache of one Entry per Font, so glyph requests for the same font share one set of
/// already-requested keys.
/// </summary>
public class FontTextureCache
{
	static Dictionary<Font, Entry> _cache = new Dictionary<Font, Entry>();

	public static Entry GetOrCreateForFont(Font font)
	{
		Entry entry;
		if(!_cache.TryGetValue(font, out entry))
		{
			entry = new Entry(font);
			_cache.Add(font, entry);
		}

		// Entries whose Font has been destroyed compare equal to null under Unity's overloaded ==,
		// so they are found and dropped here instead of piling up.
		bool hasDestroyedFonts = false;
		foreach(var pair in _cache)
		{
			if(pair.Key == null)
			{
				hasDestroyedFonts = true;
				break;
			}
		}

		if(hasDestroyedFonts)
		{
			// A new dictionary is built rather than removing keys while iterating the old one,
			// which would throw.
			var aliveFonts = new Dictionary<Font, Entry>();
			foreach(var pair in _cache)
			{
				if(pair.Key != null)
					aliveFonts.Add(pair.Key, pair.Value);
			}
			_cache = aliveFonts;
		}

		return entry;
	}

	/// <summary>
	/// Requesting characters in the font texture is expensive,
	/// to avoid useless logic we should remember the last chars and styles we used
	/// and only request new symbols texture when we see symbols we have not seen
	/// before.
	/// </summary>
	
	public class Entry
	{
		private Font _font;
		private HashSet<int> _cache = new HashSet<int>();

		public Entry(Font font)
		{
			_font = font;
			Font.textureRebuilt += OnTextureRebuild;
		}

		public void RequestCharactersInTexture(string glyphs, int size, FontStyle fontStyle)
		{
			// Style is shifted into bits 22-23 and size into bits 24 and up, leaving the low 16
			// bits for the char. Example: Bold (1), size 12, 'A' gives 1<<22 | 12<<24 | 65.
			int requestBatchID = (int)fontStyle << 22 | size << 24;

			bool doUpdate = false;
			foreach(var c in glyphs)
			{
				var packedInfo = requestBatchID | c;
				if(!_cache.Contains(packedInfo))
				{
					_cache.Add(packedInfo);
					doUpdate = true;
				}
			}
			
			if (doUpdate)
			{
				// The whole string is passed on, not only the new glyphs, once any one of them is
				// unseen.
				_font.RequestCharactersInTexture(glyphs, size, fontStyle);
			}
		}

		/// <summary>
		/// Clearing forgets every request for this font, so after a texture rebuild the next call
		/// asks the font again.
		/// </summary>
		void OnTextureRebuild(Font font)
		{
			if(_font == font)
				_cache.Clear();
		}
	}
}
