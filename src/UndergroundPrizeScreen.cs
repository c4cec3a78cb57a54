/*
 * Runs a grid of prize boxes that the player opens with prize cards after a race. SetupRewards
 * builds the grid once from the prototype, wires the buttons, applies the race rewards and deals
 * rewards onto the boxes. OnPush then starts ShuffleBoxes, which shows every box, closes them,
 * runs ShuffleProcedural shuffleCount times and deals a shuffled copy of the rewards. Each box
 * click spends one card in OnBoxOpen, and BuyAdditional trades premium currency for more cards.
 * Repaint rebuilds labels, locks and button states from the shared counters, and does nothing
 * until SetupRewards has stored resultRewards.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class UndergroundPrizeScreen : IScreen
{
	public CarInfoDesk carInfoDesk { get { return CarInfoDesk.Instance;} }

	/// <summary>
	/// Repaint fills the placeholder with the current prize card count.
	/// </summary>
	public string infoLabelFormat = "PRIZE BOXES LEFT: {0}";
	public UILabel infoLabel;
	[Space(10)]
	public UndegroundPrizeBox boxProto;

	/// <summary>
	/// Repaint shows only the entry whose index plus one equals wins: wins 1 shows place[0], and
	/// wins 0 hides them all.
	/// </summary>
	public List<GameObject> place = new List<GameObject>();

	public int boxesHorz = 9;
	public int boxesVert = 3;
	/// <summary>
	/// These are the centres of the corner cells, not the grid edges. Awake divides the span by
	/// cells minus one, so x steps (1213 + 1197) / 8 = 301.25 and y steps (-190 - 412) / 2 = -301,
	/// placing row 0 at the top. Both grid sizes must be at least 2.
	/// </summary>
	public Vector3 boxesUL = new Vector3(-1197, 412, 0);
	public Vector3 boxesBR = new Vector3(1213, -190, 0);

	/// <summary>
	/// ShuffleBoxes fills these slots with the most wanted rewards, and their count caps how many
	/// are chosen. rareBoxGot is matched to mostWanted by index and lit when a matching reward is
	/// opened.
	/// </summary>
	public List<UndegroundPrizeBox> rareBoxLeft = new List<UndegroundPrizeBox>();
	public List<UIWidget> rareBoxGot = new List<UIWidget>();

	[Space(10)]
	public float shuffleDuration = 1.0f;
	public int shuffleCount = 3;

	[Space(10)]
	public Vector2 fxInterval = new Vector2(1, 3);

	[Space(10)]
	public UILabel moneyLabel;
	public UIButton getButton;
	public UIButton nextButton;

	/// <summary>
	/// Rewards whose WantedValue is above this bound count as rare for mostWanted.
	/// </summary>
	public int rarePrizeBound = 2;

	[Header("x1")]
	public UIButton buyAdditional;
	public UILabel additionalPrice;
	public UILabel additionalAmount;

	[Header("x5")]
	public UIButton buyAdditional_x5;
	public UILabel additionalPrice_x5;
	public UILabel additionalAmount_x5;
	public System.Action selectCentralBox = null;

	public int boxesCount { get { return boxesHorz * boxesVert; } }
	float boxesScaleX;
	float boxesScaleY;

	/// <summary>
	/// There is one entry per box, in creation order y * boxesHorz + x. That index never changes,
	/// while prevX and prevY follow the cell the box now occupies.
	/// </summary>
	struct ShuffleAnimInfo
	{
		public int prevX;
		public int prevY;
		public int newX;
		public int newY;
		public float curvatureX;
		public float curvatureY;
		public Transform transform;
	}

	ShuffleAnimInfo[] shuffleAnimInfo;

	public List<UndegroundPrizeBox> boxes = new List<UndegroundPrizeBox> ();
	public bool shuffle;
	List<Reward> mostWanted = new List<Reward>();

	/// <summary>
	/// Rebuilt on every read; Repaint adds the money of these opened rewards to the race money.
	/// </summary>
	List<Reward> additionalRewards
	{
		get
		{
			var result = new List<Reward>();
			foreach(var box in boxes)
				if(box.reward != null && box.opened == true)
					result.Add(box.reward);

			return result;
		}
	}

	int _unopenedCount;

    /// <summary>
    /// Counts boxes that hold a reward and are still closed. It also locks every box once cards run
    /// out, and locks any box without a reward.
    /// </summary>
    private void UpdateUnopenedBoxCount()
    {
        _unopenedCount = 0;
        foreach (var box in boxes)
        {
            box.locked = _prizeCardCount <= 0 || box.reward == null;
        
            if (box.reward != null && !box.opened)
                ++_unopenedCount;
        }
    }
	public ObscuredInt _prizeCardCount;
	/// <summary>
	/// Set when cards exist at setup or are bought; it chooses between the get button and the next
	/// button.
	/// </summary>
	bool _showUpgradeButton;
	/// <summary>
	/// Each single purchase raises the next single price by nextPriceAdd: with singlePrice 10 and
	/// nextPriceAdd 5, the third purchase costs 20. SetupRewards resets the count.
	/// </summary>
	ObscuredInt singlePacksPurchased;

	ObscuredInt singlePrice;
	ObscuredInt singleAmount;
	ObscuredInt nextPriceAdd;
	ObscuredInt packPrice;
	ObscuredInt packAmount;

	void Awake()
	{
		// Prices and amounts below come from the rewards table, so the tables must be loaded
		// first.
		if(!UpgradeData2.dataIsLoaded)
			UpgradeData2.ReloadTables();
		
		singlePacksPurchased = 0;

		singlePrice = UpgradeData2.rewardsData.GetValue("Additional1", "PremiumPrice");
		singleAmount = UpgradeData2.rewardsData.GetValue("Additional1", "Amount");

		packPrice = UpgradeData2.rewardsData.GetValue("Additional5", "PremiumPrice");
		packAmount = UpgradeData2.rewardsData.GetValue("Additional5", "Amount");

		nextPriceAdd = UpgradeData2.rewardsData.GetValue("AdditionalNext", "PremiumPrice");

		boxesScaleX = (boxesBR.x - boxesUL.x) / (boxesHorz - 1);
		boxesScaleY = (boxesBR.y - boxesUL.y) / (boxesVert - 1);
	}

	void BuyOne()
	{
		if(BuyAdditional(singlePrice + singlePacksPurchased * nextPriceAdd, singleAmount))
		{
			++singlePacksPurchased;
			additionalPrice.text = (singlePrice + singlePacksPurchased * nextPriceAdd).ToString();
		}
	}

	void BuyMultipy()
	{
		BuyAdditional(packPrice, packAmount);
	}

	/// <summary>
	/// Refuses when cards already cover every unopened box, or when fewer unopened boxes remain
	/// than the amount. With 5 unopened, 2 cards and an amount of 5, both checks fail, so the
	/// purchase goes ahead.
	/// </summary>
	bool BuyAdditional(int price, int amount)
	{
        UpdateUnopenedBoxCount();
        
        if (_unopenedCount <= _prizeCardCount ||
            _unopenedCount < amount)
            return false;

		Money des_fund = new Money(0, price);

		// The price is premium currency, and it is compared with the fund offset by the pending
		// display delta.
		if(des_fund <= Settings.Instance.fund + PlayerDataLabel.fakeDelta)
		{
			if (des_fund.SpendIt (Money.SpendType.UndegroundPrize))
			{
				_prizeCardCount += amount;
				_showUpgradeButton = true;

				Repaint ();
				return true;
			} else
			{
				// чттто невероятное.
                ScreenController.instance.ShowBank(ScreenController.Transition2Bank.AdditionalPrizeUnderground, des_fund);
			}
		} else
		{
			
			// On too little funds, the bank opens with the missing purchase, and the method
			// returns false.
			ScreenController.instance.ShowBank (ScreenController.Transition2Bank.AdditionalPrizeUnderground, des_fund);
		}

		return false;
	}

	void OnBoxOpen(UndegroundPrizeBox box)
	{
		// Clicks are ignored while the shuffle runs, and when no cards are left.
		if(shuffle) 
            return;
		if(_prizeCardCount > 0)
		{
			// withPrior is sorted by descending priority, so this takes the lowest kept priority.
			// The reward is matched by reference and swapped into the clicked box, so each card
			// can force one prioritized reward.
			if(withPrior.Count > 0)
			{
				var nReward = withPrior[withPrior.Count - 1];
				withPrior.RemoveAt(withPrior.Count - 1);

				for(int idx = 0; idx < boxes.Count; ++idx)
					if(boxes[idx].reward == nReward)
					{
						var temp = box.reward;
						box.reward = boxes[idx].reward;
						boxes[idx].reward = temp;
					};
			
			}

			// Lights the first unlit rareBoxGot slot whose most wanted reward matches both the
			// wanted value and the upgrade category.
			int wVal = box.reward.WantedValue();
			if(wVal > 0)
				for(int idx = 0; idx < mostWanted.Count; ++idx)
					if(wVal == mostWanted[idx].WantedValue() && 
						rareBoxGot[idx].gameObject.activeSelf == false && 
						box.reward.upgradeCategory == mostWanted[idx].upgradeCategory)
					{
						rareBoxGot[idx].gameObject.SetActive(true);
						break;
					} 

			_prizeCardCount -= 1;
			List<Reward> rewards = new List<Reward>{ box.reward};
			var sumReward = Reward.GetSumReward(rewards);

			// The balance label is offset by the negated reward, just as SetupRewards does for the
			// race rewards.
			PlayerDataLabel.AddDelta(new Money(-sumReward.money, -sumReward.premium));

			LevelData.ApplyRewards(rewards);

			box.OpenIt();

			Repaint();
		}
	}

	void OnEnable()
	{
		Repaint();
		// FxRunner is started anew on each enable and stops when the screen is disabled.
		StartCoroutine(FxRunner());
	}

	void OnDestroy()
	{
		foreach(var b in boxes)
			if(b != null)
				Destroy(b.gameObject);

		boxes.Clear();
	}

	/// <summary>
	/// For example, cell (2, 1) is at x = -1197 + 2 * 301.25 = -594.5 and y = 412 - 301 = 111.
	/// </summary>
	Vector3 GetBoxPosition(int x, int y)
	{
		return new Vector3(
			boxesUL.x + x * boxesScaleX,
			boxesUL.y + y * boxesScaleY,
			0
		);
	}

	List<Reward> resultRewards;
	Reward summReward;
	int wins;

	List<Reward> settuped_rewards = null;
	public void SetupRewards(List<Reward> rewards, List<Reward> resultRewards, int wins)
	{
		// The grid, shuffleAnimInfo and the click handlers are created only on the first call;
		// later calls only redeal rewards and reset the counters.
		bool firstSetup = boxes.Count == 0;
		if(firstSetup)
		{
			shuffleAnimInfo = new ShuffleAnimInfo[boxesVert*boxesHorz];

			for(int y = 0; y < boxesVert; ++y)
				for(int x = 0; x < boxesHorz; ++x)
				{
					GameObject bgo = Instantiate(boxProto.gameObject);

					bgo.transform.parent = boxProto.transform.parent;
					bgo.transform.localPosition = GetBoxPosition(x, y);
					bgo.transform.localScale = boxProto.gameObject.transform.localScale;
					bgo.SetActive(true);

					boxes.Add(bgo.GetComponent<UndegroundPrizeBox>());
					
					shuffleAnimInfo[y*boxesHorz + x].prevX = x;
					shuffleAnimInfo[y*boxesHorz + x].prevY = y;
					shuffleAnimInfo[y*boxesHorz + x].transform = bgo.transform;
					
				}
		}

		boxProto.gameObject.SetActive(false);

		// Handlers are added only when the grid is built, so later calls do not register them again.
		if(firstSetup)
		{
			buyAdditional.onClick.Add(new EventDelegate(BuyOne));
			if(buyAdditional_x5)
				buyAdditional_x5.onClick.Add(new EventDelegate(BuyMultipy));

			getButton.onClick.Add(new EventDelegate(ClearFakeDelta));

			foreach (var b in boxes)
			{
				// A copy made inside the loop, so each lambda captures its own box.
				var b2 = b;
				b.onClick.Add(new EventDelegate(() => OnBoxOpen(b2)));
			}
		}

		this.resultRewards = resultRewards;
		summReward = Reward.GetSumReward(resultRewards);

		this.wins = wins;

		_prizeCardCount = summReward.prizeCardCount;
		_showUpgradeButton = _prizeCardCount > 0;

		// Keeps rewards with positive priority, highest first, trimmed to the card count.
		// Priorities 5, 1 and 3 with 2 cards leave [5, 3].
		withPrior = new List<Reward>();
		foreach(var r in rewards)
			if(r.priority > 0)
				withPrior.Add(r);
		withPrior.Sort((r1, r2) => r2.priority - r1.priority);

		while(withPrior.Count > _prizeCardCount)
			withPrior.RemoveAt(withPrior.Count - 1);

		PlayerDataLabel.AddDelta(new Money(-summReward.money, -summReward.premium));

		LevelData.ApplyRewards(resultRewards);

		singlePacksPurchased = 0;

		// Deals in list order; surplus boxes get null and stay locked.
		for(int idx = 0; idx < boxes.Count; ++idx)
			boxes[idx].reward = idx >= rewards.Count ? null : rewards[idx];

		settuped_rewards = rewards;
	}

	public override void OnPop()
	{
		CarInfoDesk.Instance.backButtonEnable = true;
	}

	public override void OnPush()
	{
		base.OnPush ();
		// The back button stays off until OnPop, and the shuffle runs only after SetupRewards has
		// stored rewards.
		CarInfoDesk.Instance.backButtonEnable = false;
		if (settuped_rewards != null)
			StartCoroutine (ShuffleBoxes (settuped_rewards));

		if (Settings.TvVersion)
			TvOSControl.Instance.gameObject.SetActive (false);
	}

	/// <summary>
	/// Builds a permutation of cells by rotating each column by a random 1 to boxesVert - 1, then
	/// each row by 2 to boxesHorz - 2. A rotation moves each cell to exactly one new cell, so no
	/// two boxes share a cell.
	/// </summary>
	IEnumerator ShuffleProcedural()
	{	

		List<Tuple<int, int>> destinationList = new List<Tuple<int, int>>();

		for(int y = 0; y < boxesVert; ++y)
			for(int x = 0; x < boxesHorz; ++x)
				destinationList.Add(new Tuple<int, int>(x, y));

		Tuple<int, int>[] column = new Tuple<int, int>[boxesVert];

		for(int x = 0; x < boxesHorz; ++x)
		{
			int shift = UnityEngine.Random.Range(1, boxesVert);
			for(int y = 0; y < boxesVert; ++y)
				column[y] = destinationList[y*boxesHorz + x];
			for(int y = 0; y < boxesVert; ++y)
				destinationList[y*boxesHorz + x] = column[(y + shift)%boxesVert];
		}

		Tuple<int, int>[] row = new Tuple<int, int>[boxesHorz];

		for(int y = 0; y < boxesVert; ++y)
		{
			int shift = UnityEngine.Random.Range(2, boxesHorz - 1);
			for(int x = 0; x < boxesHorz; ++x)
				row[x] = destinationList[y*boxesHorz + x];
			for(int x = 0; x < boxesHorz; ++x)
				destinationList[y*boxesHorz + x] = row[(x + shift)%boxesHorz];
		}

		for(int i = 0; i < boxesCount; ++i)
		{
			// The destination is looked up from the box's current cell, so permutations compose
			// across passes.
			int idx = shuffleAnimInfo[i].prevY * boxesHorz + shuffleAnimInfo[i].prevX;
			shuffleAnimInfo[i].newX = destinationList [idx]._1;
			shuffleAnimInfo[i].newY = destinationList [idx]._2;
			shuffleAnimInfo[i].curvatureX = UnityEngine.Random.Range(0, 1.0f);
			shuffleAnimInfo[i].curvatureY = UnityEngine.Random.Range(0, 1.0f);
		}

		float time = 0;
		while(time < shuffleDuration)
		{
			float t = time / shuffleDuration;

			for(int i = 0; i < boxesCount; ++i)
			{
				Vector3 prevPosition = GetBoxPosition(shuffleAnimInfo[i].prevX, shuffleAnimInfo[i].prevY);
				Vector3 newPosition = GetBoxPosition(shuffleAnimInfo[i].newX, shuffleAnimInfo[i].newY);

				// Blending between t squared and t gives each axis its own ease, which bends the
				// paths.
				float tx = Mathf.Lerp(t*t, t, shuffleAnimInfo[i].curvatureX);
				float ty = Mathf.Lerp(t*t, t, shuffleAnimInfo[i].curvatureY);

				shuffleAnimInfo[i].transform.localPosition = new Vector3(
					Mathf.Lerp(prevPosition.x, newPosition.x, tx),
					Mathf.Lerp(prevPosition.y, newPosition.y, ty),
					0);
			}

			// Time advances after the yield, so the first frame draws t = 0.
			yield return null;

			time += Time.deltaTime;
		}

		// Snaps to the exact cells and makes them current for the next pass and for Repaint.
		for(int i = 0; i < boxesCount; ++i)
		{
			shuffleAnimInfo[i].prevX = shuffleAnimInfo[i].newX;
			shuffleAnimInfo[i].prevY = shuffleAnimInfo[i].newY;
			shuffleAnimInfo[i].transform.localPosition = GetBoxPosition(shuffleAnimInfo[i].prevX, shuffleAnimInfo[i].prevY);
		}
		
	}

	IEnumerator ShuffleBoxes(List<Reward> rewards)
	{
		// Blocks OnBoxOpen until the new deal is in place.
		shuffle = true;

		for(int idx = rareBoxLeft.Count - 1; idx >= 0; --idx)
			rareBoxLeft[idx].gameObject.SetActive(false);

		Repaint();

		getButton.GetComponent<AnimatorState>().locked = true;
		buyAdditional.GetComponent<AnimatorState>().locked = true;
		if(buyAdditional_x5)
			buyAdditional_x5.GetComponent<AnimatorState>().locked = true;

		// Boxes show the setup deal for two seconds before closing and moving.
		for(int idx = 0; idx < boxes.Count; ++idx)
			boxes[idx].Open();
		
		yield return new WaitForSeconds(2);

		for(int idx = 0; idx < boxes.Count; ++idx)
			boxes[idx].CloseBox();

		yield return new WaitForSeconds(0.5f);
		
		for(int i = 0; i < shuffleCount; ++i)
			yield return StartCoroutine(ShuffleProcedural());

		for (int i = 0; i < shuffleAnimInfo.Length; i++)
		{			
			var buttonSelect = shuffleAnimInfo[i].transform.GetComponent<UndegroundPrizeBox>().buttonSelect;
			
			buttonSelect.SetActive (true);
			if (Settings.TvVersion == false)
			{
				UIKeyNavigation keyNavigation = buttonSelect.GetComponent<UIKeyNavigation> ();
				// Outside the TV build, key focus goes to the box now sitting in cell (0, 0).
				if (shuffleAnimInfo [i].prevX == 0 && shuffleAnimInfo [i].prevY == 0)
					UIKeyNavigation.SelectKeyNavigation (keyNavigation);
			}
		}

		// Boxes are dealt from the Shuffle result, while the sort orders rewards by wanted value
		// to pick mostWanted.
		var shuffled = rewards.Shuffle();
		rewards.Sort((r1, r2) => r2.WantedValue() - r1.WantedValue());

		// Takes the leading rewards above rarePrizeBound, capped by rareBoxLeft.Count. Wanted
		// values 9, 7, 4, 2, 1 with bound 2 give index 3; with two slots, only 9 and 7 are kept.
		int notRrareIndex = rewards.FindIndex(r => r.WantedValue() <= rarePrizeBound);

		mostWanted = rewards.GetRange(0, Math.Min(notRrareIndex < 0 ? rewards.Count : notRrareIndex, rareBoxLeft.Count));
		for(int idx = mostWanted.Count - 1; idx >= 0; --idx)
		{
			rareBoxLeft[idx].reward = mostWanted[idx];
			rareBoxLeft[idx].opened = true;
			rareBoxLeft[idx].gameObject.SetActive(true);
		}

		for(int idx = 0; idx < boxes.Count; ++idx)
			boxes[idx].reward = idx >= shuffled.Count ? null : shuffled[idx];

		shuffle = false;
		Repaint();

		if(selectCentralBox != null) {
			selectCentralBox();
		}
	}

	void Repaint()
	{
		if(resultRewards == null)
			return;

        for(int idx = 0; idx < place.Count; ++idx)
            place[idx].SetActive(idx + 1 == wins);

        UpdateUnopenedBoxCount();
        // True when the cards already cover every unopened box, so buying more is pointless.
        bool locked = _unopenedCount <= _prizeCardCount;

        buyAdditional.GetComponent<Animator>().SetBool("locked", locked);


        // Price labels are refreshed only while unopened boxes remain.
        if(_unopenedCount > 0)
		{
			additionalAmount.text = "+" + singleAmount.ToString();
			additionalPrice.text = (singlePrice + singlePacksPurchased * nextPriceAdd).ToString();

			if(additionalAmount_x5)
				additionalAmount_x5.text = "+" + packAmount.ToString();
			if(additionalPrice_x5)
				additionalPrice_x5.text = packPrice.ToString();
		}

		infoLabel.text = string.Format(infoLabelFormat, _prizeCardCount);

		ObscuredFloat raceRewardMoney = summReward.money;

		ObscuredFloat added = Reward.GetSumReward(additionalRewards).money;
		// Money from the race plus money from opened boxes, shown without the currency sign.
		moneyLabel.text = new Money(raceRewardMoney + added, 0).ToString(" ", true).Replace("$", string.Empty);
		// иф мы имеем какое либо количество сем и открыли их - кнопка "дэли мне трофи" не кликабильна
		if((!_showUpgradeButton || ((_prizeCardCount * _unopenedCount) > 0)))
		{
			ScreenInputSupport.SetInput(getButton, false);
			getButton.isEnabled = false;
		}
		else
		{
			// Reached only when no cards or no unopened boxes remain; the button is enabled just
			// when the cards are used up.
			getButton.isEnabled = _prizeCardCount == 0;
			ScreenInputSupport.SetInput(getButton, _prizeCardCount == 0);
		}

		if(_showUpgradeButton == false)
		{
			nextButton.gameObject.SetActive(true);
			getButton.gameObject.SetActive(false);
		}
		else
		{
			nextButton.gameObject.SetActive(false);
			getButton.gameObject.SetActive(true);
			getButton.GetComponent<AnimatorState>().locked = _prizeCardCount > 0;
		}

		if(_unopenedCount <= _prizeCardCount)
		{
			buyAdditional.isEnabled = false;
			buyAdditional.GetComponent<AnimatorState>().locked = true;
		}		

		// The x5 button is disabled unless unopened boxes exceed the cards plus five.
		if(buyAdditional_x5 != null && _unopenedCount <= _prizeCardCount + 5)
		{
			buyAdditional_x5.isEnabled = false;
			buyAdditional_x5.GetComponent<AnimatorState>().locked = true;
		}

		for (int i = 0; i < shuffleAnimInfo.Length; i++)
		{			
			var buttonSelect = shuffleAnimInfo[i].transform.GetComponent<UndegroundPrizeBox>().buttonSelect;
			if (Settings.TvVersion == false)
			{
				UIKeyNavigation keyNavigation = buttonSelect.GetComponent<UIKeyNavigation> ();	
				// Key navigation over the boxes works only while cards remain.
				keyNavigation.enabled = _prizeCardCount > 0;
			}
		}
	}

	List<Reward> withPrior;

	/// <summary>
	/// Resets the pending balance offset; it runs from the get button and on deactivation.
	/// </summary>
	void ClearFakeDelta()
	{
		PlayerDataLabel.fakeDelta = new Money {};
	}

	IEnumerator FxRunner()
	{
		while(enabled)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(fxInterval.x, fxInterval.y));
			if(_prizeCardCount > 0)
			{
				// Scans circularly from a random box for the first closed one: with 27 boxes and a
				// start of 25, the order is 25, 26, 0 and so on.
				int idx = UnityEngine.Random.Range(0, boxes.Count);
				for(int idx2 = 0; idx2 < boxes.Count; ++idx2)
				{
					int k = (idx + idx2) % boxes.Count;
					if(!boxes[k].opened)
					{
						boxes[k].animator.SetTrigger("fx");
						break;
					}
				}
			}
		}
	}

	public override void OnDeactivate ()
	{
		// Boxes are deactivated and the offset cleared only while the screen is active in the
		// hierarchy.
		if (gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			for (int idx = 0; idx < boxes.Count; idx++)
				boxes [idx].Deactivate ();

			ClearFakeDelta ();
		}
	}
}
