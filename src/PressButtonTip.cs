/*
 * Copies whether a button's ButtonState component is enabled onto the HudTip registered under the
 * plain tip type name. The tip is shown with no auto-hide while the button is enabled, and hidden
 * otherwise.
 */
using dependency;
using UnityEngine;

public class PressButtonTip : MonoBehaviour
{
	public HudTip.TipType tipType;

	public GameObject button;
	private ButtonState buttonState;
	
	private HudTip tip;
	
	void OnEnable()
	{	
		// The key has no player id, so only a tip registered with player id 0 is found.
		this.ResolveObject<HudTip>(out tip, tipType.ToString());
		
		buttonState = button.GetComponent<ButtonState>();
		if (!buttonState)
			buttonState = button.gameObject.AddComponent<ButtonState>();
		
		UpdateVisibility();
	}
	
	void Update()
	{
		UpdateVisibility();
	}
	
	void UpdateVisibility()
	{
		if (!tip)
			return;
		
		if (tip.isVisible != buttonState.enabled)
		{
			if (buttonState.enabled)
			{
				// Zero turns off the HudTip auto-hide timer. The change stays on the shared tip
				// after this component is disabled.
				tip.tipTime = 0;
				tip.Show();
			}
			else
			{
				tip.Hide();
			}
		}
	}
	
	void OnDisable()
	{
		if ((tip != null) && tip.isVisible)
		{
			tip.Hide();
		}
	}
}
