/*
 * Shows the upcoming or running championship: the first prize car's picture and name, a countdown
 * to the start or to the end, and the player's rank when rated. Repaint runs on each Activate.
 */
using System;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class ChampionshipAnnounceScreen : IScreen
{
	[SerializeField]
	private UITexture carTexture;
	[SerializeField]
	private UILabel carNameTxt;
	[SerializeField]
	private UILabel placeTxt;
	[SerializeField]
	private ChampionshipPlaceIcon placeIcon;
	[SerializeField]
	private UILabel nextChampTxt;
	[SerializeField]
	private UILabel endChampTxt;
	[SerializeField]
	private TimerContainer timer;

	/// <summary>
	/// Counts down to the start before the championship begins and to the end after. The timer
	/// reads it through a lambda, so the value is read fresh on each call.
	/// </summary>
	private Single seconds { get { return (!Championship.Instance.Started) ? Championship.Instance.StartsInSeconds : Championship.Instance.ChampionshipEndsInSeconds; } }

	public override void Activate ()
	{
		base.Activate ();
		Repaint ();
	}

	private void Repaint ()
	{
		endChampTxt.gameObject.SetActive (Championship.Instance.Started);
		nextChampTxt.gameObject.SetActive (!Championship.Instance.Started);
		var status = Championship.Instance.Status;
		// Uses the first prize's car, so the status needs at least one prize.
		var carId = status.Prizes[0].Car;
		InfoCarData.LoadCarTextureAsync (carId, carTexture);
		var car = InfoCarData.instance.CarInfoByName (carId);
		carNameTxt.text = car.fullName;

		timer.StartTimer (() => (int)seconds);

		placeTxt.gameObject.SetActive (Championship.Instance.isRated);
		placeIcon.gameObject.SetActive (Championship.Instance.isRated);
		// The rank text is set even when the place widgets are hidden for an unrated player.
		placeTxt.text = Championship.Instance.Status.Rank.ToString ();
		placeIcon.ShowChampionshipCurrentPlace ();
	}


}
