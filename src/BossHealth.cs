/*
 * Shows the boss health bar as a row of blocks that follows the boss on screen and animates when
 * the player's BulletBar reports a new health value. Start must run first, since it resolves the
 * boss, player and BulletBar and reads the starting health. Each LateUpdate reads
 * BulletBar.CurrentState and either places the bar over the boss or parks it far off-screen. It
 * then compares health with the previous frame's value. A change runs UpdateHealthBlocks, which
 * picks a ColorState for the old and new health and plays drop or recolor clips on the affected
 * blocks.
 */
using UnityEngine;
using System.Collections.Generic;
using dependency;

public class BossHealth : MonoBehaviour
{
	private CarDragRace boss, player;
	public UIWidget bossHealth, bossHealthVisual;
	public Camera nguiCamera;
	public float widget3dOffsetFactor;
	public List<UIWidget> healthBlocks = new List<UIWidget>();
	
	[System.Serializable]
	public class ColorState
	{
		public AnimationClip dropBlockAnim, recolorBlockAnim;
		public int val;
	}
	public List<ColorState> colorStates = new List<ColorState>();
	
	void ResolveDependencies()
	{
		boss      = CarDragRace.holder.Resolve("opponent1");
		player    = CarDragRace.holder.Resolve("player");
	}
	
	/// <summary>
	/// The number of color states serves as maximum health; Start uses it to seed lastHealth.
	/// </summary>
	private int maxHealth { get { return colorStates.Count; } }

	public int health;
    private int lastHealth;

	public float widgetOffsetFactor = 1.2f;
	
	Vector3 far = new Vector3(-10000, -10000, 0);
	
	private BulletBar bulletBar;

	/// <summary>
	/// True while any block's animation is playing, so the bar stays on screen after health hits
	/// zero until the last clip ends.
	/// </summary>
	private bool isPlayingAnim
	{
		get
		{
			foreach (UIWidget blk in healthBlocks)
			{
				if (blk.GetComponent<Animation>() != null && blk.GetComponent<Animation>().isPlaying)
					return true;
			}
			return false;
		}
	}
	
	void Start ()
	{
		ResolveDependencies();
		DependencyInjectionExt.RegisterDependency<BossHealth>(this, string.Empty);
        lastHealth = maxHealth;
        bulletBar = player.GetController<BulletBar>();
		
		health = bulletBar.CurrentState.health;
	}

	void OnDestroy()
	{
		DependencyInjectionExt.UnregisterDependency<BossHealth>(this, string.Empty);
	}
	
	void LateUpdate()
	{
		var currentState = bulletBar.CurrentState;
		
        // The bar is shown while alive with the HUD on, or at zero health while block animations
        // still run.
        bool asBossState = (currentState.health > 0 && currentState.hudEnabled) || (currentState.health <= 0 && isPlayingAnim);
		
		if (Camera.main != null && bossHealth != null && boss != null)
		{
			if (asBossState)
			{
				Vector3 screenPosition = Camera.main.WorldToScreenPoint(
                    boss.transform.position + widget3dOffsetFactor * Vector3.up);
				// Lowers the bar in screen pixels by the taller widget's height times
				// widgetOffsetFactor, then converts through the NGUI camera.
				screenPosition.y -= widgetOffsetFactor * Mathf.Max(bossHealthVisual.height, bossHealth.height);
				Vector3 worldPosition = nguiCamera.ScreenToWorldPoint(screenPosition);
				bossHealth.transform.position = worldPosition;
			}
			else
			{
				// Parking the widget far away hides it without deactivating it.
				bossHealth.transform.position = far;
			}
		}
		
		if (bulletBar)
		{
			health = currentState.health;
		}
		
        if(lastHealth != health)
        {
            UpdateHealthBlocks();
        }
        lastHealth = health;
	}

    private void UpdateHealthBlocks()
    {
        
		ColorState lastState = getColorStateByHealth(lastHealth);
		ColorState currentState = getColorStateByHealth(health);
		
		bool isChangingColor = currentState != lastState;
        bool isDamaged = lastHealth > health;

        if(isDamaged)
        {
            // On damage, only blocks that existed before are touched: going from 5 to 3, indices 0
            // to 2 recolor if the color state changed, and indices 3 and 4 play the drop clip.
            for(int i = 0; i < Mathf.Min(lastHealth, healthBlocks.Count); ++i)
            {
                if(i + 1 <= health)
                {
					if (isChangingColor)
					{
						healthBlocks[i].GetComponent<Animation>().PlayExt(currentState.recolorBlockAnim, false);
					}
                }
                else
                {
                    healthBlocks[i].GetComponent<Animation>().PlayExt(currentState.dropBlockAnim, false);
                }
            }
        } 
        else
        {
            // On healing, existing blocks recolor on a state change, and new indices play the drop
            // clip with true: going from 2 to 4, indices 2 and 3.
            for(int i = 0; i < Mathf.Min(health, healthBlocks.Count); ++i)
            {
                if(i + 1 <= lastHealth)
                {
					if (isChangingColor)
					{
						healthBlocks[i].GetComponent<Animation>().PlayExt(currentState.recolorBlockAnim, true);
					}
                }
                else
                {
                    healthBlocks[i].GetComponent<Animation>().PlayExt(currentState.dropBlockAnim, true);
                }
            }
        }
    }
	
	private ColorState getColorStateByHealth(int health)
	{
		// Takes the first state whose val is at most health and falls back to the last entry. With
		// vals 5, 3, 1, health 4 picks the val-3 entry and health 0 picks the last.
		int index = colorStates.FindIndex(state => state.val <= health);
		if (index < 0)
			return colorStates[colorStates.Count - 1];
		return colorStates[index];
	}
}
