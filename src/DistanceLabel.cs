/*
 * Shows the race length in kilometres or miles. It repaints only when the metric setting changes.
 */
using UnityEngine;


public class DistanceLabel : MonoBehaviour {

    const float meterToKM = 0.001f;
    const float meterToMile = 0.0006213712f;
    const float treshold = 0.001f;

    TrackControl track;
    public UILabel label;
    public UILabel comment;

    bool isMetric = false;

    // Use this for initialization
    void Start() {
        track = TrackControl.Instance;
        Repaint();
    }

    void Update() {
        if (isMetric != Settings.Instance.metric) {
            Repaint();
        }
    }

    void Repaint() {
        // The length is rounded before conversion.
        float d = Mathf.Round(track.GetRaceLength());
        isMetric = Settings.Instance.metric;
        if (isMetric) {
            d = d * meterToKM;
            comment.text = "KM";
            label.text = d.ToString("f1");
        } else {
            d = d * meterToMile;
            comment.text = "MILE";
            // Under one mile the value snaps down to a standard fraction within a 0.001 tolerance.
            // 402 m is 0.2498 mi, which is within tolerance of 0.25, so it shows "1/4"; 0.4 mi
            // also shows "1/4".
            if (d >= 1f) {
                label.text = d.ToString("f1");
            } else if ((d - 0.5f) >= -treshold) {
                label.text = "1/2";
            } else if ((d - 0.25f) >= -treshold) {
                label.text = "1/4";
            } else if ((d - 0.125f) >= -treshold) {
                label.text = "1/8";
            } else {
                label.text = "0";
            }
        }
    }
}
