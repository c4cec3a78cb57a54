/*
 * Shows the HudTip registered under the plain tip type name when the player's car enters a trigger
 * volume, using this component's tipTime. On disable, it hides the tip if this component showed
 * it.
 */
using UnityEngine;
using dependency;

public class VolumeTipEvent : MonoBehaviour
{

	public Collider volume;
	public HudTip.TipType tipType;
	public float tipTime = 2f;
	
	HudTip tip = null;
	bool isVisible = false;
	
	// Use this for initialization
	void Start ()
	{
		// Setup waits for the loading screen to finish, so both the trigger hookup and the tip
		// lookup happen after loading.
		if (LoadingScreen.loadingInProgress)
		{
			LoadingScreen.onLoadFinish += StartImpl;
		}
		else
		{
			StartImpl();
		}
	}
	
	void StartImpl()
	{
		volume.SetupTriggerReaction(OnEnter);
		this.ResolveObject<HudTip>(out tip, tipType.ToString());
		isVisible = false;
	}
	
	void OnEnter(Collider c)
	{
		CarDragRace car = c.GetComponent<CarDragRace>();
		if (car != null && car.isPlayerCar)
		{
			isVisible = true;
			if (tip)
			{
				tip.tipTime = tipTime;
				tip.Show();
			}
		}
	}
	
	void OnDisable()
	{
		if (isVisible)
		{
			if (tip)
			{
				tip.Hide();
			}
			isVisible = false;
		}
	}
	
	void OnDestroy()
	{
		// Removing a handler that was never added leaves the event unchanged.
		LoadingScreen.onLoadFinish -= StartImpl;
		volume.UnsetupTriggerReaction(OnEnter);
	}
}
