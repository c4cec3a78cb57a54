/*
 * Shows or hides the car shower's "shadow_garage" child according to disableShadow. Start and
 * OnEnable apply this only when activateOnEnable is set. Update retries each frame until the
 * shadow child has been found once, whatever that flag is.
 */
using UnityEngine;

public class WrapWorkshopInitializer : MonoBehaviour
{
	CarShower carShower;

	public bool activateOnEnable;
	public bool disableShadow;

	bool activated;

	void ResolveDependencies()
	{
		carShower = CarShower.holder.Resolve();
	}

	void Start()
	{
		ResolveDependencies();

		if (!activateOnEnable)
			return;
		var shadow = carShower.gameObject.GetFirstChildByName("shadow_garage");
		if (shadow != null)
		{
			shadow.SetActive(!disableShadow);
			activated = true;
		}
	}

	void OnEnable()
	{
		// Clearing activated lets Update apply the shadow setting again after each enable.
		activated = false;
		if (carShower)
			carShower.Reset();
		// On the first enable carShower is still unresolved, because Start runs after OnEnable.
		if (carShower == null || !activateOnEnable)
			return;
		var shadow = carShower.gameObject.GetFirstChildByName("shadow_garage");
		if (shadow != null)
		{
			shadow.SetActive(!disableShadow);
		}
	}
	void Update()
	{
		if (carShower == null || activated)
			return;
		var shadow = carShower.gameObject.GetFirstChildByName("shadow_garage");
		if (shadow != null)
		{
			shadow.SetActive(!disableShadow);
			activated = true;
		}
	}
}
