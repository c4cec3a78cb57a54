using UnityEngine;

//
// CrashFragmentsParams.cs - crash fragmentes parameters
//

/// <summary>
/// Serializeable params for crash behaviour of SpawnPointInfo
/// </summary>
[System.Serializable]
public class CrashFragmentsParams {
	//
	// fragments parameters
	//
	[SerializeField] private GameObject[] _fragments;		// fragments collection to instantiate
	/// <summary>
	/// Min and max counts are read as separate values; nothing here keeps min at or below max, so
	/// keep them ordered in the inspector.
	/// </summary>
	[SerializeField] private int _fragMinCount = 50;		// fragments count
	[SerializeField] private int _fragMaxCount = 100;		// fragments count
	/// <summary>
	/// Spread is a plain factor with no unit; the default 0.5 with equal min and max would give no
	/// variation at all, so tune each pair together.
	/// </summary>
	[SerializeField] private float _fragRandomScaleSpread = 0.5f; // fragments random scale
	[SerializeField] private float _fragRandomPositionSpread = 0.75f;	// fragments random position spread
	/// <summary>
	/// Force value is only stored here; whatever spawns fragments decides how it is applied.
	/// </summary>
	[SerializeField] private float _fragAdditiveForce = 1000f;	// fragments addtitive random force
	public int FragMinCount {get{return _fragMinCount;}}
	public int FragMaxCount { get { return _fragMaxCount; } }
	public float FragRandomScaleSpread { get { return _fragRandomScaleSpread; } }
	public float FragRandomPositionSpread { get { return _fragRandomPositionSpread; } }
	public float FragAdditiveForce { get { return _fragAdditiveForce; } }
	/// <summary>
	/// Arrays are exposed by reference, so a caller that writes into the returned array changes the
	/// serialized settings.
	/// </summary>
	public GameObject[] Fragments { get { return _fragments; } }

	//
	// paints parameters
	//
	[SerializeField] private GameObject[] _paints;			// paints collection to instantiate
	/// <summary>
	/// Paints use the same five settings as fragments and are read independently, so changing one
	/// group leaves the others untouched.
	/// </summary>
	[SerializeField] private int _paintsMinCount = 50;		// paints count
	[SerializeField] private int _paintsMaxCount = 100;		// paints count
	[SerializeField] private float _paintsRandomScaleSpread = 0.5f; // paints random scale
	[SerializeField] private float _paintsRandomPositionSpread = 0.75f;	// paints random position spread
	[SerializeField] private float _paintsAdditiveForce = 1000f;	// paints addtitive random force
	public int PaintsMinCount { get { return _paintsMinCount; } }
	public int PaintsMaxCount { get { return _paintsMaxCount; } }
	public float PaintsRandomScaleSpread { get { return _paintsRandomScaleSpread; } }
	public float PaintsRandomPositionSpread { get { return _paintsRandomPositionSpread; } }
	public float PaintsAdditiveForce { get { return _paintsAdditiveForce; } }
	public GameObject[] Paints { get { return _paints; } }

	//
	// sparkles parameters
	//
	[SerializeField] private GameObject[] _sparkles;		// sparkles collection to instantiate
	/// <summary>
	/// Sparkles repeat the same layout; defaults match the other two groups.
	/// </summary>
	[SerializeField] private int _sparklesMinCount = 50;		// sparkles count
	[SerializeField] private int _sparklesMaxCount = 100;		// sparkles count
	[SerializeField] private float _sparklesRandomScaleSpread = 0.5f; // sparkles random scale
	[SerializeField] private float _sparklesRandomPositionSpread = 0.75f;	// sparkles random position spread
	[SerializeField] private float _sparklesAdditiveForce = 1000f;	// sparkles addtitive random force
	public int SparklesMinCount { get { return _sparklesMinCount; } }
	public int SparklesMaxCount { get { return _sparklesMaxCount; } }
	public float SparklesRandomScaleSpread { get { return _sparklesRandomScaleSpread; } }
	public float SparklesRandomPositionSpread { get { return _sparklesRandomPositionSpread; } }
	public float SparklesAdditiveForce { get { return _sparklesAdditiveForce; } }
	public GameObject[] Sparkles { get { return _sparkles; } }

}
