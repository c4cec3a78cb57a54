/*
 * Runs the stock paint screen, where the player previews a car's stock paint presets and buys one
 * into the car's custom preset slot. OnPush records the car's current preset and the custom
 * preset's paint, decal and wheel paint ids, and starts the list at the car's original preset.
 * Each change in carColor calls Repaint, which updates the buy button and price labels and copies
 * the chosen preset into the custom preset for preview. BuyIt spends the price and writes the
 * choice into the car's profile data. If nothing was bought, OnPop puts the recorded ids back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CarVisual;

public class CustomizationStockScreen : IScreen
{
    private CarShower carShower;

    public CarColorList carColor;
    public UIButton buyButton;
    public UILabel commonPriceLabel;
    public UILabel premiumPriceLabel;
    public PaintPrice paintPrice;

    public float selectionDelay = 1f;

    /// <summary>
    /// Snapshot of the custom preset's paint, decal set and wheel paint ids, taken by SaveCarState;
    /// OnPop restores it and Repaint compares against it.
    /// </summary>
    private int saveCustomPaintId;
    private int saveCustomDecalSetId;
    private int saveCustomWheelPaintId;

    /// <summary>
    /// The car's PaintId at push time, applied last in OnPop so the car returns to the preset it
    /// showed before the screen opened.
    /// </summary>
    private int savePreset;

    /// <summary>
    /// Set by a successful BuyIt so that OnPop keeps the purchase instead of restoring the
    /// snapshot.
    /// </summary>
    private bool buy;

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

    public Money price
    {
        get
        {
            // Looked up by car name on every read, so Repaint performs several lookups per call.
            return paintPrice.GetPriceByName(carColor.carName).stockPrice;
        }
    }

    void Start()
    {
        ResolveDependencies();

        carColor.AddListener(() => Repaint());
        buyButton.onClick.Add(new EventDelegate(BuyIt));
    }

    void SaveCarState()
    {
        CarVisualPreset customPreset = carShower.carVisual.settings.GetPresetById(Settings.customPresetId);
        saveCustomPaintId = customPreset.PaintId;
        saveCustomDecalSetId = customPreset.DecalSetId;
        saveCustomWheelPaintId = customPreset.WheelPaintId;
    }

    public override void OnPush()
    {
        ResolveDependencies();
        buy = false;
        NetworkModel.Car currentCar = Settings.Instance.currentCar;
        // Read before the custom preset is applied below, so it holds the car's own preset and not
        // the preview.
        savePreset = Settings.Instance.currentCar.PaintId;
        carColor.carName = currentCar.Model;
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
        SaveCarState();
        // The list starts on the original preset that the custom preset was derived from, so the
        // initial selection matches the snapshot and buying is disabled.
        carColor.presetId = Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId;
        Repaint();
    }

    public override void OnPop()
    {
        if (!buy)
        {
            // The recorded ids go back into the custom preset, the custom preset is re-applied,
            // and the saved preset is applied last, so the visible car ends on the preset it had
            // at push time.
            paintData.ChangeCustomDecalSet(saveCustomDecalSetId);
            paintData.ChangeCustomPaint(saveCustomPaintId);
            paintData.ChangeCustomWheelPaint(saveCustomWheelPaintId);
            carShower.carVisual.ApplyPreset(Settings.customPresetId);
            carShower.carVisual.ApplyPreset(savePreset);
        }
    }

    void Repaint()
    {
        NetworkModel.Car currentCar = Settings.Instance.currentCar;
        carColor.carName = currentCar.Model;

        CarVisualPreset preset = carShower.carVisual.settings.GetPresetById(carColor.presetId);
        // Buying is enabled only when the decal set or the paint differs from the snapshot; wheel
        // paint is not compared. For example, a preset with the same paint and a different decal
        // set enables the button.
        bool isDecalSame = saveCustomDecalSetId == preset.DecalSetId;
        bool isCustomPresetSame = saveCustomPaintId == preset.PaintId;
        bool canBuy = (!isDecalSame || !isCustomPresetSame);
        buyButton.isEnabled = canBuy;

        commonPriceLabel.text = price.ToStringCommon(true).Replace("$", string.Empty);
        // The common price label is shown when there is no premium cost; otherwise the premium
        // label is shown.
        commonPriceLabel.gameObject.SetActive(price.premium <= 0);

        premiumPriceLabel.text = price.ToStringPremium(true);
        premiumPriceLabel.gameObject.SetActive(price.premium > 0);

        if (carShower)
        {
            // Previews the selection by copying it into the custom preset.
            ApplyPreset(carColor.presetId);
        }
    }

    void BuyIt()
    {
        if (price.SpendIt(Money.SpendType.Styling))
        {
            NetworkModel.CustomPaintInfo paintInfo = new NetworkModel.CustomPaintInfo();
            paintInfo.OriginalPresetId = carColor.presetId;
            CarVisualPreset preset = paintData.GetPresetById(carColor.presetId);

            //save 
            buy = true;

            // Wheel paint defaults to the selected preset's wheels.
            paintInfo.WheelPaintId = preset.WheelPaintId;
            // if user has perfect tuned nitro he will have custom wheels (they were chosen in peformance screen)
            if (paintData.WheelPaintId == Settings.customPresetId)
            {
                paintInfo.WheelPaintId = Settings.customPresetId;
            }
            paintInfo.DecalSetId = preset.DecalSetId;
            paintInfo.PaintId = preset.PaintId;

            // The first palette entry and the clear coat type of the previewed paint become the
            // car's stored custom paint.
            Color color = carShower.carVisual.settings.Paint.palette[0];
            Settings.Instance.currentCar.CustomPaint = new NetworkModel.Paint(color.a, color.r, color.g, color.b, (int)carShower.carVisual.settings.Paint.clearCoatType);
            Settings.Instance.currentCar.CustomPresetInfo = paintInfo;
            Settings.Instance.currentCar.PaintId = Settings.customPresetId;

            // Re-snapshots the new state so the Repaint below compares against the purchase and
            // disables the buy button.
            SaveCarState();

            paintData.ReinitCustomPreset(paintInfo);
            Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = true;
            carShower.GenerateThumbnalIfNeeded();

            Settings.Instance.SaveProfile();

            Repaint();

            // Analytics payload: car, purchase type and the player's fame level.
            var events = new List<Tuple<string, string>>
                    {
                        new Tuple<string, string>("Car", Settings.Instance.profile.CurrentCar),
                        new Tuple<string, string>("Type", "CarPaint"),
                        new Tuple<string, string>("Lvl", Fame.instance.level.ToString())
                    };
            GameEvents.Push(GameEvents.Event.BuyStyling, events, false);
            ScreenController.instance.PopScreen(1);
        }
        else
        {
            // The price could not be spent, so the bank opens with that price.
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.CustomizationStock, price);
        }
    }

    private void ApplyPreset(int presetId)
    {
        CarVisualPreset preset = paintData.GetPresetById(presetId);
        // The original preset is used only to decide whether the custom preset still has its stock
        // wheels.
        CarVisualPreset originalPreset = carShower.carVisual.settings.GetPresetById(Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId);
        paintData.ChangeCustomDecalSet(preset.DecalSetId);
        paintData.ChangeCustomPaint(preset.PaintId);
        // Wheels follow the selected preset only when the snapshot's wheel paint equals the
        // original preset's, so a car with separately chosen custom wheels keeps them during
        // preview.
        if (saveCustomWheelPaintId == originalPreset.WheelPaintId)
        {
            paintData.ChangeCustomWheelPaint(preset.WheelPaintId);
        }
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
    }
}
