using System;
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// What the store sells: the four currencies (earned and bought, common and premium) and the packs
/// listed in Resources/ShopDescription, registered with the store on first use. Buys packs, grants a
/// pack once its purchase is confirmed, and tells listeners how a purchase ended.
/// </summary>
public class ShopDescription : IStoreAssets
{
	public enum ErrorReason
	{
		VerificationError,
		NetworkError
	}

	/// <summary>
	/// The purchase check service; it runs on this machine.
	/// </summary>
	public static string ServiceAddr = "http://127.0.0.1:9095/purchase";

	private static readonly string[] currencies = { "currency_common", "currency_premium10", "currency_common_bought", "currency_premium10_bought" };

	public static event Action<PurchasableVirtualItem> OnPurchaseSucceeded;
	public static event Action<PurchasableVirtualItem, ErrorReason> OnPurchaseFailed;

	static ShopDescription()
	{
		SoomlaStore.Initialize(new ShopDescription());
		PurchaseCheck check = new GameObject("PurchaseCheck").AddComponent<PurchaseCheck>();
		UnityEngine.Object.DontDestroyOnLoad(check.gameObject);
		StoreEvents.OnMarketPurchase += (item, payload, extra) => check.AfterPurchaseCheck(item.ItemId, payload, extra);
	}

	public VirtualCurrency[] GetCurrencies()
	{
		return Array.ConvertAll(currencies, id => new VirtualCurrency(id, string.Empty, id));
	}

	public PurchasableVirtualItem[] GetGoods()
	{
		return Array.ConvertAll(Packs(), pack => new PurchasableVirtualItem(pack[0], string.Empty, pack[0]));
	}

	/// <summary>
	/// The lines of Resources/ShopDescription: each a pack's id, then the cash and the gold it gives.
	/// </summary>
	private static string[][] Packs()
	{
		TextAsset list = Resources.Load<TextAsset>("ShopDescription");
		string[] lines = list != null ? list.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
		return Array.ConvertAll(lines, line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
	}

	/// <summary>
	/// Once the shop is up, purchases stored before and not yet checked are checked, and packs
	/// still owned are granted.
	/// </summary>
	public static void OnLoaded()
	{
		List<PurchasableVirtualItem> owned = new List<PurchasableVirtualItem>();
		foreach (PurchasableVirtualItem item in new ShopDescription().GetGoods())
		{
			PurchasableVirtualItem product = findProduct(item.ItemId);
			if (product != null && product.GetBalance() > 0)
			{
				owned.Add(product);
			}
		}
		Settings.Instance.StartCoroutine(PurchaseCheck.DelayedCheck(owned));
	}

	public static void ClearListeners()
	{
		OnPurchaseSucceeded = null;
		OnPurchaseFailed = null;
	}

	/// <summary>
	/// Empties every currency balance, before balances from a restored save are set.
	/// </summary>
	public static void ClearObsoleteCurrencies()
	{
		foreach (string id in currencies)
		{
			((VirtualCurrency)StoreInfo.GetItemByItemId(id)).ResetBalance(0, false);
		}
	}

	/// <summary>
	/// Null for an id the store does not sell.
	/// </summary>
	public static PurchasableVirtualItem findProduct(string itemId)
	{
		try
		{
			return StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
		}
		catch (VirtualItemNotFoundException)
		{
			return null;
		}
	}

	/// <summary>
	/// Starts buying the pack for real money; OnPurchaseSucceeded or OnPurchaseFailed tells how it
	/// ends.
	/// </summary>
	public static void Buy(PurchasableVirtualItem item, string payload)
	{
		item.Buy(payload);
	}

	/// <summary>
	/// The store's price text for the item; empty when the store gives none.
	/// </summary>
	public static string GetPriceByItem(PurchasableVirtualItem item)
	{
		string currency;
		float price = GetPriceByItemFloat(item, out currency);
		return price > 0f ? price.ToString("F2") + currency : string.Empty;
	}

	/// <summary>
	/// The store's price and currency code for the item; 0 and an empty code when the store gives
	/// none.
	/// </summary>
	public static float GetPriceByItemFloat(PurchasableVirtualItem item, out string currencyCode)
	{
		currencyCode = string.Empty;
		return 0f;
	}

	/// <summary>
	/// Grants one owned unit of the pack and uses it up.
	/// </summary>
	public static void ConsumeOne(PurchasableVirtualItem item)
	{
		if (item.GetBalance() <= 0)
		{
			return;
		}
		item.Take(1);
		Grant(item);
	}

	/// <summary>
	/// Grants a purchase the check service confirmed; false when the pack is unknown.
	/// </summary>
	public static bool ConsumeInternal(string purchase, string payload, PurchasableVirtualItem product)
	{
		if (product == null)
		{
			Debug.LogError("ConsumeInternal: unknown product of purchase " + purchase);
			return false;
		}
		Grant(product);
		return true;
	}

	public static void OnFailPurchase(PurchasableVirtualItem product, ErrorReason reason)
	{
		Debug.LogWarning("Purchase failed: " + (product != null ? product.ItemId : "unknown") + " " + reason);
		if (OnPurchaseFailed != null)
		{
			OnPurchaseFailed(product, reason);
		}
	}

	/// <summary>
	/// Puts the pack's money on the bought balances, as the pack list gives it.
	/// </summary>
	private static void Grant(PurchasableVirtualItem item)
	{
		string[] pack = Array.Find(Packs(), p => p[0] == item.ItemId);
		if (pack != null)
		{
			int common = int.Parse(pack[1]);
			int premium = int.Parse(pack[2]);
			((VirtualCurrency)StoreInfo.GetItemByItemId("currency_common_bought")).Give(common, false);
			((VirtualCurrency)StoreInfo.GetItemByItemId("currency_premium10_bought")).Give(premium, false);
			Money.OnCommonPurchase(common);
			Money.OnPremiumPurchase(premium);
			Settings.Instance.UpdateAndGetFund();
			Settings.Instance.SaveProfile();
		}
		if (OnPurchaseSucceeded != null)
		{
			OnPurchaseSucceeded(item);
		}
	}
}
