/*
 * Holds a rims id and a color; the setters set __isset.rimsId or __isset.color, so an assigned
 * zero can be told from an unset default.
 */
using System;

namespace dr3d.model {
	[Serializable]
	public class Rims {
		private int _rimsId;
		private int _color;

		public Isset __isset;

		public Rims() {
		}

		public int RimsId {
			get {
				return _rimsId;
			}
			set {
				__isset.rimsId = true;
				this._rimsId = value;
			}
		}

		public int Color {
			get {
				return _color;
			}
			set {
				__isset.color = true;
				this._color = value;
			}
		}
		[Serializable]
		public struct Isset {
			public bool rimsId;
			public bool color;
		}
	}
}
