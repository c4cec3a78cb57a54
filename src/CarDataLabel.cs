/*
 * Shows the player car's gear, speed or rpm as digits spread over a row of labels, one character
 * per label, and refreshes every frame. The car is looked up by name when the component is
 * enabled.
 */
using UnityEngine;
using System.Collections.Generic;

using dependency;

public class CarDataLabel : MonoBehaviour {
    public enum CarDataType {
        GEAR, SPEED, RPM
    }

    CarDragRace playerCar;
    public string playerName = "player";

    public CarDataType dataType;
    public List<UILabel> labels = new List<UILabel>();
    public UILabel comment;
    string format;

    void OnEnable() {
        playerCar = CarDragRace.holder.Resolve(playerName);
        // Pads the number with leading zeros to the label count, so with three labels 87 becomes
        // 087.
        format = "D" + labels.Count.ToString();
    }

    void Update() {
        if (playerCar) {
            switch (dataType) {
            case CarDataType.GEAR:
                SetText(Mathf.FloorToInt(playerCar.carX.gear).ToString(format));
                break;
            case CarDataType.SPEED:
				// Without Settings, speed falls back to miles per hour.
				if (Settings.Instance != null && Settings.Instance.metric) {
					SetText (Mathf.FloorToInt (playerCar.carX.speedKMH).ToString(format));
				} else {
					SetText (Mathf.FloorToInt (playerCar.carX.speedMPH).ToString(format));
				}
                if (comment) {
					comment.text = (Settings.Instance != null && Settings.Instance.metric) ? "KMH" : "MPH";
                }
                break;
            case CarDataType.RPM:
                SetText(Mathf.FloorToInt(playerCar.rpm).ToString(format));
                break;
            }
        }
    }

    /// <summary>
    /// Character i goes to label i. Labels past the text are blanked, and characters past the last
    /// label are dropped, so 1234 on three labels shows 123.
    /// </summary>
    void SetText(string text) {
        for (int i = 0; i < labels.Count; i++) {
            if (i < text.Length) {
                labels[i].text = text[i].ToString();
            } else {
                labels[i].text = string.Empty;
            }
        }
    }
}
