/*
 * Builds a URL-style base path to the streaming assets folder for the running platform, always
 * ending in a slash so file names can be appended.
 */
using UnityEngine;

public static class StreamingAssetsFolder {
	public static string url {
		get {
			string url = string.Empty;
			if (Application.platform == RuntimePlatform.Android) {
				url = "jar:file://" + Application.dataPath + "!/assets";
			
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				url =  Application.dataPath + "/Raw";
			} else {
				url = "file://" + Application.streamingAssetsPath;
			}
			url += "/";
			return url;
		}
	}
}
