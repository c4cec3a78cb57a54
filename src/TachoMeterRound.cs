/*
 * Drives a round tachometer for the player car. Each frame it sets fill amounts from rpm fractions
 * and rotates the needle.
 */
using UnityEngine;

public class TachoMeterRound : MonoBehaviour {
	public UISprite arrow;
	public UISprite tacho;
	public UISprite redZone;	
	public UISprite greenZone;
	
	CarDragRace playerCar;
	void OnEnable () {
		playerCar = CarDragRace.holder.Resolve("player");
		carRpm = playerCar.rpmInterpolator;
	}
	
	CarRpmInterpolator carRpm;
	void Update () {
		var maxRpmVal = carRpm.maxRpm;
		var greenWidth = carRpm.greenZoneWidth;
		var optimal = carRpm.optimal;
		var rpmVal = carRpm.rpm;
		
		tacho.fillAmount = rpmVal / maxRpmVal; ;
		redZone.fillAmount = (maxRpmVal-optimal)/maxRpmVal;
		// The green fill includes the red part and reaches greenWidth further down.
		greenZone.fillAmount = (maxRpmVal - optimal+greenWidth)/maxRpmVal;
		
		// The needle sweeps 180 degrees. At 0 rpm it is at 90, at half max at 0, and at max rpm at
		// -90.
		float angle = (0.5f - rpmVal / maxRpmVal)*180.0f;
		arrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);

	}
}
