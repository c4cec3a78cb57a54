/*
 * Shows a car's stats as bars and labels, and marks how each stat would change for a second car.
 * The carDesc and newCarDesc setters read each car's description and peak power into two cached
 * snapshots. Repaint then feeds each matching pair of values to a BarData, which scales the main
 * bar and shows an up or down indicator sized by the difference. The nitro bars are not touched by
 * Repaint; only SetupNitroTorque and SetupNitroDuration fill them. SetupNitroTorque reads the
 * snapshots, so the car setters must run before it.
 */
using System;
using UnityEngine;

public class CarParamsView : MonoBehaviour
{
    [Serializable]
    public class BarData
    {
        public UISprite bar;
        public UILabel label;
        public string format;

        public UISprite upBar;
        public UISprite downBar;
        public float barStep;
        public UISprite upIcon;
        public UILabel upLabel;
        public UISprite downIcon;
        public UILabel downLabel;

        public float min;
        public float max;

        /// <summary>
        /// Below this threshold a difference counts as no change; it is one thousandth of the
        /// range, so with min 0 and max 500 a change must exceed 0.5.
        /// </summary>
        private float minDiff
        {
            get { return (max - min) / 1000.0f; }
        }

        [Serializable]
        public enum BarDirection
        {
            Normal,
            Inverse
        }

        /// <summary>
        /// Fills the bar from val and shows the change towards nextVal. Example: max 500, val 250,
        /// nextVal 300 and barStep 0.01 give a half-width main bar, a delta of 50 and an up bar
        /// scaled to 1.5 wide.
        /// </summary>
        public void Setup(float val, float nextVal)
        {
            float a = Mathf.Clamp01(val / max);
            if (bar)
            {
                bar.transform.localScale = new Vector3(a, 1, 1);
            }
            if (label)
            {
                label.text = string.Format(format, val);
            }

            // The delta is an absolute value, so the up bar's scale stays within 0 to 2 and the
            // down bar's within 0 to 1; the direction comes only from comparing nextVal with val.
            float deltaCap = Mathf.Abs(nextVal - val);
            bool isChange = deltaCap > minDiff;

            if (upBar)
            {
                upBar.enabled = isChange && nextVal > val;
                float scale = Mathf.Clamp(deltaCap * barStep, -2, 2);
                upBar.transform.localScale = new Vector3(1 + scale, 1, 1);
            }
            if (downBar)
            {
                downBar.enabled = isChange && nextVal < val;
                float scale = Mathf.Clamp(deltaCap * barStep, -1, 1);
                downBar.transform.localScale = new Vector3(1 + scale, 1, 1);
            }

            if (upIcon)
            {
                upIcon.enabled = isChange && nextVal > val;
            }
            if (upLabel)
            {
                // The up and down labels follow their icon's visibility and show the unsigned
                // delta in the same format as the main value.
                upLabel.enabled = upIcon.enabled;
                upLabel.text = string.Format(format, deltaCap);
            }

            if (downIcon)
            {
                downIcon.enabled = isChange && nextVal < val;
            }
            if (downLabel)
            {
                downLabel.enabled = downIcon.enabled;
                downLabel.text = string.Format(format, deltaCap);
            }
        }
    }



    public BarData powerBar;
    public BarData weightBar;
    public BarData gripBar;
    public BarData shiftTimeBar;

    public BarData nitroBarTorque;
    public BarData nitroBarDuration;

    private struct CarDescr
    {
        public CarX.CarDesc carxDescr;
        public float        maxHP;
    }

    private CarDescr _descr;
    private CarDescr _newDescr;

    public CarX.Car carDesc
    {
        set
        {
            // A null car leaves the previous snapshot unchanged.
            if (value)
            {
                value.GetCarDesc(out _descr.carxDescr);
                _descr.maxHP = GetPower(value, _descr.carxDescr);
            }
        }
    }

