using UnityEngine;


// here we operate in units of screens (pixels) and applications (clip space)
// [-1..1]<-------------CLIP SPACE [-2..2]----------->[-1..1] [ZERO can lay out of these bounds!]
//                                                              [ok for clipspace, clamped for viewports]
// Texcoords<------PIXELSPACE------>TEXCOORD--------->Pixels [-1, Width + 1]
//         [ 1 / width, 1 / height]          [ width, height]
//

// These transformations also support texel clipping.
// For that to work, clipSpaceClipping should always be [1f, 1f, width - clipWidth, clipHeight - clipWidth]. .zw parameters are in pixels!

public static class PixelToPixel
{
	// for texcoord -> vtx calculations, see game client

	public static Vector4 PixelToClipSpace(int width, int height)
	{
		Vector4 result;

		// On Metal y points down, so the y scale is negated and its offset becomes +1.
		if (GpuInfo.isMetalApi)
		{
			result.x = 2f / (float)width;
			result.y = -2f / (float)height;
			result.z = -1f;
			result.w = 1f;
		}
		else
		{
			result.x = 2f / (float)width;
			result.y = 2f / (float)height;
			result.z = -1f;
			result.w = -1f;
		}

		return result;
	}

	public static Vector4 TexelToTexcoord(int width, int height)
	{
		Vector4 result;

		result.x = 1f / (float)width;
		result.y = 1f / (float)height;
		result.z = 0f;
		result.w = 0f;

		return result;
	}

	/// <summary>
	/// Applies transform1 first, then transform2: x' = (x*t1.x + t1.z)*t2.x + t2.z.
	/// </summary>
	public static Vector4 CombineTransforms(Vector4 transform1, Vector4 transform2)
	{
		Vector4 result;

		result.x = transform1.x * transform2.x;
		result.y = transform1.y * transform2.y;
		// e.g. t1 = (1,1,3,0) and t2 = (0.5,...,0) shift by 3 texels then scale, giving an offset
		// of 1.5.
		result.z = transform1.z * transform2.x + transform2.z;
		result.w = transform1.w * transform2.y + transform2.w;

		return result;
	}

	public static Vector2 ApplyTransform(Vector4 transform, Vector2 val)
	{
		Vector2 result;

		result.x = val.x * transform.x + transform.z;
		result.y = val.y * transform.y + transform.w;

		return result;
	}

	public static Vector2 ApplyTransform(Vector4 transform, float x, float y)
	{
		Vector2 result;

		result.x = x * transform.x + transform.z;
		result.y = y * transform.y + transform.w;

		return result;
	}
}
