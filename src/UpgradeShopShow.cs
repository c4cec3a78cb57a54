/*
 * Reveals a list of rewards as animated prize boxes, page by page, and then shows a button that
 * leads to the upgrade screen. The caller sets the rewards before the screen is enabled. Enabling
 * starts the Show coroutine, which picks a box layout big enough for the reward count, fills its
 * boxes and opens them, pausing longer for rewards of the best grade. isPlaying is true while
 * boxes open, and OnShow fires when the reveal ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeShopShow : IScreen {
	[System.NonSerialized]
	public List<Reward> rewards = new List<Reward>();

	[System.Serializable]
	public class RewardList {
		public int count;
		public MultiPage pages;
	}
	public List<RewardList> rewardLists = new List<RewardList>();
	public event Action OnShow = delegate { };
	public bool isPlaying { get; protected set; }
	public UIButton gotoUpgradeButton;

	private float animTime = 0.5f;
	private float animTimeFx = 1.0f;
	private float pageAnimTime = 0.3f;
	public int minBoxesNum = 1; //min value of aminated boxes on page
	public int oneRowBoxesNum = 5; //max value of boxes that can be displayed in one row 

	void Awake() {
		gotoUpgradeButton.onClick.Add(new EventDelegate(GotoUpgrade));
		gotoUpgradeButton.gameObject.SetActive(false);
	}
	void OnEnable() {
		isPlaying = false;
		StartCoroutine(Show());
		gotoUpgradeButton.gameObject.SetActive(false);
	}

	private void GotoUpgrade() {
		ScreenController.instance.PopScreenTo<GarageMenu>();
		ScreenController.instance.PushScreen<UpgradeScreen>(true, true);
	}

	private IEnumerator Show() {
		bool onePrize = rewards.Count == 1;
		

		rewardLists.ForEach(delegate (RewardList lst) {
			lst.pages.transform.localScale = Vector3.zero;
		});

		// Takes the first layout in list order that holds all rewards; if none fits, the coroutine
		// ends with the upgrade button still hidden.
		RewardList current = rewardLists.Find((lst) => { return lst.count >= rewards.Count; });
		if (current == null) yield break;
		current.pages.transform.localScale = Vector3.one;

		isPlaying = true;
		UndegroundPrizeBox[] boxes = current.pages.GetComponentsInChildren<UndegroundPrizeBox>(true);
		// A single prize goes in the first box, with every other box hidden.
		if (onePrize) {
			for (int i = 0; i < boxes.Length; ++i)
				boxes[i].gameObject.SetActive(false);
			boxes[0].reward = rewards[0];
			boxes[0].gameObject.SetActive(true);
		}
		else
			for (int i = 0; i < boxes.Length; ++i) {
				bool exist = i < rewards.Count;
				if (exist != boxes[i].gameObject.activeSelf) boxes[i].gameObject.SetActive(exist);
				if (exist) boxes[i].reward = rewards[i];
			}

		// Keeps the highest grade among the rewards, compared by enum value; boxes holding that
		// grade get the fxPart effect.
		UpgradeData2.UpgradeGrade bestGrade = UpgradeData2.UpgradeGrade.Nothing;
		foreach (var reward in rewards){
			bestGrade = (UpgradeData2.UpgradeGrade)Mathf.Max((int)bestGrade, (int)reward.upgradeGrade);
		}

		current.pages.SetPage(0);

		for (int i = 0; i < current.pages.pages.Count; ++i) {
			UIWidget page = current.pages.pages[i];

			// Each page after the first waits animTime, then slides in and waits until MultiPage
			// reports the slide finished.
			if (i > 0) {
				yield return new WaitForSeconds(animTime);
				current.pages.GotoPage(i, pageAnimTime);
				while (current.pages.isAnimated) yield return null;
			}
			UndegroundPrizeBox[] all = page.GetComponentsInChildren<UndegroundPrizeBox>(true);
			int max = all.Length;			
			// Pages with more than oneRowBoxesNum boxes are opened as two rows in pairs: with 10
			// boxes and oneRowBoxesNum 5, max is 5 and step j opens boxes j and j + 5 together.
			if ( all.Length > oneRowBoxesNum ) {
				max = Mathf.Max(minBoxesNum, all.Length / 2);
			}
			for (int j = 0; j < max; ++j) {
				all[j].Open();

				Reward reward = all[j].reward;
				bool isBest = reward != null && reward.upgradeGrade == bestGrade;
				
				Animator animator = all[j].animator;
				animator.SetBool("fxPart", isBest);

				int secondRow = j + max;
				bool isBestSecond = false;
				if ( all.Length > oneRowBoxesNum && all.Length > secondRow ) {
					all[secondRow].Open();				
					reward = all[secondRow].reward;
					isBestSecond = reward!=null&&reward.upgradeGrade == bestGrade;
					animator = all[secondRow].animator;
					animator.SetBool("fxPart", isBestSecond);
				}

				// Pauses animTimeFx (1 s) when either box just opened holds the best grade,
				// otherwise animTime (0.5 s).
				yield return new WaitForSeconds(!isBest&&!isBestSecond ? animTime : animTimeFx);
			}
		}

		isPlaying = false;
		gotoUpgradeButton.gameObject.SetActive(true);
		OnShow();
	}
}
