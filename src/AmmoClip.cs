/*
 * Counts shots spent from a row of ammo sprites. UsePatron plays ammoFx on the next unspent sprite
 * and refuses once the clip is empty. Reload replays the clip on every sprite with its extra flag
 * false and zeroes the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmmoClip : MonoBehaviour {
	public List<UISprite> ammo = new List<UISprite>();
	public AnimationClip ammoFx;
	
	int usedAmmoCount;
	
	int ammoCapacity {
		get {
			return ammo.Count - 1;
		}
	}
	
	public bool isEmpty {
		get { 
			return usedAmmoCount >= ammoCapacity;
		}
	}
	
	public bool UsePatron () {
		if (isEmpty) return false;
		
		// Sprites are spent from the end. With 5 sprites, shots animate indices 4, 3, 2 and 1,
		// then isEmpty turns true, so index 0 is never played here.
		ammo[ammoCapacity-usedAmmoCount].GetComponent<Animation>().PlayExt(ammoFx);
		usedAmmoCount++;
		
		return true;
	}
	
	public void Reload () {
		ammo.ForEach (p => {
			p.GetComponent<Animation>().PlayExt(ammoFx, false);
		});
		usedAmmoCount = 0;
	}
	
	public void SetBtnBkg(bool show){
			
	}
}
