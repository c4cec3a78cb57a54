/*
 * Plays one FxSet at a time on an attach point. Start stops the previous effect and then plays the
 * new one; a prefab flagged duplicate is cloned once and that clone is reused on later starts.
 * Pause and Play toggle the effect through the FxSet's own Stop and Play.
 */
using System.Collections.Generic;
using UnityEngine;

public class FxContainer
{
	FxSet fx;
	Dictionary<FxSet, FxSet> instances = new Dictionary<FxSet, FxSet>();
	
	bool paused;
	
	Transform attachPoint;
	
	
	public FxContainer(Transform attachPoint)
	{
		this.attachPoint = attachPoint;
	}
	
	public void Move(Vector3 pos, Quaternion rot)
	{
		attachPoint.rotation = rot;
		attachPoint.position = pos;
	}

    public void Move(Vector3 pos, Vector3 fwd)
    {
        attachPoint.forward = fwd;
        attachPoint.position = pos;
    }
	
	public void Start(FxSet fx)
	{
		Stop();

		var newFx = fx;

		// With duplicate unset, the given FxSet itself is reparented and played.
		if(fx && fx.duplicate && !instances.TryGetValue(fx, out newFx)) 
		{
			newFx = GameObject.Instantiate(fx.gameObject).GetComponent<FxSet>();
			instances[fx] = newFx;
		}
		this.fx = newFx;

		if(newFx != null)
		{
			if(attachPoint != null)
			{
				newFx.transform.parent = attachPoint;
				newFx.transform.localPosition = Vector3.zero;
			}
			
			newFx.Play();
		}
		
		paused = false;
	}
	
	public void Stop()
	{
		if(fx != null)
		{
			fx.Stop();
		}
	}
	
	public void Play()
	{
		if(paused && fx != null)
		{
			paused = false;
			fx.Play();
		}
	}
	
	public void Pause()
	{
		if(!paused && fx != null)
		{
			paused = true;
			fx.Stop();
		}
	}
}
