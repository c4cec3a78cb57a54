/*
 * Pairs a paint finish type with a color value. Each setter also sets the matching __isset flag,
 * so a color of 0 counts as assigned rather than absent.
 */
using System;

namespace dr3d.model {
	[Serializable]
	public class PaintInfo {
		private PaintFinishType _finishType;
		private int _color;

		public Isset __isset;

		public PaintInfo() {
		}

		public PaintFinishType FinishType {
			get {
				return _finishType;
			}
			set {
				__isset.finishType = true;
				this._finishType = value;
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
			public bool finishType;
			public bool color;
		}
	}
}
