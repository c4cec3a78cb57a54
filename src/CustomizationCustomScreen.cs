using System;
using UnityEngine;
using CarVisual;

public class CustomizationCustomScreen : IScreen
{
	/// <summary>
	/// Resolved again in OnEnable and OnPush as well as in Start, so it is set whichever of them
	/// runs first.
	/// </summary>
	private CarShower carShower;

	public CarMaterialList materialSelector;
	public UIButton buyButton;
	public UILabel commonPriceLabel;
	public UILabel premiumPriceLabel;

	public PaintPrice paintPrice;

	public UIButton randomButton;

	public float repaintDelay;
	public ColorPickerNgui colorPicker;
	/// <summary>
	/// Starts as transparent black on each enable, so the first Update repaints unless the picker
	/// already holds exactly that colour.
	/// </summary>
	private Color prevColor;

	/// <summary>
	/// The four saved values are the state OnPop restores when nothing was bought; saveColor and
	/// saveMaterial are also the baseline that decides whether Buy is enabled.
	/// </summary>
	private ClearCoatType saveMaterial;
	private Color saveColor;
	private int savePaintDataId;
	private int saveDecaSetId;

	/// <summary>
	/// Set only by a successful BuyIt; while it is false, OnPop undoes the preview.
	/// </summary>
	private bool buy;

	private void ResolveDependencies()
	{
		carShower = CarShower.holder.Resolve(null);
	}

	string carName { get { return Settings.Instance.currentCar.Model; } }

	bool screenInStack { get { return ScreenController.instance.ScreenInStack<CustomizationCustomScreen>(); } }

	CarVisualSettings paintData { get { return carShower.carVisual.settings; } }
	/// <summary>
	/// Looked up again on every access, so changes to the paint list show up at once.
	/// </summary>
	CarPaintDesc customPaint { get { return paintData.Paints.Find(p => p.Id == Settings.customPresetId); } }

	private void Start()
	{
		ResolveDependencies();
		buyButton.onClick.Add(new EventDelegate(BuyIt));
		randomButton.onClick.Add(new EventDelegate(RandomPaint));

		materialSelector.AddListener(() => { OnMaterialChange(); });
	}

	private void OnEnable()
	{
		ResolveDependencies();
		prevColor = new Color(0, 0, 0, 0);
	}

	/// <summary>
	/// Colour and material are read before ApplyPreset switches the car to the custom preset, so
	/// they describe what the car wore when the screen opened.
	/// </summary>
	public override void OnPush()
	{
		ResolveDependencies();
		var visual = carShower.carVisual;

		saveColor = visual.settings.Paint.palette[0];
		saveMaterial = visual.settings.Paint.clearCoatType;
		visual.ApplyPreset(Settings.customPresetId);

		// Recorded so OnPop can pass them back to ChangeCustomPaint and ChangeCustomDecalSet.
		savePaintDataId = paintData.PaintId;
		saveDecaSetId = paintData.DecalsId;

		paintData.ChangeCustomPaint(Settings.customPresetId);
		paintData.ChangeCustomDecalSet(Settings.customPresetId);

		colorPicker.color = saveColor;
		materialSelector.currentMaterial = saveMaterial;
		buy = false;

		Reset();
	}

	/// <summary>
	/// Reset runs first, so the preview returns to the saved values either way; without a purchase
	/// the custom paint and preset ids are then put back.
	/// </summary>
	public override void OnPop()
	{
		var carPresetId = Settings.Instance.currentCar.PaintId;
		Reset();
		if (!buy)
		{
			customPaint.palette[0] = saveColor;
			paintData.ChangeCustomPaint(savePaintDataId);
			paintData.ChangeCustomDecalSet(saveDecaSetId);
			carShower.carVisual.ApplyPreset(carPresetId);
		}
	}

