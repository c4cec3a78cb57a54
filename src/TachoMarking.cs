/*
 * Shows the tachometer scale markings. The marking set is chosen from maxRpm. Its red zone and
 * number colours come from redZoneFill, the fraction of the scale below the rev limiter. Both
 * setters repaint only when the value changes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TachoMarking : MonoBehaviour {
	[Serializable]
	public class TachoMark {
		public GameObject obj;
		public List<UILabel> numbers;
		public UISprite redZone;
	}
	
	public List<TachoMark> marks;
	public UISprite redZone;
	
	float _redZoneFill;
	public float redZoneFill {
		get { return _redZoneFill; }
		set { 
			if (_redZoneFill != value) {
				_redZoneFill = value;
				Repaint();
			}
		}
	}
	
	float _maxRpm = 0;
	public float maxRpm {
		get { return _maxRpm; }
		
		set 
		{
			if (_maxRpm != value) {
				_maxRpm = value;
				Repaint();
			}
		}
	}
	
	public Color numbersColor;
	public Color overRevNumbersColor;
	
	void Awake () {
		Repaint();
	}

	void Repaint () {
		var fill = Mathf.Clamp01(1 - redZoneFill);

		if (redZone) {
			redZone.fillAmount =fill;
		}

		// Each marking set covers one thousand rpm. A maxRpm of 7400 rounds to 7, so only marks[7]
		// is shown.
		var mr = Mathf.RoundToInt(maxRpm/1000);
	
		for (int i=0;i<marks.Count;i++){
			var isCurrent = i == mr;
			
			var m = marks[i];
			if (m.obj) m.obj.SetActive(isCurrent);
			
			if (isCurrent) {
				if (m.redZone) m.redZone.fillAmount = fill;

				for (var n=0;n<m.numbers.Count;n++) {

					// Numbers at or beyond the limiter fraction get the over-rev colour. With 9
					// numbers and redZoneFill 0.8, n/8 < 0.8 holds for n up to 6, so numbers 7 and
					// 8 turn over-rev.
					m.numbers[n].color = n/(float)(m.numbers.Count-1) < 1 - fill 
						? numbersColor
						: overRevNumbersColor;
				}
			}
		} 
	}
}
