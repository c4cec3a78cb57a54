/// <summary>
/// Tells whether the free iron and platinum crates of the black market are due again.
/// </summary>
public class BlackMarketTimer
{
	static BlackMarketTimer _instance;

	public static BlackMarketTimer instance
	{
		get
		{
			if (_instance == null)
				_instance = new BlackMarketTimer();
			return _instance;
		}
	}

	NetworkModel.BlackMarketInfo info
	{
		get { return Settings.Instance.profile.ProgressEvents.Blackmarket; }
	}

	public bool IsIronTimerComplete
	{
		get { return info == null || Notifications.GetGlobalTime() >= info.IronDoneTime; }
	}

	public bool IsPlatinumTimerComplete
	{
		get { return info == null || Notifications.GetGlobalTime() >= info.PlatinumDoneTime; }
	}
}
