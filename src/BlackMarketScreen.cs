using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sells the black market's iron and platinum crates, one or ten at a time. A single crate is free
/// while a crate from the championship or the daily quests waits, or while its timer is complete.
/// Each crate gives one reward of its pool to the profile; the rewards are then shown.
/// </summary>
public class BlackMarketScreen : IScreen
{
	public enum PackType
	{
		Iron,
		Platinum
	}

	[Serializable]
	public class UiPack
	{
		public UIButton button;
		public UILabel price;
		public GameObject freeRoot;
	}

	/// <summary>
	/// On the TV the remote starts on this kind's single crate; the shop sets it before opening the
	/// screen.
	/// </summary>
	public static PackType selectPackOnStart = PackType.Iron;

	public BlackMarketPacks packs;
	public BlackMarketRewards ironRewards;
	public BlackMarketRewards platinumRewards;

	public UiPack ironX1;
	public UiPack ironX10;
	public UiPack platinumX1;
	public UiPack platinumX10;

	public TimerContainer ironTimer;
	public TimerContainer platinumTimer;

	/// <summary>
	/// Seconds from taking a free crate until the next one of that kind.
	/// </summary>
	public long ironFreePeriod = 4 * 60 * 60;
	public long platinumFreePeriod = 24 * 60 * 60;

	void Awake()
	{
		ironX1.button.onClick.Add(new EventDelegate(() => Open(PackType.Iron, packs.ironX1)));
		ironX10.button.onClick.Add(new EventDelegate(() => Open(PackType.Iron, packs.ironX10)));
		platinumX1.button.onClick.Add(new EventDelegate(() => Open(PackType.Platinum, packs.platinumX1)));
		platinumX10.button.onClick.Add(new EventDelegate(() => Open(PackType.Platinum, packs.platinumX10)));
		ironTimer.OnComplete += Repaint;
		platinumTimer.OnComplete += Repaint;
	}

	/// <summary>
	/// The countdowns to the next free crate read the profile every frame, so a crate taken later
	/// restarts them by itself; a missing record means a crate is due now.
	/// </summary>
	public override void Activate()
	{
		Repaint();
		ironTimer.StartTimer(() => progress.Blackmarket == null ? 0 : (int)(progress.Blackmarket.IronDoneTime - Notifications.GetGlobalTime()), false);
		platinumTimer.StartTimer(() => progress.Blackmarket == null ? 0 : (int)(progress.Blackmarket.PlatinumDoneTime - Notifications.GetGlobalTime()), false);
	}

	public override void OnPush()
	{
		var input = GetComponent<TvOSInputController>();
		if (input)
			input.Select(selectPackOnStart == PackType.Iron ? ironX1.button : platinumX1.button);
	}

	NetworkModel.ProgressEvents progress
	{
		get { return Settings.Instance.profile.ProgressEvents; }
	}

	void Repaint()
	{
		Repaint(ironX1, packs.ironX1, FreeCrate(PackType.Iron, false));
		Repaint(ironX10, packs.ironX10, false);
		Repaint(platinumX1, packs.platinumX1, FreeCrate(PackType.Platinum, false));
		Repaint(platinumX10, packs.platinumX10, false);
	}

	void Repaint(UiPack ui, BlackMarketPack pack, bool free)
	{
		ui.freeRoot.SetActive(free);
		ui.price.gameObject.SetActive(!free);
		ui.price.text = pack.price.ToString(" ", true);
	}

	/// <summary>
	/// A crate that is not free is paid for; without the money the bank opens instead.
	/// </summary>
	void Open(PackType type, BlackMarketPack pack)
	{
		bool free = pack.count == 1 && FreeCrate(type, true);
		if (!free && !pack.price.SpendIt(pack.count > 1 ? Money.SpendType.BlackMarketPack10 : Money.SpendType.BlackMarketPack1))
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.BlackMarketCrate, pack.price);
			return;
		}

		List<Reward> rewards = Roll(type == PackType.Iron ? ironRewards : platinumRewards, pack.count);
		LevelData.ApplyRewards(rewards);
		EventsServer.onOpenBlackMarketBox(pack);
		Repaint();

		ScreenController.instance.PushScreen<BlackMarketRewardScreen>().SetRewards(rewards);
	}

	/// <summary>
	/// Tells whether a single crate of this kind is free; with take, uses that free crate up. The
	/// championship's crates go first, then the daily quests' platinum crate, then the timer, which
	/// restarts.
	/// </summary>
	bool FreeCrate(PackType type, bool take)
	{
		bool iron = type == PackType.Iron;
		var champ = progress.ChampResult;
		if (champ != null && (iron ? champ.IronCrates : champ.PlatinumCrates) > 0)
		{
			if (take && iron)
				champ.IronCrates--;
			else if (take)
				champ.PlatinumCrates--;
			return true;
		}

		var dailyQuest = Settings.Instance.profile.CareerData.DailyQuest;
		if (!iron && dailyQuest.PlatinumCrates > 0)
		{
			if (take)
				dailyQuest.PlatinumCrates--;
			return true;
		}

		if (iron ? !BlackMarketTimer.instance.IsIronTimerComplete : !BlackMarketTimer.instance.IsPlatinumTimerComplete)
			return false;
		if (take)
		{
			if (progress.Blackmarket == null)
				progress.Blackmarket = new NetworkModel.BlackMarketInfo();
			if (iron)
				progress.Blackmarket.IronDoneTime = Notifications.GetGlobalTime() + ironFreePeriod;
			else
				progress.Blackmarket.PlatinumDoneTime = Notifications.GetGlobalTime() + platinumFreePeriod;
		}
		return true;
	}

	/// <summary>
	/// Draws count rewards from the pool, each a copy. Blueprints are left out while no car can
	/// take one. Upgrade cards go to the car class most worth it, and a card of random category
	/// takes the category that car class lacks most.
	/// </summary>
	static List<Reward> Roll(BlackMarketRewards pool, int count)
	{
		var candidates = pool.rewards.FindAll(r => r.type != Reward.Type.Blueprint || BlackMarketInfo.AvailableBlueprint(r.isGoldBluePrint));
		var result = new List<Reward>();
		for (int i = 0; i < count && candidates.Count > 0; i++)
		{
			Reward reward = candidates[UnityEngine.Random.Range(0, candidates.Count)].Copy();
			if (reward.IsUpgradeCard)
			{
				reward.carClass = BlackMarketInfo.GetMostPossibleCarClassForUpgradePart();
				if (reward.type == Reward.Type.UpgradeCardRandomCategory)
				{
					reward.upgradeCategory = BlackMarketInfo.GetMostPossibleCategoryForCarClass(reward.carClass);
					reward.randomUpgradeCard.upgradeCategory = reward.upgradeCategory;
				}
			}
			result.Add(reward);
		}
		return result;
	}
}
