/*
 * Precomputes, for each pixel of a cubemap of the current size, 16-bit lookup indices of the
 * clamped cosine between that pixel's direction and the first two scene lights. It then turns
 * these into specular cubemaps by raising the cosine to given powers through linearly filtered
 * 256-entry tables. SetCubemapSize and SetRenderSettings share static state: the size allocates
 * the per-face index arrays and the settings fill them. Either call order works, because each
 * re-applies the other once both are known. GenerateWithCache hands out cubemaps per colour/power
 * key from a shared cache, building misses with Generate and UpdateColor, and returns null until a
 * size is set.
 */
using System;
using UnityEngine;

//Generates cubemaps to render specular from different point light sources in very simplified manner.
//Basic idea: get color as function of angle between normal and light source direction.
//To achieve good performance necessary part of calculations stored in lookup tables.
//Generator now can build bumped specular: generates additional specular power and stores it in cubemap alpha channel.
internal class SpecularCubemapGenerator
{
	/// <summary>
	/// The number of high bits of each 16-bit index that pick a table cell; the remaining 8 bits
	/// are the interpolation fraction.
	/// </summary>
	private const int LutSizeInBits = 8;
	private const int LutSize = 256;

	//First index is cubemap face index, second index is vector index (left/right, top/bottom).
	private static LutSampler[][] _lutSamplerCubemap = new LutSampler[6][];
	private static LocationRenderSettings _renderSettings = null;
	/// <summary>
	/// Zero means no size has been set; GenerateWithCache returns null then.
	/// </summary>
	private static int _cubemapSize = 0;

	private static GraphicsResourceCache<Key, Cubemap> _cache = new GraphicsResourceCache<Key, Cubemap>();

	/// <summary>
	/// Maps face index 0–5 of the LUT arrays to the Unity face passed to SetPixels.
	/// </summary>
	private static readonly CubemapFace[] _faces = { CubemapFace.PositiveX,
                                                     CubemapFace.NegativeX,
                                                     CubemapFace.PositiveY,
                                                     CubemapFace.NegativeY,
                                                     CubemapFace.PositiveZ,
                                                     CubemapFace.NegativeZ };

	//Set size of cubemap to be built. All cached cubemaps will be cleared.
	public static void SetCubemapSize(int cubemapSize)
	{
		// Resizing discards the old tables. Clearing _renderSettings before re-applying the old
		// settings forces SetRenderSettings past its same-settings check, so the tables refill at
		// the new size.
		if (cubemapSize != _cubemapSize)
		{
			var oldRenderSettings = _renderSettings;

			for (int faceIndex = 0; faceIndex < 6; faceIndex++)
			{
				_lutSamplerCubemap[faceIndex] = new LutSampler[cubemapSize * cubemapSize];
			}

			_cubemapSize = cubemapSize;

			_renderSettings = null;
			if (oldRenderSettings != null)
			{
				SetRenderSettings(oldRenderSettings);
			}
		}
	}

	//Set lights used for rendering specular. All cached cubemaps will be cleared.
	public static void SetRenderSettings(LocationRenderSettings renderSettings, bool forceUpdate = false)
	{
		if (_renderSettings == null || _renderSettings != renderSettings || forceUpdate)
		{
			// With no size set yet, only the settings are stored, and a later SetCubemapSize
			// rebuilds the tables from them.
			if (_cubemapSize != 0)
			{
				//Build cubemap with direction vectors
				var cubemapStorage = new CubemapStorage<Vector4>(_cubemapSize);
				// Each stored Vector4 holds max(0, dot(direction, light direction)) per light;
				// only x and y, for lights 1 and 2, are turned into indices.
				CubemapFiller.fillCubemap(cubemapStorage, new SpecularCubemapFiller(renderSettings));

				//Build index tables to convert direction vector to stored index.
				//Note: performance critical!
				TableFunction.IndexBuilder indexBuilder = new TableFunction.IndexBuilder(LutSizeInBits, 0.0f, 1.0f);
				int faceSize = _cubemapSize * _cubemapSize;
				for (int faceIndex = 0; faceIndex < _lutSamplerCubemap.Length; faceIndex++)
				{
					LutSampler[] faceLutSampler = _lutSamplerCubemap[faceIndex];
					Vector4[] faceData = cubemapStorage.getFace(faceIndex);
					for (int pixelIndex = 0; pixelIndex < faceSize; pixelIndex++)
					{
						// Maps [0,1] to 16-bit fixed point; e.g. a cosine of 0.5 becomes 32512 =
						// 0x7F00, which is cell 127 with zero fraction.
						faceLutSampler[pixelIndex].index1 = indexBuilder.GetIndex(faceData[pixelIndex].x);
						faceLutSampler[pixelIndex].index2 = indexBuilder.GetIndex(faceData[pixelIndex].y);
					}
				}

				_renderSettings = renderSettings;

				// Cubemaps already cached were built from the old tables, so they are purged, but
				// only in play mode.
				if (Application.isPlaying)
				{
					PurgeCache();
				}
			}
			else
			{
				_renderSettings = renderSettings;
			}
		}
	}

