/*
 * Drives a linear horizontal tachometer for the car named by carName. Each frame it updates the
 * marking and places the cursor across the marking's bounds. It sizes the red and green zones and
 * colours the cursor by rpm zone.
 */
using UnityEngine;

public class TachoMeterLine : MonoBehaviour {
	public string carName = "player";
	
	public UIWidget cursor;
	public UIWidget greenZone, redZone;
	public TachoMarking tachoMarking;
	
	public AnimatedColor cursorColor, cursorColorFx;
	public Color defaultCursorColor, greenCursorColor, redCursorColor;
	public Color defaultCursorColorFx, greenCursorColorFx, redCursorColorFx;
	
	
	CarDragRace playerCar;
	
	void OnEnable () {
		playerCar = CarDragRace.holder.Resolve(carName);
		carRpm = playerCar.rpmInterpolator;
	}
	
	CarRpmInterpolator carRpm;
	void Update () {
		var maxRpmVal = carRpm.maxRpm;
		var greenWidth = carRpm.greenZoneWidth;
		var optimal = carRpm.optimal;
		var rpmVal = carRpm.rpm;
		
		tachoMarking.maxRpm = maxRpmVal;
		tachoMarking.redZoneFill = playerCar.carX.engineRevLimiter / maxRpmVal;
		
		var bounds = tachoMarking.GetComponent<UIWidget>().CalculateBounds();

        var cursorPos = cursor.transform.localPosition;
        // The cursor moves linearly from the centre. With 6000 of 8000 rpm and a 400 wide marking,
        // x is (0.75 - 0.5) * 400 = 100.
        cursorPos.x = ((rpmVal / maxRpmVal) - 0.5f) * bounds.extents.x * 2;
        cursorPos.x = Mathf.Clamp(cursorPos.x, bounds.min.x, bounds.max.x);
        cursor.transform.localPosition = cursorPos;
        
        var hasNextGear = playerCar.carX.gear < playerCar.carX.numGears;
        if (hasNextGear) {
            // The zones are resized only when a higher gear exists, and are hidden in top gear.
            // With optimal 7000 of 8000 on 400 units, the red zone is 50 wide.
            redZone.width = Mathf.RoundToInt((1f - optimal / maxRpmVal) * bounds.extents.x * 2);
            greenZone.width = Mathf.RoundToInt(greenWidth / maxRpmVal * bounds.extents.x * 2);
        }
        
        // SetActive is called only when the state actually changes.
        if (redZone.gameObject.activeSelf != hasNextGear) { 
            redZone.gameObject.SetActive(hasNextGear); }
        if (greenZone.gameObject.activeSelf != hasNextGear) { 
            greenZone.gameObject.SetActive(hasNextGear); }

		// The cursor is red above optimal. It is green within greenWidth below optimal, and uses
		// the default colour lower down.
		if (rpmVal > optimal) {  // red
			cursorColor.color = redCursorColor;
			cursorColorFx.color = redCursorColorFx;
        } else if (rpmVal > optimal - greenWidth) {  // green
			cursorColor.color = greenCursorColor;
			cursorColorFx.color = greenCursorColorFx;
       	} else {  // default
			cursorColor.color = defaultCursorColor;
			cursorColorFx.color = defaultCursorColorFx;
		}
	}
}
