/*
 * Works out launch and shift rpm points and gear speed figures for a car description. TorqueCurve
 * builds a throwaway car object to sample the simulated dyno at each curve rpm, using a synthetic
 * five-point curve when the description has none. OptimalLaunchAndShiftPointsRpm finds the
 * peak-torque and peak-power samples and fits straight power lines before and after the power
 * peak. From those lines it solves the shift rpm for each gear change. The remaining helpers
 * convert between rpm, gear ratios and road speed.
 */
using UnityEngine;
using System;
using CarX;

public static class CarCalculator
{
    public struct RpmSpeed
    {
        public float rpm;
        public float speedMs;

        public float SpeedKmh
        {
            get
            {
                return CarCalculator.SpeedKmh(speedMs);
            }
        }

        public float SpeedMph
        {
            get
            {
                return CarCalculator.SpeedMph(speedMs);
            }
        }
    }

    private const float SECONDS_IN_MINUTE = 60.0f;
    private const float LIMIT_ADJUST = 100.0f;

    /// <summary>
    /// Synthetic curve for descriptions without samples: fixed points at 1000, 2000, 8000 and 12000
    /// rpm around the given peak-torque rpm, with torque as fractions of the peak. The samples stay
    /// in rpm order only if the peak rpm lies between 2000 and 8000.
    /// </summary>
    private static CarDesc.TorqueCurveSample[] DefaultTorqueCurve(float maxTorque, float maxTorqueRpm)
    {
        var sample = new CarDesc.TorqueCurveSample[5];
        sample[0] = new CarDesc.TorqueCurveSample();
        sample[0].rpm = 1000;
        sample[0].torque = maxTorque * 0.35f;
        sample[1] = new CarDesc.TorqueCurveSample();
        sample[1].rpm = 2000;
        sample[1].torque = maxTorque * 0.6f;
        sample[2] = new CarDesc.TorqueCurveSample();
        sample[2].rpm = maxTorqueRpm;
        sample[2].torque = maxTorque;
        sample[3] = new CarDesc.TorqueCurveSample();
        sample[3].rpm = 8000;
        sample[3].torque = maxTorque * 0.7f;
        sample[4] = new CarDesc.TorqueCurveSample();
        sample[4].rpm = 12000;
        sample[4].torque = 0.6f;
        return sample;
    }

    /// <summary>
    /// A near-equal torque also moves the index, so ties go to the later sample and a flat peak
    /// returns its highest rpm.
    /// </summary>
    private static int FindMaxTorqueIndex(CarDesc.TorqueCurveSample[] torqueCurve)
    {
        var max = 0;

        for (var i = 1; i < torqueCurve.Length; i++)
        {
            if (torqueCurve[i].torque > torqueCurve[max].torque || Mathf.Approximately(torqueCurve[i].torque, torqueCurve[max].torque))
            {
                max = i;
            }
        }
        return max;
    }

    /// <summary>
    /// Compares torque times rpm, which ranks samples the same way as power; unlike the torque
    /// search, ties keep the earlier sample.
    /// </summary>
    private static int FindMaxPowerIndex(CarDesc.TorqueCurveSample[] torqueCurve)
    {
        var max = 0;

        for (var i = 1; i < torqueCurve.Length; i++)
        {
            var iPower = torqueCurve[i].torque * torqueCurve[i].rpm;
            var maxPower = torqueCurve[max].torque * torqueCurve[max].rpm;
            if (iPower > maxPower)
            {
                max = i;
            }
        }
        return max;
    }

    /// <summary>
    /// Torque times angular speed in radians per second, e.g. 300 at 6000 rpm gives about 188,496.
    /// </summary>
    private static float TorqueToPower(float torque, float rpm)
    {
        return torque * (2.0f * Mathf.PI * rpm / SECONDS_IN_MINUTE);
    }

    /// <summary>
    /// Intercept of the line through (x, y) with slope k.
    /// </summary>
    private static float YIntercept(float x, float y, float k)
    {
        return y + -k * x;
    }

