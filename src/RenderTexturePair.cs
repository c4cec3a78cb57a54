/*
 * Holds two temporary render textures of the same size for ping-pong passes. Create must come
 * before Swap or Release.
 */
using UnityEngine;

public class RenderTexturePair
{
	
	public RenderTexturePair () {}

	public RenderTexture First { get; private set; }
	public RenderTexture Second { get; private set; }
	
	public int Width { get; private set; }
	public int Height { get; private set; }
	
	public void Create (int width, int height, RenderTextureFormat format)
	{
		First = RenderTexture.GetTemporary(width, height, 0, format);
		Second = RenderTexture.GetTemporary(width, height, 0, format);
		Width = width;
		Height = height;
	}
	
	public void Release ()
	{
		RenderTexture.ReleaseTemporary(First);
		RenderTexture.ReleaseTemporary(Second);
	}
	
	public void Swap ()
	{
		var temp = Second;
		Second = First;
		First = temp;
		// After the swap, the old First becomes Second and its contents are discarded, so only
		// First keeps the last result.
		Second.DiscardContents();
	}
}
