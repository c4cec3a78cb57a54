using UnityEngine;

/// <summary>
/// Holds on and off icons only; nothing here switches them.
/// </summary>
public class SkidIcon : MonoBehaviour {
	
	public UISprite offIcon;
	public UISprite onIcon;
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	
}