	public static void PurgeCache()
	{
		_cache.Purge();
	}

	public static Cubemap GenerateWithCache(Color color1, float power1, Color color2, float power2, bool packPower2InAlpha)
	{
		if (_cubemapSize == 0) return null;
		// Every input is part of the key, so equal inputs share one cubemap; Generate is handed to
		// the cache for building a missing one.
		return _cache.getRef(new Key(color1, power1, color2, power2, packPower2InAlpha), Generate);
	}

	public static void RemoveFromCache(Cubemap cubemap)
	{
		_cache.releaseRef(cubemap);
	}

	private static Cubemap Generate(Key key)
	{
		if (_renderSettings == null)
		{
			Debug.LogError("Render settings should be assigned before using SpecularCubemapGenerator");
		}
		// ARGB32 with a mip chain, sampled bilinearly and clamped.
		Cubemap cubemap = new Cubemap(_cubemapSize, TextureFormat.ARGB32, true);
		cubemap.name = "SpecularCubemap." + _cubemapSize;
		cubemap.filterMode = FilterMode.Bilinear;
		cubemap.wrapMode = TextureWrapMode.Clamp;

		UpdateColor(cubemap, key.specularColor1, key.specularPower1, key.specularColor2, key.specularPower2, key.packPower2InAlpha);

		return cubemap;
	}

	public static void UpdateColor(Cubemap cubemap, Color color1, float power1, Color color2, float power2, bool packPower2InAlpha)
	{
		// Only the first light's colour tints both lobes.
		Vector4 lightColor = LocationRenderSettings.GetLightColor(_renderSettings.LightSource1);

		//Factor for all colors
		Vector4 tableMul = color1 * lightColor;
		//Factor for second color
		Vector4 lightColorMul = color2 * lightColor;

		// Tables hold x^power over [0,1]; e.g. with power1 = 16, a cosine of 0.5 evaluates to
		// about 0.0000153.
		TableFunction table1 = new TableFunction(LutSizeInBits, 0.0f, 1.0f, x => Mathf.Pow(x, power1));
		TableFunction table2 = new TableFunction(LutSizeInBits, 0.0f, 1.0f, x => Mathf.Pow(x, power2));

		// faceSize comes from the given cubemap's width, which must equal the current cubemap
		// size, because the LUT arrays are sized by it.
		int faceSize = cubemap.width * cubemap.width;
		var colorArray = new Color[faceSize];
		for (int faceIndex = 0; faceIndex < 6; faceIndex++)
		{
			var face = _lutSamplerCubemap[faceIndex];
			// Packed mode writes the first coloured lobe to RGB and the second power's raw value
			// to alpha, leaving color2 unused; otherwise both coloured lobes are summed into RGB.
			if (packPower2InAlpha)
			{
				for (int i = 0; i < faceSize; i++)
				{
					LutSampler lutSampler = face[i];
					float tableScale1 = table1.Evaluate(lutSampler.index1);
					float tableScale2 = table2.Evaluate(lutSampler.index1);

					colorArray[i].r = tableMul.x * tableScale1;
					colorArray[i].g = tableMul.y * tableScale1;
					colorArray[i].b = tableMul.z * tableScale1;
					colorArray[i].a = tableScale2;
				}
			}
			else
			{
				for (int i = 0; i < faceSize; i++)
				{
					LutSampler lutSampler = face[i];
					float tableScale1 = table1.Evaluate(lutSampler.index1);
					float tableScale2 = table2.Evaluate(lutSampler.index1);
					colorArray[i].r = tableMul.x * tableScale1 + lightColorMul.x * tableScale2;
					colorArray[i].g = tableMul.y * tableScale1 + lightColorMul.y * tableScale2;
					colorArray[i].b = tableMul.z * tableScale1 + lightColorMul.z * tableScale2;
				}
			}

			cubemap.SetPixels(colorArray, _faces[faceIndex]);
		}

		// Regenerates mipmaps and, with the second argument true, drops the CPU-side copy, so the
		// cubemap is no longer readable.
		cubemap.Apply(true, true);
	}

