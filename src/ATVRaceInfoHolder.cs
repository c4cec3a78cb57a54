/*
 * Lazily created singleton holding a split-mode series: wins is the target, winsLeft and winsRight
 * are the tallies.
 */
using UnityEngine;

public class ATVRaceInfoHolder : MonoBehaviour {
	
	public int wins;
	public int winsLeft;
	public int winsRight;

	public bool isFirstRace {get {return winsLeft == 0 && winsRight == 0;}}
	/// <summary>
	/// A side wins once its tally reaches the target, e.g. wins 2 and winsLeft 2 give true.
	/// </summary>
	public bool isLeftWinner {get {return winsLeft >= wins;}}
	public bool isRightWinner {get {return winsRight >= wins;}}

	public bool isCompleted {get {return isLeftWinner || isRightWinner;}}
	public static ATVRaceInfoHolder Instance {get; private set;}

	public static ATVRaceInfoHolder GetInstance()
	{
		if(Instance == null)
		{
			Instance = new GameObject("_ATVRaceInfoHolder").AddComponent<ATVRaceInfoHolder>();
		}
		return Instance;
	}

	public void Destroy()
	{
		Destroy(this.gameObject);
		// Clearing Instance lets the next GetInstance build a fresh holder.
		Instance = null;
	}
	private ScreenOrientation prevOrientation;
}
