/*
 * Turns quads into vertex, uv and color streams, widening each quad by padding in both position
 * and uv. With a gradient, each quad is cut into horizontal bands at the gradient's stops, and
 * each vertex is tinted by its stop color times the quad color. Parsed stops are cached per
 * Gradient in a static map until ClearGradientsCache empties it, and parsing reuses a static
 * scratch array.
 */
using System.Collections.Generic;
using UnityEngine;

public class GradientGeometry
{
	public struct Quad
	{
		public float x1;
		public float x2;
		public float y1;
		public float y2;
		public float u1;
		public float u2;
		public float v1;
		public float v2;
		
		/// <summary>
		/// dxdu and dydv convert uv padding into position units: padU * dxdu is how far x grows for
		/// padU of u.
		/// </summary>
		public float dxdu;
		public float dydv;
		
		public Color32 color; // should be calculated before calling AddGradientAndPadding
	}

	struct GradientColorEntry
	{
		public Color32 color;
		public float time;
	}

	static Dictionary<Gradient, GradientColorEntry[]> _gradientCache = new Dictionary<Gradient, GradientColorEntry[]>();
	
	static GradientColorKey[] _gradientKeyScratch = new GradientColorKey[128];
	static int _gradinetKeyCount = 0;
	
	/// <summary>
	/// Adds stops at 0 and 1 when missing, copying the end colors, then reverses the list and maps
	/// each time t to 1 - t. For example, keys 0.2 red and 0.7 blue become 0 red, 0.2 red, 0.7
	/// blue, 1 blue, and then 0 blue, 0.3 blue, 0.8 red, 1 red. Needs at least one key, and the
	/// scratch array holds 128 entries.
	/// </summary>
	static GradientColorEntry[] ParseGradient(Gradient gradient)
	{
		_gradinetKeyCount = 0;
		var keys = gradient.colorKeys;
		
		if(keys[0].time != 0.0f)
		{
			_gradientKeyScratch[_gradinetKeyCount].time = 0.0f;
			_gradientKeyScratch[_gradinetKeyCount].color = keys[0].color;
			++_gradinetKeyCount;
		}
		for(int i = 0; i != keys.Length; ++i, ++_gradinetKeyCount)
		{
			_gradientKeyScratch[_gradinetKeyCount] = keys[i];
		}
		if(keys[keys.Length - 1].time != 1.0f)
		{
			_gradientKeyScratch[_gradinetKeyCount].time = 1.0f;
			_gradientKeyScratch[_gradinetKeyCount].color = keys[keys.Length - 1].color;
			++_gradinetKeyCount;
		}
		var result = new GradientColorEntry[_gradinetKeyCount];
		for(int i = 0; i != _gradinetKeyCount; ++i)
		{
			result[i].color = _gradientKeyScratch[_gradinetKeyCount - 1 - i].color;
			result[i].time = 1.0f - _gradientKeyScratch[_gradinetKeyCount - 1 - i].time;
		}
		
		return result;
	}
	
