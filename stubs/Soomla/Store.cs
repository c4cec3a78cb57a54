// Stand-in for the Soomla store (Soomla.Store): holds the currencies and goods the game registers; currency balances are kept in KeyValueStorage; nothing can be bought, so a purchasable item's balance stays 0 and the market reports a purchase as paid only when a test's own call pays it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Soomla.Store
{
    // What the game registers with the store.
    public interface IStoreAssets
    {
        VirtualCurrency[] GetCurrencies();
        PurchasableVirtualItem[] GetGoods();
    }

    public static class SoomlaStore
    {
        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.SetStoreAssets(storeAssets);
        }
    }

    public static class StoreEvents
    {
        // The market reports a purchase as paid: the item, the game's payload and the market's receipt
        // ("originalJson", "signature").
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
    }

    public static class StoreInfo
    {
        static readonly Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();

        // Replaces the registered items with the given assets' currencies and goods.
        internal static void SetStoreAssets(IStoreAssets storeAssets)
        {
            items.Clear();
            foreach (VirtualCurrency currency in storeAssets.GetCurrencies() ?? new VirtualCurrency[0])
            {
                items[currency.ItemId] = currency;
            }
            foreach (PurchasableVirtualItem good in storeAssets.GetGoods() ?? new PurchasableVirtualItem[0])
            {
                items[good.ItemId] = good;
            }
        }

        public static VirtualItem GetItemByItemId(string itemId)
        {
            VirtualItem item;
            if (itemId == null || !items.TryGetValue(itemId, out item))
            {
                throw new VirtualItemNotFoundException("itemId", itemId);
            }
            return item;
        }
    }

    public class VirtualItemNotFoundException : Exception
    {
        public VirtualItemNotFoundException(string lookupBy, string lookupVal)
            : base("Virtual item was not found when searching with " + lookupBy + "=" + lookupVal)
        {
        }
    }

    public abstract class VirtualItem
    {
        protected VirtualItem(string name, string description, string itemId)
        {
            Name = name;
            ItemId = itemId;
        }

        public string Name { get; }
        public string ItemId { get; }

        public abstract int GetBalance();
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId)
            : base(name, description, itemId)
        {
        }

        string BalanceKey
        {
            get { return "balance." + ItemId; }
        }

        public override int GetBalance()
        {
            int balance;
            string stored = KeyValueStorage.GetValue(BalanceKey);
            return int.TryParse(stored, NumberStyles.Integer, CultureInfo.InvariantCulture, out balance) ? balance : 0;
        }

        // The balance never goes below zero. Returns the new balance.
        public int ResetBalance(int balance, bool notify = true)
        {
            balance = Math.Max(0, balance);
            KeyValueStorage.SetValue(BalanceKey, balance.ToString(CultureInfo.InvariantCulture));
            return balance;
        }

        public int Give(int amount, bool notify = true)
        {
            return ResetBalance(GetBalance() + amount, notify);
        }

        public int Take(int amount, bool notify = true)
        {
            return ResetBalance(GetBalance() - amount, notify);
        }
    }

    // An item sold for real money. The store stand-in cannot sell, so its balance stays 0.
    public class PurchasableVirtualItem : VirtualItem
    {
        int balance;
        string pendingPayload;

        public PurchasableVirtualItem(string name, string description, string itemId)
            : base(name, description, itemId)
        {
        }

        public override int GetBalance()
        {
            return balance;
        }

        // Nothing can be paid here: the purchase is logged and left unpaid, so the balance stays.
        public void Buy(string payload)
        {
            pendingPayload = payload;
            UnityEngine.Debug.Log("Billing: purchase of " + ItemId + " (" + payload + ") not paid");
        }

        /// <summary>
        /// For tests only: the market reports the purchase Buy started as paid, with its receipt,
        /// which nobody signs here. The balance stays as it is.
        /// </summary>
        public void PayForTestsOnly()
        {
            if (pendingPayload == null)
                return;
            string payload = pendingPayload;
            pendingPayload = null;
            string receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "productId", ItemId }, { "developerPayload", payload } });
            StoreEvents.OnMarketPurchase(this, payload, new Dictionary<string, string> { { "originalJson", receipt }, { "signature", string.Empty } });
        }

        // Consumes owned units; it can only lower the balance. Returns the new balance.
        public int Take(int amount, bool notify = true)
        {
            balance = Math.Max(0, balance - Math.Max(0, amount));
            return balance;
        }

        /// <summary>
        /// For tests only: sets the balance as if the item had been bought. The game has no
        /// other way to own a purchasable item.
        /// </summary>
        public void SetBalanceForTestsOnly(int value)
        {
            balance = Math.Max(0, value);
        }
    }
}
