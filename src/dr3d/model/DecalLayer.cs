/*
 * Describes one decal layer: its own id, the decal it uses, angle, scale, x and y position, a flip
 * switch, and a color. Every setter also sets the matching flag in __isset, so a field set to 0 or
 * false can be told apart from one left at its default.
 */
using System;

namespace dr3d.model {
	public class DecalLayer {
		private int _id;
		private int _decalId;
		private int _angle;
		private int _scale;
		private int _x;
		private int _y;
		private bool _flipped;
		private int _color;

		/// <summary>
		/// A new layer starts with all eight flags false. Reading a property never changes its
		/// flag.
		/// </summary>
		public Isset __isset;

		public DecalLayer() {
		}

		public int Id {
			get {
				return _id;
			}
			set {
				__isset.id = true;
				this._id = value;
			}
		}

		public int DecalId {
			get {
				return _decalId;
			}
			set {
				__isset.decalId = true;
				this._decalId = value;
			}
		}

		public int Angle {
			get {
				return _angle;
			}
			set {
				__isset.angle = true;
				this._angle = value;
			}
		}

		public int Scale {
			get {
				return _scale;
			}
			set {
				__isset.scale = true;
				this._scale = value;
			}
		}

		public int X {
			get {
				return _x;
			}
			set {
				__isset.x = true;
				this._x = value;
			}
		}

		public int Y {
			get {
				return _y;
			}
			set {
				__isset.y = true;
				this._y = value;
			}
		}

		public bool Flipped {
			get {
				return _flipped;
			}
			set {
				// Assigning false still marks flipped as set.
				__isset.flipped = true;
				this._flipped = value;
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
		/// <summary>
		/// Holds one flag per property, each named after its field.
		/// </summary>
		[Serializable]
		public struct Isset {
			public bool id;
			public bool decalId;
			public bool angle;
			public bool scale;
			public bool x;
			public bool y;
			public bool flipped;
			public bool color;
		}
	}
}
