/*
 * Tracks which boosters a player holds and turns them into engine changes. Each BoostersContainer
 * keeps one BoosterOwnInfo per booster type, indexed by the Type value. A booster counts as owned
 * while it has stacked items, a round grant or time left in a timed window. Prices, durations and
 * torque factors come from the UpgradeData2 booster table, keyed by the type name. ApplyBoosters
 * adds scaled stock torque onto the upgraded curve or the nitro curve. Containers also convert to
 * and from a plain index list, network records and a comma-separated name string.
 */
using System.Collections.Generic;
using CarX;
using UnityEngine;

public class BoosterData
{
    /// <summary>
    /// Number of StartInsurance uses granted per purchase outside versus mode; GetBoosterAmount
    /// returns it for that type.
    /// </summary>
    public const int FlaseStartInsurancePack = 5;

    [System.Serializable]
    public enum Type
    {
        Nitromethane = 0,
        ImprovedNitroSystem,
        StartInsurance,
        Restart,
        VPBooster,

        Last
    }

    public BoosterData() { }

    /// <summary>
    /// Grants zero-duration boosters implied by a time type. A zero duration takes the stacking
    /// path in BoostersContainer.Add, so each listed type gains one item; Basic adds nothing and
    /// BoostFuelNitro adds both.
    /// </summary>
    public static void Add(Settings.TimeType ttype, BoosterData.BoostersContainer boosters)
    {
        switch (ttype)
        {
            case Settings.TimeType.Basic:
                break;
            case Settings.TimeType.BoostFuel:
                boosters.Add(Type.Nitromethane, 0.0f);
                break;
            case Settings.TimeType.BoostNitro:
                boosters.Add(Type.ImprovedNitroSystem, 0.0f);
                break;
            case Settings.TimeType.BoostFuelNitro:
                boosters.Add(Type.Nitromethane, 0.0f);
                boosters.Add(Type.ImprovedNitroSystem, 0.0f);
                break;
        }
    }

    public static Money GetBoosterPrice(BoosterData.Type boosterType)
    {
        // Loads the upgrade tables on demand before the lookup.
        if (!UpgradeData2.dataIsLoaded)
            UpgradeData2.ReloadTables();
        // Versus mode reads a separate price column; the value becomes the second Money component,
        // with the first at zero.
        string grade = !Tournament.current.VersusMode ? "PremiumPrice" : "PremiumPrice4Single";
        return new Money(0.0, (double)UpgradeData2.boosterData.GetValue(boosterType.ToString(), grade));
    }

    public static float GetBoosterDuration(Type boosterType)
    {
        // StartInsurance never has a duration, and other types except VPBooster have none in
        // versus mode; VPBooster always reads its Duration column.
        if (boosterType != Type.VPBooster)
            if (Tournament.current.VersusMode || boosterType == Type.StartInsurance)
                return 0.0f;
        UpgradeData2.CheckLoaded();
        return UpgradeData2.boosterData.GetValue(boosterType.ToString(), "Duration");
    }

    public static int GetBoosterAmount(BoosterData.Type boosterType)
    {
        // Versus mode grants one of each type; otherwise StartInsurance comes in a pack of
        // FlaseStartInsurancePack (5) and every other type singly.
        if (Tournament.current.VersusMode)
            return 1;
        return boosterType != BoosterData.Type.StartInsurance ? 1 : FlaseStartInsurancePack;
    }

    /// <summary>
    /// Adds factor times each source sample's torque onto the receiver sample at the same index, so
    /// the receiver must be at least as long as samples. For example, factor 0.1 on a stock torque
    /// of 400 adds 40 to that receiver sample.
    /// </summary>
    private static void Apply(CarDesc.TorqueCurveSample[] samples, CarDesc.TorqueCurveSample[] receiver, BoosterData.Type type)
    {
        float factor = UpgradeData2.boosterData.GetValue(type.ToString(), "Factor");
        for (int index = 0; index < samples.Length; ++index)
            receiver[index].torque += factor * samples[index].torque;
    }

