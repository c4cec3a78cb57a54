using UnityEngine;

/// <summary>
/// Holds the running offers and checks once a second whether they have started or ended.
/// </summary>
public class OfferManager : MonoBehaviour
{
	public static OfferManager instance;

	public OfferUpgradeCarLure offerUpgradeCarLure;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		InvokeRepeating("CheckOffers", 0f, 1f);
	}

	private void CheckOffers()
	{
		if (offerUpgradeCarLure != null && Settings.Instance)
		{
			offerUpgradeCarLure.Check();
		}
	}
}
