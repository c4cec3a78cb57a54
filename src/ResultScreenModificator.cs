/*
 * Holds overrides for the result screen. It registers itself for dependency lookup under an empty
 * key in Awake. In Start it hooks the Busted stage event, which sets the busted flag that the
 * extension methods read.
 */
using UnityEngine;

public class ResultScreenModificator : MonoBehaviour {
	/// <summary>
	/// Only values above zero replace the default record count in RecordsNum.
	/// </summary>
	public int forcedRecordsValue=0;
	
	internal bool busted;
	
	// Use this for initialization
	void Awake () {
		dependency.DependencyInjectionExt.RegisterDependency<ResultScreenModificator> (this, string.Empty);
	}

	void Destroy () {
		dependency.DependencyInjectionExt.UnregisterDependency<ResultScreenModificator> (this, string.Empty);
	}
	
	void Start () {
		StagesManager.SetupProcessor (BustedProcessor, StageBase.StageEvent.Busted);
	}
	
	
	bool BustedProcessor (CarDragRace car, 
						  StageBase.StageEvent sevent) {
		busted = true;
		
		return false;
	}


	
	// Update is called once per frame
	void Update () {

	}
}