    public static UpgradeData2.Result ApplyBoosters(BoosterData.BoostersContainer boosters, UpgradeData2.Result upgrades)
    {
        // Both boosters scale from the stock curve, not the upgraded one, so their gains do not
        // compound with each other or with upgrades. Nitromethane raises the upgraded engine curve
        // and ImprovedNitroSystem raises the nitro torque array; those arrays are modified
        // directly.
        CarDesc.TorqueCurveSample[] samples = upgrades.stockCarDescr.engine.torqueCurveSamples;
        if (boosters.Contains(BoosterData.Type.Nitromethane))
            BoosterData.Apply(samples, upgrades.carDescr.engine.torqueCurveSamples, BoosterData.Type.Nitromethane);
        if (boosters.Contains(BoosterData.Type.ImprovedNitroSystem))
            BoosterData.Apply(samples, upgrades.nitroTorque, BoosterData.Type.ImprovedNitroSystem);
        return upgrades;
    }

    [System.Serializable]
    private class BoosterOwnInfo
    {
        internal BoosterData.Type ownType;
        internal bool roundItem;
        internal int items;
        internal float purchaseTime;
        internal long purchaseTimeReal;
        internal float purchaseDuration;
        internal int racesNum;
        internal int usagesNum;

        internal BoosterOwnInfo(BoosterData.Type ownType)
        {
            this.ownType = ownType;
        }

        /// <summary>
        /// roundItem is not among the copied fields, so a copy starts without a round grant.
        /// </summary>
        internal BoosterOwnInfo(BoosterData.BoosterOwnInfo src)
        {
            this.items = src.items;
            this.purchaseTime = src.purchaseTime;
            this.purchaseDuration = src.purchaseDuration;
            this.ownType = src.ownType;
            this.purchaseTimeReal = src.purchaseTimeReal;
            this.racesNum = src.racesNum;
            this.usagesNum = src.usagesNum;
        }

        internal float timeLeft
        {
            get
            {
                // Remaining seconds of the timed window, clamped at zero. For example, a duration
                // of 600 bought at realtime 100 and read at 400 gives 600 - 300 = 300.
                return Mathf.Max(0.0f, this.purchaseDuration - (Time.realtimeSinceStartup - this.purchaseTime));
            }
        }

        internal bool activeByTime
        {
            get
            {
                // Active only while more than Mathf.Epsilon remains, so an expired or never-bought
                // window reads as inactive.
                return (double)this.timeLeft > (double)Mathf.Epsilon;
            }
        }

        internal bool Owned()
        {
            return this.roundItem || this.items > 0 || this.activeByTime;
        }

        internal bool Consume()
        {
            // Sources are tried in a fixed order. An active timed window is not depleted and only
            // counts the use; otherwise one stacked item is spent, then the round grant is
            // cleared. Returns false when none is available.
            if (this.activeByTime)
            {
                ++this.usagesNum;
                return true;
            }
            if (this.items > 0)
            {
                --this.items;
                return true;
            }
            if (!this.roundItem)
                return false;
            this.roundItem = false;
            return true;
        }

        internal void Add(int amount)
        {
            this.items += amount;
        }

        internal void AddTimed(float duration, long purchaseTimeReal)
        {
            this.purchaseTimeReal = purchaseTimeReal;
            // Starts the window at the current realtime clock and resets the per-window counters;
            // the real purchase time is kept for AsNetwork.
            this.purchaseTime = Time.realtimeSinceStartup;
            this.purchaseDuration = duration;
            this.racesNum = this.usagesNum = 0;
            GameEvents.AddCheck(ownType);
        }

