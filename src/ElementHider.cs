/*
 * Deactivates its object at Start when hideOnAndroid is set and the app runs on Android.
 */
using UnityEngine;

public class ElementHider : MonoBehaviour {

	public bool hideOniOS;
	public bool hideOntvOS;
	public bool hideOnAndroid;
	
	void Start()
	{
		if(hideOniOS)
		{ 
		}
		
		if(hideOntvOS)
		{
		}

		if(hideOnAndroid && Application.platform == RuntimePlatform.Android)
			gameObject.SetActive(false);
	}

	void Update()
	{
	}
}
