/*
 * Manages a horizontal, scrollable strip of decal entries for three car views (left, right, top),
 * each with its own NGUI scroll view and element list, and passes the selected entry's decal
 * description to a DecalPlacer. SetCarDecalLayers must run before the other calls, because
 * SetLayer reads the layer data it stores; SetLayer then switches the active view and builds or
 * reuses its child entries. Each list ends with a special "add new decal" entry, which
 * ResetAddDecalButtonPosition moves back to the end after changes. Adding, duplicating, removing
 * and reordering update both the list and the children's sibling order, which LateUpdate turns
 * into x positions every frame. UpdatePrice totals the cost of entries marked new for each view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CarVisual;


public class DecalsList : MonoBehaviour
{
	[Header("ScrollView")]
	UIScrollView activeScrollView;
	public UIScrollView leftScrollView;
	public UIScrollView rightScrollView;
	public UIScrollView topScrollView;
	DecalsListElement _selectedDecal;
	/// <summary>
	/// Name given to the add-button entry; code finds and skips that entry by comparing names with
	/// this value.
	/// </summary>
	public const string ADD_NEW_DECAL = "add_new_decal";

	public UnityEngine.GameObject childProto;
	public UnityEngine.GameObject addDecalGO;
	public UIButton buttonEditDecal;


	List<DecalsListElement> leftDecalsList = new List<DecalsListElement>();
	List<DecalsListElement> rightDecalsList = new List<DecalsListElement>();
	List<DecalsListElement> topDecalsList = new List<DecalsListElement>();
	List<DecalsListElement> decalsList;
	CarDecalLayers decals;
	
	Money leftPrice;
	Money rightPrice;
	Money topPrice;

	public delegate void OnClickList();

	public OnClickList onClick;


	DecalPlacer decalPlacer;
	public DecalPlacer Placer { get { return decalPlacer; } }

	IEnumerator centerSelectionRoutine;


	public List<AudioClip> selectSounds = new List<AudioClip>();

	/// <summary>
	/// Base spacing between entries in scroll-view local units; LateUpdate scales it by the x
	/// scales of neighbouring entries, and OnClick uses half of it as the hit radius.
	/// </summary>
	public float childOffset = 450f;
	/// <summary>
	/// Seconds the strip must stay still before Update selects the centered entry.
	/// </summary>
	float selectionDelay = 0.5f;

	/// <summary>
	/// Counts only real decals, because the last list entry is the add button: a list with two real
	/// decals has Count 3 and Length 2.
	/// </summary>
	public int Length {
		get { return decalsList != null ? decalsList.Count - 1 : 0; }
	}

	float childXScale;

	/// <summary>
	/// Accumulated from Time.unscaledDeltaTime, so it still grows while Time.timeScale is 0.
	/// </summary>
	float notMovingElapsed = 0;
	Vector3 scrollViewPrevPosition;
	bool isMoving {
		// True when the scroll view's x position has changed since the last Update; Update
		// resets the idle timer on that value.
		get { return scrollViewPrevPosition.x != activeScrollView.transform.localPosition.x; }
	}

	int activeLayer;



	/// <summary>
	/// Proxies the placer's needApply flag; AddDecal and reordering set it, and SetCarDecalLayers
	/// clears it after loading.
	/// </summary>
	public bool isChanged {
		get {
			return decalPlacer.needApply;
		}
		set {
			decalPlacer.needApply = value;
		}
	}

	float _wrapOffset;

	/// <summary>
	/// The setter only reacts to a different element, so assigning the current selection does not
	/// re-send it to the placer or re-center.
	/// </summary>
	public DecalsListElement selectedDecal {
		get{ return _selectedDecal; }
		set {
			if(_selectedDecal != value){
				UpdateSelection(value);
			}
		}
	}

	/// <summary>
	/// When the object is re-enabled, reapplies the current selection: it is highlighted again,
	/// passed to the placer again and re-centered.
	/// </summary>
	void OnEnable(){
		if(_selectedDecal != null) UpdateSelection(_selectedDecal);
	}
	bool _protoInit = false;
	void Start(){


		leftPrice = new Money(0,0);
		rightPrice = new Money(0,0);
		topPrice = new Money(0,0);

		// The placer must be on the same GameObject, because isChanged and every selection go
		// through it.
		decalPlacer = this.gameObject.GetComponent<DecalPlacer>();
		this.StartCoroutine(CenterOnSelection(), ref centerSelectionRoutine);


		// On TV builds the edit button triggers OnClick, which then skips touch hit-testing.
		if(Settings.TvVersion){
			buttonEditDecal.onClick.Add(new EventDelegate(OnClick));

		}

	}
	
	/// <summary>
	/// Builds left (0), right (2), then top (1), so the last call leaves the top view active.
	/// </summary>
	public void SetCarDecalLayers(CarDecalLayers layers){
		decals = layers;
		SetLayer(0);
		SetLayer(2);
		SetLayer(1);
		// Cleared after building so that a freshly loaded set is not reported as changed.
		isChanged = false;
	}


	/// <summary>
	/// Switches to the given view and syncs its children with the stored descriptions. Children
	/// whose names match are reused, and the rest are created from childProto. markNewElements
	/// flags the created entries as new, which makes them count in the price.
	/// </summary>
	public void SetLayer(int layer, bool markNewElements = false){
		// Hiding the old view also strips the index suffixes from its children's names, so the
		// next SetLayer for that view can find them by prefix.
		if(activeScrollView != null){
			activeScrollView.gameObject.SetActive(false);
			HideChilds();
		}
	

		activeLayer = layer;
		switch (layer) {
		case 0:
			activeScrollView = leftScrollView;
			decalsList = leftDecalsList;
			break;
		case 2:
			activeScrollView = rightScrollView;
			decalsList = rightDecalsList;
			break;
		case 1:
			activeScrollView = topScrollView;
			decalsList = topDecalsList;
			break;
		}


		activeScrollView.gameObject.SetActive(true);

		// childProto is moved under this object on the first call only, which keeps it out of the
		// scroll-view child lists that HideChilds, Clear and LateUpdate walk.
		if(!_protoInit) {
			_protoInit = true; 
			childProto.transform.parent = transform;
		}


		int curCount = 0;
		int count = decals.GetLayersForView(layer).Count;
		Transform parent = activeScrollView.transform;


		decalsList.Clear();

		Vector3 scale = childProto.transform.localScale;
		for (int i = 0; i < count; ++i){
			CarDecalDesc desc = decals.GetLayersForView(layer)[i];
			// Name prefix such as "decal_3_7_0_" for pack 3, decal 7, layer 0; the entry index is
			// appended once the child is placed.
			string cname = "decal_" + desc.packId + "_" + desc.decalId + "_" + layer + "_";
			Transform childsByName = parent.GetFirstChildByName(cname);

			bool isMarkAsNew = false;

			// A reused child is renamed with its new index and given the current description; its
			// isNew flag is left as it was.
			if(childsByName != null){
				// Child exists

				childsByName.name = cname + i;
				DecalsListElement el = childsByName.GetComponent<DecalsListElement>();
				el.decalDesc = desc;
				decalsList.Add(el);
			} else if(!childsByName){
				// Child NOT exists - create new

				childsByName = Instantiate(childProto).transform;
				childsByName.parent = parent;
				childsByName.localScale = scale;

			
					isMarkAsNew = markNewElements;
			

                UIWidget w = childsByName.GetComponent<UIWidget>();
				w.alpha = 1;

				DecalsListElement element = childsByName.GetComponent<DecalsListElement>();
				element.SetDecal(desc);

				element.InitIcon();

	
				// OR-ing keeps any isNew flag the clone already carried and adds markNewElements.
				element.isNew |= isMarkAsNew;
			
				decalsList.Add(element);
			
				// Created children start curCount * childOffset * 0.65 apart (292.5 units for an
				// offset of 450) until LateUpdate lays them out.
				childsByName.localPosition = parent.localPosition + new Vector3(curCount * (childOffset * 325f / 500f), 0f , 0f);

				childsByName.name = cname + i;
				++curCount;

			}


            NGUITools.SetActive(childsByName.gameObject, true);
		}


		// Moves the add button to the end of the list, after all real entries.
		ResetAddDecalButtonPosition();

		NGUITools.SetActive(childProto, false);



        // Starts on the last real decal (Count - 2), or on index 0, the add button, when the view
        // has no decals.
        int index = (decalsList.Count > 1) ? decalsList.Count - 2 : 0;
		UpdatePrice();
		UpdateSelection( decalsList[index] );

	}


	
	/// <summary>
	/// Returns descriptions in display order, without the add button.
	/// </summary>
	public List<CarDecalDesc> GetDecals(){
		var list = new List<CarDecalDesc>();

		for(int i = 0; i < decalsList.Count; ++i){
		
			if(decalsList[i].name == ADD_NEW_DECAL) continue;
			list.Add(decalsList[i].decalDesc);
		}

		return list;
	}



	/// <summary>
	/// Deactivates every child of the active view and cuts real entries' names back to the last
	/// "_", e.g. "decal_3_7_0_2" becomes "decal_3_7_0_", the form SetLayer looks up.
	/// </summary>
	public void HideChilds(){
		int count = activeScrollView.transform.childCount;
		Transform parent = activeScrollView.transform;

		for(int i = 0; i < count; ++i){
			Transform child = parent.GetChild(i);

			NGUITools.SetActive(child.gameObject, false );

			if(child.name == ADD_NEW_DECAL) continue;
			child.name = child.name.Substring(0, child.name.LastIndexOf("_") + 1);
		}

	}

	/// <summary>
	/// Destroys every child of the active view except the add button and leaves the list holding
	/// only that button; notUpdateSelection skips reselecting child 0.
	/// </summary>
	public void Clear( bool notUpdateSelection = false){
		
		int childCount = activeScrollView.transform.childCount;
		int offsetName = 0;
		for(int i = 0; i < childCount; ++i){
			Transform child = activeScrollView.transform.GetChild(offsetName);

			if(child.name != ADD_NEW_DECAL){
				child.gameObject.DeepDestroy();
			} else {
				offsetName++;
			}
		}

		DecalsListElement addDecalElement = decalsList.Find(d => d!=null && d.name == ADD_NEW_DECAL);
		decalsList.Clear();
		decalsList.Add(addDecalElement);

		UpdatePrice();

		if(notUpdateSelection) return;
		if(gameObject.activeInHierarchy){
			UpdateSelection( activeScrollView.transform.GetChild(0).GetComponent<DecalsListElement>() );
			CenterOnSelection();	
		}


	}
	/// <summary>
	/// Clears all three views without reselecting, then restores activeScrollView and decalsList
	/// from activeLayer, which this method does not change.
	/// </summary>
	public void ClearAll(){
		activeScrollView = leftScrollView;
		decalsList = leftDecalsList;
		Clear( true );
		UpdatePrice();

		activeScrollView = rightScrollView;
		decalsList = rightDecalsList;
		Clear( true );
		UpdatePrice();

		activeScrollView = topScrollView;
		decalsList = topDecalsList;
		Clear( true );
		UpdatePrice();

		switch (activeLayer) {
		case 0:
			activeScrollView = leftScrollView;
			decalsList = leftDecalsList;
			break;
		case 2:
			activeScrollView = rightScrollView;
			decalsList = rightDecalsList;
			break;
		case 1:
			activeScrollView = topScrollView;
			decalsList = topDecalsList;
			break;
		}
		if(gameObject.activeInHierarchy){
			UpdateSelection( activeScrollView.transform.GetChild(0).GetComponent<DecalsListElement>() );
			CenterOnSelection();	
		}
	}





	/// <summary>
	/// Adds an entry for decal to the active view, marks it new so it counts in the price, selects
	/// it and re-centers. A plain add resets angle to 0 and x to 0.5 and places the entry before
	/// the add button. A copy keeps its placement and goes right after the selected entry.
	/// </summary>
	public void AddDecal(CarDecalDesc decal, bool isCopy = false){

		if(!isCopy){
			decal.angle = 0;
			decal.x = 0.5f;

		}

		isChanged = true;

		Transform child = childProto.transform;
		// The prototype is activated just before cloning so the clone starts active; it is hidden
		// again after ResetAddDecalButtonPosition.
		NGUITools.SetActive(child.gameObject, true);
		child = Instantiate(childProto).transform;
		child.parent = activeScrollView.transform;
		child.localScale = childProto.transform.localScale;


		// The suffix Count - 1 is the slot a plain add lands in, just before the add button.
		string cname = "decal_" + decal.packId + "_" + decal.decalId + "_" + activeLayer + "_" + (decalsList.Count - 1);

		UIWidget w = child.GetComponent<UIWidget>();
		w.alpha = 1;

		DecalsListElement element = child.GetComponent<DecalsListElement>();
		element.SetDecal(decal);
		element.InitIcon();
		element.isNew = true;
	
		if(isCopy){
			element.gameObject.transform.SetSiblingIndex(selectedDecal.gameObject.transform.GetSiblingIndex() + 1);
			int index = decalsList.IndexOf(selectedDecal);
			for(int index2 = index+1; index2 < decalsList.Count; index2++)
			{
				decalsList[index2].gameObject.transform.SetSiblingIndex(decalsList[index2].gameObject.transform.GetSiblingIndex() +  1);
			}
			decalsList.Insert(index + 1, element);
		} else {
			// Takes the add button's sibling slot, which pushes the button after it; the list
			// append also lands after the button until ResetAddDecalButtonPosition moves the
			// button to the end.
			element.gameObject.transform.SetSiblingIndex(decalsList[decalsList.Count-1].gameObject.transform.GetSiblingIndex());
			decalsList.Add(element);
		}

		// LateUpdate replaces the x set here, because it places children by sibling order.
		child.localPosition = childProto.transform.localPosition + new Vector3( (decalsList.Count - 1) * childOffset, 0f , 0f);

		child.name = cname;

		// Ставим кнопку "добавить декал" в конец


		ResetAddDecalButtonPosition();

		NGUITools.SetActive(childProto, false);

		UpdatePrice();
		UpdateSelection(decalsList[decalsList.IndexOf(element)]);
		// StopAllCoroutines stops every coroutine on this component, including any centering
		// already running, before a new one starts.
		StopAllCoroutines();
		StartCoroutine(CenterOnSelection());

	}
	/// <summary>
	/// Copies the selected description into a new object so the duplicate can change independently,
	/// then adds it as a copy.
	/// </summary>
	public void DuplicateSelected()
	{
		CarDecalDesc cardesc = new CarDecalDesc();
		cardesc.CopyFrom(selectedDecal.decalDesc);
		AddDecal(cardesc, true);
	}

	/// <summary>
	/// Removes the selected decal from the layer data and the list, selects a neighbour and
	/// destroys the entry. The neighbour is chosen before removal: the next entry, or the previous
	/// one if the selection is the last real decal. With [A,B,C,+], removing B selects C and
	/// removing C selects B. With [A,+], removing A gives -1, which wraps to the add button, and on
	/// non-TV builds UpdateSelection then disables the placer.
	/// </summary>
	public void RemoveSelected(){

		if(selectedDecal == null || selectedDecal.name == ADD_NEW_DECAL) return;

		decals.GetLayersForView(activeLayer).Remove(selectedDecal.decalDesc);

		DecalsListElement findSelectedElement = decalsList.Find( p => p == selectedDecal );
		DecalsListElement killSelectedElement = selectedDecal;

		int i = decalsList.FindIndex( p => p == selectedDecal);
		i += (i != decalsList.Count - 2) ? 1 : -1;
		i = i >= 0 ? i : decalsList.Count - 1;
		DecalsListElement nextSelection = decalsList[i];
		decalsList.Remove(findSelectedElement);
		selectedDecal = nextSelection;


		killSelectedElement.DeepDestroy();

		UpdatePrice();
	


	}

	/// <summary>
	/// False for the last real decal and for the add button, so UpSelected never swaps a decal with
	/// the button.
	/// </summary>
	public bool MayUpInLayer {
		get { 
			int index = decalsList.IndexOf(_selectedDecal);
			return (index >= decalsList.Count - 2 ? false : true);
		}
	}

	/// <summary>
	/// False for the first entry, or when the selection is not in the list.
	/// </summary>
	public bool MayDownInLayer {
		get { 
			int index = decalsList.IndexOf(_selectedDecal);
			return  ( index <= 0 ? false : true);
		}
	}



	/// <summary>
	/// Swaps the selection with the entry before it in both the list and the sibling order, which
	/// moves it one slot left on screen, and renames both with their new indices; e.g. a selection
	/// at index 2 becomes index 1 and its name ends "_1".
	/// </summary>
	public void DownSelected(){

		int index = decalsList.IndexOf(_selectedDecal);
		if(index > 0){
			CarDecalDesc descSelectd = decalsList[index].decalDesc;
			CarDecalDesc descPreview = decalsList[index -1].decalDesc;
			string nameElement1 = "decal_" + descSelectd.packId + "_" + descSelectd.decalId + "_" + activeLayer + "_" + (index - 1 );
			string nameElement2 = "decal_" + descPreview.packId + "_" + descPreview.decalId + "_" + activeLayer + "_" + (index);

			decalsList.Swap(index, index -1);
			int i1 = decalsList[index].gameObject.transform.GetSiblingIndex();
			int i2 = decalsList[index-1].gameObject.transform.GetSiblingIndex();
			decalsList[index].gameObject.transform.SetSiblingIndex(i2);
			decalsList[index-1].gameObject.transform.SetSiblingIndex(i1);

			decalsList[index].gameObject.name = nameElement2;
			decalsList[index - 1].gameObject.name = nameElement1;

			isChanged = true;
			StartCoroutine(CenterOnSelection());
		}
	}

	/// <summary>
	/// Mirror of DownSelected towards the end; index &lt; Count - 2 keeps the add button in last
	/// place.
	/// </summary>
	public void UpSelected(){
		int index = decalsList.IndexOf(_selectedDecal);
		if(index < decalsList.Count - 2){
			CarDecalDesc descSelectd = decalsList[index].decalDesc;
			string nameElement = "decal_" + descSelectd.packId + "_" + descSelectd.decalId + "_" + activeLayer + "_" + (index + 1 );			
			CarDecalDesc descPreview = decalsList[index+1].decalDesc;
			string nameElement2 = "decal_" + descPreview.packId + "_" + descPreview.decalId + "_" + activeLayer + "_" + index;

			decalsList.Swap(index, index + 1);


			decalsList[index].gameObject.name = nameElement2;
			int i1 = decalsList[index].gameObject.transform.GetSiblingIndex();
			int i2 = decalsList[index+1].gameObject.transform.GetSiblingIndex();
			decalsList[index].gameObject.transform.SetSiblingIndex(i2);
			decalsList[index+1].gameObject.transform.SetSiblingIndex(i1);
			decalsList[index + 1].gameObject.name = nameElement;

		
			isChanged = true;
			StartCoroutine(CenterOnSelection());
		}
	}

	/// <summary>
	/// Wraps with modulo and may land on the add button, which UpdateSelection redirects to the
	/// last real decal on non-TV builds; with Count 4, index 3 goes to 0.
	/// </summary>
	public void SelectNext(){

		int index = decalsList.IndexOf(_selectedDecal);

		UpdateSelection(decalsList[(index +1) % decalsList.Count]);


	}

	/// <summary>
	/// Adding Count before the modulo keeps the index non-negative: from 0 with Count 4, (0 + 3) %
	/// 4 selects 3.
	/// </summary>
	public void SelectPrev(){

		int index = decalsList.IndexOf(_selectedDecal);

		UpdateSelection( decalsList[(index + decalsList.Count - 1) % decalsList.Count] );

	}

	/// <summary>
	/// On non-TV builds, maps the current touch from pixels to clamped viewport coordinates, then
	/// to world space and into the scroll panel's local space, and selects the first entry within
	/// childOffset / 2 of that point (225 units for an offset of 450). It returns early when only
	/// the add button is listed; otherwise it plays a random select sound and calls onClick.
	/// </summary>
	void OnClick(){

		UIPanel p = activeScrollView.GetComponent<UIPanel>();



		Vector3 touchScreenPos = addDecalGO.transform.position;
		Vector3 touchWorldPos = addDecalGO.transform.position;

		if(!Settings.TvVersion){
			touchScreenPos = new Vector3(Mathf.Clamp01(UICamera.currentTouch.pos.x / Screen.width ) ,
			                             Mathf.Clamp01(UICamera.currentTouch.pos.y / Screen.height ),

			                             0
			                             );

		
			if(decalsList.Count < 2) return;

			touchWorldPos = UICamera.currentCamera.ViewportToWorldPoint(touchScreenPos);


			Vector3 scrollViewTouchPos = p.cachedTransform.InverseTransformPoint(touchWorldPos);

			DecalsListElement foundedDecalElement = decalsList.Find( a => Vector3.Distance(a.transform.localPosition, scrollViewTouchPos) <= childOffset / 2);

			if(foundedDecalElement != null){
				selectedDecal = foundedDecalElement;
			}
		}


		AudioTools.PlayRandomSound(selectSounds);


		if(onClick != null){
			onClick();
		}
	}

	/// <summary>
	/// Waits one fixed update, then centers the active scroll view on the selected entry through
	/// UICenterOnChild; does nothing when there is no selection.
	/// </summary>
	public IEnumerator CenterOnSelection(){

        yield return new WaitForFixedUpdate();

		if(_selectedDecal){
			UICenterOnChild center = activeScrollView.GetComponent<UICenterOnChild>();
			center.CenterOn( _selectedDecal.transform );

		}
	}



	/// <summary>
	/// Removes the highlight from the old selection, highlights the new one, then hands its
	/// description and the active layer to the placer. On non-TV builds, choosing the add button
	/// selects the last real decal instead; if there is none, the placer is disabled and only
	/// centering runs.
	/// </summary>
	void UpdateSelection(DecalsListElement newSelection) {
		decalPlacer.enabled = true;
		if(_selectedDecal)
			this._selectedDecal.SetSelection(false);
		
		this._selectedDecal = newSelection;
		if(!Settings.TvVersion && newSelection.name == ADD_NEW_DECAL) {
			if(decalsList.Count > 1)
			{
				newSelection.SetSelection(false);
				this._selectedDecal = decalsList[decalsList.Count - 2];
			}
			else
			{
				decalPlacer.enabled = false;
				StartCoroutine(CenterOnSelection());
				return;
			}
		}
		this._selectedDecal.SetSelection(true);
		decalPlacer.SetCarDecalDesc(_selectedDecal.decalDesc, activeLayer);
		this.StartCoroutine(CenterOnSelection(), ref centerSelectionRoutine);
	}

	/// <summary>
	/// On non-TV builds, once the strip has stayed still for longer than selectionDelay, the entry
	/// that UICenterOnChild reports as centered becomes the selection.
	/// </summary>
	void Update(){
		if(activeScrollView == null) return;

		notMovingElapsed = isMoving ? 0 : notMovingElapsed + Time.unscaledDeltaTime;

		// Update selection only desktop
		if(!Settings.TvVersion && notMovingElapsed > selectionDelay)
		{
			UICenterOnChild center = activeScrollView.GetComponent<UICenterOnChild>();
			if(center.centeredObject)
			{
				DecalsListElement decal = center.centeredObject.GetComponent<DecalsListElement>();
				if(decal != selectedDecal && decal)
				{
					UpdateSelection( decal );
				}
			}
		}
		// Stored last so that the next frame's isMoving compares against this frame's position.
		scrollViewPrevPosition = activeScrollView.transform.localPosition;
	}

	/// <summary>
	/// Every frame, lays out the active children with non-zero alpha from left to right in sibling
	/// order. The first goes at _wrapOffset, and each next one at the previous x plus childOffset *
	/// (scale + previous scale + 0.25) / 2; two entries of scale 1 with an offset of 450 sit 506.25
	/// apart.
	/// </summary>
	void LateUpdate(){
		if(activeScrollView == null) return;
		float prevXPos = 0;
		float prevXScale = 0;
		int childOffsetCount = 0;
		for(int i = 0, l = activeScrollView.transform.childCount; i < l; i++){
			Transform child = activeScrollView.transform.GetChild(i);
			Transform childT = child.transform;
			
			if(!child.gameObject.activeInHierarchy) continue;
			
			UIWidget w = child.GetComponent<UIWidget> ();
			
			
			if(w.alpha == 0) continue;

			
			float xScale = childT.localScale.x;
			
			float xPos = _wrapOffset;
			float xOffset = 0f;
			xOffset += (xScale - childXScale) * 200;
			
			if(childOffsetCount > 0){
				xPos = prevXPos + childOffset * ((xScale + prevXScale + 0.25f)/2);
			}
			
			child.transform.localPosition = new Vector3(xPos, child.transform.localPosition.y, child.transform.localPosition.z);
			
			prevXPos = childT.localPosition.x;
			prevXScale = childT.localScale.x;
			childOffsetCount++;
		}
	}
	/// <summary>
	/// Sums the library prices of entries flagged isNew in the active list and stores the total in
	/// the slot for activeLayer.
	/// </summary>
	void UpdatePrice(){
		Money price = new Money(0,0);
		foreach(var v in decalsList){
			if(v.isNew){
				var decal = DecalLibrary.instance.FindDecal(v.decalDesc.packId, v.decalDesc.decalId );
				price += decal.price;
			}
		}

		switch(activeLayer){
		case 0:
			leftPrice = price;
			break;
		case 2:
			rightPrice = price;
			break;
		case 1:
			topPrice = price;
			break;
		}
	}

	/// <summary>
	/// Finds the add button under this object, moves it into the active view, and removes and
	/// re-appends its element so it is the last entry in the list; the name is reset so the name
	/// checks elsewhere match.
	/// </summary>
	void ResetAddDecalButtonPosition(){


		Transform child = transform.GetFirstChildByName(ADD_NEW_DECAL);

		child.parent = activeScrollView.transform;

		DecalsListElement el = decalsList.Find( p => p.name == ADD_NEW_DECAL);

		if(el != null){
			decalsList.Remove(el);
		}

		NGUITools.SetActive(child.gameObject, true);


		DecalsListElement element = child.GetComponent<DecalsListElement>();
		element.name = ADD_NEW_DECAL;
		decalsList.Add(element);

		// Ставим кнопку "добавить декал" в конец
		
		NGUITools.SetActive(childProto, false);

	}



	/// <summary>
	/// Total of the three per-view prices, each as UpdatePrice last computed it.
	/// </summary>
	public Money GetPrice(){
		return leftPrice + rightPrice + topPrice;
	}


}
