/*
 * Builds and drives a scrolling list of rim icons. On enable it rebuilds the icons from
 * CarRimsLibrary: the stock rim comes first, then library rims filtered by isBBS, with variant
 * rims merged into one icon. It also subscribes to element clicks and hooks the centering callback
 * a frame later. Selection comes from centering, the toggle selector polled in Update, or the
 * Select methods, and each ends in UpdateSelection when a match is found. UpdateSelection swaps
 * the highlighted element, records the id and fires selectedRimDelegates. Clicking any element
 * plays a random sound and invokes onClick handlers.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class RimList : MonoBehaviour
{
	List<RimListElement> rimIcons = new List<RimListElement>();
	public List<EventDelegate> selectedRimDelegates = new List<EventDelegate>();

	/// <summary>
	/// Price returned for the stock rim instead of a library lookup.
	/// </summary>
	const int StockRimCommonPrice = 1000;
	const float SelectionDelay = 0.5f;

	public string selectedRimId;
	public RimListElement selectedRim;
	[SerializeField] GameObject childProto;
	[SerializeField] UIGrid grid;
	[SerializeField] UICenterOnChild centerOnChild;
	[SerializeField] ToggleSelector toggleSelector;

	RimListElement _currentIcon;
	public bool isBBS = false;

	/// <summary>
	/// Loads the settings again on every read, keyed by this GameObject's name.
	/// </summary>
	public CarVisualSettings paintData          { get { return CarVisualSettings.LoadSettingsByCarName(name, true); } }

	public List<AudioClip> selectSounds = new List<AudioClip>();
	public List<string> firstPrefix = new List<string>();


	IEnumerator updateRimRoutine;
	/// <summary>
	/// Backing delegate for the onClick event, invoked on any element click.
	/// </summary>
	private Action clickHandler;
	public event Action onClick
	{
		add
		{
			clickHandler += value;
		}


		remove
		{
			clickHandler -= value;
		}
	}

	/// <summary>
	/// When false, the next OnEnable skips the rebuild. OnEnable then sets it back to true, so the
	/// skip lasts for a single enable.
	/// </summary>
	public bool isSetupRimsOnEnable = true;

	RimListElement currentIcon
	{
		get
		{
			return _currentIcon;
		}
		set
		{
			// The setter does not assign directly; it routes through UpdateSelection, which also
			// fires delegates.
			UpdateSelection(value);
		}
	}

	void Awake()
	{
		// The prototype is kept under this object rather than the grid and is hidden, so clones
		// come from it but it is not laid out or shown as an item.
		childProto.transform.parent = transform;
		childProto.SetActive(false);
	}

	void OnEnable()
	{
		if (isSetupRimsOnEnable)
		{
			SetupRims();
		}
		isSetupRimsOnEnable = true;
		// The event is static, so clicks on any element reach every enabled list. It is
		// unsubscribed in OnDisable.
		RimListElement.OnClickElement += RimListElement_OnClickElement;
		StartCoroutine(WaitFrameAndShowScrollView());
	}

	void OnDisable()
	{
		centerOnChild.onFinished -= UICenterOnChild_onFinished;
		RimListElement.OnClickElement -= RimListElement_OnClickElement;
		// Deselects and forgets the current icon on disable, so the next selection counts as a
		// change and fires delegates again.
		if (_currentIcon)
		{
			_currentIcon.SetSelection(false);
			_currentIcon = null;
		}
	}

	void RimListElement_OnClickElement(RimListElement element)
	{
		AudioTools.PlayRandomSound(selectSounds);

		if (clickHandler != null)
			clickHandler();
	}

	void UICenterOnChild_onFinished()
	{
		UpdateSelection(centerOnChild.centeredObject.GetComponent<RimListElement>());
	}

	IEnumerator WaitFrameAndShowScrollView()
	{
		yield return null;
		if (currentIcon)
		{
			UpdateSelection(currentIcon);
		}

		// The centering callback is attached only after one frame has passed.
		centerOnChild.onFinished += UICenterOnChild_onFinished;
	}

	void UpdateSelection(RimListElement newSelection)
	{
		// Selecting the same element again returns early, so delegates fire only on a real change.
		if (_currentIcon == newSelection)
			return;

		if (_currentIcon)
		{
			_currentIcon.SetSelection(false);
		}

		_currentIcon = newSelection;
		selectedRimId = newSelection.rimId;
		selectedRim = newSelection;
		_currentIcon.SetSelection(true);

		// Fires after the id and element are stored, so handlers can read selectedRimId and
		// selectedRim.
		EventDelegate.Execute(selectedRimDelegates);

		this.StartCoroutine(UpdateRims(), ref updateRimRoutine);
	}

	IEnumerator UpdateRims()
	{
		// Only waits SelectionDelay seconds; it has no other effect.
		yield return new WaitForSeconds(SelectionDelay);
	}

	public void UnloadAllAssets()
	{
		foreach (var rim in rimIcons)
		{
			if (rim.icon != null)
			{
				// Icons without a UITexture are skipped.
				Resources.UnloadAsset(rim.icon.mainTexture);
			}
		}
	}

	public Money GetPriceById(string rimId)
	{
		// The stock id is matched exactly. Other ids are compared in lower case, so a normalized
		// name like "Rim_a" still finds library id "RIM_A".
		if (rimId == CarWheels.StockRimId)
			return new Money(StockRimCommonPrice, 0);

		rimId = rimId.ToLower();
		var rim = Array.Find(CarRimsLibrary.instance.rims, (p) => p.rimId.ToLower() == rimId);
		return rim.price;
	}

	public void SelectItem(string rimId)
	{
		for (int i = 0; i < rimIcons.Count; ++i)
		{
			if (rimIcons[i].rimId == rimId)
			{
				// The toggle index is found by matching rim id, because toggle order can differ
				// from rimIcons order.
				int idx = toggleSelector.toggles.FindIndex((p) => p.GetComponent<RimListElement>().rimId == rimId);
				toggleSelector.Select(idx);
				selectedRim = rimIcons[i];
				centerOnChild.CenterOn(rimIcons[i].gameObject.transform);
				UpdateSelection(rimIcons[i]);

				return;
			}
			else
			{
				if (rimIcons[i].isSelectable)
				{
					foreach (var rim in rimIcons[i].rims)
					{
						if (rim == rimId)
						{
							// For a multi-variant icon, assigning a contained variant id selects
							// that variant inside the element.
							rimIcons[i].rimId = rim;
							centerOnChild.CenterOn(rimIcons[i].gameObject.transform);
							UpdateSelection(rimIcons[i]);
							return;

						}
					}
				}
			}
		}
	}

	public void SelectFirst()
	{
		// Index 0 is always the stock rim, because RebuildIcons adds it first.
		SelectItem(rimIcons[0].rimId);
		toggleSelector.Select(0);
	}

	public void SelectRandomItem()
	{
		// The upper bound is exclusive, so any index from 0 to Count minus 1 can be picked.
		int randomIdx = UnityEngine.Random.Range(0, rimIcons.Count);

		UICenterOnChild grid = this.grid.GetComponent<UICenterOnChild>();
		grid.CenterOn(rimIcons[randomIdx].gameObject.transform);

		toggleSelector.Select(randomIdx);
		UpdateSelection(rimIcons[randomIdx]);
		// Overwrites selectedRimId after UpdateSelection, which may have returned early if that
		// icon was already current.
		selectedRimId = rimIcons[randomIdx].rimId;
	}

	void SetupRims()
	{
		RebuildIcons();
	}

	/// <summary>
	/// Starts at -1, so the first Update always selects.
	/// </summary>
	int lastSelected = -1;
	void Update()
	{
		// Polls the toggle selector each frame and selects the rim only when its index changes;
		// lastSelected starts at -1 so the first frame always selects.
		if (lastSelected != toggleSelector.selected)
		{
			string id = toggleSelector.toggles[toggleSelector.selected].GetComponent<RimListElement>().rimId;
			SelectItem(id);
			Debug.Log(id);
			lastSelected = toggleSelector.selected;
		}
	}

	void RebuildIcons()
	{
		// Clears the list and hides every grid child. Icons found again by name are reused and
		// shown again, and the rest stay hidden.
		rimIcons.Clear();
		foreach (Transform child in grid.transform)
		{
			child.gameObject.SetActive(false);

			child.localPosition = Vector3.zero;
		}

		AddStockRims();

		var rimsList = GetSortedByNameRimList();
		Transform rimIconTrans = null;
		UIToggle rimToggle = null;
		for (int i = 0; i < rimsList.Count; ++i)
		{
			var rim = rimsList[i];

			string rimName = rim.rimId;
			// Keeps the first character and lowercases the rest; e.g. "RIM_A" becomes "Rim_a".
			rimName = rimName[0] + rimName.ToLowerInvariant().Substring(1, rimName.Length - 1);

			if (rim.isBBS != isBBS)
				continue;

			// Exclusive rims and the stock rim, already added, are left out.
			if (rim.isExclusive || rimName == CarWheels.StockRimId)
				continue;

			if (rim.isSelectable)
			{
				// Variant ids are cut at "_sc" so all variants share one icon; e.g. "Rim_x_sc_red"
				// becomes "Rim_x".
				rimName = rimName.Substring(0, rimName.IndexOf("_sc")); // Multiple rim possibillities;
			}

			// Reuses an existing icon with that name, otherwise clones the prototype into the
			// grid.
			rimIconTrans = grid.transform.GetFirstChildByName("rimIcon_" + rimName);
			if (!rimIconTrans)
			{
				rimIconTrans = NGUITools.AddChild(grid.gameObject, childProto).transform;
				rimIconTrans.localScale = childProto.transform.localScale;
			}
			UIWidget rimIconWidget = rimIconTrans.GetComponent<UIWidget>();
			rimIconWidget.alpha = 1.0f;

			RimListElement rimIcon = rimIconTrans.GetComponent<RimListElement>();
			if (rim.isSelectable)
			{
				// Variants add their full library id; plain rims use the normalized name as their
				// id.
				rimIcon.AddVariation(rim.rimId);
			}
			else
			{
				rimIcon.rimId = rimName;
			}

			rimIconTrans.name = "rimIcon_" + rimName;

			rimToggle = rimIconTrans.GetComponent<UIToggle>();
			// Toggles and icons are added only once, so repeated rebuilds do not duplicate
			// entries.
			if (!toggleSelector.toggles.Contains(rimToggle))
				toggleSelector.toggles.Add(rimToggle);

			if (!rimIcons.Contains(rimIcon))
				rimIcons.Add(rimIcon);

			rimIconTrans.gameObject.SetActive(true);
		}

		// Asks the grid to lay out its children again.
		grid.repositionNow = true;
	}

	List<CarRimsLibrary.CarRimItem> GetSortedByNameRimList()
	{
		var toRet = new List<CarRimsLibrary.CarRimItem>();
		int insertPos = 0;

		foreach (var rim in CarRimsLibrary.instance.rims)
		{
			bool needInsert = false;
			string rimName = rim.rimId.ToLower();
			foreach (var pref in firstPrefix)
			{
				// Marks a rim when its lowercased id contains any prefix from firstPrefix.
				needInsert |= rimName.Contains(pref.ToLower());
				if (needInsert)
					break;
			}
			// Ids containing "fetty" are excluded from the list.
			if (rimName.Contains("fetty"))
				continue;

			if (needInsert)
			{
				toRet.Insert(insertPos, rim);
				insertPos++;
			}
			else
			{
				toRet.Add(rim);
			}
		}
		// Sorted by rimId with string.CompareTo.
		toRet.Sort((x, y) => x.rimId.CompareTo(y.rimId));

		return toRet;
	}

	void AddStockRims()
	{
		// The stock icon must already exist as a grid child named "rimIcon_Stock"; it is never
		// cloned.
		Transform rimIconTrans = grid.transform.GetFirstChildByName("rimIcon_Stock");
		RimListElement rimIcon = rimIconTrans.GetComponent<RimListElement>();
		UIToggle rimToggle = rimIconTrans.GetComponent<UIToggle>();
		if (!toggleSelector.toggles.Contains(rimToggle))
			toggleSelector.toggles.Add(rimToggle);

		rimIcon.rimId = CarWheels.StockRimId;
		rimIcons.Add(rimIcon);
		rimIconTrans.gameObject.SetActive(true);
	}
}
