/*
 * Draws a segmented rpm bar for the player car. OnEnable resolves the car's rpm interpolator, lays
 * the segments out across the widget and sizes the per-segment state array. That array must keep
 * the same length as segments. Each Update maps rpm onto a squared scale to pick the lit segment.
 * It colours each segment by zone, with a short fade after it switches on or off. It also moves
 * the glow and feeds the marking with the same squared scale.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TachoMeter : MonoBehaviour {

	CarDragRace playerCar;
	public string activeSprite, passiveSprite;
	
	public Color backColor = Color.grey;
	public Color normalColorFirst = Color.white;
	public Color normalColorMax = Color.white;
	public Color normalColorMin  = Color.white;
	public Color normalColorGreen = Color.green;
	public Color normalColorRed = Color.red;
	public Color optimalColor = Color.green;
	public Color overRevColor = Color.red;
	public Color colorBackAnimInit = Color.white;
	public float firstScale = 1.1f;

	public List<UISprite> segments = new List<UISprite>();
	float lightingTime = 0.25f;
	struct SegmentState {
		public bool isActive;
		public float timeStamp;
	}

	SegmentState[] spritesStates;
	
	public GameObject glow;
	public TachoMarking tachoMarking;
	
	UIWidget widget;

	void OnEnable() {
		playerCar = CarDragRace.holder.Resolve("player");
		carRpm = playerCar.rpmInterpolator;
		
        widget = GetComponent<UIWidget>();
        
        UpdateSegmentsPos();

        spritesStates = new SegmentState[segments.Count];
	}

	float cachedWidgetWith;
	void UpdateSegmentsPos () {
		if (segments.Count == 0) return;

        var tSize = segments[0].width;
        var max = widget.width - tSize;

		Vector3 pos = Vector3.zero;

		for (int i = 0; i < segments.Count; i++) {
			Transform t = segments[i].transform;
			pos = t.localPosition;
			// Segments spread evenly across the widget, less one segment width. With 5 segments,
			// width 200 and segment width 20, x is -90, -45, 0, 45 and 90.
			pos.x = i/ (float)(segments.Count-1) - 0.5f;
			pos.x *= max; 
			
			t.localPosition = pos;

		}

		cachedWidgetWith = widget.width;
	} 

    /// <summary>
    /// Squaring gives more segments to high rpm. At half of max rpm, the position is 0.25.
    /// </summary>
    float GetRpmPos (float rpm) {
        return Mathf.Pow(rpm / carRpm.maxRpm, 2);
    }

	int GetSegmentIdx (float rpm) {

		// With 10 segments, 5000 of 8000 rpm gives 0.390625, which floors to 3. At max rpm the
		// index equals the segment count.
		return Mathf.FloorToInt(GetRpmPos(rpm) * segments.Count); 
	}

	int lastSegmentIdx = 0;
	CarRpmInterpolator carRpm;
	void Update () {
		var needUpdateSegments = Mathf.Abs(cachedWidgetWith - widget.width) > Mathf.Epsilon;
		if (needUpdateSegments)
			UpdateSegmentsPos ();

		var maxRpmVal = carRpm.maxRpm;
		var greenWidth = carRpm.greenZoneWidth;
		var optimal = carRpm.optimal;
		var rpmVal = carRpm.rpm;

		var currentSegmentIdx = GetSegmentIdx (rpmVal);
		// Green starts at the segment after the one holding optimal minus the green width. Red
		// starts after the segment holding optimal.
		var startGreenSegmentIdx = GetSegmentIdx (optimal - greenWidth) + 1;
		var firstRedSegmentIdx = GetSegmentIdx (optimal) + 1;

		for (int i = 0; i < segments.Count; i++) {
            bool isActive = i <= currentSegmentIdx;

            if (spritesStates[i].isActive != isActive)
            {
                spritesStates[i].isActive = isActive;
                spritesStates[i].timeStamp = Time.time;
            }

			Color color;

			if (isActive) {
				if (i == currentSegmentIdx) {
					color = normalColorFirst;
				} else if (i >= firstRedSegmentIdx) {
					color = normalColorRed;
				} else if (i >= startGreenSegmentIdx) {
					color = normalColorGreen;
				} else {
					// This branch runs only when i is below currentSegmentIdx, so the divisor is
					// at least 1.
					color = Color.Lerp(normalColorMin, normalColorMax, i / (float)currentSegmentIdx);

                    var t = Time.time - spritesStates[i].timeStamp;
                    t = Mathf.Max(t, lightingTime);
                    // The factor stays 1 for the first lightingTime after switching on, then
                    // decays. At 0.5 s with 0.25 s it is 0.5, so the colour eases from white to
                    // its gradient.
                    color = Color.Lerp(color, Color.white, lightingTime / t);
				}

			} else {
				Color backColor;

				if (i >= firstRedSegmentIdx) {
					color = overRevColor;
					backColor = Color.Lerp(Color.black, normalColorRed, 0.6f);
				} else if (i >= startGreenSegmentIdx) {
					color = optimalColor;
					backColor = Color.Lerp(Color.black, normalColorGreen, 0.6f);
				} else {
					color = this.backColor;
					backColor = colorBackAnimInit;
				}

                var t = Time.time - spritesStates[i].timeStamp;
                t = Mathf.Max(t, lightingTime);
                // Switched-off segments start 90% of the way toward their back tint, and that
                // share shrinks over time in the same way.
                color = Color.Lerp(color, backColor, lightingTime * 0.9f/ t);
			}

			// Colours are written only when the lit index changed, or when the previous or current
			// index is 0. While rpm stays within one higher segment, the fades computed above are
			// not applied.
			if (lastSegmentIdx == 0 ||
				currentSegmentIdx == 0 || lastSegmentIdx != currentSegmentIdx)
				segments[i].color = color;

			// Increase size of current light sign 
			if (i == currentSegmentIdx || i == lastSegmentIdx) {
				// The lit segment is stretched vertically by firstScale, and the previously lit
				// one is reset to normal scale.
				Vector3 scale = Vector3.one;
				if (i == currentSegmentIdx) {
					scale.y = firstScale;
				}
				segments [i].transform.localScale = scale;
			}

		}

		if (glow) {
			// The index reaches the segment count at max rpm, so it is clamped before use.
			var idx = Mathf.Clamp(currentSegmentIdx,0,segments.Count-1);
			glow.transform.position = segments[idx].transform.position;
		}
		
		if (tachoMarking) {
			// On a frame with a width change, 0 is sent and the real value follows next frame.
			// Because the setter repaints only on change, this forces the marking to repaint.
			tachoMarking.maxRpm = needUpdateSegments ? 0 : maxRpmVal;
			tachoMarking.redZoneFill = GetRpmPos(playerCar.carX.engineRevLimiter);
		}
		
		lastSegmentIdx = currentSegmentIdx;
	}
}
