/*
 * Fills a toggle-based list with tournament opponents, one icon for each. Setup rebuilds the
 * inherited toggles list from all icons, hides icons beyond the opponent count, and sets up each
 * shown icon's name, car, thumbnail, logo, class, rating, defeated state and boosters.
 * UpdateRating overwrites ratings by index, and OnManualDisable resets every icon's animator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CarVisual;

public class UndergroundOpponentList : ToggleSelector
{
	[Serializable]
	public class OpponentIcon
	{
		private string _carName;

		private int _paintId;

		public GameObject root;

		public UIToggle toggle;

		public UILabel name;

		public GameObject logo;

		public UITexture icon;

		public UILabel carName;

		public CarClassLabel carClass;

		public CarRaitingLabel carRaiting;

		public Animator animator;

		public CarBooster boosters;

		/// <summary>
		/// Compares the opponent with the car name and paint id stored by the last Setup.
		/// </summary>
		public bool SameCar(NetworkModel.TournamentOpponent opData)
		{
			return opData.Car == _carName && opData.PaintId == _paintId;
		}

		public void Setup(NetworkModel.TournamentOpponent opData)
		{
			_carName = opData.Car;
			_paintId = opData.PaintId;
			InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(_carName);
			if ((bool)name)
			{
				name.text = opData.Name;
			}
			if ((bool)carName)
			{
				carName.text = carInfo.fullName;
			}
			// Clearing the texture first means the previous thumbnail is not left in place while
			// the new one loads or when none is requested.
			icon.mainTexture = null;
			CarVisualSettings carVisualSettings = CarVisualSettings.LoadSettingsByCarName(_carName, true);
			CarVisualPreset byPaintId = CarPaintDescHelper.Get(carVisualSettings.Presets, opData.PaintId);
			// The thumbnail is requested only when the preset's paint id is found among the car's
			// paints.
			if (CarPaintDescHelper.Get(carVisualSettings.Paints, byPaintId.PaintId) != null)
			{
				InfoCarData.instance.carThumbnails.GetThumbnailForCar(_carName, opData.PaintId, delegate(Texture res)
				{
					icon.mainTexture = res;
				});
			}
			if ((bool)logo)
			{
				// Only the logo child whose name matches the car title, ignoring case, is left
				// active.
				for (int i = 0; i < logo.transform.childCount; i++)
				{
					Transform child = logo.transform.GetChild(i);
					child.gameObject.SetActive(child.name.ToLower() == carInfo.title.ToLower());
				}
			}
			if ((bool)toggle)
			{
				// Disabling the toggle keeps defeated opponents from being selected.
				toggle.enabled = !opData.Defeated;
			}
			if ((bool)animator)
			{
				animator.SetBool("defeated", opData.Defeated);
			}
			if ((bool)carClass)
			{
				carClass.carClass = (InfoCarData.CarClass)opData.CarClass;
			}
			carRaiting.rating = (float)opData.FakeRating;
		}

		public void OnDisable()
		{
			if ((bool)animator)
			{
				animator.SetBool("defeated", value: false);
				animator.SetBool("toggleOn", value: false);
				animator.SetTrigger("clearState");
				// Three 0.1-second updates push the animator forward, so the clearState trigger
				// and the reset flags are processed right away.
				animator.Update(0.1f);
				animator.Update(0.1f);
				animator.Update(0.1f);
			}
		}
	}

	public List<OpponentIcon> icons = new List<OpponentIcon>();

	public void UpdateRating(List<float> opponents)
	{
		for (int i = 0; i < icons.Count; i++)
		{
			OpponentIcon opponentIcon = icons[i];
			// If there are fewer ratings than icons, the extra icons keep their current rating.
			if (i < opponents.Count)
			{
				opponentIcon.carRaiting.rating = opponents[i];
			}
		}
	}

	public void Setup(List<NetworkModel.TournamentOpponent> opponents)
	{
		// The toggle of every icon is added, including icons hidden below.
		toggles = new List<UIToggle>();
		for (int i = 0; i < icons.Count; i++)
		{
			OpponentIcon opponentIcon = icons[i];
			if ((bool)opponentIcon.toggle)
			{
				toggles.Add(opponentIcon.toggle);
			}
			opponentIcon.root.SetActive(i < opponents.Count);
			if (i < opponents.Count)
			{
				NetworkModel.TournamentOpponent opData = opponents[i];
				opponentIcon.Setup(opData);
				if ((bool)opponentIcon.boosters)
				{
					Tournament current = Tournament.current;
					// Boosters are set only when the tournament's fakeInfo has an entry at this
					// index.
					if (current != null && current.fakeInfo.Count > i)
					{
						opponentIcon.boosters.SetBoosters(current.fakeInfo[i].boosters);
					}
				}
			}
		}
	}

	public void OnManualDisable()
	{
		foreach (OpponentIcon icon in icons)
		{
			// Null entries in icons are skipped.
			icon?.OnDisable();
		}
	}
}