        internal void RestoreTimed(float duration, float timeLeft, long purchaseTimeReal, int racesNum, int usagesNum)
        {
            this.purchaseTimeReal = purchaseTimeReal;
            // Back-dates purchaseTime so that timeLeft equals the saved remainder minus the
            // current realtimeSinceStartup. For example, duration 600 with 200 left sets -400, and
            // at clock 50 timeLeft is 600 - 450 = 150.
            this.purchaseTime = -(duration - timeLeft);
            this.purchaseDuration = duration;
            this.racesNum = racesNum;
            this.usagesNum = usagesNum;
            GameEvents.AddCheck(ownType);
        }

        internal void SpecialRoundRest()
        {
            // Spends one stacked item, unless a round grant covered the round or nothing is
            // stacked.
            if (this.roundItem || this.items <= 0)
                return;
            --this.items;
        }

        internal bool CheckForExpireEvent()
        {
            // Returns false while the window is active; otherwise it reports the counts and zeroes
            // them, so each later call after expiry reports again with zero counts.
            if (this.activeByTime)
                return false;
            BoosterData.BoosterOwnInfo.SendExpire(this.ownType, this.racesNum, this.usagesNum);
            this.racesNum = 0;
            this.usagesNum = 0;
            return true;
        }

        internal static void SendExpire(BoosterData.Type ownType, int racesNum, int usagesNum)
        {
            // Restart expiry reports both races and activations, and other types report races
            // only; the event is picked by the type's index.
            if (ownType == Type.Restart)
                GameEvents.Push(GameEvents.BoosterExpireEvent[(int)ownType], "Races", racesNum.ToString(), "Activated", usagesNum.ToString());
            else
                GameEvents.Push(GameEvents.BoosterExpireEvent[(int)ownType], "Races", racesNum.ToString());
        }
    }

    [System.Serializable]
    public class BoostersContainer
    {
        /// <summary>
        /// One entry per type, indexed by the Type value; both constructors fill all five entries,
        /// so lookups never meet null.
        /// </summary>
        private BoosterData.BoosterOwnInfo[] info;

        public BoostersContainer()
        {
            this.info = new BoosterData.BoosterOwnInfo[5];
            for (int index = 0; index < 5; ++index)
                this.info[index] = new BoosterData.BoosterOwnInfo((BoosterData.Type)index);
        }

        /// <summary>
        /// Builds a deep copy, creating each entry through the BoosterOwnInfo copy constructor.
        /// </summary>
        public BoostersContainer(BoosterData.BoostersContainer scr)
        {
            this.info = new BoosterData.BoosterOwnInfo[5];
            for (int index = 0; index < 5; ++index)
                this.info[index] = new BoosterData.BoosterOwnInfo(scr.info[index]);
        }

        public List<BoosterData.Type> Owned()
        {
            List<BoosterData.Type> typeList = new List<BoosterData.Type>();
            for (int type = 0; type < 5; ++type)
            {
                if (this.Contains((BoosterData.Type)type))
                    typeList.Add((BoosterData.Type)type);
            }
            return typeList;
        }

        public bool Contains(BoosterData.Type type)
        {
            return this.info[(int)type].Owned();
        }

        public float TimeLeft(BoosterData.Type type)
        {
            return this.info[(int)type].timeLeft;
        }

        public int Amount(BoosterData.Type type)
        {
            return this.info[(int)type].items;
        }

        public bool Consume(BoosterData.Type type)
        {
            return this.info[(int)type].Consume();
        }

        public void RestoreTimed(BoosterData.Type type, float originalDuration, float timeLeft, long realTimeStart, int racesNum, int usagesNum)
        {
            // A saved window that has already run out is not restored; its expiry event is sent
            // right away with the saved counts.
            if ((double)timeLeft > (double)Mathf.Epsilon)
                this.info[(int)type].RestoreTimed(originalDuration, timeLeft, realTimeStart, racesNum, usagesNum);
            else
                BoosterData.BoosterOwnInfo.SendExpire(type, racesNum, usagesNum);
        }

