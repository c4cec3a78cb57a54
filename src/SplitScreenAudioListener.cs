/*
 * Drives one real AudioListener for split-screen play. Each added car's sound source is reparented
 * here, offset by its distance from its own camera, so every car sounds as heard from its viewer.
 * The listener sits at the weighted average of the camera positions. A crashed car's weight fades
 * out, shifting the listener toward the remaining cameras.
 */
using UnityEngine;
using System.Collections.Generic;

public class SplitScreenAudioListener : MonoBehaviour
{	
	public class VirtualListener {
		public Camera listener;
		public CarDragRace source;
		public float coeff = 1;

		public void UpdOffset() {
			source.csound.soundSource.transform.localPosition = source.transform.position - listener.transform.position;
		}

		public float Update() {
			UpdOffset();
			if(source.crashed) {
				// At the default speed of 1, the weight falls from 1 to 0 over one second of fixed
				// steps.
				coeff -= SplitScreenAudioListener.decreaseSpeed * Time.fixedDeltaTime;
				coeff = Mathf.Max(coeff, 0);
			}
			return coeff;
		}
	}
	
	List<VirtualListener> listeners = new List<VirtualListener>();
	private static float decreaseSpeed = 1.0f;
	public static SplitScreenAudioListener Instance {get; private set;}

	public AudioListener Listener {get; private set;}

	public void Add(Camera listener, CarDragRace source) {
		VirtualListener virtualListener = 
			new VirtualListener() {
				listener = listener,
				source = source
			};
		var orig = listener.GetComponent<AudioListener>();
		if(orig != null) {
			// The camera's own listener is disabled so only this object's listener hears.
			orig.enabled = false;
		}
		source.csound.soundSource.transform.parent = this.transform;
		virtualListener.UpdOffset();
		listeners.Add(virtualListener);
	}
	
	void Start ()
	{
		Instance = this;
		Listener = this.gameObject.GetComponent<AudioListener>();
		if(Listener == null) {
			Listener = this.gameObject.AddComponent<AudioListener>();
		}
	}

	void FixedUpdate()
	{
		float SumCoeff = 0;
		var SumVec = Vector3.zero;
		for(int i = 0; i < listeners.Count; ++i) {
			var listener = listeners[i];
			var coeff = listener.Update();
			SumVec += listener.listener.transform.position * coeff;
			SumCoeff += coeff;
		}
		// With no entries, or all weights at zero, the listener falls back to the world origin.
		if(SumCoeff > 0) {
			SumVec /= SumCoeff;
		}
		this.transform.position = SumVec;
	}
}
