using UnityEngine;
using System;
using GooglePlayGames;

/// <summary>
/// Tracks an Android storage-write permission request: RequestPermission asks a Java plugin to
/// grant it, naming this GameObject and CheckGrantedPermission as the reply target, and callers
/// poll isDone and hasAccess. If the plugin call throws, the request ends at once without access.
/// </summary>
public class WriteFilePermission : MonoBehaviour {
	bool granted;
	public bool isDone;
	public bool hasAccess;

    private bool rationale = true;

	private string[] permissions = new string[] { 
		"android.permission.WRITE_EXTERNAL_STORAGE",
	};

	/// <summary>
	/// request permissions to resolve conflict and receive result through callback method.
	/// </summary>
	protected void RequestPermission ()
	{
		try {
			AndroidJavaClass jc = new AndroidJavaClass ("com.selsario.permissions.PermissionGranter");
			jc.CallStatic ("GrantPermission", new object[] { 
				3, 
				gameObject.name, 
				"CheckGrantedPermission", 
				permissions
			});
		}
		catch (Exception ex) {
			Debug.LogException (ex);
			
			hasAccess = false;
			isDone = true;
		}
	}

	/// <summary>
	/// hasAccess is true for "PERMISSION_GRANTED" or "PERMISSION_RATIONALE"; any other answer sets
	/// rationale false and gives no access.
	/// </summary>
	private void CheckGrantedPermission (string answer)
	{
		granted = answer == "PERMISSION_GRANTED";

	    if (!granted)
		    rationale = answer == "PERMISSION_RATIONALE";
        
		Debug.Log ("InstagramPermission Answer from permissions request " + answer);
		isDone = true;
		hasAccess = granted || rationale;
	}

	/// <summary>
	/// Marks the request done with access without contacting the plugin.
	/// </summary>
	public void Check ()
	{
        isDone = true;
        hasAccess = true;
	}
}
