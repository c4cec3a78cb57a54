using UnityEngine;

using CarX;

/// <summary>
/// Collects a scaled description of the car at race start. Each frame it begins a learning sample
/// from that description and the track origin and direction at the car's position. OnRaceStart must
/// run before Update, since carInfo is filled only there.
/// </summary>
public class FeaturesSaver : CarController {
	#region private fields
	private int trackN;
	private drive_learning.Car carInfo = new drive_learning.Car();
	#endregion
	
	#region public fields
	public int pointsToCapture = 20;
	public float distance = 2f;
	#endregion

	#region public methods

	public override void OnRaceStart() {
		base.OnRaceStart();

		CarDesc desc = new CarDesc();
		car.carX.GetCarDesc(out desc);

		// Friction comes from the rear-left wheel only. Mass, torque RPM and torque are divided by
		// 1000 and front tyre width by 200, so a mass of 1200 is stored as 1.2.
		carInfo.Friction = car.carX.GetWheel(WheelIndex.REAR_LEFT).frictionMultiplier;
		carInfo.GearType = (short)car.carX.gearType;
		carInfo.Mass = desc.weight.mass / 1000f;
		carInfo.MassPercantage = desc.weight.frontPercent;
		carInfo.RpmMaxTorque = desc.engine.maxTorqueRPM / 1000f;
		carInfo.Torque = desc.engine.maxTorque / 1000f;
		carInfo.TyreSize = desc.frontTyre.width / 200f;

	}

	void Update() {
		drive_learning.LearnInfo result = new drive_learning.LearnInfo();
		result.Car = carInfo;
		result.RoadPoints = new System.Collections.Generic.List<double>();

		Vector3 origin;
		Vector3 direction;
		float length;

		track.GetTrackInfo(car.transform.position, trackN, out length, out origin, out direction); //direction - в какую сторону вектор

		for ( int i = 1; i <= pointsToCapture; i++ ) {
		}

	}


	#endregion


	#region private methods
	#endregion
}
