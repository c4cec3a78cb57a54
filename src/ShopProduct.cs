/*
 * Describes a store pack and formats a discounted price for it: the matching store item's price is
 * scaled by the sale fraction and printed with two decimals followed by the currency code.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ShopProduct : MonoBehaviour
{
	public int uniqItemId;
	public string packName;
	public string description;
	public float defaultPrice;
	public string productMarketId;
	public ObscuredInt common;
	public ObscuredInt premium;
	[Range(0f, 1f)]
	public float fettySale;
	public GameEvents.Event packEvent = GameEvents.Event.Last;

	public Soomla.Store.PurchasableVirtualItem GetItem()
	{
		return ShopDescription.findProduct(productMarketId);
	}

	public string GetSavingPriceFetty()
	{
		string priceCurrencyCode;
		float num = ShopDescription.GetPriceByItemFloat(GetItem(), out priceCurrencyCode);
		// A zero price falls back to defaultPrice and an empty code to a dollar sign; 5.00 at 0.4
		// prints 2.00$.
		if (num < float.Epsilon)
		{
			num = defaultPrice;
		}
		if (string.IsNullOrEmpty(priceCurrencyCode))
		{
			priceCurrencyCode = "$";
		}
		float arg = num * fettySale;
		string result = string.Format("{0:F2}{1}", arg, priceCurrencyCode);
		return result;
	}
}
