using System;
using UnityEngine;

/// <summary>
/// An offer sold for real money through a shop product. Its state (car, preset, end time) is kept
/// in the profile under the offer's name; the offer runs until its end time.
/// </summary>
[Serializable]
public abstract class OfferBase
{
	public string name;
	public ShopProduct product;
	[NonSerialized]
	public bool wasShowed;

	public NetworkModel.OfferData GetOfferData()
	{
		NetworkModel.OfferData data = null;
		var offers = Settings.Instance.profile.OfferData;
		if (offers != null)
		{
			offers.TryGetValue(name, out data);
		}
		return data;
	}

	protected bool IsRunning()
	{
		NetworkModel.OfferData data = GetOfferData();
		return data != null && DateTime.UtcNow.Ticks < data.EndDate;
	}

	/// <summary>
	/// Starts buying the offer's product; the offer is given when the purchase is confirmed. False
	/// when the store does not sell the product.
	/// </summary>
	public bool TryBuyOffer()
	{
		Soomla.Store.PurchasableVirtualItem item = product.GetItem();
		if (item == null)
		{
			Debug.LogError("Offer " + name + ": product not in store");
			return false;
		}
		ShopDescription.OnPurchaseSucceeded += bought =>
		{
			if (bought == item && IsRunning())
			{
				Give();
				Settings.Instance.profile.OfferData.Remove(name);
				Settings.Instance.SaveProfile();
			}
		};
		ShopDescription.Buy(item, name);
		return true;
	}

	protected abstract void Give();
}
