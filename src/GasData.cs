/*
 * Tracks a fuel resource that refills over time. The profile stores a gas amount and a timestamp,
 * and GetAmount adds elapsed time at accumulateSpeedPerHour to the stored amount, capped at
 * maxGasAmount. Each mutating method writes the profile's gas and then calls OnChange, which
 * schedules a refill notification and saves the profile. SpendGas, AddOne and EmptyGas also
 * restart the timestamp, so gas already added to the stored value is not counted again.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Random = UnityEngine.Random;

public class GasData : MonoBehaviour
{
    /// <summary>
    /// When set, SpendGasForRace charges nothing until this level is complete.
    /// </summary>
    [SerializeField] private LevelData doNotSpendBefore;
    [SerializeField] private ObscuredInt needGasForOneRace = 1;

    public ObscuredInt refillPremiumPrice = 10;
    public ObscuredInt baseGasAmount = 10;
    public float accumulateSpeedPerHour = 8.5f;
    public Money price
    {
        get { return new Money(0.0, refillPremiumPrice); }
    }

    public int maxGasAmount
    {
        get { return (int)baseGasAmount + Settings.Instance.profile.Inventory.AdditionalGasSlots; }
    }

    public float accumulateSpeedPerSecond
    {
        get { return (accumulateSpeedPerHour / 3600); }
    }

    public float GetAmount()
    {
        if (Settings.Instance == null) return 0;

        var gas = (float)Settings.Instance.profile.Inventory.Gas;
        // Stored gas above the maximum, for example after AddTank, is returned as it is, with no
        // time accumulation.
        if (gas > maxGasAmount)
        {
            return gas;
        }

        double tDiff;
        var last = Settings.Instance.GetTimeStamp();
        var now = UnbiasedTime.Instance.Now();
        now = now.ToUniversalTime();
        tDiff = now.Subtract(last).TotalSeconds;

        // Example: stored 3 and two hours elapsed at 8.5 per hour gives 3 + 17 = 20, which is
        // clamped to 10 when there are no extra slots.
        double gasAccumulate = accumulateSpeedPerSecond * tDiff;

        return Mathf.Clamp((float)(gas + gasAccumulate), 0, maxGasAmount);
    }

    public int GetAmountInt()
    {
        return Mathf.FloorToInt(GetAmount());
    }

    public float RefillIn
    {
        // This uses the stored Gas rather than GetAmount, so it is the time to full only right
        // after the timestamp was reset. It is negative when stored gas exceeds the maximum.
        get { return (float)(maxGasAmount - Settings.Instance.profile.Inventory.Gas)/accumulateSpeedPerSecond; }
    
    }

    private void OnChange()
    {
        double t = (maxGasAmount - Settings.Instance.profile.Inventory.Gas)/accumulateSpeedPerSecond;

        Notifications.RefillIn((int)t);

        Settings.Instance.SaveProfile();
    }

    public bool SpendGas(int amount = 1)
    {
        var gas = GetAmount();
        // The check compares whole units: 2.9 cannot pay 3, while 3.4 paying 1 stores 2.4 and
        // keeps the fractional progress.
        if (Mathf.FloorToInt(gas) < amount)
        {
            return false;
        }

        Settings.Instance.profile.Inventory.Gas = gas - amount;

        // The stored value now includes the elapsed time, so accumulation restarts from here.
        Settings.Instance.SetTimeStamp();

        OnChange();

        return true;
    }

    public void AddOne()
    {

        // Writes the derived amount, then resets the timestamp.
        Settings.Instance.profile.Inventory.Gas = GetAmount() + needGasForOneRace;
        Settings.Instance.SetTimeStamp();
        OnChange();
    }

    public void RefillGas()
    {
        var gas = GetAmount();

        if (gas >= maxGasAmount)
            return;

        Settings.Instance.profile.Inventory.Gas = maxGasAmount;
        OnChange();
    }

    public void AddTank() 
    {
        Settings.Instance.profile.Inventory.Gas = GetAmount() + maxGasAmount;
        OnChange();
    }

    public void EmptyGas()
    {
        Settings.Instance.profile.Inventory.Gas = 0;
        Settings.Instance.SetTimeStamp();
        OnChange();
    }

    public float NextUnitDelay()
    {
        var gas = GetAmount();

        if (Mathf.Floor(gas) >= maxGasAmount)
            return 0;

        // This is the number of seconds to the next whole unit. With 2.25 gas, 0.75 / (8.5 / 3600)
        // is about 318 seconds.
        return (1 - (gas % 1)) / accumulateSpeedPerSecond;
    }

    
    private bool SpendAllowed()
    {
        if (doNotSpendBefore == null)
            return true;

        return LevelsSequence.LevelIsComplete(doNotSpendBefore.name);
    }

    static private bool gasWasSpended = false;
    /// <summary>
    /// Charges needGasForOneRace from the shared gasData at most once until ResetGasSpendedState is
    /// called. While spending is not allowed, it succeeds without charging. A failed spend leaves
    /// the flag clear, so a later call tries again.
    /// </summary>
    static public bool SpendGasForRace()
    {
        if (gasWasSpended)
            return true;

        var gasData = InfoCarData.instance.gasData;
        bool result = !gasData.SpendAllowed() || gasData.SpendGas((int) gasData.needGasForOneRace);

        gasWasSpended = result;
        return result;
    }

    static public void ResetGasSpendedState()
    {
        gasWasSpended = false;
    }

}