	private void BuyIt()
	{
		var price = GetPrice();
		// When SpendIt fails, nothing is changed and the bank screen opens with this price.
		if (price.SpendIt(Money.SpendType.Styling))
		{
			var color = colorPicker.color;
			var material = materialSelector.currentMaterial;
			// The bought values become the new baseline, so the Reset in OnPop keeps them.
			saveColor = color;
			saveMaterial = material;

			Settings.Instance.currentCar.CustomPaint = new NetworkModel.Paint(color.a, color.r, color.g, color.b, (int) material);
			Settings.Instance.currentCar.PaintId = Settings.customPresetId;

			NetworkModel.CustomPaintInfo customPaintInfo = new NetworkModel.CustomPaintInfo();
			CarVisualPreset preset = paintData.GetPresetById(Settings.customPresetId);
			customPaintInfo.PaintId = preset.PaintId;
			customPaintInfo.WheelPaintId = preset.WheelPaintId;
			customPaintInfo.DecalSetId = preset.DecalSetId;
			customPaintInfo.OriginalPresetId = Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId;
			Settings.Instance.currentCar.CustomPresetInfo = customPaintInfo;
			
			Settings.Instance.currentCar.PaintId = Settings.customPresetId;

			paintData.ChangeCustomPaint(Settings.customPresetId);
			paintData.ChangeCustomDecalSet(Settings.customPresetId);

			// Set before PopScreen, whose OnPop reads it.
			buy = true;

			Settings.Instance.SaveProfile();

			Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = true;
			carShower.GenerateThumbnalIfNeeded();

			ScreenController.instance.PopScreen(1);

			var events = new System.Collections.Generic.List<Tuple<string, string>>
			{
				new Tuple<string, string>("Car", Settings.Instance.profile.CurrentCar),
				new Tuple<string, string>("Type", "CarPaint"),
				new Tuple<string, string>("Lvl", Fame.instance.level.ToString())
			};

			GameEvents.Push(GameEvents.Event.BuyStyling, events, false);

		}
		else
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.CustomizationCustom, price);
		}
	}

	/// <summary>
	/// Polls the picker every frame and repaints only when its colour has changed since the last
	/// frame.
	/// </summary>
	private void Update()
	{
		if (prevColor != colorPicker.color)
		{
			Repaint();	
		}
		prevColor = colorPicker.color;
	}

	private void OnMaterialChange()
	{
		Repaint();
	}

	private void Reset()
	{
		colorPicker.color = saveColor;
		materialSelector.currentMaterial = saveMaterial;

		Repaint();
	}

	private void RandomPaint()
	{
		// The integer Range excludes its upper bound, so any index from 0 to Count - 1 can be
		// chosen.
		materialSelector.selected = UnityEngine.Random.Range(0, materialSelector.toggles.Count);
		
		colorPicker.color = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1);
		Repaint();
	}

	/// <summary>
	/// Only one price label shows: the premium one when the price has a premium part, otherwise the
	/// common one.
	/// </summary>
	public void Repaint()
	{
		var price = GetPrice();
		commonPriceLabel.text = price.ToStringCommon(true).Replace("$", string.Empty);
		commonPriceLabel.gameObject.SetActive(price.premium <= 0);
		premiumPriceLabel.text = price.ToStringPremium(true);
		premiumPriceLabel.gameObject.SetActive(price.premium > 0);

		var isColorChange = colorPicker.color != saveColor;
		var isMaterialChange = materialSelector.currentMaterial != saveMaterial;

		var isChanged = (isColorChange || isMaterialChange);
		// Buy is enabled only while the colour or the material differs from the saved baseline.
		buyButton.isEnabled = isChanged;
		UpdateCar();
	}

	private void UpdateCar()
	{
		UpdateCustomPaint();

		var visual = carShower.carVisual;
		visual.ApplyPreset(Settings.customPresetId);
	}

	/// <summary>
	/// Adds the car's base custom price to the price for the chosen material; with a base of 100
	/// and a material price of 50 the result is 150, and a material with no entry costs 100.
	/// </summary>
	private Money GetPrice()
	{
		var data = paintPrice.GetPriceByName(carName);

		Money price = new Money();
		price += data.customPrice;

		var materialPrice = data.materialPrices.Find(a => a.material == materialSelector.currentMaterial);
		if (null != materialPrice)
			price += materialPrice.price;
		return price;
	}

	/// <summary>
	/// Writes the picker colour into palette slot 0 and the material into the clear coat of the
	/// custom paint; UpdateCar then applies the preset so the car shows them.
	/// </summary>
	private CarPaintDesc UpdateCustomPaint()
	{
		customPaint.palette[0] = colorPicker.color;
		customPaint.clearCoatType = materialSelector.currentMaterial;
		return customPaint;
	}
}
