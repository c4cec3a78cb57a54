/*
 * Runs the wheel customization screen, which has two modes: a brand list (brandRoot) and a rim
 * list (wheelsRoot). Choosing a brand sets rimList.isBBS, switches to the rim list and snapshots
 * the car's wheel state with InitRims and SaveCarState. Update polls the selected rim and the
 * picker colour, and calls Repaint whenever either changes. Repaint refreshes the price and buy
 * button, shows the colour picker or the variant toggles, and previews the result on the custom
 * preset through UpdateCar. BuyIt stores the rim and colour in the car's profile data. The back
 * button first returns from the rim list to the brand list, and if nothing was bought, OnPop
 * restores the snapshot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CarVisual;

public class CustomizationWheelsScreen : IScreen
{
    private CarShower carShower;

    [SerializeField]
    private GameObject brandRoot;
    [SerializeField]
    private GameObject wheelsRoot;
    [SerializeField]
    private UIButton nnsCustomBrandBtn; 
    [SerializeField]
    private UIButton bbsBrandBtn;
    [SerializeField]
    private GameObject nnsIcon;
    [SerializeField]
    private GameObject bbsIcon;

    [Space(5)]
    [SerializeField]
    private ColorPickerNgui colorPicker;
    [SerializeField]
    private ToggleSelector toggleSelector;

    [Space(5)]
    [SerializeField]
    private UIButton buyButton;
    [SerializeField]
    private UIButton randomButton;
    [SerializeField]
    private UILabel commonPriceLabel;
    [SerializeField]
    private UILabel premiumPriceLabel;
    [SerializeField]
    private GameObject buttonCoinIcon;
    [SerializeField]
    private PaintPrice paintPrice;
    [SerializeField]
    private float repaintDelay;
    [SerializeField]
    private RimList rimList;
    [SerializeField]
    private LockPackByFollowSocial lockPackByFollowSocial;
    [SerializeField]
    private GameObject carViewArea;


    /// <summary>
    /// Replaces the shared back button's handler while this screen is active. Activate adds it and
    /// OnLoseFocus removes it again.
    /// </summary>
    EventDelegate onBackButtonClickDelegate;
    /// <summary>
    /// The rim currently previewed. Update copies it from rimList while the list is enabled, and
    /// Reset and OnToggleSelect also write it.
    /// </summary>
    private string selectedRimId;
    /// <summary>
    /// Values from the previous Update, used to detect changes. InitRims sets them to values that
    /// differ from the current ones, so the next Update repaints.
    /// </summary>
    private string prevRimId;
    /// <summary>
    /// Wheel snapshot taken by SaveCarState and updated by BuyIt. Repaint compares against it, and
    /// Reset and OnPop restore it.
    /// </summary>
    private string saveRimId;
    private string originalRims;
    private CarVisualPreset originalPreset;
    private int savePresetId;
    private Color prevColor;
    private Color saveColor;
    private int saveWheelId;

    /// <summary>
    /// Set by a successful BuyIt so that OnPop keeps the purchase.
    /// </summary>
    private bool buy;
    private bool _isBrend = false;
    /// <summary>
    /// Set when the car view is clicked, so the next OnEnable keeps the camera and the current mode
    /// instead of moving to the wheel and showing the brand list.
    /// </summary>
    private bool _clickedOnCarView;
    public event Action OnShowWheels;
    public event Action OnShowBrand;

    private void ResolveDependencies()
    {
        carShower = CarShower.holder.Resolve();
    }

    private CarPaintDesc customPaint
    {
        get
        {
            return paintData.Paints.Find(p => p.Id == Settings.customPresetId);
        }
    }

    private string carName
    {
        get
        {
            return Settings.Instance.currentCar.Model;
        }
    }

    private CarVisualSettings paintData
    {
        get
        {
            return carShower.carVisual.settings;
        }
    }

    private WheelPaintDesc customWheelPaint
    {
        get
        {
            return paintData.WheelPaints.Find(p => p.Id == Settings.customPresetId);
        }
    }

    void Start()
    {
        ResolveDependencies();
        buyButton.onClick.Add(new EventDelegate(BuyIt));
        randomButton.onClick.Add(new EventDelegate(RandomPaint));
        toggleSelector.AddListener(() => OnToggleSelect());
        nnsCustomBrandBtn.AddOnClick(new EventDelegate(OnNNSBrandClick));
        bbsBrandBtn.AddOnClick(new EventDelegate(OnBBSBrandClick));
        UIEventListener.Get(carViewArea).onClick += onCarViewClick;
    }

    void onCarViewClick(GameObject go)
    {
        _clickedOnCarView = true;
        // Tells the rim list not to set up its rims the next time it is enabled.
        rimList.isSetupRimsOnEnable = false;
    }

    void OnBBSBrandClick()
    {
        ShowBrand(true);
    }

    void OnNNSBrandClick()
    {
        ShowBrand(false);
    }

    void ShowBrand(bool isBBS)
    {
        rimList.isBBS = isBBS;
        ShowWheels();
        InitRims();
        // The icons are set after ShowWheels, because showing brands hides both icons.
        nnsIcon.SetActive(!isBBS);
        bbsIcon.SetActive(isBBS);
    }

    void OnEnable()
    {
        ResolveDependencies();
        if (!_clickedOnCarView)
        {
            // Points the first camera point slightly below and behind the front-left wheel locator
            // and starts the camera move.
            GameObject wheel_fl = carShower.gameObject.GetAllChildrenByName("locator_wheel_fl")[0];
            CameraPlacer cameraPlacer = GetComponent<CameraPlacer>();
            cameraPlacer.CameraPoints[0].Position = wheel_fl.transform.position + new Vector3(0, -0.1f, 0.1f);
            cameraPlacer.BeginMoving();
            ShowBrand();
        }
        _clickedOnCarView = false;
    }

    void RandomPaint()
    {
        colorPicker.color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1.0f);
        colorPicker.saturationSlider.value = 1;
        rimList.SelectRandomItem();
        Repaint();
    }

    public override void OnPush()
    {
        ShowBrand();
    }

    void InitRims()
    {
        ResolveDependencies();

        // Transparent black and an empty id make the next Update see a change and call Repaint.
        prevColor = new Color(0, 0, 0, 0);
        prevRimId = string.Empty;

        buy = false;
        // Switches the custom preset to its own wheel paint before the snapshot, so the custom
        // wheel paint is the one being edited.
        paintData.ChangeCustomWheelPaint(Settings.customPresetId);
        SaveCarState();
        rimList.SelectItem(CarWheels.StockRimId);
        // Replaces the colour chosen in SaveCarState with the car's stored custom wheel colour.
        colorPicker.color = new Color((float)Settings.Instance.currentCar.CustomWheelPaint.R, (float)Settings.Instance.currentCar.CustomWheelPaint.G, (float)Settings.Instance.currentCar.CustomWheelPaint.B, (float)Settings.Instance.currentCar.CustomWheelPaint.A);

        // For rims with colour variants, the toggle selector is synced to the variant the rim has
        // selected.
        if (rimList.selectedRim != null && rimList.selectedRim.isSelectable)
        {
            toggleSelector.selected = rimList.selectedRim.selectedIdx;
        }
    }

    void SaveCarState()
    {
        savePresetId = Settings.Instance.currentCar.PaintId;
        saveWheelId = Settings.Instance.currentCar.CustomPresetInfo.WheelPaintId;

        CarVisual.CarVisual carVisual = carShower.carVisual;

        // With custom wheels, the rim comes from the custom wheel paint and the picker starts at
        // grey 0.65. Otherwise the rim is stock and the picker takes the current wheel colour.
        string rimId = customWheelPaint.RimId;
        originalPreset = paintData.GetPresetById(Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId);
        colorPicker.color = new Color(0.65f, 0.65f, 0.65f);
        if (saveWheelId != Settings.customPresetId)
        {
            rimId = CarWheels.StockRimId;
            colorPicker.color = carVisual.settings.WheelPaint.Color;
        }
        saveRimId = rimId;
        saveColor = carVisual.settings.WheelPaint.Color;
    }

    public override void OnPop()
    {
        if (!buy)
        {
            // Undoes the preview: the custom wheel colour and rim go back to the snapshot, and the
            // car's saved preset is applied again.
            customWheelPaint.Color = saveColor;
            rimList.SelectItem(saveRimId);
            Reset();
            carShower.carVisual.ApplyPreset(savePresetId);
        }
    }

    public override void OnLoseFocus()
    {
        base.OnLoseFocus();

        CarInfoDesk.Instance.backButton.onClick.Remove(onBackButtonClickDelegate);
        // Re-enables the back button's own ActionButton, which Activate disabled.
        CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = true;
    }

    public override void Activate()
    {
        base.Activate();
        onBackButtonClickDelegate = new EventDelegate(OnBackButtonClick);
        CarInfoDesk.Instance.backButton.onClick.Add(onBackButtonClickDelegate);
        CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = false;
    }

    private void OnBackButtonClick()
    {
        // In brand mode, back leaves the screen. In rim mode, back drops the preview and returns
        // to the brand list.
        if (_isBrend)
        {
            ScreenController.instance.PopScreen(1);
        }
        else
        {
            Reset();
            ShowBrand();
        }
    }

    void OnDisable()
    {
        rimList.UnloadAllAssets();
    }

    void UpdateCar()
    {
        UpdateCustomWheelPaint();
        CarVisual.CarVisual carVisual = carShower.carVisual;
        // Writes the colour first, then the rim choice, then applies the custom preset so the car
        // shows both.
        SetRimId(selectedRimId);
        carVisual.ApplyPreset(Settings.customPresetId);
    }

    void Update()
    {
        if (rimList.selectedRim == null)
        {
            return;
        }
        // While the list is disabled, the last selected id is kept, so values set by Reset or
        // OnToggleSelect survive.
        if (rimList.enabled)
        {
            selectedRimId = rimList.selectedRim.rimId;
        }

        // && binds tighter than ||, so a colour change counts only while the picker is visible in
        // the hierarchy, but any rim change repaints.
        if (prevColor != colorPicker.color && colorPicker.gameObject.activeInHierarchy || prevRimId != selectedRimId)
        {
            Repaint();
        }

        prevColor = colorPicker.color;
        prevRimId = selectedRimId;
    }

    void SetRimId(string selectedRimId)
    {
        // A non-stock rim goes into the custom wheel paint, which the custom preset then uses. The
        // stock rim switches the custom preset to the original preset's wheel paint.
        if (selectedRimId != CarWheels.StockRimId)
        {
            customWheelPaint.RimId = selectedRimId;
            paintData.ChangeCustomWheelPaint(Settings.customPresetId);
        }
        else
        {
            CarVisualPreset preset = paintData.GetPresetById(Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId);
            paintData.ChangeCustomWheelPaint(preset.WheelPaintId);
            customWheelPaint.RimId = CarWheels.StockRimId;
            carShower.carVisual.ApplyPreset(Settings.customPresetId);
        }
        if (rimList.selectedRim.isSelectable)
        {
            toggleSelector.selected = rimList.selectedRim.selectedIdx;
        }
    }

    public void Repaint()
    {
        lockPackByFollowSocial.UpdateFollowSocialButton(selectedRimId);

        Money price = GetPrice();
        commonPriceLabel.gameObject.SetActive(price.premium <= 0);
        commonPriceLabel.text = price.ToStringCommon(true).Replace("$", string.Empty);
        premiumPriceLabel.gameObject.SetActive(price.premium > 0);
        premiumPriceLabel.text = price.ToStringPremium(true);
        buttonCoinIcon.gameObject.SetActive(price.premium > 0); 

        bool isColorsSame = colorPicker.color == saveColor;
        bool isRimsSame = selectedRimId == saveRimId;
        // If the snapshot rim is stock and is still selected, buying stays disabled even when the
        // colour changed. Otherwise any change of colour or rim enables it. For example, with a
        // snapshot rim other than stock and only the colour changed, buying is enabled.
        bool canBuy = saveRimId == CarWheels.StockRimId && isRimsSame ? false : !isColorsSame || !isRimsSame;
        buyButton.isEnabled = canBuy;

        bool showColorPicker = false, showToggleSelector = false;

        // BBS rims show neither control. Other rims show the toggles when they have variants, and
        // the picker when they are neither stock nor variant rims.
        if (!rimList.isBBS)
        {
            showColorPicker = selectedRimId != CarWheels.StockRimId && !rimList.selectedRim.isSelectable;
            showToggleSelector = rimList.selectedRim.isSelectable;
        }
        colorPicker.gameObject.SetActive(showColorPicker);
        toggleSelector.gameObject.SetActive(showToggleSelector);

        if (showToggleSelector)
        {
            // Hides every toggle first, then shows one per variant, coloured from the rim's
            // variant colours; the rim's size must not exceed the number of toggles.
            foreach (UIToggle toogle in toggleSelector.toggles)
            {
                toogle.gameObject.SetActive(false);
            }
            for (int i = 0; i < rimList.selectedRim.size; i++)
            {
                UIToggle toogle = toggleSelector.toggles[i];
                toogle.gameObject.SetActive(true);
                toogle.GetComponent<AnimatedColor>().color = rimList.selectedRim.GetColors()[i];
            }
        }
        UpdateCar();
        randomButton.gameObject.SetActive(!rimList.isBBS); 
    }

    void Reset()
    {
        colorPicker.color = saveColor;
        if (rimList.gameObject.activeInHierarchy)
        {
            // The list selection is written only while the list is active in the hierarchy;
            // selectedRimId is always reset.
            rimList.selectedRimId = saveRimId;
        }
        selectedRimId = saveRimId;
        Repaint();
    }

    WheelPaintDesc UpdateCustomWheelPaint()
    {
        // Each later step overrides the earlier one. The picker colour, or white when the picker
        // is hidden, is replaced by the original preset's wheel colour for the stock rim, and
        // variant rims end white.
        if (colorPicker.gameObject.activeSelf)
        {
            customWheelPaint.Color = colorPicker.color;
        }
        else
        {
            customWheelPaint.Color = Color.white;
        }

        if (selectedRimId == CarWheels.StockRimId)
        {
            CarVisualPreset preset = paintData.GetPresetById(Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId);
            customWheelPaint.Color = carShower.carVisual.settings.GetWheelPaintById(preset.WheelPaintId).Color;
        }

        if (rimList.selectedRim.isSelectable)
        {
            //igrnore colors
            customWheelPaint.Color = Color.white;
        }

        return customWheelPaint;
    }

    void OnToggleSelect()
    {
        // Applies the chosen variant to the rim, then re-reads its id, because the variant can
        // change which rim id is priced and shown.
        rimList.selectedRim.SelectIdx(toggleSelector.selected);
        selectedRimId = rimList.selectedRim.rimId;
        Repaint();
    }

    Money GetPrice()
    {
        return rimList.GetPriceById(selectedRimId);
    }

    void BuyIt()
    {
        Money money = GetPrice();

        if (money.SpendIt(Money.SpendType.Styling))
        {
            Color newColor = colorPicker.color;
            string newRimID = selectedRimId;
            // Variant rims and BBS rims are stored white, matching how UpdateCustomWheelPaint
            // previews them.
            if (rimList.selectedRim.isSelectable || rimList.isBBS)
            {
                newColor = Color.white;
            }
            // The snapshot takes the bought values before the stock rim's colour is replaced
            // below.
            saveColor = newColor;
            saveRimId = newRimID;

            //save 
            buy = true;

            NetworkModel.CustomPaintInfo paintInfo = new NetworkModel.CustomPaintInfo();
            // The car switches to the custom preset, which now carries the wheel choice.
            Settings.Instance.currentCar.PaintId = Settings.customPresetId;

            if (selectedRimId != CarWheels.StockRimId)
            {
                paintInfo.WheelPaintId = Settings.customPresetId;
                paintData.ChangeCustomWheelPaint(Settings.customPresetId);
            }
            else
            {
                CarVisualPreset origin = paintData.GetPresetById(Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId);
                paintInfo.WheelPaintId = origin.WheelPaintId;
                paintData.ChangeCustomWheelPaint(origin.WheelPaintId);
                //just to generate original color
                newColor = new Color(0.65f, 0.65f, 0.65f);

            }
            // Paint and decals are copied from the current custom preset, so only the wheel part
            // of the custom paint info changes.
            CarVisualPreset newPreset = paintData.GetPresetById(Settings.customPresetId);
            paintInfo.PaintId = newPreset.PaintId;
            paintInfo.DecalSetId = newPreset.DecalSetId;
            paintInfo.OriginalPresetId = Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId;

            Settings.Instance.currentCar.CustomPresetInfo = paintInfo;

            NetworkModel.WheelPaint wheelPaint = new NetworkModel.WheelPaint(newColor.a, newColor.r, newColor.g, newColor.b, newRimID);
            Settings.Instance.currentCar.CustomWheelPaint = wheelPaint;

            Settings.Instance.SaveProfile();

            Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = true;
            carShower.GenerateThumbnalIfNeeded();

            ScreenController.instance.PopScreen(1);
        }
        else
        {
            // The price could not be spent, so the bank opens with the rim's price.
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.CustomizationWheel, money);
        }
    }

    void ShowBrand()
    {
        showBrandOrWheels_Impl(true);
        if (OnShowBrand != null) OnShowBrand();
    }

    void ShowWheels()
    {
        showBrandOrWheels_Impl( false);
        if (OnShowWheels != null) OnShowWheels();
    }

    private void showBrandOrWheels_Impl( bool isBrend )
    {
        // Wheels mode turns the picker and toggles on, and Repaint later narrows them to the ones
        // the selected rim uses. Brand mode hides both brand icons.
        _isBrend = isBrend;
        brandRoot.SetActive(_isBrend);
        wheelsRoot.SetActive(!_isBrend);
        colorPicker.gameObject.SetActive(!_isBrend);
        toggleSelector.gameObject.SetActive(!_isBrend);
        if (_isBrend)
        {
            nnsIcon.SetActive(false);
            bbsIcon.SetActive(false);
        }
    }
}
