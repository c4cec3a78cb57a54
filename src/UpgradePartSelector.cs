/*
 * Fills a row of toggle slots with upgrade cards for the current category and lets the player take
 * one, either by clicking it (TV builds) or by pressing it to spawn a draggable copy. The
 * freeCards property works out how many cards are left per grade. Repaint rebuilds the slots from
 * those counts and sets the price colours. Starting, releasing and resetting a drag all change
 * dragPart or startDrag and then repaint, so the shown counts match the drag state. Listeners in
 * onDragStart and onDragEnd are told when a drag begins and ends.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UpgradePartSelector : ToggleSelector 
{
	[SerializeField]
	private UpgradeScreen upgradeScreen;
	[SerializeField]
	private UpgradeCategorySelector upgradeCategorySelector;
	[SerializeField]
	private CarUpgradeSlots carUpgradeSlots;

	[NonSerialized]
	public List<EventDelegate> onDragStart = new List<EventDelegate>();
	[NonSerialized]
	public List<EventDelegate> onDragEnd = new List<EventDelegate>();

	[NonSerialized]
	public UpgradePart dragPart;
	public bool startDrag;
	
	public List<UILabel> priceLabels = new List<UILabel>();
    public Color greenPrice = Color.green;
    public Color redPrice = Color.red;

	public event Action<UpgradePart> OnPartClick;
	private InfoCarData.CarClass carClass
	{
		get { return InfoCarData.CurrentCarClass(); }
	}

	/// <summary>
	/// Builds counts for every grade whose int value is below 8; Common always gets 0. Other grades
	/// get the class allowance minus parts already installed, e.g. an allowance of 3 with 1
	/// installed gives 2, and a grade can go negative.
	/// </summary>
	public Dictionary<UpgradeData2.UpgradeGrade, int> freeCards 
	{
		get 
		{
			var freeUpgradeCardsByClass = Settings.Instance.GetFreeUpgradeCardsByClass(carClass.ToString());
			UpgradeData2.UpgradeCategory currentCategory = upgradeCategorySelector.currentCategory;
			var freeCards = new Dictionary<UpgradeData2.UpgradeGrade, int>();
			for (UpgradeData2.UpgradeGrade i = UpgradeData2.UpgradeGrade.Common; (int)i < 8; i++) 
			{
				var alreadyInstall = carUpgradeSlots.upgradeList.Count(currentCategory, i);
				var freeCount = 0;
				if (i != UpgradeData2.UpgradeGrade.Common) {
					freeCount = freeUpgradeCardsByClass[currentCategory][i] - alreadyInstall;	
				}
				freeCards.Add(i, freeCount);
			}
			var premiumCardsByClass = Settings.Instance.premiumCards;

			// Premium entries with value 0 are skipped. Any other entry replaces the
			// allowance-based count with premium value minus installed, adding the grade first if
			// it is absent.
			foreach (var premiumCount in premiumCardsByClass[currentCategory]) {
				if(premiumCount.Value == 0) continue;
				if (!freeCards.ContainsKey(premiumCount.Key))
				  freeCards.Add(premiumCount.Key, 0);
				int alreadyInstall = carUpgradeSlots.upgradeList.Count(currentCategory, premiumCount.Key);
				freeCards[premiumCount.Key] = premiumCount.Value - alreadyInstall;
			}
			
			// While a same-category drag is active, the dragged card counts as taken.
			if (startDrag && dragPart && dragPart.category == currentCategory)
				freeCards[dragPart.grade]--;
			return freeCards;
		}
	}

	protected override void Awake() 
	{
		upgradeCategorySelector.AddListener(Repaint);
		// Colliders are disabled on selection only when a joystick drives input.
		disableCollidersIfSelected = InputWrapper.isJoystickConnected;
	}

	protected override void OnEnable() {
		Repaint();
		// If the selected toggle was hidden by Repaint, selection moves to the last active one.
		if (selected >= 0 && selected < toggles.Count && !toggles[selected].gameObject.activeSelf)
			SelectLastActive();
	}

	public void Repaint() 
	{
		var carClass = InfoCarData.CurrentCarClass();
		string carModel = Settings.Instance.currentCar.Model;
		var freeCards = this.freeCards;
		var currentCategory = upgradeCategorySelector.currentCategory;
		var partsCount = 0;
		var currentPrice = upgradeScreen.GetCurrentUpgradesCost();
		// Walks from Silver down to the grade just above Common and fills toggles in order, so
		// higher grades take the first slots. Grades with zero or negative counts are skipped, and
		// so is everything once all toggles are used.
		for (var grade = UpgradeData2.UpgradeGrade.Silver; grade > UpgradeData2.UpgradeGrade.Common; grade--) 
		{
			var cardsCount = freeCards[grade];
			if (cardsCount <= 0 || partsCount >= toggles.Count) continue;
			var toggle = toggles[partsCount];
			// A joystick navigates through the toggle, otherwise pointer input goes through the
			// collider.
			toggle.enabled = InputWrapper.isJoystickConnected;
			toggle.GetComponent<Collider>().enabled = !InputWrapper.isJoystickConnected;
			var part = toggle.GetComponent<UpgradePart>();
			part.gameObject.SetActive(true);

			part.category = currentCategory;
			part.carClass = carClass;
			part.count = cardsCount;
			part.grade = grade;
			part.isPremium = UpgradeData2.IsPremiumGrade(grade);
			var partPrice = UpgradeData2.GetPartPrice(currentCategory, grade, carModel, carUpgradeSlots.fixedUpgrades.raceMod, false);
			var partPriceLabel = priceLabels[partsCount];
			partPriceLabel.text = partPrice.ToString(" ", true);
			var total = partPrice + currentPrice;
			// Red means this part plus the cost of the upgrades already pending can't be bought.
			var enoughtMoney = total.CanIbuyIt();
            partPriceLabel.GetComponent<AnimatedColor>().color = !enoughtMoney ? redPrice : greenPrice;
			// Copies the slot index so each closure keeps its own value rather than the final
			// partsCount.
			var idx = partsCount;
			if (Settings.TvVersion) 
			{
				part.onClick.Clear();
				part.onClick.Add(new EventDelegate(() => OnClick(idx)));
			}
			else 
			{
				part.onPress.Clear();
				part.onPress.Add(new EventDelegate(() => OnStartDrag(idx)));
			}
			part.Repaint();
			partsCount ++;
		}
		var limit = 3;
		// Hides the unused slots, but never the last three toggles.
		for (int i = partsCount; i < toggles.Count - limit; i++) {
			toggles[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// True for Induction without turbo fitted or Nitro without a nitro system; this blocks clicks.
	/// </summary>
	private bool needSystem 
	{
		get
		{
			if (upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Induction)
				return !carUpgradeSlots.fixedUpgrades.turboCharged;
			if (upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Nitro)
				return !carUpgradeSlots.fixedUpgrades.nitroSystem;
			return false;
		}
	}

	void OnClick (int partIdx) 
	{
		dragPart = toggles[partIdx].GetComponent<UpgradePart>();
		// dragPart is still recorded when the click is blocked.
		if (needSystem)
      		return;
		if (OnPartClick != null)
			OnPartClick(dragPart);	
	}

	void OnReleaseDragPart()
	{
		// Releasing fires onDragEnd, destroys the copy and repaints so its card counts again.
		startDrag = false;
		if (dragPart) {
			EventDelegate.Execute(onDragEnd);
			Destroy(dragPart.gameObject);
			dragPart = null;
			Repaint();
		}
	}

	void OnStartDrag(int partIdx) 
	{
		if (dragPart)
			Destroy(dragPart.gameObject);
		startDrag = true;
		var component = toggles[partIdx].GetComponent<UpgradePart>();
		// Clones the pressed card under the same parent at local origin with a count of 1. Adding
		// 100 to every sprite and label depth draws it above the row.
		dragPart = Instantiate<GameObject>(component.gameObject).GetComponent<UpgradePart>();
		dragPart.name = "DragPart";
		dragPart.transform.parent = component.transform.parent;
		dragPart.transform.localPosition = Vector3.zero;
		dragPart.transform.localScale = component.transform.localScale;
		var dragElement = dragPart.gameObject.AddComponent<DragElement>();
		
		dragElement.onRelease.Clear();
		dragElement.onRelease.Add(new EventDelegate(OnReleaseDragPart));

		var sprites = dragPart.GetComponentsInChildren<UISprite>();
		var labels = dragPart.GetComponentsInChildren<UILabel>();
		foreach (var sprite in sprites) {
			sprite.depth += 100;
		}
		foreach (var label in labels) {
			label.depth += 100;
		}
		dragPart.isPremium = component.isPremium;
		dragPart.count = 1;
		dragPart.Repaint();
		// Repaints after startDrag and dragPart are set so the source slot shows one card fewer.
		Repaint();
		EventDelegate.Execute(onDragStart);

	}

	public void ResetDragPart()
	{
		if(dragPart)
		{
			// Drops the reference without destroying the copy; the repaint then counts the card as
			// free again.
			dragPart = null;
			Repaint();
			startDrag = false;
		}
	}
}