	//Table used to calculate result color
	//Size of table is 2^tableSizeInBits
	public class TableFunction
	{
		//Stores row values: f(x), f'(x). They are evently distributed.
		private float[] _table;

		private float[] _grad;

		//Size of table is (r/256)^2, where r - resolution for dot product of normal and direction vectors.
		//Keeps 8 significant bits from original value
		private float[] _factors;
		private ushort _tableIndexMask;
		private ushort _tableIndexShift;
		private ushort _factorMask;

		/// <summary>
		/// With 8 bits, cells 0–254 sample f(minX + i·step) with step (maxX−minX)/254, so cell 254
		/// is f(maxX). Cell 255 repeats it, which gives cell 254 a zero gradient.
		/// </summary>
		public TableFunction(int bitCountForValues, float minX, float maxX, Func<float, float> func)
		{
			int tableSize = 1 << bitCountForValues;
			_table = new float[tableSize];
			float gridStep = (maxX - minX) / (tableSize - 2);
			int i;
			for (i = 0; i < tableSize - 1; i++)
			{
				_table[i] = func(minX + i * gridStep);
			}
			//One value beyond is for gradient only
			_table[tableSize - 1] = _table[tableSize - 2];
			_grad = new float[tableSize - 1];
			int j;
			for (j = 0; j < tableSize - 1; j++)
			{
				_grad[j] = _table[j + 1] - _table[j];
			}

			// With 8 value bits this gives shift 8, factor mask 0x00FF and index mask 0xFF00, and
			// _factors[i] is i/256.
			_tableIndexShift = (ushort)(16 - bitCountForValues);
			_factorMask = (ushort)((1 << _tableIndexShift) - 1);
			_tableIndexMask = (ushort)~_factorMask;
			float factorMul = 1 / (float)(1 << _tableIndexShift);
			_factors = new float[(1 << _tableIndexShift)];
			for (i = 0; i < _factors.Length; i++)
			{
				_factors[i] = i * factorMul;
			}
		}

		//Find value in table and do linear filtering
		public float Evaluate(ushort index)
		{
			// The high byte picks the cell and the low byte the fraction; e.g. 0x1280 reads cell
			// 18 plus half of its gradient.
			int tableIndex = (index & _tableIndexMask) >> _tableIndexShift;
			float remainder = _factors[index & _factorMask];
			return _table[tableIndex] + _grad[tableIndex] * remainder;
		}

		public class IndexBuilder
		{
			private float _argumentMul;
			private float _argumentAdd;

			public IndexBuilder(int bitCountForValues, float minX, float maxX)
			{
				int fractionBitCount = 16 - bitCountForValues;
				// 254 cells times 256 fraction steps, so maxX maps to 0xFE00 (cell 254, fraction
				// 0) and minX maps to 0.
				float tableIndexMul = ((1 << bitCountForValues) - 2) << fractionBitCount;
				_argumentMul = tableIndexMul / (maxX - minX);
				_argumentAdd = -tableIndexMul * minX / (maxX - minX);
			}

			public UInt16 GetIndex(float argument)
			{
				// The cast truncates, dropping anything below one 1/256 step.
				return (UInt16)(argument * _argumentMul + _argumentAdd);
			}
		}
	}

	public class Key : IEquatable<Key>
	{
		public Color specularColor1;
		public float specularPower1;
		public Color specularColor2;
		public float specularPower2;
		public bool packPower2InAlpha;