	/// <summary>
	/// Appends four vertices per quad at verts.size. With a gradient, each quad becomes a top pad
	/// band, one band per pair of adjacent stops, and a bottom pad band. The uv x of every vertex
	/// is shifted by uOffset.
	/// </summary>
	public static void AddGradientAndPadding(
		BetterList<GradientGeometry.Quad> quads, 
		BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols,
	    Gradient gradient, float padU, float padV,
	    float offsetX, float offsetY, float uOffset)
	{
		var quadBuffer = quads.buffer;
		int k0 = 0, k1 = quads.size;
		
		int vi = verts.size;

		GradientColorEntry[] gradientCache = null;
		int capacity;
		
		if(gradient != null)
		{
			if(!_gradientCache.TryGetValue(gradient, out gradientCache))
			{
				gradientCache = ParseGradient(gradient);
				_gradientCache.Add(gradient, gradientCache);
			}
			// Each quad takes four vertices for the top pad, four per pair of adjacent stops and
			// four for the bottom pad, which is 4 * (stops + 1); three stops give 16 vertices per
			// quad.
			capacity = 4 * (gradientCache.Length + 1) * (k1 - k0);
		}
		else
		{
			capacity = 4 * (k1 - k0);
		}
		
		verts.ReserveFast(capacity);
		uvs.ReserveFast(capacity);
		cols.ReserveFast(capacity);
		
		var vertsBuffer = verts.buffer;
		var uvsBuffer = uvs.buffer;
		var colsBuffer = cols.buffer;
		
		if(gradient != null)
		{
			for(int i = k0; i < k1; ++i)
			{
				var q = quadBuffer[i];
				
				float qPadU = padU;
				float qPadV = padV;
				float padUByDxdu = padU * q.dxdu;
				float padVByDydv = padV * q.dydv;
				
				float qX1 = q.x1 - padUByDxdu;
				float qX2 = q.x2 + padUByDxdu;
				float qY1 = q.y1;
				float dy = q.y2 - q.y1;
				
				float qU1 = q.u1 - qPadU + uOffset;
				float qV1 = q.v1;
				float qU2 = q.u2 + qPadU + uOffset;
				float qV2 = q.v2;
				float dv = q.v2 - q.v1;

				GradientColorEntry nextKey;
				
				var prevKey = gradientCache[0];
				var prevColor = MultiplyColors(ref prevKey.color, ref q.color);
				var prevFactor = prevKey.time;
				// Stop times are fractions of the quad height: a stop at 0.3 sits at y1 + 0.3 * dy
				// with v at v1 + 0.3 * dv, so the bands cut position and uv at the same fraction.
				var prevY = prevFactor * dy + qY1;
				
				// Top pad band: extends outward from the first stop by the padding, with uv from
				// v1 out to v1 + padV, all in the first stop's color.
				vertsBuffer[vi].x = qX1;
				vertsBuffer[vi].y = prevY + padVByDydv;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = qU1;
				uvsBuffer[vi].y = qV1 + qPadV;
				colsBuffer[vi] = prevColor;
				vi++;
				vertsBuffer[vi].x = qX1;
				vertsBuffer[vi].y = prevY;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = qU1;
				uvsBuffer[vi].y = qV1;
				colsBuffer[vi] = prevColor;
				vi++;
				vertsBuffer[vi].x = qX2;
				vertsBuffer[vi].y = prevY;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = qU2;
				uvsBuffer[vi].y = qV1;
				colsBuffer[vi] = prevColor;
				vi++;
				vertsBuffer[vi].x = qX2;
				vertsBuffer[vi].y = prevY + padVByDydv;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = qU2;
				uvsBuffer[vi].y = qV1 + qPadV;
				colsBuffer[vi] = prevColor;
				vi++;
				
				for(int j = 1; j < gradientCache.Length; ++j)
				{
					nextKey = gradientCache[j];
					var nextColor = MultiplyColors(ref nextKey.color, ref q.color);
					var nextFactor = nextKey.time;
					var nextY = nextFactor * dy + qY1;
					
					var prevV = prevFactor * dv + qV1;
					var nextV = nextFactor * dv + qV1;
					
					// Band corners run x1 at prev, x1 at next, x2 at next and x2 at prev, and each
					// edge takes its own stop's color.
					vertsBuffer[vi].x = qX1;
					vertsBuffer[vi].y = prevY;
					vertsBuffer[vi].z = 0.0f;
					uvsBuffer[vi].x = qU1;
					uvsBuffer[vi].y = prevV;
					colsBuffer[vi] = prevColor;
					vi++;
					
					vertsBuffer[vi].x = qX1;
					vertsBuffer[vi].y = nextY;
					vertsBuffer[vi].z = 0.0f;
					colsBuffer[vi] = nextColor;
					uvsBuffer[vi].x = qU1;
					uvsBuffer[vi].y = nextV;
					vi++;
					
					vertsBuffer[vi].x = qX2;
					vertsBuffer[vi].y = nextY;
					vertsBuffer[vi].z = 0.0f;
					uvsBuffer[vi].x = qU2;
					uvsBuffer[vi].y = nextV;
					colsBuffer[vi] = nextColor;
					vi++;
					
					vertsBuffer[vi].x = qX2;
					vertsBuffer[vi].y = prevY;
					vertsBuffer[vi].z = 0.0f;
					uvsBuffer[vi].x = qU2;
					uvsBuffer[vi].y = prevV;
					colsBuffer[vi] = prevColor;
					vi++;
					
					prevColor = nextColor;
					prevFactor = nextFactor;
					prevY = nextY;
				}
				
				// Bottom pad band mirrors the top: it extends outward from the last stop by the
				// padding, with uv from v2 to v2 - padV, in the last stop's color.
				vertsBuffer[vi].x = qX1;
				vertsBuffer[vi].y = prevY;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = qU1;
				uvsBuffer[vi].y = qV2;
				colsBuffer[vi] = prevColor;
				vi++;
				vertsBuffer[vi].x = qX1;
				vertsBuffer[vi].y = prevY - padVByDydv;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = qU1;
				uvsBuffer[vi].y = qV2 - qPadV;
				colsBuffer[vi] = prevColor;
				vi++;
				vertsBuffer[vi].x = qX2;
				vertsBuffer[vi].y = prevY - padVByDydv;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = qU2;
				uvsBuffer[vi].y = qV2 - qPadV;
				colsBuffer[vi] = prevColor;
				vi++;
				vertsBuffer[vi].x = qX2;
				vertsBuffer[vi].y = prevY;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = qU2;
				uvsBuffer[vi].y = qV2;
				colsBuffer[vi] = prevColor;
				vi++;
			}
		}
		else
		{
			for(int i = k0; i < k1; ++i)
			{
				// Quad is a struct, so q is a copy and the changes below leave the quads list
				// untouched.
				var q = quadBuffer[i];

				float qPadU = padU;
				float qPadV = padV;
				float padUByDxdu = padU * q.dxdu;
				float padVByDydv = padV * q.dydv;

				q.x1 = q.x1 - padUByDxdu + offsetX;
				q.x2 = q.x2 + padUByDxdu + offsetX;
				// y1 moves by +pad and y2 by -pad, the same signs as v1 and v2, so position and uv
				// padding stay in step.
				q.y1 = q.y1 + padVByDydv + offsetY;
				q.y2 = q.y2 - padVByDydv + offsetY;
				
				q.u1 = q.u1 - qPadU;
				q.u2 = q.u2 + qPadU;
				q.v1 = q.v1 + qPadV;
				q.v2 = q.v2 - qPadV;

				vertsBuffer[vi].x = q.x1;
				vertsBuffer[vi].y = q.y1;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = q.u1 + uOffset;
				uvsBuffer[vi].y = q.v1;
				colsBuffer[vi] = q.color;
				vi++;
				
				vertsBuffer[vi].x = q.x2;
				vertsBuffer[vi].y = q.y1;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = q.u2 + uOffset;
				uvsBuffer[vi].y = q.v1;
				colsBuffer[vi] = q.color;
				vi++;
				
				vertsBuffer[vi].x = q.x2;
				vertsBuffer[vi].y = q.y2;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = q.u2 + uOffset;
				uvsBuffer[vi].y = q.v2;
				colsBuffer[vi] = q.color;
				vi++;
				
				vertsBuffer[vi].x = q.x1;
				vertsBuffer[vi].y = q.y2;
				vertsBuffer[vi].z = 0.0f;
				uvsBuffer[vi].x = q.u1 + uOffset;
				uvsBuffer[vi].y = q.v2;
				colsBuffer[vi] = q.color;
				vi++;
			}
		}
	}
	
	static Color32 MultiplyColors(ref Color32 c1, ref Color32 c2)
	{
		Color32 result;
		// An 8-bit product rounded down: 255 * 255 >> 8 is 254 and 128 * 255 >> 8 is 127, so white
		// slightly darkens. Alpha is taken from the second color, the quad's.
		result.r = (byte)((c1.r * c2.r) >> 8);
		result.g = (byte)((c1.g * c2.g) >> 8);
		result.b = (byte)((c1.b * c2.b) >> 8);
		result.a = c2.a;
		return result;
	}
	
	/// <summary>
	/// Cached entries are dropped only here; until then, a Gradient found in the map reuses its
	/// parsed stops.
	/// </summary>
	public static void ClearGradientsCache()
	{
		_gradientCache.Clear();
	}
}
