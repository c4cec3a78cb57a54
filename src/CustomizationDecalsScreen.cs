/*
 * Runs a car decal editor screen with left, right and top views that map to decal layers 0, 2 and
 * 1 of the custom preset's decal set. Button handlers edit the shared decalsList and then write
 * its decals back into the current view with SetLayersForView. Each edit is wrapped in
 * EndDecalsEdit and BeginDecalsEdit on the car paint. Update tracks which camera flag is active,
 * repaints buttons and price when the list or selection changes, and pushes colour picker changes
 * into the selected decal. BuyIt charges the list's price, copies all three views into the saved
 * car profile, and pops the screen. On TV builds, extra modes move, rotate or scale a decal.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using CarVisual;

public class CustomizationDecalsScreen : IScreen
{
    /// <summary>
    /// Set in Start. OnPush starts initialisation only once this is non-null, so the first push
    /// before Start does not run InitDecalList twice.
    /// </summary>
    CarShower carShower;
    private CarInfoDesk carInfoDesk
    {
        get
        {
            return this.GetComponentInChildren<CarInfoDesk>();
        }
    }

    public DecalsList decalsList;

    [Header("Buttons")]
    public UIButton clearButton;
    public UIButton removeButton;
    public UIButton mirrorButton;
    public UIButton flipButton;

    public UIButton buttonShowLeft;
    public UIButton buttonShowRight;
    public UIButton buttonShowTop;

    public UIButton buttonAddDecal;
    public UIButton buttonClearAll;
    public UIButton buyButton;
    public UIButton buttonUpInLayer;
    public UIButton buttonDownInLayer;
    public UIButton buttonView;
    public UIButton buttonMoveDecal;
    public UIButton buttonScaleDecal;
    public UIButton buttonRotateDecal;
    public UIButton buttonApplyDecal;
    public UIButton buttonDuplicate;
    public UIButton buttonLeft;
    public UIButton buttonRight;
    public ColorPickerNgui colorPicker;
    public GameObject blockTopButtons;
    public GameObject blockTvOsButtons;

    [Header("Labels"), Space(5)]
    public UILabel priceLabel;
    public UILabel saveLabel;
    public UILabel saveCenteredLabel;
    public UILabel editDecalLabel;
    public GameObject coinIcon;
    public GameObject moveTipLayout;
    public GameObject rotateTipLayout;
    public GameObject scaleTipLayout;

    [Header("Camera Placers"), Space(5)]
    public GameObject leftDecalsFlag;
    public GameObject rightDecalsFlag;
    public GameObject topDecalsFlag;

    [Header("Params"), Space(5)]
    public int LIMIT_DECALS_PER_SIDE;
    /// <summary>
    /// Seconds the opposite side stays in view after Mirror, before ShowAnotherSide switches back.
    /// </summary>
    public float anotherSideShowTime;

    private CarDecalLayers decals = null;

    /// <summary>
    /// The selection as seen on the last Update. It is compared with decalsList.selectedDecal to
    /// detect a change of selection, which triggers Repaint.
    /// </summary>
    private DecalsListElement selectedDecal = null;
    private CarDecalDesc saveDecalDesc = null;
	/// <summary>
	/// Latches decalsList.isChanged between frames. Update ORs it into canBuy, so canBuy stays true
	/// until OnEnable clears it. While true, leaving the screen asks through the exit popup.
	/// </summary>
	private bool somethingChanged = false;
    private bool disableButtons = false;

    /// <summary>
    /// View index 0, 2 or 1 for left, right or top. Update recomputes it each frame from the camera
    /// flags. When it differs from prevDecalLayer, ShowDecals loads that layer into the list.
    /// </summary>
    private int currentDecalLayer = 0;
    private int prevDecalLayer = 0;
    /// <summary>
    /// Kept so OnLoseFocus can remove the same delegate instance that Activate added to the back
    /// button.
    /// </summary>
    private EventDelegate onExitDelegate = null;

    /// <summary>
    /// True when the car has no saved CustomDecals. BuyIt clears it after saving.
    /// </summary>
    private bool needToClear;
    private bool canBuy;

    public Action selectDecalAction;
    public Action selectEditDecalBtnAction;

    /// <summary>
    /// Position of the TV button block before a move, rotate or scale mode parked it off screen.
    /// Used to put the block back.
    /// </summary>
    private Vector3 topButtonPos;

    private void Start()
    {
        // The remaining lines wire every button to its handler. On TV builds, a click on a list
        // item also opens the per-decal edit mode.
        carShower = CarShower.holder.Resolve(null);
        clearButton.onClick.Add(new EventDelegate(ClearSide));
        removeButton.onClick.Add(new EventDelegate(Remove));
        flipButton.onClick.Add(new EventDelegate(Flip));
        mirrorButton.onClick.Add(new EventDelegate(Mirror));
        buyButton.onClick.Add(new EventDelegate(BuyIt));
        buttonClearAll.onClick.Add(new EventDelegate(ClearAll));
        buttonUpInLayer.onClick.Add(new EventDelegate(UpInLayer));
        buttonDownInLayer.onClick.Add(new EventDelegate(DownInLayer));
        buttonDuplicate.onClick.Add(new EventDelegate(Duplicate));
        buttonLeft.onClick.Add(new EventDelegate(decalsList.SelectPrev));
        buttonRight.onClick.Add(new EventDelegate(decalsList.SelectNext));
        buttonApplyDecal.onClick.Add(new EventDelegate(DeactivateTvOsEditMode));
        buttonMoveDecal.onClick.Add(new EventDelegate(StartMove));
        buttonRotateDecal.onClick.Add(new EventDelegate(StartRotate));
        buttonScaleDecal.onClick.Add(new EventDelegate(StartScale));
        editDecalLabel.gameObject.SetActive(false);

        if (Settings.TvVersion)
        {
            decalsList.onClick += ActivateTvOsEditMode;
        }

        // Lowers the camera distance on near-4:3 screens. Example: 4:3 gives 1.333 - 1.333 = 0,
        // which is below 0.1, so all three placers move to distance 5.5. 16:9 gives 1.778 - 1.333
        // = 0.444, which leaves them unchanged.
        var ratio = (float)Screen.width / Screen.height - 4f / 3;
        if (ratio < 0.1f)
        {
            leftDecalsFlag.GetComponent<CameraPlacer>().CameraPoints[0].Distance = 5.5f;
            rightDecalsFlag.GetComponent<CameraPlacer>().CameraPoints[0].Distance = 5.5f;
            topDecalsFlag.GetComponent<CameraPlacer>().CameraPoints[0].Distance = 5.5f;
        }

        StartCoroutine(InitDecalList());
    }

    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
        // Undoes Activate: takes OnExit off the shared back button and gives control back to its
        // ActionButton.
        CarInfoDesk.Instance.backButton.onClick.Remove(onExitDelegate);
        CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = true;
    }

    public override void Activate()
    {
        base.Activate();
        // Adds OnExit to the back button and disables its ActionButton, so Back runs this screen's
        // exit logic instead of the default one.
        onExitDelegate = new EventDelegate(OnExit);
        CarInfoDesk.Instance.backButton.onClick.Add(onExitDelegate);
        CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = false;
    }

    private void ActivateTvOsEditMode()
    {
        // The "add_new_decal" entry is a placeholder, not a real decal. Picking it opens the decal
        // selection popup instead of the edit mode.
        if(decalsList.selectedDecal.name == "add_new_decal")
        {
            ScreenController.instance.PushPopup("Customisation_decals_select");
            return;
        }

        // Shows the move, rotate, scale and apply block, and hides navigation, layer, view, buy
        // and colour controls. Hiding buttonUpInLayer also keeps the colour picker hidden, because
        // RepaintButtons checks that button's visibility.
        blockTopButtons.SetActive(false);
        blockTvOsButtons.SetActive(true);
        buttonLeft.gameObject.SetActive(false);
        buttonRight.gameObject.SetActive(false);
        buttonUpInLayer.gameObject.SetActive(false);
        buttonDownInLayer.gameObject.SetActive(false);
        buttonShowLeft.gameObject.SetActive(false);
        buttonShowRight.gameObject.SetActive(false);
        buttonShowTop.gameObject.SetActive(false);
        buyButton.gameObject.SetActive(false);
        decalsList.buttonEditDecal.GetComponent<BoxCollider>().enabled = false;
        colorPicker.gameObject.SetActive(false);
    }

    private void DeactivateTvOsEditMode()
    {
        blockTopButtons.SetActive(true);
        blockTvOsButtons.SetActive(false);

        if(Settings.TvVersion)
        {
            buttonLeft.gameObject.SetActive(true);
            buttonRight.gameObject.SetActive(true);
            editDecalLabel.gameObject.SetActive(true);
        }

        buttonUpInLayer.gameObject.SetActive(true);
        buttonDownInLayer.gameObject.SetActive(true);
        buttonShowLeft.gameObject.SetActive(true);
        buttonShowRight.gameObject.SetActive(true);
        buttonShowTop.gameObject.SetActive(true);
        buyButton.gameObject.SetActive(true);
        decalsList.buttonEditDecal.GetComponent<BoxCollider>().enabled = true;
        // Restores the controls hidden by ActivateTvOsEditMode, clears any move, rotate or scale
        // state, and repaints so button states match the current selection.
        decalsList.buttonEditDecal.gameObject.GetFirstChildByName("ramka_apple_tv", false).SetActive(true);

        DecalPlacer.editState = DecalPlacer.TvOSEditState.Nothing;
        Repaint();
    }

    private IEnumerator InitDecalList()
    {
        // All flags are turned off first and only the left one back on, so initialisation always
        // starts on the left view (layer 0).
        leftDecalsFlag.SetActive(false);
        rightDecalsFlag.SetActive(false);
        topDecalsFlag.SetActive(false);

        // EnableAllButtons sets decalsList.Placer.blocked, so the coroutine waits here until the
        // list has its placer.
        while (decalsList.Placer == null)
        {
            yield return new WaitForFixedUpdate();
        }

        // Buttons stay disabled while the preset's decal set is loaded into the list and the left
        // layer is shown.
        EnableAllButtons(false);
        decalsList.SetCarDecalLayers(carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId));

        leftDecalsFlag.SetActive(true);
        ShowDecals();
        EnableAllButtons(true);

        carShower.carVisual.ApplyPreset(Settings.customPresetId);
        // A car with no saved CustomDecals is marked for clearing.
        needToClear = Settings.Instance.currentCar.CustomDecals == null;

        // Centring runs now and again after 0.4 s, once the list layout has had time to settle.
        StartCoroutine(decalsList.CenterOnSelection());

        // Edit mode on the car paint is only started when the left view already has decals.
        if (decalsList.Length > 0)
        {
            BeginDecalsEdit();
        }

        yield return new WaitForSeconds(0.4f);
        StartCoroutine(decalsList.CenterOnSelection());
    }

    void OnEnable()
    {
        // Syncing prevDecalLayer stops Update from reloading the layer on the first frame. Also
        // resets the TV layout, the edit state and the buy flag for a fresh visit.
        prevDecalLayer = currentDecalLayer;
        blockTopButtons.SetActive(true);
        blockTvOsButtons.SetActive(false);
        DecalPlacer.editState = DecalPlacer.TvOSEditState.Nothing;
        canBuy = false;
    }

    public override void OnPush()
    {
        if (carShower != null)
        {
            StartCoroutine(InitDecalList());
        }
    }

    public override void OnPop()
    {
        // Leaving the screen resets to the left view and empties the list.
        rightDecalsFlag.SetActive(false);
        topDecalsFlag.SetActive(false);
        leftDecalsFlag.SetActive(true);
        decalsList.ClearAll();
        needToClear = true;
        if (needToClear)
        {
            // The custom preset's three views are emptied. Then InitCustomForCar and ApplyPreset
            // rebuild the car's look from its settings.
            var preset = carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId);
            preset.SetLayersForView(0, new List<CarDecalDesc>());
            preset.SetLayersForView(2, new List<CarDecalDesc>());
            preset.SetLayersForView(1, new List<CarDecalDesc>());
        }

        EndDecalsEdit();
        carShower.carVisual.settings.InitCustomForCar(carShower.carName);
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
    }

    private void OnExit()
    {
        // Back is handled in steps: first it leaves an active move, rotate or scale mode, then the
        // TV edit block, and only then the screen itself.
        if (DecalPlacer.editState != DecalPlacer.TvOSEditState.Nothing)
        {
            ExitEditMode();
            selectEditDecalBtnAction();
            return;
        }

        if (blockTvOsButtons.activeInHierarchy)
        {
            DeactivateTvOsEditMode();
            selectDecalAction();
            return;
        }

        // When there are changes and this screen is on top, a popup asks before leaving. Otherwise
        // the back button's own ActionButton is turned back on.
        if (canBuy && ScreenController.instance.currentScreen == name)
        {
            ScreenController.instance.PushPopup("Customisation_exit_popup");
        }
        else
        {
            CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = true;
        }
    }

    void BeginDecalsEdit()
    {
        carShower.carVisual.carPaint.BeginDecalsEdit();
    }

    void EndDecalsEdit()
    {
        carShower.carVisual.carPaint.EndDecalsEdit();
    }

    public void AddDecal(CarDecalDesc decal)
    {
        // Paint editing is stopped while the list and the preset layer change, then restarted on
        // the updated decals.
        EndDecalsEdit();
        decalsList.AddDecal(decal, false);
        UpdateCar();
        BeginDecalsEdit();
    }

    void Remove()
    {
        decalsList.RemoveSelected();
        UpdateCar();
        // Marked as changed after UpdateCar, so the next Update repaints and the buy state turns
        // on.
        decalsList.isChanged = true;

        // Once the last decal is gone, the view's layer is written empty, the selection moves on
        // with SelectNext, and the preset is applied again.
        if (decalsList.GetDecals().Count == 0)
        {
            EndDecalsEdit();
            SetLayersForView(currentDecalLayer, new List<CarDecalDesc>());
            decalsList.SelectNext();
            carShower.carVisual.ApplyPreset(Settings.customPresetId);
            BeginDecalsEdit();
        }
    }

    void Duplicate()
    {
        // Duplicates only while the view is below its per-side limit. Example: with a limit of 10
        // and 10 decals, nothing happens.
        if (decalsList.Length < LIMIT_DECALS_PER_SIDE)
        {
            EndDecalsEdit();
            decalsList.DuplicateSelected();
            UpdateCar();
            BeginDecalsEdit();
        }
    }

    void Flip()
    {
        // Only flips the flag and marks a change. The preset layer is not rewritten here.
        decalsList.selectedDecal.decalDesc.flipped = !decalsList.selectedDecal.decalDesc.flipped;
        decalsList.isChanged = true;
    }

    void Mirror()
    {
        List<CarDecalDesc> decals = decalsList.GetDecals();
        List<CarDecalDesc> newList = new List<CarDecalDesc>();

        foreach (var decal in decals)
        {
            CarDecalDesc newDecal = new CarDecalDesc();
            newDecal.CopyFrom(decal);
            // Copies each decal mirrored across the car. Example: x 0.2, angle 30 and flipped
            // false becomes x 0.8, angle 330 and flipped true. Decals whose packId contains
            // "Logos" keep their flip state.
            newDecal.flipped = decal.packId.IndexOf("Logos") < 0 ? !decal.flipped : decal.flipped;
            newDecal.angle = 360 - decal.angle;
            newDecal.x = 1 - decal.x;
            newList.Add(newDecal);
        }

        // The mirrored copy replaces the opposite side: left goes into view 2 and right into view
        // 0. The current side is left as it is. Nothing is written when the top flag is active.
        if (leftDecalsFlag.activeInHierarchy)
        {
            SetLayersForView(2, newList);
        }
        if (rightDecalsFlag.activeInHierarchy)
        {
            SetLayersForView(0, newList);
        }
        // Briefly shows the side that was just overwritten.
        StartCoroutine(ShowAnotherSide());
        decalsList.isChanged = true;
    }

    void UpInLayer()
    {
        // Reorders the selected decal in the list, then writes the new order into the current
        // view.
        decalsList.UpSelected();
        SetLayersForView(currentDecalLayer, decalsList.GetDecals());
    }

    void DownInLayer()
    {
        decalsList.DownSelected();
        SetLayersForView(currentDecalLayer, decalsList.GetDecals());
    }

    void StartRotate()
    {
        // Toggles: a second press returns to Nothing. While rotating, the position of the button
        // block is saved and the block is moved to 100000 on every axis. TvOSControl is switched
        // off until the mode ends. StartScale and StartMove follow the same pattern.
        DecalPlacer.editState = DecalPlacer.editState == DecalPlacer.TvOSEditState.Rotate ? DecalPlacer.TvOSEditState.Nothing : DecalPlacer.TvOSEditState.Rotate;
        bool isRotate = DecalPlacer.editState == DecalPlacer.TvOSEditState.Rotate;
        rotateTipLayout.SetActive(isRotate);
        if (isRotate)
        {
            topButtonPos = blockTvOsButtons.transform.position;
        }
        blockTvOsButtons.transform.position = isRotate ? Vector3.one * 100000 : topButtonPos;
        TvOSControl.Instance.SetActive(!isRotate);
    }

    void StartScale()
    {
        DecalPlacer.editState = DecalPlacer.editState == DecalPlacer.TvOSEditState.Scale ? DecalPlacer.TvOSEditState.Nothing : DecalPlacer.TvOSEditState.Scale;
        bool isScale = DecalPlacer.editState == DecalPlacer.TvOSEditState.Scale;
        scaleTipLayout.SetActive(isScale);
        if (isScale)
        {
            topButtonPos = blockTvOsButtons.transform.position;
        }
        blockTvOsButtons.transform.position = isScale ? Vector3.one * 100000 : topButtonPos;
        TvOSControl.Instance.SetActive(!isScale);
    } 

    void StartMove()
    {
        DecalPlacer.editState = DecalPlacer.editState == DecalPlacer.TvOSEditState.Move ? DecalPlacer.TvOSEditState.Nothing : DecalPlacer.TvOSEditState.Move;
        bool isMove = DecalPlacer.editState == DecalPlacer.TvOSEditState.Move;
        moveTipLayout.SetActive(isMove);
        if (isMove)
        {
            topButtonPos = blockTvOsButtons.transform.position;
        }
        blockTvOsButtons.transform.position = isMove ? Vector3.one * 100000 : topButtonPos;
        TvOSControl.Instance.SetActive(!isMove);
    }

    void ExitEditMode()
    {
        // Resets everything the three Start modes can change, whichever one is active.
        blockTvOsButtons.transform.position = topButtonPos;
        moveTipLayout.SetActive(false);
        scaleTipLayout.SetActive(false);
        rotateTipLayout.SetActive(false);
        TvOSControl.Instance.SetActive(true);
        DecalPlacer.editState = DecalPlacer.TvOSEditState.Nothing;
    }

    void ClearAll()
    {
        EndDecalsEdit();
        // Empties the list and all three views, then reapplies the preset so the car shows no
        // decals.
        decalsList.ClearAll();
        SetLayersForView(2, new List<CarDecalDesc>());
        SetLayersForView(0, new List<CarDecalDesc>());
        SetLayersForView(1, new List<CarDecalDesc>());
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
        decalsList.isChanged = true;
        BeginDecalsEdit();
    }

    void ClearSide()
    {
        EndDecalsEdit();
        // Like ClearAll, but only the current view is emptied.
        decalsList.Clear(false);
        SetLayersForView(currentDecalLayer, new List<CarDecalDesc>());
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
        decalsList.isChanged = true;
        BeginDecalsEdit();
    }

    void ChangeSide()
    {
        // Swaps between the left and right views only. Update picks up the new flag and calls
        // ShowDecals on the next frame.
        if (leftDecalsFlag.activeInHierarchy)
        {
            leftDecalsFlag.SetActive(false);
            rightDecalsFlag.SetActive(true);
        }
        else
        {
            rightDecalsFlag.SetActive(false);
            leftDecalsFlag.SetActive(true);
        }
    }

    void SetLayersForView(int view, List<CarDecalDesc> dec)
    {
        // Writes into the preset with id Settings.customPresetId, which is the one the editor and
        // BuyIt use.
        var preset = carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId);
        preset.SetLayersForView(view, dec);
    }

    void SelectDecalToEdit()
    {
        // Nothing is selected, or the placeholder is selected: there is no decal on the car to
        // edit.
        if (selectedDecal == null || selectedDecal.name == "add_new_decal")
        {
            return;
        }

        // Looks up the decal's index in the current view of the car's active decal set. Paint
        // selection happens only when the decal is found there.
        var decalId = carShower.carVisual.settings.DecalSet.GetLayersForView(currentDecalLayer).IndexOf(selectedDecal.decalDesc);

        if (decalId >= 0)
        {
            carShower.carVisual.carPaint.SelectDecalToEdit(currentDecalLayer, decalId);
        }
    }

    IEnumerator ShowAnotherSide()
    {
        // Buttons are disabled during the whole swap and for 1 s after returning, so edits cannot
        // hit the wrong side mid-animation.
        EnableAllButtons(false);
        ChangeSide();
        yield return new WaitForSeconds(anotherSideShowTime);
        ChangeSide();
        yield return new WaitForSeconds(1);
        EnableAllButtons(true);
        Repaint();
    }

    void RepaintButtons(bool isDecalSelected)
    {
        bool isShapeDecal = false;
        if (isDecalSelected)
        {
            // Looks up the selected decal's library entry. Only Shape decals get the colour
            // picker.
            isShapeDecal = DecalLibrary.instance.FindDecal(decalsList.selectedDecal.decalDesc.packId, decalsList.selectedDecal.decalDesc.decalId).decalType == DecalDesc.DecalType.Shape;
        }

        if (Settings.TvVersion)
        {
            // On TV, the previous and next buttons are disabled when the view has no decals.
            bool listEmpty = decalsList.GetDecals().Count < 1;
            buttonLeft.isEnabled = !listEmpty;
            buttonRight.isEnabled = !listEmpty;
        }
        // disableButtons is set by EnableAllButtons(false) while loading or showing the other
        // side, and turns off every edit button.
        if (disableButtons)
        {
            mirrorButton.isEnabled = false;
            removeButton.isEnabled = false;
            flipButton.isEnabled = false;
            colorPicker.gameObject.SetActive(false);
            buttonUpInLayer.isEnabled = false;
            buttonDownInLayer.isEnabled = false;
            buttonDuplicate.isEnabled = false;
        }
        else
        {
            // Mirror is unavailable on the top view (layer 1), which has no opposite side.
            mirrorButton.isEnabled = currentDecalLayer != 1;
            removeButton.isEnabled = isDecalSelected;
            flipButton.isEnabled = isDecalSelected;
            colorPicker.gameObject.SetActive(isDecalSelected && isShapeDecal && buttonUpInLayer.gameObject.activeInHierarchy);
            buttonUpInLayer.isEnabled = decalsList.MayUpInLayer && decalsList.selectedDecal.name != "add_new_decal";
            buttonDownInLayer.isEnabled = decalsList.MayDownInLayer && decalsList.selectedDecal.name != "add_new_decal";
            buttonDuplicate.isEnabled = isDecalSelected;
        }
    }

    void Repaint()
    {
        // The placeholder entry counts as no selection.
        bool isDecalSelected = decalsList.selectedDecal != null && decalsList.selectedDecal.name != "add_new_decal";

        Money price = GetPrice();

        // A zero price hides the price, coin and save labels and shows the centred label instead.
        bool priceZero = (price == new Money(0, 0));
        bool addButtonState = decalsList.Length < LIMIT_DECALS_PER_SIDE;
        buttonAddDecal.isEnabled = addButtonState;
        priceLabel.text = price.ToStringPremium();
        coinIcon.gameObject.SetActive(!priceZero);
        priceLabel.gameObject.SetActive(!priceZero);
        saveLabel.gameObject.SetActive(!priceZero);
        saveCenteredLabel.gameObject.SetActive(priceZero);

        bool showBuyButton = buyButton.gameObject.activeInHierarchy && selectedDecal != null && selectedDecal.name != "add_new_decal";

        RepaintButtons(isDecalSelected);

        // The list icon takes the decal's colour only when the selection has not changed since the
        // last Update, so a colour picked for one decal is not painted onto another.
        if (decalsList.selectedDecal == selectedDecal && selectedDecal != null && selectedDecal.name != "add_new_decal")
        {
            decalsList.selectedDecal.icon.color = decalsList.selectedDecal.decalDesc.color;
        }
        // Clears both change flags, so Update will not repaint again until something new changes.
        somethingChanged = false;
        decalsList.isChanged = false;
    }

    void EnableAllButtons(bool state)
    {
        // Stores the inverse in disableButtons so RepaintButtons also turns off the
        // selection-dependent buttons. The decal placer is blocked at the same time.
        disableButtons = !state;
        buttonShowLeft.isEnabled = state;
        buttonShowRight.isEnabled = state;
        buttonShowTop.isEnabled = state;
        buttonClearAll.isEnabled = state;
        clearButton.isEnabled = state;
        buttonView.isEnabled = state;
        decalsList.Placer.blocked = !state;
    }

    void ShowDecals()
    {
        prevDecalLayer = currentDecalLayer;

        // Loads the layer of whichever flag is active. If more than one is active, top wins over
        // left, and left wins over right.
        if (rightDecalsFlag.activeInHierarchy)
        {
            decalsList.SetLayer(2, true);
            currentDecalLayer = 2;
        }
        if (leftDecalsFlag.activeInHierarchy)
        {
            decalsList.SetLayer(0, true);
            currentDecalLayer = 0;
        }
        if (topDecalsFlag.activeInHierarchy)
        {
            decalsList.SetLayer(1, true);
            currentDecalLayer = 1;
        }
    }


    void UpdateCar()
    {
        // Copies the list's current decals into the active view of the custom preset.
        SetLayersForView(currentDecalLayer, decalsList.GetDecals());
    }

    void BuyIt()
    {
        var price = GetPrice();
        // SpendIt decides whether the styling payment succeeds. If it fails, the bank opens with
        // this price.
        if (price.SpendIt(Money.SpendType.Styling))
        {
            // Each view is converted separately: 0 is saved as the left layer, 2 as the right and
            // 1 as the top.
            var leftLayerDecals = new List<NetworkModel.Decal>();
            var preset = carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId);
            foreach (var decalOnCar in preset.GetLayersForView(0))
            {
                leftLayerDecals.Add(DecalToNetwork(decalOnCar));
            }
            var rightLayerDecals = new List<NetworkModel.Decal>();
            foreach (var decalOnCar in preset.GetLayersForView(2))
            {
                rightLayerDecals.Add(DecalToNetwork(decalOnCar));
            }

            var topLayerDecals = new List<NetworkModel.Decal>();
            foreach (var decalOnCar in preset.GetLayersForView(1))
            {
                topLayerDecals.Add(DecalToNetwork(decalOnCar));
            }

            Settings.Instance.currentCar.CustomDecals = new NetworkModel.DecalLayers();
            Settings.Instance.currentCar.CustomDecals.LeftLayer = leftLayerDecals;
            Settings.Instance.currentCar.CustomDecals.RightLayer = rightLayerDecals;
            Settings.Instance.currentCar.CustomDecals.TopLayer = topLayerDecals;
            needToClear = false;
            NetworkModel.CustomPaintInfo info = new NetworkModel.CustomPaintInfo();

            // The new preset info keeps OriginalPresetId from the car's previous info. The
            // preset's paint, wheel paint and decal set ids are taken from the custom preset.
            var customPreset = carShower.carVisual.settings.GetPresetById(Settings.customPresetId);

            info.PaintId = customPreset.PaintId;
            info.WheelPaintId = customPreset.WheelPaintId;
            info.DecalSetId = customPreset.DecalSetId;
            info.OriginalPresetId = Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId;
            Settings.Instance.currentCar.CustomPresetInfo = info;
            Settings.Instance.currentCar.PaintId = Settings.customPresetId;
            // Flags the thumbnail for regeneration, saves the profile, and leaves the screen.
            Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = true;
            Settings.Instance.SaveProfile();
            ScreenController.instance.PopScreen();
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.CustomizationDecals, price);
        }
    }

    Money GetPrice()
    {
        return decalsList.GetPrice();
    }

    private NetworkModel.Decal DecalToNetwork(CarDecalDesc decalOnCar)
    {
        NetworkModel.Decal decalToNetwork = new NetworkModel.Decal();
        decalToNetwork.ShortDecalId = Decal.GetShortDecalId(decalOnCar.decalId);

        // Wraps the angle into 0 to 360 and writes it back into the decal passed in. Example: -30
        // becomes 330 and 450 becomes 90, while exactly 360 stays 360.
        while (decalOnCar.angle > 360)
        {
            decalOnCar.angle -= 360;
        }

        while (decalOnCar.angle < 0)
        {
            decalOnCar.angle += 360;
        }

        // Values are stored as scaled shorts. Example: angle 330 becomes 29700, scale 1.5 becomes
        // 1500, and x 0.25 becomes 250.
        decalToNetwork.Angle = (short)(decalOnCar.angle * 90);
        decalToNetwork.Scale = (short)(decalOnCar.scale * 1000);
        decalToNetwork.X = (short)(decalOnCar.x * 1000);
        decalToNetwork.Y = (short)(decalOnCar.y * 1000);
        decalToNetwork.Flipped = decalOnCar.flipped;
        // Each colour channel is cast to sbyte as it stands.
        decalToNetwork.R = (sbyte)decalOnCar.color.r;
        decalToNetwork.G = (sbyte)decalOnCar.color.g;
        decalToNetwork.B = (sbyte)decalOnCar.color.b;

        Debug.Log("Angle is " + decalOnCar.angle);
        return decalToNetwork;
    }

    void Update()
    {
        // Nothing runs until the car shower has a car visual.
        if(carShower.carVisual == null)
        {
            return;
        }
        // Reloads the list when the previous frame's recomputation at the end of Update found a
        // new active flag.
        if(currentDecalLayer != prevDecalLayer)
        {
            ShowDecals();
        }
        // Change flags are collected before Repaint, because Repaint clears them.
        somethingChanged = somethingChanged || decalsList.isChanged;
        canBuy = somethingChanged || canBuy;

        if (decalsList.isChanged || selectedDecal != decalsList.selectedDecal)
        {
            Repaint();
        }
        decalsList.isChanged = false;

        // смена выбранного декала. ДЕЙСТВИЕ

        SelectDecalToEdit();

        // On a new selection, the colour picker takes that decal's colour, so the check below does
        // not copy the old picker colour onto it.
        if (selectedDecal != decalsList.selectedDecal && decalsList.selectedDecal != null)
        {
            selectedDecal = decalsList.selectedDecal.name != "add_new_decal" ? decalsList.selectedDecal : null;
            colorPicker.color = decalsList.selectedDecal.decalDesc.color;
        }
        selectedDecal = decalsList.selectedDecal;

        if (selectedDecal != null)
        {
            // Compares the picker's colour, cast to Color32, with the decal's colour. A difference
            // is written into the decal and marks the list changed, so the next frame repaints.
            if (!((Color32)colorPicker.color).Equals(decalsList.selectedDecal.decalDesc.color))
            {
                decalsList.selectedDecal.decalDesc.color = colorPicker.color;
                decalsList.isChanged = true;
            }
        }

        // The first active flag decides: left gives 0, right 2, top 1, and no active flag falls
        // back to 0.
        currentDecalLayer = leftDecalsFlag.activeInHierarchy ? 0 : (rightDecalsFlag.activeInHierarchy ? 2 : (topDecalsFlag.activeInHierarchy ? 1 : 0));
    }
}
