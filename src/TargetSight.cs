/*
 * Overlays an aiming sight on a 3D target and scores shots. Each frame the target's screen
 * position is mapped into the UI camera's space, and the sight is shaken around it. OnShot chooses
 * a sound from the distance between the sight and the back sight.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetSight : MonoBehaviour {
	public GameObject target;
	public GameObject backSight;
	public GameObject sight;
	public Camera nguiCamera;
	
	public UILabel countLabel;
	
	public AnimationCurve random = new AnimationCurve ();
	public List<float> zones = new List<float>();
	
	public List<AudioClip> appearnceSounds = new List<AudioClip>();
	public List<AudioClip> perfectShot = new List<AudioClip>();
	public List<AudioClip> goodShot = new List<AudioClip>();
	public List<AudioClip> missShot = new List<AudioClip>();
	
	
	float elapsed;
	
	public bool showBacksight = true;
	
	void OnEnable () {
		elapsed = 0f;
		AudioTools.PlayRandomSound(appearnceSounds);
	}
	
	void Update () {
		elapsed += Time.deltaTime;
		
		backSight.SetActive(showBacksight && target != null);
		sight.SetActive(target != null);
		
		if (!target) return;
		
		// The main camera's screen point is converted through the UI camera. The UI camera's z is
		// kept so the sight sits on its plane.
		Vector3 pos = Camera.main.WorldToScreenPoint(target.transform.position);
		
		Vector3 worldPos = nguiCamera.ScreenToWorldPoint(pos);
		worldPos.z = nguiCamera.transform.position.z;
		
		backSight.transform.position = worldPos;
		sight.transform.position = worldPos;
		
		var shake = random.Evaluate(elapsed);
		// The shake amplitude follows the curve over time since enable. Elapsed time is used as
		// the angle, so the offset circles the target.
		var shakeVal = new Vector3(Mathf.Cos (elapsed)*shake, Mathf.Sin (elapsed)*shake, 0);
		sight.transform.localPosition+= shakeVal;
	}
	
	
	public void OnShot () {
		var idx = GetCurrentZoneIdx();
		switch (idx) {
		case 0:
			AudioTools.PlayRandomSound(perfectShot);
			break;
			
		case 1:
			AudioTools.PlayRandomSound(goodShot);
			break;
			
		default:
			AudioTools.PlayRandomSound(missShot);
			break;
		}
	}
	
	/// <summary>
	/// Returns the first zone whose radius exceeds the distance, or the zone count if none does.
	/// With zones 10 and 30, a distance of 5 gives 0 (perfect), 20 gives 1 (good) and 40 gives 2
	/// (miss).
	/// </summary>
	public int GetCurrentZoneIdx () {
		var dist = Vector3.Distance(backSight.transform.localPosition, sight.transform.localPosition);
		
		for (var i=0;i<zones.Count;i++) {
			if (dist<zones[i])
			{
				return i;			
			}
		}
		
		return zones.Count;
	}
}