		public Key(Color specularColor1, float specularPower1, Color specularColor2, float specularPower2, bool packPower2InAlpha)
		{
			this.specularColor1 = specularColor1;
			this.specularPower1 = specularPower1;
			this.specularColor2 = specularColor2;
			this.specularPower2 = specularPower2;
			this.packPower2InAlpha = packPower2InAlpha;
		}

		public bool Equals(Key rhs)
		{
			return (0 == this.CompareTo(rhs));
		}

		public override int GetHashCode()
		{
			// Equal keys hash alike. Keys with colour 1 and colour 2 swapped, or with the powers
			// swapped, also collide, and Equals tells them apart.
			return specularColor1.GetHashCode() ^ specularPower1.GetHashCode() ^ specularColor2.GetHashCode() ^ specularPower2.GetHashCode() ^ packPower2InAlpha.GetHashCode();
		}

		/// <summary>
		/// Orders by colour 1, colour 2, power 1, power 2, then the flag; Equals uses only the zero
		/// result.
		/// </summary>
		int CompareTo(Key rhs)
		{
			int cmp = CompareTo(this.specularColor1, rhs.specularColor1);
			if (0 != cmp)
			{
				return cmp;
			}
			cmp = CompareTo(this.specularColor2, rhs.specularColor2);
			if (0 != cmp)
			{
				return cmp;
			}
			if (this.specularPower1 < rhs.specularPower1)
			{
				return -1;
			}
			if (this.specularPower1 > rhs.specularPower1)
			{
				return 1;
			}
			if (this.specularPower2 < rhs.specularPower2)
			{
				return -1;
			}
			if (this.specularPower2 > rhs.specularPower2)
			{
				return 1;
			}
			cmp = packPower2InAlpha.CompareTo(rhs.packPower2InAlpha);
			if (0 != cmp)
			{
				return cmp;
			}
			return 0;
		}

		/// <summary>
		/// Orders by r, then g, then b.
		/// </summary>
		private static int CompareTo(Color lhs, Color rhs)
		{
			if (lhs.r < rhs.r)
			{
				return -1;
			}
			if (lhs.r > rhs.r)
			{
				return +1;
			}
			if (lhs.g < rhs.g)
			{
				return -1;
			}
			if (lhs.g > rhs.g)
			{
				return +1;
			}
			if (lhs.b < rhs.b)
			{
				return -1;
			}
			if (lhs.b > rhs.b)
			{
				return +1;
			}
			return 0;
		}
	}

	private class SpecularCubemapFiller : CubemapFiller.IFiller<Vector4>
	{
		/// <summary>
		/// Rows 0–2 become the directions toward lights 1–3; row 3 stays zero.
		/// </summary>
		private Matrix4x4 _lightMatrix = Matrix4x4.identity;

		public SpecularCubemapFiller(LocationRenderSettings renderSettings)
		{
			_lightMatrix.SetRow(0, getLightDirection(renderSettings.LightSource1));
			_lightMatrix.SetRow(1, getLightDirection(renderSettings.LightSource2));
			_lightMatrix.SetRow(2, getLightDirection(renderSettings.LightSource3));
			_lightMatrix.SetRow(3, Vector4.zero);
		}

		Vector4 CubemapFiller.IFiller<Vector4>.getColor(Vector3 direction)
		{
			Vector4 normal = new Vector4(direction.x, direction.y, direction.z);
			// With w = 0, each row's product is that light's dot with the direction; negatives
			// clamp to 0, so directions facing away get no specular.
			return Vector4.Max(_lightMatrix * normal, Vector4.zero);
		}

		private Vector4 getLightDirection(Light light)
		{
			if (light != null)
			{
				// Negated forward points from the surface toward the light; a missing light gives
				// a zero row and therefore always 0.
				Vector3 lightDir = -light.transform.forward;
				return new Vector4(lightDir.x, lightDir.y, lightDir.z, 0);
			}

			return Vector4.zero;
		}
	}

	/// <summary>
	/// The fixed-point table indices for lights 1 and 2 at one cubemap pixel.
	/// </summary>
	public struct LutSampler
	{
		public UInt16 index1;
		public UInt16 index2;
	}
}
