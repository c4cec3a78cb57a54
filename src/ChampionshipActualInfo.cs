/*
 * Writes the current unbiased time into a label, as day.month.year hour:minute, each time the
 * championship status updates. It listens only while enabled.
 */
using UnityEngine;

public class ChampionshipActualInfo : MonoBehaviour
{
	[SerializeField]
	private UILabel timeTxt;

	private void OnEnable ()
	{
		Championship.Instance.onStatusUpdate += onStatusUpdate;
	}

	private void OnDisable ()
	{
		Championship.Instance.onStatusUpdate -= onStatusUpdate;
	}

	private void onStatusUpdate ()
	{
		var date = UnbiasedTime.Instance.Now ();
		timeTxt.text = date.ToString ("dd.MM.yyyy H:mm");
	}
}
