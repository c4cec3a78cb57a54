/*
 * Bakes rotational motion blur into a wheel texture in place. The top-left quadrant in texture
 * space is the source (GetPixels rows start at the bottom). Three worker threads each fill one
 * other quadrant with the source smeared over a different spin angle. Each output texel is a
 * weighted sum of samples along an arc that turns back from its position while its radius grows;
 * the weights favour the first samples, and alpha then gets a power curve. The threads share one
 * sampler and write separate regions of one texel array, and generate joins them before writing
 * the pixels back.
 */
using UnityEngine;
using System.Threading;

[AddComponentMenu("Graphics/WheelSpinGenerator")]
public class WheelSpinGenerator : MonoBehaviour
{
	/// <summary>
	/// Total blur angle in degrees for each of the three output quadrants.
	/// </summary>
	public const float SpinAngle1 = 40f;
	public const float SpinAngle2 = 80f;
	public const float SpinAngle3 = 120f;
	public Texture2D SourceTexture;
	/// <summary>
	/// Samples per full turn; each quadrant gets its share, e.g. 512·40/360 truncates to 56 samples
	/// for the 40° blur.
	/// </summary>
	public float sampleDensity = 512f;
	public float filterKernelPower = 2f;
	public float minRadiusFactor1 = 0.8f;
	public float minRadiusFactor2 = 0.8f;
	public float minRadiusFactor3 = 0.8f;
	/// <summary>
	/// Exponent for the alpha curve; values below 1 raise faint alpha.
	/// </summary>
	public float alphaCorrectionCurvePower = 0.5f;

	private struct ThreadParams
	{
		public Sampler sampler;
		public int x0;
		public int y0;
		public int width;
		public int height;
		public Color[] dstTexels;
		public int stride;
		public int sampleCount;
		public float minRadiusFactor;
		public float maxAngle;

		public ThreadParams(
			Sampler sampler,
			int x0,
			int y0,
			int width,
			int height,
			Color[] dstTexels,
			int stride,
			int sampleCount,
			float minRadiusFactor,
			float maxAngle)
		{
			this.sampler = sampler;
			this.x0 = x0;
			this.y0 = y0;
			this.width = width;
			this.height = height;
			this.dstTexels = dstTexels;
			this.stride = stride;
			this.sampleCount = sampleCount;
			this.minRadiusFactor = minRadiusFactor;
			this.maxAngle = maxAngle;
		}
	}
	
	private class Sampler
	{
		private readonly Color[] _texels;
		private readonly int _widthMinusOne;
		private readonly int _heightMinusOne;
		private readonly float _fWidth;
		private readonly float _fHeight;
		private readonly int _baseOffset;
		private readonly int _stride;
		private readonly Color _emptyColor = new Color(0, 0, 0, 0);

		public Sampler(Color[] texels, int width, int height, int baseOffset, int stride)
		{
			_texels = texels;
			// Bounds are one less than the size to leave room for the +1 neighbour in the bilinear
			// fetch.
			_widthMinusOne = width - 1;
			_heightMinusOne = height - 1;
			_fWidth = width;
			_fHeight = height;
			_baseOffset = baseOffset;
			_stride = stride;
		}

		public Color fetchBilinear(float u, float v)
		{
			// Maps uv to texel space with texel centres on half-integers: u 0.5 at width 256 gives
			// 127.5, which blends texels 127 and 128 equally.
			var fU = u * _fWidth - 0.5f;
			var fV = v * _fHeight - 0.5f;
			var iU = (int)fU;
			var iV = (int)fV;

			// Samples whose 2×2 footprint would leave the source quadrant return transparent black
			// instead of reading a neighbouring quadrant.
			if (iU >= 0 &&
				iU < _widthMinusOne &&
				iV >= 0 &&
				iV < _heightMinusOne)
			{
				var weightU = fU - iU;
				var weightV = fV - iV;

				// baseOffset jumps to the quadrant's first texel, and stride is the full texture
				// width, so each row step crosses the whole image.
				var offset = _baseOffset + iV * _stride + iU;
				var offset2 = offset + _stride;

				var cr0 = Color.Lerp(_texels[offset], _texels[offset + 1], weightU);
				var cr1 = Color.Lerp(_texels[offset2], _texels[offset2 + 1], weightU);
				var result = Color.Lerp(cr0, cr1, weightV);

				return result;
			}

			return _emptyColor;
		}
	}

	public void generate()
	{
		if (SourceTexture == null)
		{
			return;
		}

		var startTime = Time.realtimeSinceStartup;
		var texels = SourceTexture.GetPixels();
		// Reads stay within the source quadrant and the threads write only the other three, so the
		// shared array is never read and written at the same place.
		var sampler = new Sampler(
			texels,
			SourceTexture.width / 2,
			SourceTexture.height / 2,
			SourceTexture.width * SourceTexture.height / 2,
			SourceTexture.width
		);
		var threadWidth = SourceTexture.width / 2;
		var threadHeight = SourceTexture.height / 2;

		var thread1 = fillRectThread(
			sampler,
			threadWidth,
			threadHeight,
			threadWidth,
			threadHeight,
			texels,
			SourceTexture.width,
			(int)(sampleDensity * SpinAngle1 / 360f),
			minRadiusFactor1,
			SpinAngle1
		);
		var thread2 = fillRectThread(
			sampler,
			0,
			0,
			threadWidth,
			threadHeight,
			texels,
			SourceTexture.width,
			(int)(sampleDensity * SpinAngle2 / 360f),
			minRadiusFactor2,
			SpinAngle2
		);
		var thread3 = fillRectThread(
			sampler,
			threadWidth,
			0,
			threadWidth,
			threadHeight,
			texels,
			SourceTexture.width,
			(int)(sampleDensity * SpinAngle3 / 360f),
			minRadiusFactor3,
			SpinAngle3
		);

		// Pixels are written back only after all three threads have finished.
		thread1.Join();
		thread2.Join();
		thread3.Join();

		SourceTexture.SetPixels(texels);
		// Apply(true, true) rebuilds mipmaps and makes the texture unreadable, and GetPixels in a
		// later call needs a readable texture.
		SourceTexture.Apply(true, true);

		var endTime = Time.realtimeSinceStartup;

		Debug.Log("Wheel spin generator: " + (endTime - startTime) + " s");
	}