        public void Add(BoosterData.Type type, float duration = 0.0f, int amount = 1, long realTime = 0)
        {
            // A positive duration opens a timed window and ignores amount; otherwise amount items
            // are stacked. For example, Add(t, 0, 5) adds five items and Add(t, 600) opens a
            // 600-second window.
            if ((double)duration > (double)Mathf.Epsilon)
                this.info[(int)type].AddTimed(duration, realTime);
            else
                this.info[(int)type].Add(amount);
        }

        public void AddRound(BoosterData.Type type)
        {
            this.info[(int)type].roundItem = true;
        }

        public void ResetRound()
        {
            // Spends one stacked item each of ImprovedNitroSystem, Nitromethane and VPBooster by
            // index before round grants are cleared, because SpecialRoundRest skips entries whose
            // grant is still set. StartInsurance and Restart stock is untouched here.
            this.info[1].SpecialRoundRest();
            this.info[0].SpecialRoundRest();
            this.info[4].SpecialRoundRest();
            foreach (BoosterData.BoosterOwnInfo boosterOwnInfo in this.info)
                boosterOwnInfo.roundItem = false;
        }

        public void SetupRound()
        {
            // Each timed booster active at round start counts one more race and gets a round
            // grant. Contains therefore stays true for the round even if the window runs out
            // mid-race, and ResetRound will not spend a stacked item for it.
            foreach (BoosterData.BoosterOwnInfo boosterOwnInfo in this.info)
            {
                if (boosterOwnInfo.activeByTime)
                {
                    ++boosterOwnInfo.racesNum;
                    boosterOwnInfo.roundItem = true;
                }
            }
        }

        /// <summary>
        /// Compact form listing the indices of owned types. FromSimple turns each index back into
        /// one stacked item, so counts, timers and round grants are lost in the round trip.
        /// </summary>
        public List<int> AsSimple()
        {
            List<int> intList = new List<int>();
            for (int index = 0; index < 5; ++index)
            {
                if (this.info[index].Owned())
                    intList.Add(index);
            }
            return intList;
        }

        public static BoosterData.BoostersContainer FromSimple(List<int> boosters)
        {
            BoosterData.BoostersContainer boostersContainer = new BoosterData.BoostersContainer();
            foreach (int boostId in boosters)
                boostersContainer.info[boostId].items = 1;
            return boostersContainer;
        }

        public List<NetworkModel.BoosterInfo> AsNetwork(bool resetRound = false)
        {
            List<NetworkModel.BoosterInfo> networkModelBoosterInfoList = new List<NetworkModel.BoosterInfo>();
            for (int index = 0; index < 5; ++index)
            {
                if (this.info[index].Owned())
                {
                    NetworkModel.BoosterInfo boosterInfo = new NetworkModel.BoosterInfo(index, this.info[index].items, (double)this.info[index].timeLeft, this.info[index].purchaseTimeReal, (double)this.info[index].purchaseDuration);
                    // The network Owned flag marks a round grant; it is cleared when resetRound is
                    // set or a race is in progress.
                    boosterInfo.Owned = !resetRound && this.info[index].roundItem && !Race.IsRace();
                    // Race and usage counts are sent only for an active timed window.
                    if (this.info[index].activeByTime)
                    {
                        boosterInfo.RacesNum = this.info[index].racesNum;
                        boosterInfo.UsagesNum = this.info[index].usagesNum;
                    }
                    networkModelBoosterInfoList.Add(boosterInfo);
                }
            }
            return networkModelBoosterInfoList;
        }

        public string AsString()
        {
            string str = string.Empty;
            // Walks types in enum order up to Last, so owned names appear in that order, e.g.
            // "Nitromethane,Restart".
            for (BoosterData.Type type = BoosterData.Type.Nitromethane; type < BoosterData.Type.Last; ++type)
            {
                if (this.Contains(type))
                {
                    if (str.Length > 0)
                        str += ",";
                    str += type.ToString();
                }
            }
            return str;
        }

        public bool CheckForExpire(BoosterData.Type type)
        {
            return this.info[(int)type].CheckForExpireEvent();
        }
    }
}
