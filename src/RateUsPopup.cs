/*
 * Decides after a race whether to ask the player to rate the game, and shows the popup that asks.
 * CheckAndShow counts wins in the profile's career data. It then either pushes the popup, giving
 * it nextAction as its cancel callback, or runs nextAction at once. Rate opens the store page and
 * marks the game rated once an internet check reports success. Later pops the screen and
 * continues.
 */
using System;
using UnityEngine;

public class RateUsPopup : IScreen
{
	public UIButton rateButton;
	public UIButton laterButton;
	public Action cancelCallback;

	/// <summary>
	/// Thresholds read by CheckAndShow: wins needed for the first, second and later popups, and
	/// hours between later popups.
	/// </summary>
	public static int hoursBeforeNextPopup = 24;
	public static int firstMessageWins = 8;
	public static int secondMessageWins = 7;
	public static int nextMessageEveryWins = 10;

	void Awake()
	{
		rateButton.AddOnClick(new EventDelegate(OnRateClick));
		laterButton.AddOnClick(new EventDelegate(OnLaterClick));
	}

	void OnRateClick()
	{
        // Created once and shared through a static field.
        if (rateUsSuccessCheck == null)
        {
			rateUsSuccessCheck = result =>
	        {
		        if (result)
		        {
			        Settings.Instance.profile.CareerData.GameWasRated = true;
			        Settings.Instance.SaveProfile();
		        }
	        };
        }
		NetworkHelper.InternetCheck(rateUsSuccessCheck);
		// Gets the package name through Android Java interop to build the store page link.
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		var packageName = currentActivity.Call<string>("getPackageName");
		Application.OpenURL(string.Format ("market://details?id={0}", packageName));
		
		ScreenController.instance.PopScreen();
	}

	static Action<bool> rateUsSuccessCheck;

	void OnLaterClick()
	{
		ScreenController.instance.PopScreen();
		if (cancelCallback != null)
			cancelCallback();
	}

	public static void CheckAndShow(bool playerWon, Action nextAction)
	{
		if (Settings.TvVersion)
		{
			nextAction();
			return;
		}

		var careerData = Settings.Instance.profile.CareerData;

		// Neither a rated game nor a lost race counts a win or shows anything.
		if (careerData.GameWasRated || !playerWon)
		{
			nextAction();
			return;
		}

		careerData.RateUsWinCounter++;

		// Starts at the full wait, so with no stored or parseable time the time condition passes.
		int hoursAfterLastSeen = hoursBeforeNextPopup;
		
		if (!string.IsNullOrEmpty(careerData.RateUsTimestamp))
		{
			DateTime lastPopupTime;
			if (DateTime.TryParse(careerData.RateUsTimestamp, out lastPopupTime))
			{
				DateTime now = UnbiasedTime.Instance.Now();
				hoursAfterLastSeen = (int)(now.Subtract(lastPopupTime).TotalHours);
			}
		}

		// && binds tighter than ||, giving three cases: the first popup at 8 wins, the second at 7
		// wins, then any later popup at 10 wins with 24 hours passed. For example, a popup count
		// of 1 and 7 wins shows it.
		bool needToShow =
			careerData.RateUsWinCounter >= firstMessageWins &&
			careerData.RateUsPopupCounter <= 0              ||

			careerData.RateUsWinCounter >= secondMessageWins &&
			careerData.RateUsPopupCounter == 1               ||

			careerData.RateUsWinCounter >= nextMessageEveryWins &&
			hoursAfterLastSeen >= hoursBeforeNextPopup;

		if (needToShow && NetworkHelper.internetReachability)
		{
			// Only the Later button calls nextAction, through cancelCallback.
			var popup = ScreenController.instance.PushScreen<RateUsPopup>(false, true);
			popup.cancelCallback = nextAction;
			careerData.RateUsPopupCounter++;
			// Resets wins and stamps the time, so the next popup needs a fresh count.
			careerData.RateUsWinCounter = 0;
			careerData.RateUsTimestamp = UnbiasedTime.Instance.Now().ToString();

			Settings.Instance.SaveProfile();
		}
		else
		{
			Settings.Instance.SaveProfile();
			nextAction?.Invoke();
		}
	}
}
