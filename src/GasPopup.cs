/*
 * Fuel popup showing the current gas level, a countdown to the next unit, and buttons to watch an
 * ad for free gas or pay for fuel. While it is the active screen the desk's gas button is
 * disabled. The desk back button is forced on while the popup is pushed, and its earlier value is
 * restored on pop. Update redraws every frame from InfoCarData's gas data and plays an effect when
 * the amount changes to a nonzero value. A successful purchase pops the popup, runs the optional
 * callback given to Show and reports a BuyGas event; a failed purchase opens the bank.
 */
using UnityEngine;

public class GasPopup : IScreen
{
    private enum AddType
	{
		Refill,
		Tank,
	}

    [Space(10)]
    public UILabel warningLabel;
    public UILabel subtitleLabel;
    public UISlider gasSlider;
    public UILabel timeTextLable;
    public UILabel timeLable;

    [Space(10)]
    public UIButton freeGasButton;
    public UIButton fullTankButton;
    public UILabel fullTankPriceLabel;
    public UILabel fullTankText;
    public UIButton addFuelButton;
    public UILabel addFuelPriceLabel;

    [Space(10)]
    public Animator buttonAnimator;

    [Space(10)]
    public UISprite greenIcon;
    public UISprite redIcon;
    public UISprite redBkg;
    public UISprite greyBkg;

    [Space(10)]
    public Animation sliderFx;
    public Animation textFx;

    GasData gasData { get { return InfoCarData.instance.gasData; } }

    /// <summary>
    /// Last seen gas amount, compared in each Update to detect changes. It is reset on push so that
    /// changes made before opening play no effect.
    /// </summary>
    int lastAmount;

    [System.NonSerialized]
    public System.Action actionAfterRefill;

	bool isBackEnable;

    public void Awake()
    {
        freeGasButton.onClick.Add(new EventDelegate(ShowAdPopup));
        fullTankButton.onClick.Add(new EventDelegate(RefillGas));
        addFuelButton.onClick.Add(new EventDelegate(AddTank));

        SetupButtonNum();
    }

    void Start()
    {
        lastAmount = gasData.GetAmountInt();
    }

    public void OnEnable()
    {
        string price = gasData.price.ToString(" ");
        fullTankPriceLabel.text = price;
        addFuelPriceLabel.text = price;

        SetupButtonNum();

        Update();
    }

    /// <summary>
    /// TV builds use a one-button layout and others use two. Animator.Update(100) advances the
    /// animator so the zero-length crossfade is applied immediately.
    /// </summary>
    void SetupButtonNum()
    {
        if (Settings.TvVersion)
        {
            buttonAnimator.SetInteger("ButtonCount", 1);
            buttonAnimator.CrossFade("OneButton", 0);
        }
        else
        {
            buttonAnimator.SetInteger("ButtonCount", 2);
            buttonAnimator.CrossFade("TwoButton", 0);
        }
        buttonAnimator.Update(100);
    }

    void PlayFx()
    {
        // At or below the maximum the slider effect plays; above it the text effect plays.
        if (gasData.GetAmountInt() <= gasData.maxGasAmount)
        {
            sliderFx.Play();
        }
        else
        {
            textFx.Play();
        }
    }

    void StopFx()
    {
        sliderFx.Stop();
        textFx.Stop();
    }

    public override void OnPush()
    {
        base.OnPush();

        // An empty tank on push reports the GasOut and GasOutFT events.
        if (gasData.GetAmountInt() == 0)
        {
            EmitFlurryEvents(false);
        }

		// Saves the desk's back-button state so OnPop can restore it.
		isBackEnable = CarInfoDesk.Instance.backButtonEnable;
        CarInfoDesk.Instance.backButtonEnable = true;

        lastAmount = gasData.GetAmountInt();
        StopFx();
    }

	public override void OnPop ()
	{
		base.OnPop ();
		CarInfoDesk.Instance.backButtonEnable = isBackEnable;
	}
	
	public override void Activate()
	{
		base.Activate();
		CarInfoDesk.Instance.EnableGasButton(false);
	}
	
	public override void OnLoseFocus()
	{
		base.OnLoseFocus();
		CarInfoDesk.Instance.EnableGasButton(true);
	}