    // Calculate the optimal launch and shift points based on engine power function.
    public static float[] OptimalLaunchAndShiftPointsRpm(CarDesc desc, float stockRevLimiter)
    {
        // Shift targets stay LIMIT_ADJUST below the given limiter. Entry 0 is the launch rpm, just
        // under peak torque, and each later entry i uses the ratio of gears i and i-1.
        var revLimiter = stockRevLimiter - LIMIT_ADJUST;
        var gearRatios = desc.gearBox.gears;
        var gearShiftPointsRpm = new float[gearRatios.Length];

        var torqueCurve = TorqueCurve(desc);
        var maxTorqueIndex = FindMaxTorqueIndex(torqueCurve);
        var apexPowerIndex = FindMaxPowerIndex(torqueCurve);
        var postApexPowerIndex = apexPowerIndex + 1;

        gearShiftPointsRpm[0] = torqueCurve[maxTorqueIndex].rpm - LIMIT_ADJUST;

        // Short Circuit: No apex chasing possible, so no calculation needed
        if (postApexPowerIndex == torqueCurve.Length)
        {
            for (var i = 1; i < gearShiftPointsRpm.Length; i++)
            {
                gearShiftPointsRpm[i] = revLimiter;
            }
            return gearShiftPointsRpm;
        }

        var preApexRpm = torqueCurve[maxTorqueIndex].rpm;
        var preApexPower = TorqueToPower(torqueCurve[maxTorqueIndex].torque, preApexRpm);
        var apexRpm = torqueCurve[apexPowerIndex].rpm;
        var apexPower = TorqueToPower(torqueCurve[apexPowerIndex].torque, apexRpm);
        var postApexRpm = torqueCurve[postApexPowerIndex].rpm;
        var postApexPower = TorqueToPower(torqueCurve[postApexPowerIndex].torque, postApexRpm);

        var postApexSlope = (postApexPower - apexPower) / (postApexRpm - apexRpm);
        var postApexYInt = YIntercept(apexRpm, apexPower, postApexSlope);

        // The pre-peak line runs from the peak-torque sample to the power peak.
        var preApexSlope = (apexPower - preApexPower) / (apexRpm - preApexRpm);
        var preApexYInt = YIntercept(preApexRpm, preApexPower, preApexSlope);

        var diffYInt = preApexYInt - postApexYInt;

        for (var i = 1; i < gearRatios.Length; i++)
        {
            // Solves post(x) = pre(x * r_i / r_{i-1}): the rpm at which power past the peak falls
            // to what the pre-peak line gives once the rpm drops by the gear ratio.
            var nextRpm = diffYInt / (postApexSlope - (preApexSlope * gearRatios[i] / gearRatios[i - 1]));
            // Add stretch to RPM value
            if (nextRpm + 300 < revLimiter)
                nextRpm += 300;
            // The 300 rpm stretch is added only when it stays under the limiter, and the result is
            // capped at the limiter either way.
            gearShiftPointsRpm[i] = Mathf.Min(nextRpm, revLimiter);
        }

        return gearShiftPointsRpm;
    }

    public static float NextRpm(float rpm, float gearRatio1, float gearRatio2)
    {
        // Rpm after a change from gearRatio1 to gearRatio2 at the same road speed, e.g. 7000 rpm
        // going from 3.0 to 2.0 gives about 4667.
        return rpm * (gearRatio2 / gearRatio1);
    }

    public static float SpeedMs(float rpm, float gearRatio, float finalDrive, float tireRadius)
    {
        // Engine rpm divided by both ratios gives wheel rpm, and multiplying by the tire
        // circumference per second gives metres per second when the radius is in metres.
        return rpm * 2.0f * Mathf.PI * tireRadius / (SECONDS_IN_MINUTE * gearRatio * finalDrive);
    }

    public static float SpeedKmh(float speedMs)
    {
        // 3.6 converts metres per second to km/h, and 2.237 converts them approximately to mph.
        return speedMs * 3.6f;
    }

    public static float SpeedMph(float speedMs)
    {
        return speedMs * 2.237f;
    }

    public static CarDesc.TorqueCurveSample[] TorqueCurve(CarDesc desc)
    {
        // A temporary object with a Rigidbody and CARXCar is set up from the description so that
        // the simulator's dyno can be queried. Destroy removes it at the end of the frame.
        GameObject go = new GameObject();
        go.AddComponent<Rigidbody>();
        CARXCar car = go.AddComponent<CARXCar>();
        car.SetCarDesc(desc, true);

        var torqueCurve = desc.engine.torqueCurveSamples;
        if (torqueCurve == null || torqueCurve.Length == 0)
        {
            torqueCurve = CarCalculator.DefaultTorqueCurve(desc.engine.maxTorque, desc.engine.maxTorqueRPM);
        }
        // Keeps each sample's rpm and replaces its torque with the dyno reading, so the result
        // follows the simulated engine rather than the raw description.
        var dynoSamples = Array.ConvertAll(torqueCurve, s => {
            float torque, power, speed;
            car.GetDynoGraphAtRPM(s.rpm, out torque, out power, out speed);
            var dyno = new CarDesc.TorqueCurveSample();
            dyno.rpm = s.rpm;
            dyno.torque = torque;
            return dyno;        
        });

        UnityEngine.GameObject.Destroy(go);
        return dynoSamples;
    }
}
