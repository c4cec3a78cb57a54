/*
 * Finds four wheel objects under a car and sets their local rotations to fixed Euler angles on
 * every Update, in edit mode as well as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WheelRotation : MonoBehaviour
{
	private GameObject _car;
	private GameObject _wheelFrontLeft;
	private GameObject _wheelFrontRight;
	private GameObject _wheelRearLeft;
	private GameObject _wheelRearRight;
	
	/// <summary>
	/// By default the left-side wheels turn 180 degrees about Z, while the right-side wheels keep
	/// zero rotation.
	/// </summary>
	public Vector3 rotationFrontLeft = new Vector3(0f,0f,180f);
	public Vector3 rotationFrontRight = new Vector3(0f,0f,0f);
	public Vector3 rotationRearLeft = new Vector3(0f,0f,180f);
	public Vector3 rotationRearRight = new Vector3(0f,0f,0f);
	
	public GameObject car
	{
		get
		{
			return _car;
		}
		// Assigning the car looks up all four wheels again and calls Update at once, so the
		// rotations apply without waiting for the next frame; assigning null clears them.
		set
		{
			_car = value;
			_wheelFrontLeft = (car == null) ? null : FindWheel(car, CarWheels.Wheel.FrontLeft);
			_wheelFrontRight = (car == null) ? null : FindWheel(car, CarWheels.Wheel.FrontRight);
			_wheelRearLeft = (car == null) ? null : FindWheel(car, CarWheels.Wheel.RearLeft);
			_wheelRearRight = (car == null) ? null : FindWheel(car, CarWheels.Wheel.RearRight);
			Update();
		}
	}
	
	/// <summary>
	/// When the plain node name is not found, it retries with a locator_ prefix, and returns null
	/// if neither is found.
	/// </summary>
	private GameObject FindWheel(GameObject car, CarWheels.Wheel wheel)
	{
		string wheelNodeName = CarWheels.wheelToNodeName[(int)wheel];
		GameObject wheelObj = car.GetFirstChildByName(wheelNodeName);
		if (wheelObj == null)
		{
			wheelNodeName = "locator_" + wheelNodeName;
			wheelObj = car.GetFirstChildByName(wheelNodeName);
		}
		
		return wheelObj;
	}
	
	void Update()
	{
		if (car != null)
		{
			_wheelFrontLeft.transform.localRotation = Quaternion.Euler(rotationFrontLeft);
			_wheelFrontRight.transform.localRotation = Quaternion.Euler(rotationFrontRight);
			_wheelRearLeft.transform.localRotation = Quaternion.Euler(rotationRearLeft);
			_wheelRearRight.transform.localRotation = Quaternion.Euler(rotationRearRight);		
		}
	}
}
