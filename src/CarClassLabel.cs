/*
 * Activates the child object named for the current car class and deactivates the other mapped
 * children, refreshing whenever the class is set or the component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarClassLabel : MonoBehaviour {
	private InfoCarData.CarClass _carClass;
	/// <summary>
	/// Maps each class to the name of a child object that shows that class.
	/// </summary>
	private static Dictionary<InfoCarData.CarClass,string> classMap = new Dictionary<InfoCarData.CarClass,string>(){
		{InfoCarData.CarClass.Chapter1, "c"},
		{InfoCarData.CarClass.Chapter2, "b"},
		{InfoCarData.CarClass.Chapter3, "a"},
		{InfoCarData.CarClass.Chapter4, "m"},
		{InfoCarData.CarClass.Chapter5, "s"},
		{InfoCarData.CarClass.Chapter6, "e"},
	};

	public InfoCarData.CarClass carClass {
		set {
			_carClass = value;
			Repaint();
		}
		get {
			return _carClass;
		}
	}

	void OnEnable () {
		Repaint();
	}

	private void Repaint () {
		foreach (var key in classMap.Keys) {
			var classTransform = transform.FindChild(classMap[key]);
			// Mapped children that are not found are skipped.
			if (classTransform != null) {
				classTransform.gameObject.SetActive(key == _carClass);
			}
		}
	}
}
