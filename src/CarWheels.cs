/*
 * Animates the four wheels of a car through shader data. Init sorts the renderer's shared
 * materials into garage, spin and anisotropy queues by shader name. FixedUpdate feeds each physics
 * wheel's roll angle into a RollAngleFilter. OnWillRenderObject extrapolates the filters, builds
 * one matrix per wheel in a static scratch array, packs spin and anisotropy values into spare
 * rows, and sends them to the queued materials. The scratch data is static and shared by all
 * instances, so it is filled and sent within one callback. SetRims and SetColor switch rim
 * geometry and material settings between the stock rim and library rims.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CarWheels : MonoBehaviour, ICopyConstructible<CarWheels> {
	#region public declarations

	/// <summary>
	/// The order matches wheelToNodeName, wheelToFlip, _batchTransforms and the BatchData0..3
	/// shader properties. Even indices are left wheels, which several methods test with (i &amp; 1)
	/// == 0.
	/// </summary>
	public enum Wheel {
		FrontLeft, FrontRight, RearLeft, RearRight
	};

	public enum Detail {
		Brake, Support, Tire, RimOpaque, RimTransp, RimAniso, BrandLabel
	};

	/// <summary>
	/// Must equal the number of Detail values, since detailToNodeName is sized by it and indexed by
	/// Detail.
	/// </summary>
	public const int DetailCount = 7;
	public const int WheelCount = 4;

	/// <summary>
	/// Node and material name fragments indexed by Detail. Init matches the Support entry against
	/// material names and looks up the RimOpaque and RimTransp child nodes.
	/// </summary>
	public static readonly string[] detailToNodeName = new string[DetailCount] {
		"brake", "support", "tire", "rim_opaque", "rim_transp", "rim_aniso", "rim_garage_labels"
	};

	/// <summary>
	/// Rim id for the model's own rims. It is the starting value of _rimId, so calling SetRims with
	/// it on a fresh component returns early.
	/// </summary>
	public static readonly string StockRimId = "Stock";

	public static readonly string[] wheelToNodeName = new string[] {
		"wheel_fl", "wheel_fr", "wheel_rl", "wheel_rr"
	};

	#endregion public declarations


	#region static declarations

	/// <summary>
	/// Fourth spin value per wheel: 1 for the left wheels and 0 for the right ones.
	/// </summary>
	private static readonly float[] wheelToFlip = new float[WheelCount] {
		1f, 0f, 1f, 0f
	};

	/// <summary>
	/// Shader property ids for BatchData0..3. The first Init resolves them, and all instances then
	/// share them, as they also share propertyID.
	/// </summary>
	private static int[] propertyIDs;

	/// <summary>
	/// A single matrix whose row i holds the anisotropy values of wheel i; it is sent as
	/// BatchMatrix.
	/// </summary>
	private static Matrix4x4 setupScratchMatrix;

	/// <summary>
	/// Per-wheel matrices rebuilt on every render callback. Rows 0-2 carry the wheel transform, and
	/// row 3 is either (0,0,0,1) or the spin values.
	/// </summary>
	private static Matrix4x4[] setupScratch = new Matrix4x4[WheelCount];

	private static int propertyID;

	/// <summary>
	/// Smooths one wheel's physics roll angle and extrapolates it between fixed steps, keeping the
	/// last five fixed-step samples, oldest first.
	/// </summary>
	private class RollAngleFilter {
		private const int Size = 4;
		
		private const float Weight = 0.25f;
		
		/// <summary>
		/// Ten full turns in radians. A jump of more than half of this between consecutive samples
		/// is treated as a wrap of the physics angle.
		/// </summary>
		private const float UpperLimit = 2f * Mathf.PI * 10;
		
		private float _valueUpdate;
		
		private float[] _valuesFixedUpdate = new float[Size + 1];

		public RollAngleFilter(float initialValue) {
			for (int i = 0; i < _valuesFixedUpdate.Length; i++) {
				_valuesFixedUpdate[i] = initialValue;
			}
			_valueUpdate = initialValue;
		}

		/// <summary>
		/// Shifts the window left and appends the new sample. If the sample jumped by more than
		/// UpperLimit/2 from the previous one, the four older samples move by a whole UpperLimit so
		/// the window stays continuous. For example, a previous 62.5 and a new 0.3 give a delta of
		/// -62.2, so the older samples drop by about 62.83 and the previous one becomes about
		/// -0.33.
		/// </summary>
		public void Push(float valueFixedUpdate) {
			for (int i = 0; i < Size; i++) {
				_valuesFixedUpdate[i] = _valuesFixedUpdate[i+1];
			}
			_valuesFixedUpdate[Size] = valueFixedUpdate;

			float delta = _valuesFixedUpdate[Size] - _valuesFixedUpdate[Size-1];
			if (delta > UpperLimit / 2f) {
				for (int i = 0; i < Size; i++) {
					_valuesFixedUpdate[i] += UpperLimit;
				}
			} else if (delta < -UpperLimit / 2f) {
				for (int i = 0; i < Size; i++) {
					_valuesFixedUpdate[i] -= UpperLimit;
				}
			}
		}

		/// <summary>
		/// t is the fraction of a fixed step elapsed since the last physics update. The result
		/// averages the four oldest samples and adds a quarter of the slope across all five, times
		/// t. Samples 0,1,2,3,4 with t = 0.5 give 0.25 * (6 + 4 * 0.5) = 2.
		/// </summary>
		public void Extrapolate(float t) {
			_valueUpdate = 0;
			for (int i = 0; i < Size; i++) {
				_valueUpdate += _valuesFixedUpdate[i];
			}
			_valueUpdate = Weight * (_valueUpdate + (_valuesFixedUpdate[Size] - _valuesFixedUpdate[0]) * t);
		}

		/// <summary>
		/// Latest raw sample pushed from FixedUpdate.
		/// </summary>
		public float valueFixedUpdate {
			get {
				return _valuesFixedUpdate[Size];
			}
		}

		public float valueUpdate {
			get {
				return _valueUpdate;
			}
		}
	};

	/// <summary>
	/// This is hack to avoid rotation around X axis for wheel i.e. first component of vector (i2, i3, i4).
	/// Four input transforms (_batchTransforms) are specified manually in editor. 
	/// They are nodes responsible for transform of wheels correspondingly. 
	/// Resulting batch data (scalings, rotations and translations) are sent to a wheel garage shader 
	/// which applies transformations to source geometry.
	/// </summary>
	/// <param name="result">Result matrix</param>
	/// <param name="mtx">Input matrix</param>
	/// <param name="angle">Angle in radians</param>
	private static void ApplyRotationAroundAxisX(ref Matrix4x4 result, Matrix4x4 mtx, float angle) {
		// Post-multiplies mtx by a rotation about its local X axis. Column 0 and the translation
		// column are copied, columns 1 and 2 are rotated together, and the bottom row is reset to
		// (0,0,0,1), which clears any spin values left from the previous callback.
		float c = Mathf.Cos(angle), s = Mathf.Sin(angle);

		result.m00 = mtx.m00;
		result.m01 = mtx.m01 * c + mtx.m02 * s;
		result.m02 = -mtx.m01 * s + mtx.m02 * c;
		result.m03 = mtx.m03;
		result.m10 = mtx.m10;
		result.m11 = mtx.m11 * c + mtx.m12 * s;
		result.m12 = -mtx.m11 * s + mtx.m12 * c;
		result.m13 = mtx.m13;
		result.m20 = mtx.m20;
		result.m21 = mtx.m21 * c + mtx.m22 * s;
		result.m22 = -mtx.m21 * s + mtx.m22 * c;
		result.m23 = mtx.m23;
		result.m30 = 0f;
		result.m31 = 0f;
		result.m32 = 0f;
		result.m33 = 1f;
	}

	/// <summary>
	/// Takes only rotation components from localToWorldMatrix (_batchTransforms as they don't have non-uniform scale applied) 
	/// and then fixes rotation angle around local X axis.
	/// </summary>
	private void InitBatchData() {
		// The correction is the gap between the extrapolated and the last physics roll angle,
		// negated for the left wheels. In edit mode Init rebuilds the filters with equal samples,
		// so the gap is zero.
		ApplyRotationAroundAxisX(ref setupScratch[0], _batchTransforms[0].localToWorldMatrix, -(rollAngles[0].valueUpdate - rollAngles[0].valueFixedUpdate));
		ApplyRotationAroundAxisX(ref setupScratch[1], _batchTransforms[1].localToWorldMatrix, +(rollAngles[1].valueUpdate - rollAngles[1].valueFixedUpdate));
		ApplyRotationAroundAxisX(ref setupScratch[2], _batchTransforms[2].localToWorldMatrix, -(rollAngles[2].valueUpdate - rollAngles[2].valueFixedUpdate));
		ApplyRotationAroundAxisX(ref setupScratch[3], _batchTransforms[3].localToWorldMatrix, +(rollAngles[3].valueUpdate - rollAngles[3].valueFixedUpdate));
	}

	/// <summary>
	/// Rotates the pair (x, y) with the same formula ApplyRotationAroundAxisX uses for columns 1
	/// and 2, so successive rotations of one matrix add their angles.
	/// </summary>
	private void RotateInplace(ref float x, ref float y, float c, float s) {
		float nx = x * c + y * s;
		float ny = -x * s + y * c;
		
		x = nx;
		y = ny;
	}

	/// <summary>
	/// Rotates columns 1 and 2 of the matrices from InitBatchData by the extrapolated roll angle,
	/// positive for left wheels and negative for right. Added to InitBatchData's correction, the
	/// net angle is +valueFixedUpdate for left wheels and -valueFixedUpdate for right ones. Row 3
	/// is untouched, so spin values written earlier in the same callback stay in these matrices.
	/// </summary>
	private void InitBatchDataWithPreventedRotations() {
		for (int i = 0; i < WheelCount; i++) {
			float s = -rollAngles[i].valueUpdate;
			if ((i & 1) == 0) {
				s = -s;
			}
			
			float c2 = Mathf.Cos(s);
			float s2 = Mathf.Sin(s);
			
			RotateInplace(ref setupScratch[i].m01, ref setupScratch[i].m02, c2, s2);
			RotateInplace(ref setupScratch[i].m11, ref setupScratch[i].m12, c2, s2);
			RotateInplace(ref setupScratch[i].m21, ref setupScratch[i].m22, c2, s2);
		}
	}

	/// <summary>
	/// Get actual car speed and multiplies it by time scaleto get delta angle on current frame.
	/// </summary>
	private void InitDeltaAngles() {
		for (int i = 0; i < WheelCount; i++) {
			// Reads physics wheels; Init sets wheels only when spin-opaque materials and
			// _batchTransforms exist, so a missing wheel counts as not spinning.
			float angularVelocity = (wheels == null || wheels[i] == null) ? 0f : wheels[i].w;
			
			// Transform angular speed to units/tu.
			float units_tu = angularVelocity * 1.8907608f;
			// A negative angular velocity gives a negative delta, which ApplyWheelSpinData places
			// in its first band.
			deltaAngles[i] = units_tu * Time.timeScale;
		}
	}

	/// <summary>
	/// Sets batch data in each material in materials array.
	/// </summary>
	/// <param name="materials">Materials to set batch data in</param>
	private static void SetBatchData(Material[] materials) {
		// Every material receives the same four matrices, one per BatchData property.
		foreach (var material in materials) {
			material.SetMatrix(propertyIDs[0], CarWheels.setupScratch[0]);
			material.SetMatrix(propertyIDs[1], CarWheels.setupScratch[1]);
			material.SetMatrix(propertyIDs[2], CarWheels.setupScratch[2]);
			material.SetMatrix(propertyIDs[3], CarWheels.setupScratch[3]);
		}
	}

	/// <summary>
	/// Another batch data setter for wheel spin anisotropic shader which uses another batch data property name.
	/// </summary>
	/// <param name="materials">Materials to set batch data in</param>
	private static void SetBatchData2(Material[] materials) {
		foreach (var material in materials) {			
			material.SetMatrix(propertyID, CarWheels.setupScratchMatrix);
		}
	}

	/// <summary>
	/// Writes the bottom row of the wheel's scratch matrix. It must run after InitBatchData in a
	/// callback, because InitBatchData resets that row.
	/// </summary>
	private static void SetCustomData(int wheelIndex, float val0, float val1 = 0f, float val2 = 0f, float val3 = 0f) {
		CarWheels.setupScratch[wheelIndex].m30 = val0;
		CarWheels.setupScratch[wheelIndex].m31 = val1;
		CarWheels.setupScratch[wheelIndex].m32 = val2;
		CarWheels.setupScratch[wheelIndex].m33 = val3;
	}

	/// <summary>
	/// Writes row wheelIndex of the shared anisotropy matrix. Any index other than 0, 1 or 2 writes
	/// row 3.
	/// </summary>
	private static void SetCustomData2(int wheelIndex, float val0, float val1 = 0f, float val2 = 0f, float val3 = 0f) {
		if (wheelIndex == (int)CarWheels.Wheel.FrontLeft) {
			CarWheels.setupScratchMatrix.m00 = val0;
			CarWheels.setupScratchMatrix.m01 = val1;
			CarWheels.setupScratchMatrix.m02 = val2;
			CarWheels.setupScratchMatrix.m03 = val3;
		} else if (wheelIndex == (int)CarWheels.Wheel.FrontRight) {
			CarWheels.setupScratchMatrix.m10 = val0;
			CarWheels.setupScratchMatrix.m11 = val1;
			CarWheels.setupScratchMatrix.m12 = val2;
			CarWheels.setupScratchMatrix.m13 = val3;
		} else if (wheelIndex == (int)CarWheels.Wheel.RearLeft) {
			CarWheels.setupScratchMatrix.m20 = val0;
			CarWheels.setupScratchMatrix.m21 = val1;
			CarWheels.setupScratchMatrix.m22 = val2;
			CarWheels.setupScratchMatrix.m23 = val3;
		} else {
			CarWheels.setupScratchMatrix.m30 = val0;
			CarWheels.setupScratchMatrix.m31 = val1;
			CarWheels.setupScratchMatrix.m32 = val2;
			CarWheels.setupScratchMatrix.m33 = val3;
		}
	}

	/// <summary>
	/// Splits the spin delta into bands 40 wide. The first two values select the band as (0,0),
	/// (0.5,0) or (0,0.5), and the third is the position inside it from 0 to 1. From 120 up the
	/// values are pinned to (0,0.5,1). For a delta of 50 the result is (0.5, 0, 0.25, flip).
	/// </summary>
	private void ApplyWheelSpinData(int wheelIndex) {
		float delta = deltaAngles[wheelIndex];
		if (delta < 40) {
			SetCustomData(wheelIndex, 0f, 0f, delta * 0.025f, wheelToFlip[wheelIndex]);
		} else if (delta < 80) {
			SetCustomData(wheelIndex, 0.5f, 0f, delta * 0.025f - 1f, wheelToFlip[wheelIndex]);
		} else if (delta < 120) {
			SetCustomData(wheelIndex, 0f, 0.5f, delta * 0.025f - 2f, wheelToFlip[wheelIndex]);
		} else {
			SetCustomData(wheelIndex, 0f, 0.5f, 1f, wheelToFlip[wheelIndex]);
		}
	}

	/// <summary>
	/// Calculates direction of degree of equator light from local wheel z axis in a wheel plane.
	/// Blend amount of wheel anisotropic shader is calculated from delta angles.
	/// </summary>
	/// <param name="wheelIndex">Index of wheel to create data for (fl, fr, rl, rr)</param>
	/// <param name="cameraRight">Camera right direction</param>
	private void ApplyWheelAnisotropyData(int wheelIndex, Vector3 cameraRight) {
		float delta = deltaAngles[wheelIndex];
		float phi = 0;
		// Outside play mode the filters are not extrapolated, so the roll term stays zero.
		if (Application.isPlaying) {
			phi = rollAngles[wheelIndex].valueUpdate;
		}
		if ((wheelIndex & 1) == 0) {
			phi = -phi;
		}

		// Dot product of camera right with column 0 of the wheel matrix, which is the wheel's
		// world X axis including its scale.
		float dot = cameraRight.x * setupScratch[wheelIndex].m00 + cameraRight.y * setupScratch[wheelIndex].m10 + cameraRight.z * setupScratch[wheelIndex].m20;
		phi += dot;

		float c2 = Mathf.Cos(phi);
		float s2 = Mathf.Sin(phi);
		
		// Grows with spin up to a delta of 60, and is damped by up to half as the wheel axis lines
		// up with camera right. A delta of 30 and a dot of 0.4 give 0.5 * 0.8 = 0.4.
		float blendAmount = Mathf.Clamp01(delta * (1f / 60f)) * (1f - 0.5f * Mathf.Abs(dot));
		SetCustomData2(wheelIndex, c2, s2, 0.5f - 0.5f * c2, blendAmount);
	}

	#endregion static declarations
	
	#region private fields

	/// <summary>
	/// Four wheel nodes in Wheel order. Their localToWorldMatrix seeds the batch matrices, and for
	/// spin materials they carry the CARXWheelAccessor components.
	/// </summary>
	[SerializeField, HideInInspector]
	private Transform[] _batchTransforms;

	/// <summary>
	/// Per-wheel scales passed to the custom rim data when it is applied.
	/// </summary>
	[SerializeField, HideInInspector]
	private Vector3[] _wheelScales;

	/// <summary>
	/// Vertex count passed to the rim data to extract or apply the wheel geometry.
	/// </summary>
	[SerializeField, HideInInspector]
	private int _wheelsVertexCount;

	[SerializeField]
	private float _wheelSpinSpeedForPreview;

	private string _rimId = StockRimId;

	/// <summary>
	/// The stock setuper lives on the rim node.
	/// </summary>
	private MaterialSetuper _stockMaterialSetuper;

	/// <summary>
	/// Sits on a generated, unsaved GameObject and is enabled only while a custom rim is shown.
	/// </summary>
	private MaterialSetuper _customMaterialSetuper;

	/// <summary>
	/// Per-wheel spin delta computed by InitDeltaAngles for the current render callback.
	/// </summary>
	private float[] deltaAngles = new float[WheelCount];

	/// <summary>
	/// 1 / fixedDeltaTime cached by Init, used to turn the time since the last physics step into a
	/// step fraction.
	/// </summary>
	private float invFixedDeltaTime;

	/// <summary>
	/// Init builds these queues from the renderer's shared materials, grouped by shader. After Init
	/// each queue is non-null, though it may be empty.
	/// </summary>
	private Material[] wheelGarageQueue;

	private Material[] wheelSpinQueue;

	private Material[] wheelSpinAnisoQueue;

	private Material[] wheelGarageSkipRotation;

	private CarRimsData _stockRimsData;
	
	private CarRimsData _customRimsData;
	
	/// <summary>
	/// One filter per wheel; every Init replaces them with new filters.
	/// </summary>
	private RollAngleFilter[] rollAngles = new RollAngleFilter[WheelCount];

	/// <summary>
	/// Physics wheels in Wheel order. This stays null unless Init found spin-opaque materials and
	/// batch transforms.
	/// </summary>
	private CarX.IWheel[] wheels;

	#endregion private fields

	#region public API

	public string rimId {
		get {
			return _rimId;
		}
	}

	#endregion public API

	#region Unity events

	/// <summary>
	/// In play mode Init runs once here. In edit mode it runs on every render callback and every
	/// SetRims call instead.
	/// </summary>
	private void Awake() {
		if (Application.isPlaying) {
			Init();
		}
	}

	/// <summary>
	/// Samples the physics roll once per fixed step so the filter can extrapolate between steps.
	/// </summary>
	private void FixedUpdate() {
		if (wheels != null) {
			for (int i = 0; i < WheelCount; i++) {
				rollAngles[i].Push(wheels[i].rollAngle);
			}
		}
	}

	/// <summary>
	/// Releases both rim data sets and the generated custom setuper object.
	/// </summary>
	private void OnDestroy() {
		if (_stockRimsData != null) {
			_stockRimsData.CleanUp();
		}

		if (_customRimsData != null) {
			_customRimsData.CleanUp();
		}

		if (_customMaterialSetuper != null) {
			DestroyImmediate(_customMaterialSetuper.gameObject);
		}
	}

	private void OnWillRenderObject() {
		if (!Application.isPlaying) {
			Init();
		}

		if (Application.isPlaying) {
			// Fraction of a fixed step elapsed since the last physics update. With 0.02 s steps
			// and 0.005 s elapsed it is 0.25.
			float extrapolationTime = ((Time.time - Time.fixedTime) * invFixedDeltaTime);
			for (int i = 0; i < WheelCount; i++) {
				rollAngles[i].Extrapolate(extrapolationTime);
			}
		}

		// Garage materials receive the matrices while the bottom row is still (0,0,0,1), before
		// any spin values are written.
		InitBatchData();
		SetBatchData(wheelGarageQueue);

		// Both spin queues share the spin values, so they are computed if either queue has
		// materials.
		if (wheelSpinQueue.Length > 0 || wheelSpinAnisoQueue.Length > 0) {
			InitDeltaAngles();

			for (int i = 0; i < WheelCount; i++) {
				ApplyWheelSpinData(i);
			}
		}

		if (wheelSpinQueue.Length > 0) {
			SetBatchData(wheelSpinQueue);
		}

		if (wheelSpinAnisoQueue.Length > 0) {
			// Anisotropy depends on the camera rendering this object, and both the per-wheel
			// matrices and the shared matrix are sent.
			Vector3 cameraRight = Camera.current.transform.right;		
			for (int j = 0; j < WheelCount; j++) {
				ApplyWheelAnisotropyData(j, cameraRight);
			}
			SetBatchData(wheelSpinAnisoQueue);
			SetBatchData2(wheelSpinAnisoQueue);
		}

		// Runs last because it rotates the scratch matrices in place, after every other queue has
		// received them.
		if (wheelGarageSkipRotation.Length > 0) {
			InitBatchDataWithPreventedRotations();
			SetBatchData(wheelGarageSkipRotation);
		}
	}

	#endregion Unity events

	/// <summary>
	/// Rebuilds the material queues, physics wheel links, roll filters and setuper references. The
	/// custom setuper is created only once, however often this runs.
	/// </summary>
	private void Init() {
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		Material[] materials = renderer.sharedMaterials;
		bool isRaceCar = (ObjectExtensions.GetRoot(gameObject).GetComponent<CARXCar>() != null);
		
		List<Material> garageMaterialsTmp = new List<Material>();
		List<Material> spinMaterialsOpaqueTmp = new List<Material>();
		List<Material> spinMaterialsTransparentTmp = new List<Material>();
		List<Material> garageMaterialsWithBackfaceCullOffTmp = new List<Material>();
		foreach (Material material in materials) {
			string materialShader = material.shader.name;

			// The checks run in this order, so a shader matching several patterns goes to the
			// first matching queue. Materials with any other shader are ignored.
			if (materialShader.Contains("Wheel_garage")) {
				// On race cars, materials named like the support detail go to the queue that
				// InitBatchDataWithPreventedRotations updates.
				if (isRaceCar && material.name.Contains(detailToNodeName[(int)Detail.Support])) {
					garageMaterialsWithBackfaceCullOffTmp.Add(material);
				} else {
					garageMaterialsTmp.Add(material);
				} 
			} else if (materialShader.Contains("Wheel_spin_opaque")) {
				spinMaterialsOpaqueTmp.Add(material);
			} else if (materialShader.Contains("Wheel_spin_transp")) {
				spinMaterialsTransparentTmp.Add(material);
			}
		}

		wheelGarageQueue = garageMaterialsTmp.ToArray();
		wheelSpinQueue = spinMaterialsOpaqueTmp.ToArray();
		wheelSpinAnisoQueue = spinMaterialsTransparentTmp.ToArray();
		wheelGarageSkipRotation = garageMaterialsWithBackfaceCullOffTmp.ToArray();

		if (wheelSpinQueue.Length > 0 && _batchTransforms != null) {
			wheels = new CarX.IWheel[WheelCount];
			// Each batch transform is expected to carry a CARXWheelAccessor.
			for (int i = 0; i < _batchTransforms.Length; i++) {
				wheels[i] = _batchTransforms[i].GetComponent<CARXWheelAccessor>().wheel;
			}
		}

		// Property ids are static, so only the first Init of any instance resolves them.
		if (propertyIDs == null) {
			propertyIDs = new int[WheelCount];
			for (int i = 0; i < WheelCount; i++) {
				propertyIDs[i] = Shader.PropertyToID("BatchData" + i);
			}

			propertyID = Shader.PropertyToID("BatchMatrix");
		}

		for (int i = 0; i < WheelCount; i++) {
			// Each filter starts with all samples equal to the current roll angle, or zero when
			// there is no physics wheel.
			rollAngles[i] = new RollAngleFilter(wheels == null || wheels[i] == null ? 0f : wheels[i].rollAngle);
		}

		invFixedDeltaTime = 1f / Time.fixedDeltaTime;

		// The stock setuper is taken from the opaque rim node, or from the transparent one when
		// there is no opaque node.
		Transform genericArtNode = transform.FindChild(detailToNodeName[(int)Detail.RimOpaque]);
		if (genericArtNode == null) {
			genericArtNode = transform.FindChild(detailToNodeName[(int)Detail.RimTransp]);
		}
		_stockMaterialSetuper = genericArtNode.GetComponent<MaterialSetuper>();
		// Created once and never saved with the scene. It starts disabled and targets the stock
		// setuper's material, so custom rims recolor that same material.
		if (_customMaterialSetuper == null) {
			GameObject materialSetuperNode = new GameObject("Custom material setuper");
			materialSetuperNode.hideFlags = HideFlags.DontSave;
			_customMaterialSetuper = materialSetuperNode.AddComponent<MaterialSetuper>();
			_customMaterialSetuper.SetTargetMaterial(_stockMaterialSetuper.TargetMaterial);
			_customMaterialSetuper.enabled = false;
		}
	}

	/// <summary>
	/// Switches between stock rims and a rim loaded from CarRimsLibrary. Passing the current id
	/// does nothing.
	/// </summary>
	public void SetRims(string rimId, bool preserveStock = true) {
		if (!Application.isPlaying) {
			Init();
		}
		
		if (rimId == _rimId) {
			return;
		}
		
		// Any previous custom rim is released before switching, even when the switch is to another
		// custom rim.
		if (_customRimsData != null) {
			_customRimsData.CleanUp();
			_customRimsData = null;
		}
		
		if (rimId == StockRimId) {
			_customMaterialSetuper.enabled = false;
			_stockMaterialSetuper.enabled = true;
			_stockMaterialSetuper.ApplyAll();
			// Stock geometry is restored only if an earlier switch away from stock saved it.
			if (_stockRimsData != null) {
				_stockRimsData.ApplyRimsData(gameObject, _wheelsVertexCount, null);
			}
		} else {
			// Stock geometry is captured only on the first switch away from stock, and only when
			// preserveStock is true. Without that capture, switching back cannot restore it.
			if (_stockRimsData == null) {
				if (preserveStock) {
					// Save geometry of wheels with stock rims attached for rollback
					_stockRimsData = CarRimsData.ExtractStockRimsData(gameObject, _wheelsVertexCount);
				}
			}
			
			bool isRaceCar = (ObjectExtensions.GetRoot(gameObject).GetComponent<CARXCar>() != null);
			_customRimsData = CarRimsLibrary.instance.Load(rimId, isRaceCar);
			// If Load returns null, the setuper states are left unchanged.
			if (_customRimsData != null) {
				_customRimsData.ApplyRimsData(gameObject, _wheelsVertexCount, _wheelScales);
				_customMaterialSetuper.enabled = true;
				_customMaterialSetuper.Asset = _customRimsData.materialSettingsAsset;
				_customMaterialSetuper.ApplyAll();
				_stockMaterialSetuper.enabled = false;
			}
		}
		
		// Recorded even when Load returned null, so repeating that id returns early.
		_rimId = rimId;
	}

	public void SetColor(Color color) {
		// Colors whichever setuper matches the current rim.
		MaterialSetuper setuper = (rimId == StockRimId) ? _stockMaterialSetuper : _customMaterialSetuper;
		if (setuper != null) {
			setuper.color = color;
			setuper.ApplyColor();
		}
	}

	/// <summary>
	/// Re-resolves this object's own wheel nodes by name under its root. It shares the source's
	/// scale array reference rather than copying the array.
	/// </summary>
	public void CopyFrom(CarWheels source) {
		var root = ObjectExtensions.GetRoot(gameObject);
		
		_batchTransforms = new Transform[wheelToNodeName.Length];
		for (int i = 0; i < wheelToNodeName.Length; i++) {
			_batchTransforms[i] = ObjectExtensions.GetFirstChildByNamePart(root, wheelToNodeName[i]).transform;
		}
		_wheelScales = source._wheelScales;
		_wheelsVertexCount = source._wheelsVertexCount;
	}
}
