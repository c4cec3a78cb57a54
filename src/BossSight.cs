/*
 * Moves the target and sight sprites to BulletBar's UI positions while aiming is visual and health
 * is above zero, and animates ammo icons when the charge count changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossSight : MonoBehaviour 
{
	private CarDragRace player;
	
	public UISprite target;
	public UISprite sight;
	public List<UISprite> ammo = new List<UISprite>();
	public AnimationClip ammoAnim;
	
	private BulletBar bulletBar;
	
	private int ammoNum;
	
	void Start ()
	{
		player = CarDragRace.holder.Resolve("player");
		bulletBar = player.GetController<BulletBar>();
		ammoNum = bulletBar.CurrentState.chargesLeft;
	}
	
	void Update ()
	{
		if (bulletBar != null)
		{
			var bs = bulletBar.CurrentState;
			
			bool visible = bs.visualAiming && bs.health > 0;
			
			target.gameObject.SetActive(visible);
			sight.gameObject.SetActive(visible);
			if (visible)
			{
				var p = bs.targeUIPos;
				// Keeps each sprite's own z, so only x and y follow the state.
				p.z = target.transform.position.z;
				target.transform.position = p;
				p = bs.aimUIPos;
				p.z = sight.transform.position.z;
				sight.transform.position = p;
			}
			
			if (ammoNum != bs.chargesLeft)
			{
				// Only icons between the old and new counts animate, clamped to the list: 4 to 2
				// plays icons 2 and 3 with false, and 2 to 4 plays them with true.
				int from   = Mathf.Clamp(Mathf.Min(ammoNum, bs.chargesLeft), 0, ammo.Count);
				int to     = Mathf.Clamp(Mathf.Max(ammoNum, bs.chargesLeft), 0, ammo.Count);
				
				for (int i = from; i < to; ++i)
					ammo[i].GetComponent<Animation>().PlayExt(ammoAnim, ammoNum < bs.chargesLeft);
				
				ammoNum = bs.chargesLeft;
			}
		}
	}
}