    public CarX.Car newCarDesc
    {
        set
        {
            if (value)
            {
                value.GetCarDesc(out _newDescr.carxDescr);
                _newDescr.maxHP = GetPower(value, _newDescr.carxDescr);
            }
        }
    }

    void OnEnable()
    {
        Repaint();
    }

    /// <summary>
    /// Finds peak power by sampling the dyno graph every 100 rpm from 800 up to the rev limiter. A
    /// 7000 rpm limiter gives 63 samples, and a limiter below 800 gives 0.
    /// </summary>
    float GetPower(CarX.Car car, CarX.CarDesc descr)
    {
        if (descr == null) return 0;

        float maxHp = 0;
        for (float rpm = 800; rpm <= descr.engine.revLimiter; rpm += 100)
        {
            float torq, rawTorq, hp;
            car.GetDynoGraphAtRPM(rpm, out torq, out hp, out rawTorq);
            if (maxHp < hp) maxHp = hp;
        }

        return maxHp;
    }

    float GetWeight(CarX.CarDesc descr)
    {

        if (descr == null) return 0;

        return descr.weight.mass;
    }

    float GetGrip(CarX.CarDesc descr)
    {
        if (descr == null) return 0;

        return UpgradeData2.GripGUI(descr);
    }

    float GetShiftTime(CarX.CarDesc descr)
    {
        if (descr == null) return 0;

        // Scaled by 1000, so a delay of 0.25 shows as 250.
        return descr.gearBox.gearShiftingDelay*1000.0f;
    }

    public void Repaint()
    {
        powerBar.Setup(_descr.maxHP, _newDescr.maxHP);
        weightBar.Setup(GetWeight(_descr.carxDescr), GetWeight(_newDescr.carxDescr));
        gripBar.Setup(GetGrip(_descr.carxDescr), GetGrip(_newDescr.carxDescr));
        shiftTimeBar.Setup(GetShiftTime(_descr.carxDescr), GetShiftTime(_newDescr.carxDescr));
    }

    public void SetupCarParams(CarX.Car descr1, CarX.Car descr2)
    {
        carDesc = descr1;
        newCarDesc = descr2;
        Repaint();
    }

    /// <summary>
    /// Passing the same car twice makes every delta zero, so no change indicators appear when max
    /// is above min.
    /// </summary>
    public void SetupCarParams(CarX.Car carX)
    {
        SetupCarParams(carX, carX);
    }

    public void SetupNitroTorque(CarX.Car car, CarX.CarDesc.TorqueCurveSample[] nitroTorque, CarX.CarDesc.TorqueCurveSample[] newNitroTorque)
    {
        float currMaxHp = 0;
        float nextMaxHp = 0;

        // The car's current description is saved first so it can be put back once both nitro
        // measurements are taken.
        CarX.CarDesc carDesc = null;
        car.GetCarDesc(out carDesc);

        var nitroDesc = new CarX.CarDesc();
        nitroDesc.CopyFrom(_descr.carxDescr);
        nitroDesc.engine.torqueCurveSamples = nitroTorque;
        car.SetCarDesc(nitroDesc, true);
        // The power gained from nitro is the peak with the nitro torque curve minus the cached
        // peak without it.
        currMaxHp = GetPower(car, nitroDesc) - _descr.maxHP;
        nitroDesc.CopyFrom(_newDescr.carxDescr);
        nitroDesc.engine.torqueCurveSamples = newNitroTorque;
        car.SetCarDesc(nitroDesc, true);
        nextMaxHp = GetPower(car, nitroDesc) - _newDescr.maxHP;

        // The car is still holding the second nitro description at this point, so this restore is
        // what returns it to its saved state.
        car.SetCarDesc(carDesc, true);

        nitroBarTorque.Setup(currMaxHp, nextMaxHp);
    }

    public void SetupNitroDuration(float nitroDuration, float newNitroDuration)
    {
        nitroBarDuration.Setup(nitroDuration, newNitroDuration);
    }
}
