/*
 * Serializable wheel paint entry pairing an id with a color and a rim id. Instances come only from
 * Create, because the constructor is private.
 */
using System;
using UnityEngine;

[Serializable]
public class WheelPaintDesc {
	[SerializeField]
	private int _id;

	[SerializeField]
	private Color _color = Color.gray;

	[SerializeField]
	private string _rimId = CarWheels.StockRimId;

	public int Id {
		get {
			return _id;
		}
		set {
			_id = value;
		}
	}

	public Color Color {
		get {
			return _color;
		}
		set {
			_color = value;
		}
	}

	public string RimId {
		get {
			// A null or empty stored id is replaced with the stock rim id when read, and the
			// replacement is kept.
			if (_rimId == null || _rimId == String.Empty) {
				_rimId = CarWheels.StockRimId;
			}

			return _rimId;
		}
		set {
			_rimId = value;
		}
	}

	public static WheelPaintDesc Create(int id) {
		return new WheelPaintDesc(id);
	}

	private WheelPaintDesc(int id) {
		_id = id;
	}
}
