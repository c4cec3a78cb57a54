/*
 * Holds one rim icon in the list, which may stand for several variant rim ids kept in sorted
 * order. selectedIdx picks the current variant, and selecting one looks up its icon texture in
 * CarRimsLibrary. The static OnClickElement event is the one RimList subscribes to. SetSelection
 * drives the toggle animation and key navigation. Variant colors come from the last
 * underscore-separated word of each id.
 */
using System.Collections.Generic;
using UnityEngine;

public class RimListElement : MonoBehaviour
{
	static public event System.Action<RimListElement> OnClickElement;
	public bool isSelectable {get; private set;}
	public UITexture icon;
	public UISprite iconSelect;
	List<string> _rimId;
	public List<string> rims { get { return _rimId; } }
	public int size { get { return _rimId.Count; } }

	public RimListElement(string rimID)
	{
		_rimId = new List<string>();
		_rimId.Add(rimID);
		SelectIdx(0);
	}

	public int selectedIdx;

	public string rimId
	{
		get {
			// A null entry reads as the stock rim id.
			return _rimId[selectedIdx] == null ? CarWheels.StockRimId : _rimId[selectedIdx];
		}
		set
		{
			if (_rimId == null)
				_rimId = new List<string>();
			// Assigning an id already in the list only selects it. Any other id replaces the whole
			// list with that single id and drops the variants; e.g. a list of a and b set to c
			// gives just c.
			int idx = _rimId.IndexOf(value);
			if (idx >= 0)
			{
				SelectIdx(idx);
			}
			else
			{
				_rimId = new List<string>();
				_rimId.Add(value); 
				SelectIdx(0);
			}
		}
	}

	public void SelectIdx(int idx)
	{
		selectedIdx = idx;
		CarRimsLibrary.CarRimItem rim = System.Array.Find(CarRimsLibrary.instance.rims, (p) => p.rimId == _rimId[selectedIdx]);
		// With no matching library rim, the current texture is left as is.
		if (rim == null)
			return;
		icon.mainTexture = rim.icon;
	}
	
	public void AddVariation(string newRimID)
	{
		if (_rimId == null)
			_rimId = new List<string>();

		if (_rimId.IndexOf(newRimID) >= 0)
		{
			return;
		}
		_rimId.Add(newRimID);
		
		// Re-sorting then selecting index 0 shows the alphabetically first variant after every
		// addition.
		_rimId.Sort();
		// An icon counts as selectable once it holds two or more ids.
		if (_rimId.Count > 1)
			isSelectable = true;
		SelectIdx(0);
	}

	public bool iconSelectShow
	{
		get { return iconSelect != null && iconSelect.gameObject.activeSelf; }
		set { if(iconSelect) iconSelect.gameObject.SetActive(value); }
	}

	public Color[] GetColors()
	{
		var toRet = new Color[_rimId.Count];
		int i = 0;
		foreach (var rimid in _rimId)
		{
			// E.g. "rim_x_red" gives "red". An id without an underscore gives 0 and uses the whole
			// id.
			var idx = rimid.LastIndexOf("_") + 1;
			string colorName = rimid.Substring(idx, rimid.Length - idx);
			toRet[i++] =  GetColorByName(colorName);
		}
		return toRet;
	}

	Color GetColorByName(string colorName)
	{
		switch (colorName)
		{
			case "white": return Color.white;
			case "green": return Color.green;
			case "red": return Color.red;
			case "magenta": return Color.magenta;
			case "gray": return Color.gray;
			case "yellow": return Color.yellow;
			case "black": return Color.black;
			case "blue": return Color.blue;
		}
		// Unknown color names fall back to gray.
		return Color.gray;
	}

	public void SetSelection(bool isSelect)
	{
		Animator animator = GetComponent<Animator>();
		animator.SetBool("toggleOn", isSelect);

		UIKeyNavigation nav = GetComponent<UIKeyNavigation>();

		if (nav)
		{
			// Only the selected element starts selected for key navigation, and navigation is
			// refreshed when selecting.
			nav.startsSelected = isSelect;

			if (isSelect)
			{
				UIKeyNavigation.UpdateSelection();
			}
		}
	}

	void Update()
	{
		// Retries each frame until a library icon is found for the current id.
		if (icon.mainTexture == null)
		{
			var rim = System.Array.Find(CarRimsLibrary.instance.rims, (p) => p.rimId == _rimId[selectedIdx]);
			if (rim == null)
				return;
			icon.mainTexture = rim.icon;
		}
	}
}
