/// <summary>
/// Car ratings: what an offer answers when it proposes fitting a car like the best one of its
/// class.
/// </summary>
public static class CarRating
{
	/// <summary>
	/// The upgrades proposed and the rating the car would have with them.
	/// </summary>
	public class UpgradesLikeBestCarAnswer
	{
		public UpgradeData2.UpgradeList list;
		public double raiting;
	}
}
