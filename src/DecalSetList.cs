/*
 * Builds a horizontal list of decal pack icons from DecalLibrary and tracks one selected element.
 * The selection can change by click, by UICenterOnChild finishing its centering, or through the
 * toggle selector. All of these go through UpdateSelection, which moves the highlight. selected
 * maps the chosen element's name to a pack, falling back to the first pack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DecalSetList : MonoBehaviour {
	public List<AudioClip> selectSounds = new List<AudioClip>();
	private float childXScale;
	public GameObject childProto;
	private List<DecalsListElement> decalsList;
	/// <summary>
	/// Element n is placed (n - 1) × 500 to the right of the prototype.
	/// </summary>
	private float childOffset = 500;
	public UIGrid grid;
	[SerializeField]
	private List<string> firstPrefix = new List<string>();
	[SerializeField]
	private ToggleSelector toggleSelector;
	[SerializeField]
	private UICenterOnChild centerOnChild;

	private IEnumerator centerSelectionRoutine;
	
	private DecalsListElement _selectedDecal; 
	public DecalsListElement selectedDecal {
		get {
			return _selectedDecal;
		}set {
			// UpdateSelection runs only when the value actually changes.
			if(_selectedDecal != value)
				UpdateSelection(value);
		}
	}

	private void Start() {
		if(toggleSelector)
			toggleSelector.AddListener(OnToggleSelected);

		centerOnChild.onFinished += UICenterOnChild_onFinished;
	}

	void UICenterOnChild_onFinished ()
	{
		UpdateSelection(centerOnChild.centeredObject.GetComponent<DecalsListElement>());
	}

	void OnToggleSelected ()
	{
		// Out-of-range toggle indices are ignored.
		if(toggleSelector.selected < decalsList.Count && toggleSelector.selected >= 0)
			UpdateSelection(decalsList[toggleSelector.selected]);
	}

	public DecalPack selected {
		get {
			for (int i = 0; i < DecalLibrary.instance.packs.Length; i++) {
				// Matches by GameObject name, which Init sets to the pack id.
				if(DecalLibrary.instance.packs[i].packId == _selectedDecal.name) {
					return DecalLibrary.instance.packs[i];
				}
			}
			return DecalLibrary.instance.packs[0];
		}
	}

	private bool _protoInit;
	private bool initialized;

	public void Init() {
		// Later calls build nothing and just re-select the element that is currently centred.
		if(initialized) {
			//HACK: if we go to previous screen, updateSelection doesn't fire.
			UICenterOnChild centerOnChild = grid.GetComponent<UICenterOnChild>();
			if(centerOnChild.centeredObject) { // only thing we care about. Make sure it's a valid icon though
				DecalsListElement centeredElement = centerOnChild.centeredObject.GetComponent<DecalsListElement>();
				if(centeredElement) {
					UpdateSelection(centeredElement);
				}
			}
			return;
		}
		if(decalsList == null) {
			decalsList = new List<DecalsListElement>();
		}

		if(!_protoInit) {
			// The prototype's scale is read once, and the prototype is moved under this object.
			_protoInit = true;
			childXScale = childProto.transform.localScale.x;
			childProto.transform.parent = transform;
		}
		int index = 1;

		List<string> sortedPrefixes = new List<string>();
		int sortedIndex = 0;

		// The named special packs and empty packs are skipped. Packs whose lowercase id contains
		// any firstPrefix entry come first, in library order, and the rest follow. For example,
		// with prefix "neon", packs A, NeonB, C, NeonD become NeonB, NeonD, A, C.
		for(int i = 0; i < DecalLibrary.instance.packs.Length; i++) {
			string prefix = DecalLibrary.instance.packs[i].packId;
			if(prefix == "Pack24_special" || prefix == "Pack25_special2" || prefix == "Pack26_special3" || prefix == "pack26_words" || DecalLibrary.instance.packs[i].decals.Length == 0)
				continue;
			bool startWithFirst = false;
			string p = prefix.ToLower();
			foreach(string s in firstPrefix) {
				startWithFirst = p.Contains(s.ToLower());
				if(startWithFirst)
					break;
			}
			if(startWithFirst) {
				sortedPrefixes.Insert(sortedIndex, prefix);
				sortedIndex++;
			} else {
				sortedPrefixes.Add(prefix);
			}
		}

		for(int i = 0; i < sortedPrefixes.Count; i++) {
			string adressName = sortedPrefixes[i];
			// An existing grid child with the pack's name is reused; otherwise the prototype is
			// cloned.
			Transform trans = grid.transform.GetFirstChildByName(adressName, false);
			if(!trans) {
				trans = GameObject.Instantiate(childProto).transform;
				trans.parent = grid.transform;
				trans.localScale = childProto.transform.localScale;
			}
			NGUITools.SetActive(trans.gameObject, true);
			var wid = trans.GetComponent<UIWidget>();
			wid.alpha = 1;
			DecalsListElement decalsListElement = trans.GetComponent<DecalsListElement>();
			decalsListElement.icon.mainTexture = DecalLibrary.instance.FindDecalPack(adressName).icon;
			decalsListElement.icon.name = adressName;
			decalsList.Add(decalsListElement);
			trans.localPosition = childProto.transform.localPosition + new Vector3((index-1) * childOffset, 0, 0);
			trans.name = adressName;
			// The handler is removed before being added so it is never attached twice.
			decalsListElement.OnClickElement -= DecalIcon_OnClickElement;
			decalsListElement.OnClickElement += DecalIcon_OnClickElement;
			index++;
		}

		if(toggleSelector) {
			toggleSelector.RebuildSelector(delegate {
				toggleSelector.selected = 0;
			});
		}
		// The first sorted pack is selected, so at least one pack must pass the filter.
		UpdateSelection(decalsList[0]);
		NGUITools.SetActive(childProto, false);
		initialized = true;
	}

	void DecalIcon_OnClickElement (DecalsListElement selectedIcon)
	{
		if(selectedIcon != null) {
			selectedDecal = selectedIcon;
			UpdateSelection(selectedDecal);
		}
		AudioTools.PlayRandomSound(selectSounds);
	}

	void UpdateSelection (DecalsListElement newSelection)
	{
		// The previous element is deselected before the new one is marked; newSelection must not
		// be null.
		if(_selectedDecal)
			_selectedDecal.SetSelection(false);
		_selectedDecal = newSelection;
		_selectedDecal.SetSelection(true);
	}
	void ank() {
		toggleSelector.selected = 0;
	}
}
