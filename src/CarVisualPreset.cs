using System;
using UnityEngine;

/// <summary>
/// One look of a car: the paint, wheel paint and decal set it combines, and where it may be used —
/// for random cars, only on race cars, or as a special offer in the shop.
/// </summary>
[Serializable]
public class CarVisualPreset {
	[SerializeField]
	private int _id;

	[SerializeField]
	private int _paintId;

	[SerializeField]
	private int _wheelPaintId;

	[SerializeField]
	private int _decalSetId;

	[SerializeField]
	private bool _useInRandom = true;

	[SerializeField]
	private bool _raceOnly;

	[SerializeField]
	private bool _special;

	public int Id {
		get { return _id; }
		set { _id = value; }
	}

	public int PaintId {
		get { return _paintId; }
		set { _paintId = value; }
	}

	public int WheelPaintId {
		get { return _wheelPaintId; }
		set { _wheelPaintId = value; }
	}

	public int DecalSetId {
		get { return _decalSetId; }
		set { _decalSetId = value; }
	}

	public bool UseInRandom {
		get { return _useInRandom; }
		set { _useInRandom = value; }
	}

	public bool RaceOnly {
		get { return _raceOnly; }
	}

	public bool Special {
		get { return _special; }
	}
}