	private Thread fillRectThread(
		Sampler sampler,
		int x0,
		int y0,
		int width,
		int height,
		Color[] dstTexels,
		int stride,
		int sampleCount,
		float minRadiusFactor,
		float maxAngle)
	{
		var th = new Thread(fillRect);

		// At least one sample is used, so the kernel and 1/sampleCount are always defined.
		th.Start(new ThreadParams(
			sampler,
			x0,
			y0,
			width,
			height,
			dstTexels,
			stride,
			Mathf.Max(sampleCount, 1),
			minRadiusFactor,
			maxAngle
		));

		return th;
	}

	private void fillRect(object input)
	{
		var threadParams = (ThreadParams)input;
		var sampler = threadParams.sampler;
		var x0 = threadParams.x0;
		var y0 = threadParams.y0;
		var width = threadParams.width;
		var height = threadParams.height;
		var dstTexels = threadParams.dstTexels;
		var stride = threadParams.stride;
		var sampleCount = threadParams.sampleCount;
		var minRadiusFactor = threadParams.minRadiusFactor;
		var maxAngle = threadParams.maxAngle;
		var invSampleCount = 1f / sampleCount;

		var filterKernel = new float[sampleCount];
		{
			var sum = 0f;

			for (var i = 0; i < sampleCount; ++i)
			{
				// Weights fall from n^p for the first sample to 1 for the last and are then scaled
				// to sum to 1; with n 3 and power 2 they are 9, 4 and 1 over 14.
				var weight = Mathf.Pow(sampleCount - i, filterKernelPower);

				filterKernel[i] = weight;
				sum += weight;
			}

			var invSum = 1f / sum;

			for (var i = 0; i < sampleCount; ++i)
			{
				filterKernel[i] *= invSum;
			}
		}

		// Per-sample rotation step, applied by incremental rotation with its cos and sin so the
		// inner loop needs no trigonometry per sample.
		var dAngle = -maxAngle * Mathf.Deg2Rad * invSampleCount;
		var cos = Mathf.Cos(dAngle);
		var sin = Mathf.Sin(dAngle);
		var invWidth = 1f / width;
		var invHeight = 1f / height;
		// The texel centre relative to the quadrant centre in uv units, running from half a texel
		// past −0.5 to half a texel short of 0.5.
		var halfUpperBound = 0.5f * invHeight - 0.5f;

		for (var yy = 0; yy < height; ++yy)
		{
			var halfRightBound = 0.5f * invWidth - 0.5f;

			for (var xx = 0; xx < width; ++xx)
			{
				var radius = Mathf.Sqrt(halfRightBound * halfRightBound + halfUpperBound * halfUpperBound);
				var angle = Mathf.Atan2(halfUpperBound, halfRightBound);
				var cosAngle = Mathf.Cos(angle);
				var sinAngle = Mathf.Sin(angle);
				// The radius grows by (1 − minRadiusFactor)/n of its start per sample; with factor
				// 0.8 the last sample lies about 20% farther out.
				var radiusStep = radius * (1f - minRadiusFactor) * invSampleCount;
				var effectColor = new Color(0, 0, 0, 0);

				for (var i = 0; i < sampleCount; ++i)
				{
					// The sample point is the current polar position mapped back to 0..1 around
					// the centre; the first sample is the texel itself.
					var u = 0.5f + radius * cosAngle;
					var v = 0.5f + radius * sinAngle;
					// The new cosine is held in tempCos so the sine update still uses the old
					// cosine.
					var tempCos = cosAngle * cos - sinAngle * sin;

					sinAngle = sinAngle * cos + cosAngle * sin;
					cosAngle = tempCos;

					radius += radiusStep;
					effectColor += filterKernel[i] * sampler.fetchBilinear(u, v);
				}

				// The threshold is 1/256; lower alpha is set to zero. Above it, colour is scaled
				// so alpha becomes a^p; with a 0.25 and power 0.5, alpha becomes 0.5 and the RGB
				// values double.
				if (effectColor.a > 0.00390625f)
				{
					var alphaFactor = Mathf.Pow(effectColor.a, alphaCorrectionCurvePower) / effectColor.a;

					effectColor *= alphaFactor;
				}
				else
				{
					effectColor.a = 0;
				}
				
				// Writes into this thread's own quadrant of the full-width array.
				dstTexels[(yy + y0) * stride + xx + x0] = effectColor;
				halfRightBound += invWidth;
			}

			halfUpperBound += invHeight;
		}
	}
}
