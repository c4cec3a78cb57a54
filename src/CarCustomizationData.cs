/*
 * Holds a car's editable look (decal layers per view, paint per detail, an optional stock paint, a
 * tint and rims), built from a Customization record and turned back into one by ToThrift. Id
 * lookups for stock paints, tints, decals and rims search the catalog passed as carCust, so the
 * constructor stores that catalog before it runs the stockPaintId setter. ToColor and FromColor
 * convert colors between packed ints and Unity Color.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dr3d.model;


public class CarCustomizationData {
	public Tint tint;
	public Rims rims;
	/// <summary>
	/// Both arrays are sized by enum value counts and indexed by casting each enum value to int,
	/// which relies on the values running from 0 to count-1.
	/// </summary>
	public DecalViewInfo[] decals = new DecalViewInfo[DecalViewCount];
	public PaintInfo[] paint = new PaintInfo[PaintDetailCount];
	private Customizations _carCustomizations;
	private PaintInfo _stockPaintInfo;
	/// <summary>
	/// Null means no stock paint is chosen; the stockPaintId setter keeps this and _stockPaintInfo
	/// in step.
	/// </summary>
	private int? _stockPaintId;
	
	public CarCustomizationData(Customization customization, Customizations carCust) {
		_carCustomizations = carCust;
		
		for(int i=0; i<DecalViewCount; i++) {
			decals[i] = new DecalViewInfo();
			if (customization != null && customization.Decals != null && customization.Decals.ContainsKey((DecalView) i)) {
				decals[i].layers = customization.Decals[(DecalView) i];
			}
		}
		
		// Assigned through the property so the id is checked against StockPaints and its color and
		// finish are resolved.
		if (customization != null && customization.__isset.stockPaintId) {
			stockPaintId = customization.StockPaintId;
		}
		
		for(int i=0; i<PaintDetailCount; i++) {
			paint[i] = new PaintInfo();
			if (customization != null && customization.Paint != null && customization.Paint.ContainsKey((PaintDetail) i)) {
				paint[i].info = customization.Paint[(PaintDetail) i];
			}
		}
		
		tint = new Tint();
		if (customization != null && customization.__isset.stockTintId) {
			// A tint id missing from StockTints leaves tint at its defaults (Stock true, id -1).
			foreach(CustomizationColor c in carCustomizations.StockTints) {
				if (c.Id == customization.StockTintId) {
					tint.id = customization.StockTintId;
					tint.Stock = false;
					tint.Color = ToColor(c.Color);
				}
			}
		}
		
		rims = null;
		if (customization != null && customization.__isset.rims) {
			rims = customization.Rims;
		}
	}
	
	/// <summary>
	/// Returns one asset name per decal layer, in view order and then layer order. A layer whose
	/// DecalId has no match in the catalog is logged and skipped, so the result can be shorter than
	/// the number of layers.
	/// </summary>
	public string[] GetAllDecalsAssetNames() {
		
		List<string> decalAsstsNames = new List<string>();
		
		foreach(DecalViewInfo decalView in decals) {
			foreach(DecalLayer dl in decalView.layers) {
				CustomizationAsset asset = null;
				foreach(CustomizationAsset a in carCustomizations.Decals) {
					if (dl.DecalId == a.Id) {
						asset = a;
						break;
					}
				}
				if (asset != null) {
					decalAsstsNames.Add(asset.AssetName);
				}
				else {
					Debug.Log("Decal with ID [" + dl.DecalId + "] not found in Car Customizations");
				}
			}
		}
		
		return decalAsstsNames.ToArray();
	}
	
	public PaintInfo stockPaintInfo {
		get {
			return _stockPaintInfo;
		}
	}
	
	public int? stockPaintId {
		get {
			return _stockPaintId;
		}
		set {
			_stockPaintId = value;
			
			// A found id builds _stockPaintInfo and empties every custom paint slot. An id missing
			// from StockPaints is logged and reset to null.
			if (_stockPaintId != null) {
				_stockPaintInfo = null;
				if (_stockPaintId != null) {
					foreach(CustomizationColor c in carCustomizations.StockPaints) {
						if (c.Id == _stockPaintId && _stockPaintId != null) {
	
							_stockPaintInfo = new PaintInfo();
							_stockPaintInfo.Color = ToColor(c.Color);
							_stockPaintInfo.FinishType = c.FinishType;
							
							ClearAllCustomPaints();
							
							return;						
						}
					}
				}
				Debug.Log("!!! CustomizationColor for stockPaintID ["+ _stockPaintId  +"] not found!");
				_stockPaintId = null;
			}
		}
	}
	
	/// <summary>
	/// Returns null with a log line when no stock paint is set or its id is not in StockPaints.
	/// </summary>
	public int? stockPaintPriceId {
		get {
			if (_stockPaintId != null) {
				foreach(CustomizationColor c in carCustomizations.StockPaints) {
					if (c.Id == _stockPaintId && _stockPaintId != null) {
						return c.PriceId;
					}
				}
			}
			Debug.Log("Stock paint Id [" + _stockPaintId + "] not found PriceId in [" + carCustomizations.StockPaints + "]");
			return null;
		}
	}
	
	/// <summary>
	/// Returns the catalog entry whose Id matches rims.RimsId, or null when no rims are set or none
	/// matches.
	/// </summary>
	public CustomizationAsset GetRimsInfo() {
		if (this.rims != null) {
			foreach(CustomizationAsset rdata in carCustomizations.Rims) {
				if (rdata.Id == this.rims.RimsId) {
					return rdata;
				}
			}
		}
		return null;
	}
	
	public DecalViewInfo GetDecalsForSide(DecalView side) {
		return this.decals[(int) side];
	}
	
	void ClearAllCustomPaints() {
		for(int i=0; i<PaintDetailCount; i++) {
			paint[i] = new PaintInfo();
		}
	}
	
	/// <summary>
	/// Writes finish and color into the slot for detail and returns that slot. PaintDetail.ALL
	/// first empties every slot and drops the stock paint, so painting ALL after choosing stock
	/// paint 3 leaves only the ALL slot filled and stockPaintId null.
	/// </summary>
	public PaintInfo Paint(PaintDetail detail, PaintFinishType? materialType, Color color) {
		if (detail == PaintDetail.ALL) {
			ClearAllCustomPaints();
			stockPaintId = null;
		}
		
		PaintInfo pi = this.paint[(int) detail];
		// materialType must have a value, because the FinishType setter reads .Value.
		pi.FinishType = materialType;
		pi.Color = color;
		
		return pi;
	}
	
	public PaintInfo GetPaintInfo(PaintDetail detail) {
		PaintInfo pi = this.paint[(int) detail];
		return pi;
	}
	
	public Customizations carCustomizations {
		get {
			return _carCustomizations;
		}
	}
	
	/// <summary>
	/// Checks in order and returns on the first hit: stock paint, any enabled paint slot, a
	/// non-stock tint, rims, or any decal layer.
	/// </summary>
	public bool HasVisualCustomizations() {
		if (stockPaintId != null) {
			return true;
		}
		for(int i=0; i<PaintDetailCount; i++) {
			if (!paint[i].IsDisabled()) {
				return true;
			}
		}
		if (!tint.Stock) {
			return true;
		}
		if (rims != null) {
			return true;
		}
		for(int i=0; i<DecalViewCount; i++) {
			if (decals[i].layers.Count > 0) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Builds the record in the same shape the constructor reads. The Decals and Paint dictionaries
	/// are created only when they get at least one entry. StockPaintId and StockTintId are written
	/// only when set, so unset parts stay unset in the output.
	/// </summary>
	public Customization ToThrift() {
		Customization result = new Customization();
		
		for(int i=0; i<DecalViewCount; i++) {
			if (decals[i].layers.Count > 0) {
				if (result.Decals == null) {
					result.Decals = new Dictionary<DecalView, List<DecalLayer>>();
				}
				// The layer list itself is stored, not a copy.
				result.Decals[(DecalView) i] = decals[i].layers;
			}
		}
		
		for(int i=0; i<PaintDetailCount; i++) {
			if (!paint[i].IsDisabled()) {
				if (result.Paint == null) {
					result.Paint = new Dictionary<PaintDetail, dr3d.model.PaintInfo>();
				}
				result.Paint[(PaintDetail) i] = paint[i].info;
			}
		}
		
		if (stockPaintId != null) {
			result.StockPaintId = stockPaintId.Value;
		}
		
		result.Rims = rims;
		
		if (!tint.Stock) {
			result.StockTintId = tint.id;
		}
		
		return result;
	}
	
	/// <summary>
	/// Computed by reflection over the enum on every access.
	/// </summary>
	public static int PaintDetailCount {
		get {
			return Enum.GetValues(typeof(PaintDetail)).Length;
		}
	}

	public static int DecalViewCount {
		get {
			return Enum.GetValues(typeof(DecalView)).Length;
		}
	}
	
	public static int PaintFinishTypeCount {
		get {
			return Enum.GetValues(typeof(PaintFinishType)).Length;
		}
	}
	
	/// <summary>
	/// Takes red from the low byte, green from the next byte and blue from the third. For example,
	/// 0x00FF00 gives g=255, which is Color(0,1,0); higher bits are ignored.
	/// </summary>
	public static Color ToColor(int c) {
		int r = (c & 0x0000ff);
		int g = ((c & 0x00ff00) >> 8);
		int b = ((c & 0xff0000) >> 16);
		return new Color(r/255f, g/255f, b/255f);
	}
	
	/// <summary>
	/// Inverse of ToColor. Channels are truncated, so 0.5 packs to 127.
	/// </summary>
	public static int FromColor(Color c) {
		return (int)(c.r * 255) | ((int)(c.g * 255) << 8) | ((int)(c.b * 255) << 16);
	}
	
	/// <summary>
	/// Unlike FromColor this rounds, so Color(1, 0.5, 0) gives "#FF8000".
	/// </summary>
	public static string ToHexString(Color color) {
		string r,g,b;
		int red = Mathf.RoundToInt(color.r * 255);
		r = red.ToString("X2");
		int green = Mathf.RoundToInt(color.g * 255);
		g = green.ToString("X2");
		b = Mathf.RoundToInt(color.b * 255).ToString("X2");
		return "#"+r+g+b;
	}
	
	/// <summary>
	/// Stock true means no tint override; id and Color apply only when Stock is false.
	/// </summary>
	public class Tint {
		public Color Color;
		public bool Stock = true;
		public int id = -1;
		
		public override string ToString() {
			return "{Stock: " + Stock + ", id: " + id + ", Color: " + Color + "}";
		}
	}

	public class DecalViewInfo {
		public List<DecalLayer> layers = new List<DecalLayer>();
	}
	
	/// <summary>
	/// Wraps an optional model PaintInfo. A null info marks the slot disabled, and ToThrift and
	/// HasVisualCustomizations both skip it.
	/// </summary>
	public class PaintInfo {
		public Color Color {
			get {
				// A disabled slot reads as black.
				return (info != null) ? ToColor(info.Color) : Color.black;
			}
			set {
				// Setting Color or FinishType enables the slot by creating info.
				if (info == null) {
					info = new dr3d.model.PaintInfo();
				}

				info.Color = FromColor(value);				
			}
		}
		
		public PaintFinishType? FinishType {
			get {
				if (info == null) {
					return null;
				}
				return info.FinishType;
			}
			set {
				if (info == null) {
					info = new dr3d.model.PaintInfo();
				}
				info.FinishType = value.Value;
			}
		}
		
		public bool IsDisabled() {
			return info == null;
		}
		
		public void Disable() {
			info = null;
		}
		
		public dr3d.model.PaintInfo info;
	}
}
