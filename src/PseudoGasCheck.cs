/*
 * Times how long the gas input is held. Both PSEUDO_GAS and GAS events set the same pressed flag.
 * After pseudoGasTimeout seconds of holding, each frame sends a slowdown curve value to
 * SloMoManager and shows the pseudo-gas tip. Releasing the input resets SloMoManager and hides the
 * tip, but only if the timeout had been reached, and it always restarts the timer.
 */
using UnityEngine;

using dependency;

public class PseudoGasCheck : CarController {
	private HudTip pseudoGasTip;
	
	public float   pseudoGasTimeout = 1;
	public AnimationCurve slowdown = new AnimationCurve();
	
	public override void SetActive(bool state) {
		base.SetActive(state);
		if (state) {
			InitCtrl();
		}
	}
	
	private bool inited;
	private void InitCtrl() {
		if (inited) {
			return;
		}
		inited = true;
		StagesManager.CurrentStages()[0].controls.Add(Race.Controls.PSEUDO_GAS);
		proxy.Add(EventIds.PSEUDO_GAS, OnPseudoGaz);
		proxy.Add(EventIds.GAS, OnPseudoGaz);
		pseudoGasTip = HudTip.GetTip(HudTip.TipType.PseudoGas, car.playerCarId);
	}
	
	private bool pseudoPressed = false;
	void OnPseudoGaz(EventIds id, bool isDown, float pressure) {
		pseudoPressed = isDown;
	}
	
	private float pseudoTimer = 0;
	void Update() {
		if (pseudoPressed) {
			pseudoTimer += Time.deltaTime;
			if (pseudoGasTimeout <= pseudoTimer) {
				// The curve is sampled from zero at the moment the timeout is reached. For
				// example, with a timeout of 1 and a timer of 1.5, slowdown is evaluated at 0.5.
				SloMoManager.Set(this, slowdown.Evaluate(pseudoTimer - pseudoGasTimeout));
				if (pseudoGasTip) {
					pseudoGasTip.isVisible = true;
				}
			}
		} else {
			if (pseudoGasTimeout <= pseudoTimer) {
				SloMoManager.Reset(this);
				if (pseudoGasTip) {
					pseudoGasTip.isVisible = false;
				}
			}
			pseudoTimer = 0;
		}
	}
}
