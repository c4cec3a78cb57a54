using System.Collections;
using UnityEngine;

/// <summary>
/// A texture widget that shows a picture downloaded from an address.
/// </summary>
public class UIWebTexture : UITexture
{
	string url;

	/// <summary>
	/// Loading the address already shown does nothing; a failed download is logged and may be
	/// tried again.
	/// </summary>
	public void Load(string address)
	{
		if (url == address)
			return;
		url = address;
		StartCoroutine(LoadTexture(address));
	}

	IEnumerator LoadTexture(string address)
	{
		WWW www = new WWW(address);
		while (!www.isDone)
			yield return null;

		// A later Load replaced this address while it was downloading.
		if (url != address)
			yield break;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(www.error);
			url = null;
			yield break;
		}
		mainTexture = www.texture;
	}
}
