/*
 * Each LateUpdate checks the atlas render texture. Once it reports not created, Create is called
 * every frame until it succeeds, and the atlas is then repacked at the end of that frame.
 */
using UnityEngine;
using System.Collections;

// The MonoBehaviour is required to start a coroutine.
public class LostDeviceWatcher : MonoBehaviour
{
	public RenderTexture _renderTexture;
	public FontFilterAtlas FontFilterAtlas { get; set; }

	private bool _lost;

	public void LateUpdate()
	{
		if (!FontFilterAtlas.Atlas)
			return;
		
		if (!FontFilterAtlas.Atlas.IsCreated () && !_lost)
		{
			_lost = true;
		}
		if(_lost) FontFilterAtlas.Atlas.Create();
		if(_lost && FontFilterAtlas.Atlas.IsCreated())
		{
			_lost = false;
			StartCoroutine(RepackAtlas());
		}
	}
	
	IEnumerator RepackAtlas()
	{
		yield return new WaitForEndOfFrame();
		FontFilterAtlas.RepackAtlas();
		_renderTexture = FontFilterAtlas.Atlas;
	}
}
