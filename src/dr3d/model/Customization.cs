/*
 * Holds one set of customization values: a stock tint id, a stock paint id, paint info per detail,
 * decal layers per view, and rims. Each property setter also sets the matching flag in __isset, so
 * a caller can tell an assigned value, even zero or null, from a default that was never set.
 */
using System;
using System.Collections.Generic;

namespace dr3d.model {

	[Serializable]
	public class Customization {
		private int _stockTintId;
		private int _stockPaintId;
		private Dictionary<PaintDetail, PaintInfo> _paint;
		/// <summary>
		/// Each view maps to its own list of layers; the field stays null until a dictionary is
		/// assigned.
		/// </summary>
		private Dictionary<DecalView, List<DecalLayer>> _decals;
		private Rims _rims;

		/// <summary>
		/// A new instance starts with all five flags false; the setters only turn flags on, and
		/// nothing in this class clears one.
		/// </summary>
		public Isset __isset;

		public Customization() {
		}

		public int StockTintId {
			get {
				return _stockTintId;
			}
			set {
				__isset.stockTintId = true;
				this._stockTintId = value;
			}
		}

		public int StockPaintId {
			get {
				return _stockPaintId;
			}
			set {
				__isset.stockPaintId = true;
				this._stockPaintId = value;
			}
		}

		public Dictionary<PaintDetail, PaintInfo> Paint {
			get {
				return _paint;
			}
			set {
				__isset.paint = true;
				this._paint = value;
			}
		}

		public Dictionary<DecalView, List<DecalLayer>> Decals {
			get {
				return _decals;
			}
			set {
				__isset.decals = true;
				this._decals = value;
			}
		}

		public Rims Rims {
			get {
				return _rims;
			}
			set {
				__isset.rims = true;
				this._rims = value;
			}
		}
		[Serializable]
		public struct Isset {
			public bool stockTintId;
			public bool stockPaintId;
			public bool paint;
			public bool decals;
			public bool rims;
		}
	}
}
