/*
 * Shares a local image file through the Instagram app on Android by building intents through
 * Unity's Java bridge. Post returns in the editor and on an empty path. Otherwise Share looks up
 * Instagram's launch intent. If the app is missing, it opens the app's store page. If the app is
 * present, it sends an ACTION_SEND intent limited to Instagram's package, with the file as
 * EXTRA_STREAM and read permission granted.
 */
using UnityEngine;

public static class Instagram
{
	public static void Post(string photoURL)
	{
		Debug.Log("Instagram share! url => " + photoURL);
		
		if(Application.isEditor)
		{
			Debug.LogError("Share logic is not implemented in Editor");
			return;
		}
		if(string.IsNullOrEmpty(photoURL))
		{
			Debug.LogError("photoURL is empty!");
			return;
		}
		Share(photoURL);
	}

	private static void Share(string photoURL) 
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaClass intentObj = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");

		AndroidJavaObject packageManager = unityActivity.Call<AndroidJavaObject> ("getPackageManager");
		AndroidJavaObject launchIntent = null;

		// An exception from the lookup is logged, and launchIntent stays null, so the missing-app
		// path below runs.
		try {
			launchIntent = packageManager.Call<AndroidJavaObject> 
				("getLaunchIntentForPackage", new object[]{"com.instagram.android"});
		} catch (System.Exception e) {
            Debug.LogError("Instagram " + e.Message);
		}

		if (launchIntent == null)
		{
			//instagram is not installed!
			Debug.LogError("instagram is not installed!!");
			Debug.LogError("SET!  " + photoURL);
			intent.Call<AndroidJavaObject>("setAction",intentObj.GetStatic<string>("ACTION_VIEW"));
			// FLAG_ACTIVITY_NEW_TASK lets the store page open as its own task.
			intent.Call<AndroidJavaObject>("addFlags", intentObj.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK"));
			AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uri.CallStatic<AndroidJavaObject>("parse", "market://details?id=com.instagram.android");
			
			intent.Call<AndroidJavaObject>("setData", uriObject);
			unityActivity.Call("startActivity", intent);

		}
		else
		{
			intent.Call<AndroidJavaObject>("setPackage", "com.instagram.android");
			
			intent.Call<AndroidJavaObject>("setAction",intentObj.GetStatic<string>("ACTION_SEND"));
			
			AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uri.CallStatic<AndroidJavaObject> ("parse", "file://" + photoURL);
			
			intent.Call<AndroidJavaObject>("addFlags", intentObj.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION"));
			intent.Call<AndroidJavaObject>("setType", "image/*");
			intent.Call<AndroidJavaObject>("putExtra", intentObj.GetStatic<string>("EXTRA_STREAM"), uriObject);
			unityActivity.Call("startActivity", intent);
		}
	}
}
