/*
 * When the object starts, it picks a random clip from sounds and plays it on the attached
 * AudioSource. Volume and pitch are scaled by curves sampled at the player car's current speed. A
 * clip chosen last by any instance is not chosen again straight away.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundParamsByCarSpeed : MonoBehaviour {
	
	/// <summary>
	/// Static, so every instance shares it.
	/// </summary>
	private static AudioClip lastPlayed;
    public List<AudioClip> sounds = new List<AudioClip>();
	public AnimationCurve volume;  
	public AnimationCurve pitch;
	
	void Start () 
	{
		if(!GetComponent<AudioSource>() || !Settings.Instance.soundEnabled)
		{
            return;
		}

		CarDragRace player = CarDragRace.holder.Resolve("player");
		float speed = player.carX.speedKMH;
		
        if(sounds.Count < 1)
		{
            // With an empty list it only stops the source.
            GetComponent<AudioSource>().Stop();
            return;
        }
        
		float v = volume.Evaluate(speed);
        float p = pitch.Evaluate(speed);
        
        int pos = Random.Range(0, sounds.Count);
        if(lastPlayed == sounds[pos] && sounds.Count > 1)
        {
            // It draws from the Count-1 other indices and steps past pos, so for Count 3 and pos
            // 1, pos2 1 becomes 2.
            int pos2 = Random.Range(0, sounds.Count - 1);
            pos = pos2 >= pos ? pos2 + 1 : pos2;
        }
        
        lastPlayed = sounds[pos];
        
        GetComponent<AudioSource>().clip = lastPlayed;
        GetComponent<AudioSource>().volume *= CarSound.AudioClipExt.VolumeConvert(v);
        GetComponent<AudioSource>().pitch *= CarSound.AudioClipExt.VolumeConvert(p);
        GetComponent<AudioSource>().Play();
	}
}