    public void Update()
    {
        int gas = gasData.GetAmountInt();

        bool isNoGas = gas == 0;

        warningLabel.gameObject.SetActive(isNoGas);
        redIcon.gameObject.SetActive(isNoGas);
        greenIcon.gameObject.SetActive(!isNoGas);
        subtitleLabel.gameObject.SetActive(!warningLabel.gameObject.activeSelf);

        // Fraction of a full tank, so 3 of 5 gives 0.6.
        gasSlider.value = (float)gasData.GetAmountInt() / (float)gasData.maxGasAmount;

        // A full tank swaps the countdown and the full-tank button for the full-tank text and the
        // add-fuel button.
        bool isTankFull = gasData.GetAmountInt() >= gasData.maxGasAmount;

        timeTextLable.gameObject.SetActive(!isTankFull);
        timeLable.gameObject.SetActive(!isTankFull);
        fullTankText.gameObject.SetActive(isTankFull);

        if (!isTankFull)
        {
            float sec = gasData.NextUnitDelay();
            var min = Mathf.Floor(sec / 60);
            // Seconds are split into minutes and padded seconds, so 125.7 s shows 2:05.
            var secR = Mathf.Floor(sec - min * 60);
            timeLable.text = string.Format("{0}:{1:00}", min, secR);
        }

        fullTankButton.gameObject.SetActive(!isTankFull);
        addFuelButton.gameObject.SetActive(isTankFull);

        greyBkg.gameObject.SetActive(!isNoGas);
        redBkg.gameObject.SetActive(isNoGas);

        if (lastAmount != gas)
        {
            lastAmount = gas;
            // No effect plays when the amount changes to zero.
            if (lastAmount > 0)
            {
                PlayFx();
            }
        }
    }

    void EmitFlurryEvents(bool buy)
    {
        var baseArgs = new System.Collections.Generic.List<Tuple<string, string>>
            {
                new Tuple<string, string>("Lvl", Fame.instance.level.ToString()),
                new Tuple<string, string>("StoryRace", Career.currentChapter+"_"+ Career.CurrentProgress(LevelsSequence.RaceEventMode.Story)),
                new Tuple<string, string>("DivisionRace", Career.currentChapter+"_"+ Career.CurrentProgress(LevelsSequence.RaceEventMode.Division)),
            };

        if (buy)
        {
            GameEvents.Push(GameEvents.Event.BuyGas, baseArgs);
        }
        else
        {
            GameEvents.Push(GameEvents.Event.GasOut, baseArgs);

            // GasOutFT gets the same arguments plus the profile's Session value. GasOut is pushed
            // before that entry is added.
            baseArgs.Add(new Tuple<string, string>("Session", Settings.Instance.profile.GetInfo("Session")));
            GameEvents.Push(GameEvents.Event.GasOutFT, baseArgs, true);
        }
    }

    public void ShowAdPopup()
    {
        GetFreeGasPopup.Show(GetFreeGasPopup.State.Watch);
    }

    void RefillGas()
    {
        addGas(AddType.Tank);
    }

    void AddTank()
    {
        addGas(AddType.Tank);
    }

    void addGas(AddType type)
    {
        if (gasData.price.SpendIt(Money.SpendType.Gas))
        {
            switch (type)
            {
                case AddType.Refill:
                    gasData.RefillGas();
                    break;
                case AddType.Tank:
                    gasData.AddTank();
                    break;
            }
            // The popup is popped before actionAfterRefill runs.
            ScreenController.instance.PopScreen(1);

            if (actionAfterRefill != null)
            {
                actionAfterRefill();
            }

            EmitFlurryEvents(true);
        }
        else
        {
            // The bank transition depends on the add type and receives the gas price.
            ScreenController.instance.ShowBank(
                type == AddType.Refill ? ScreenController.Transition2Bank.RefillGas : ScreenController.Transition2Bank.AddTank,
                gasData.price);
        }
    }

    public static void Show(System.Action actionAfterRefill = null)
    {
        // The callback is attached to the pushed instance after PushScreen returns.
        GasPopup gp = ScreenController.instance.PushScreen<GasPopup>();
        gp.actionAfterRefill = actionAfterRefill;
    }
}
