/*
 * Shows the upgrade packs sold for a car class picked through a toggle selector and handles buying
 * them. Each UI slot is bound once to its own index. Repaint fills the slots from the selected
 * class's packs. A click spends the pack's price, applies its shuffled rewards and hands them to
 * the reveal screen, or opens the bank when the price cannot be paid.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeShop : IScreen {
	[System.Serializable]
	public class UiPack {
		public UILabel title;
		public UIButton button;
		public GameObject root;
	}


	public ToggleSelector carClasses;
	public List<InfoCarData.CarClass> classList = new List<InfoCarData.CarClass>();
	
	public UpgradePacks packs;
	public List<UiPack> uiPacks = new List<UiPack>();
	
	public UpgradeShopShow upgradeShopShow;


	/// <summary>
	/// Relies on carClasses.selected being a valid index into classList.
	/// </summary>
	public InfoCarData.CarClass currentClass { get { return classList[carClasses.selected]; } }
	public List<UpgradePack> currentPacks { get { return packs.GetPackByClass(currentClass); } }


	void Awake() {
		carClasses.AddListener(Repaint);
		for (int i = 0; i < uiPacks.Count; ++i) {
			int idx = i;	//простой i не подходит для делегата
			uiPacks[i].button.onClick.Add(new EventDelegate(() => OnClick(idx)));
		}
	}

	void OnEnable() {
		InfoCarData.CarClass c = InfoCarData.CurrentCarClass();
		// The current car's class must be in classList; otherwise FindIndex yields -1 and
		// currentClass fails on the following Repaint.
		carClasses.selected = classList.FindIndex((_) => { return _ == c; });
		Repaint();
	}

	public void Repaint() {
		List<UpgradePack> packs = currentPacks;
		for (int i = 0; i < uiPacks.Count; ++i) {
			UiPack ui = uiPacks[i];
			// Slots beyond the class's pack count are hidden; packs beyond uiPacks.Count get no
			// slot.
			ui.root.SetActive(i < packs.Count);
			if (i < packs.Count) {
				UpgradePack pack = packs[i];
				ui.title.text = pack.title;
				ui.button.GetComponentInChildren<UILabel>().text = pack.price.ToString(" ", true);
			}
		}
	}
	private void EmitFlurryEvents(UpgradePack pack)
	{
		var payload = new List<Tuple<string, string>>{
			new Tuple<string, string>("Lvl", Fame.instance.level.ToString()),
			new Tuple<string, string>("StoryRace", Career.currentChapter.ToString() + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Story)),
			new Tuple<string, string>("DivisionRace", Career.currentChapter.ToString() + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Division)),
		};
		// Only these four titles map to an analytics event; a pack with any other title is bought
		// without one.
		if( pack.title == "Custom" )
		{
			GameEvents.Push(GameEvents.Event.BuyUpgradePackCustom, payload, false);
		}
		else if( pack.title == "Street" )
		{
			GameEvents.Push(GameEvents.Event.BuyUpgradePackStreet, payload, false);
		}
		else if( pack.title == "Race" )
		{
			GameEvents.Push(GameEvents.Event.BuyUpgradePackRace, payload, false);
		}
		else if( pack.title == "Pro" )
		{
			GameEvents.Push(GameEvents.Event.BuyUpgradePackPro, payload, false);
		}
	}
	public void OnClick(int btnIdx) {
		// btnIdx is the slot's bound index, so it picks the same pack that Repaint wrote into that
		// slot.
		UpgradePack pack = currentPacks[btnIdx];
		if (pack.price.SpendIt(Money.SpendType.UpgradePack)) {
			List<Reward> rewards = pack.GetRewards();
			rewards = rewards.Shuffle<Reward>();

			LevelData.ApplyRewards(rewards);
			UpgradeShopShow showScreen = ScreenController.instance.GetScreenByName<UpgradeShopShow>(upgradeShopShow.name, true);
			// Rewards are handed over before the push because the reveal screen starts reading
			// them as soon as it is enabled.
			showScreen.rewards = rewards;
			ScreenController.instance.PushScreen(showScreen.name, true, true);
			EmitFlurryEvents(pack);
			return;
		}
		// Reached only when SpendIt fails; the bank is opened with this pack's price.
		ScreenController.instance.ShowBank(ScreenController.Transition2Bank.UpgradeShop, pack.price);
	}
}
