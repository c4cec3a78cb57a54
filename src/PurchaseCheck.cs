/*
 * Verifies store purchases with a remote Thrift purchase service and keeps a stored queue of
 * purchases that have not been verified yet, so they survive restarts. A new purchase from a store
 * callback is saved in key-value storage under a unique key. A coroutine then runs the network
 * check on a background thread, polls it each frame, and afterwards consumes the item, reports a
 * verification failure, or reports a network error. Entries leave the queue on a positive or
 * negative answer but stay after a network error, so DelayedCheck can retry them later. The queue
 * is a semicolon-joined key list under INTERNAL_PURCHASES, and each key owns JSON, SIGN, ID and
 * PAYLOAD entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using Thrift.Protocol;
using Thrift.Transport;
using com.cyrevex.dragracing;
using com.cyrevex.dragracing.autogen;
using com.cyrevex.dragracing.protocol.purchase;
using Soomla;
using Soomla.Store;
using UnityEngine;

public class PurchaseCheck : MonoBehaviour
{
    public static bool CheatPauseBeforeVerification = false;

    private enum CheckResultType
    {
        CheckPositive,
        CheckNegative,
        SomeError
    }
    /// <summary>
    /// Written by the worker thread and read by the coroutine only after that thread has ended.
    /// </summary>
    private class CheckResult
    {
        internal CheckResultType type;
        internal string message;
    }

    /// <summary>
    /// Opens a new HTTP transport with the compact protocol on each call. A false reply leaves
    /// CheckNegative with an empty message. The four service-specific exceptions count as definite
    /// rejections and are not retried.
    /// </summary>
    private static CheckResult CheckWorker(string purchaseJSON, string purchaseSign, int attemps = 3)
    {
        CheckResult result = new CheckResult() { type = CheckResultType.CheckNegative, message = String.Empty };
        try
        {
            THttpClient transport = new THttpClient(new Uri(ShopDescription.ServiceAddr));
            TCompactProtocol protocol = new TCompactProtocol(transport);
            TPurchaseService.Client client = new TPurchaseService.Client(protocol);

            transport.Open();
            if (client.purchaseFromGooglePlay(AccountInformation.LocalId, purchaseJSON, purchaseSign))
            {
                result.message = "purchaseFromGooglePlay returns ok!";
                result.type = CheckResultType.CheckPositive;
            }
        }
        catch (TInvalidSignatureException e) { result.message = "AfterPurchaseCheck: " + e.ToString(); }
        catch (TBadGoogleProductDataException e) { result.message = "AfterPurchaseCheck: " + e.ToString(); }
        catch (TUnknownGoogleProductException e) { result.message = "AfterPurchaseCheck: " + e.ToString(); }
        catch (TAlreadyPurchasedException e) { result.message = "AfterPurchaseCheck: " + e.ToString(); }
        catch (Exception e)
        {
            // Any other exception is retried recursively. With the default of 3: 3 becomes 2 and
            // it retries, 2 becomes 1 and it retries, and 1 becomes 0 and it returns SomeError, so
            // there are three calls in total.
            if (--attemps > 0)
                return CheckWorker(purchaseJSON, purchaseSign, attemps);

            result.message = "AfterPurchaseCheck: purchaseFromGooglePlay throws " + e.ToString();
            result.type = CheckResultType.SomeError;
        }
        return result;
    }

    private static string readIOSReceipt(string originalReceiptUrl)
    {
        string path = String.Empty;
        if (originalReceiptUrl.StartsWith("file://"))
        {
            path = originalReceiptUrl.Substring(7);
        }
        else
        {
            path = originalReceiptUrl;
        }
        return Convert.ToBase64String(System.IO.File.ReadAllBytes(path));
    }

    /// <summary>
    /// Waits one frame, then re-checks every queued purchase in turn. It iterates over a set
    /// rebuilt from storage, so DelInternal calls during the loop do not disturb the iteration.
    /// </summary>
    public static IEnumerator DelayedCheck(List<PurchasableVirtualItem> specialMoneyPacks)
    {
        yield return null;
        HashSet<string> uncheked = GetInternalPurchases();
        foreach (string uniqId in uncheked)
        {
            string purchaseJSON;
            string purchaseSign;
            try
            {
                purchaseJSON = KeyValueStorage.GetValue(uniqId + "JSON");
                purchaseSign = KeyValueStorage.GetValue(uniqId + "SIGN");
                string purchaseID = KeyValueStorage.GetValue(uniqId + "ID");
                // The signature only has to be non-null and may be empty. An entry whose JSON or
                // ID is missing or empty is dropped from the queue, not retried.
                if (purchaseJSON == null || purchaseJSON.Length == 0 || purchaseSign == null || purchaseID == null || purchaseID.Length == 0)
                {
                    Debug.LogError("Unabe process purchase " + uniqId + ". Unable extract data");
                    DelInternal(uniqId);
                    continue;
                }
            }
            catch (Exception exc)
            {
                Debug.LogError("Unabe process purchase " + uniqId + exc.ToString());
                DelInternal(uniqId);
                continue;
            }

            // Waiting on each check makes the checks run one after another rather than in
            // parallel.
            yield return Settings.Instance.StartCoroutine(PurchaseCheck.AfterPurchaseCheck(uniqId, purchaseJSON, purchaseSign));
        }

        // Consumes one unit of each given pack per frame until its balance reaches zero. Null
        // entries are skipped.
        foreach (PurchasableVirtualItem specialPack in specialMoneyPacks)
        {
            while (specialPack != null && specialPack.GetBalance() > 0)
            {
                ShopDescription.ConsumeOne(specialPack);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Runs CheckWorker on a separate thread and yields each frame until the thread ends. After
    /// that, the Unity and shop calls below run on the coroutine's thread.
    /// </summary>
    public static IEnumerator AfterPurchaseCheck(string purchase, string purchaseJSON, string purchaseSign)
    {
        CheckResult result = null;
        //worker
        System.Action worker = () =>
        {
            result = CheckWorker(purchaseJSON, purchaseSign);
        };
        Thread oThread = new Thread(new ThreadStart(worker));
        oThread.Start();
        do
        {
            yield return null;
        } while (oThread.IsAlive);

        if (result != null)
        {
            string payload;
            // Must run before DelInternal, because it reads the ID and PAYLOAD entries that
            // DelInternal deletes.
            PurchasableVirtualItem product = findProduct(purchase, out payload);

            switch (result.type)
            {
                case CheckResultType.CheckPositive:
                    {
                        Debug.Log("AfterPurchaseCheck: ConsumeInternal");
                        bool approved = ShopDescription.ConsumeInternal(purchase, payload, product);
                        DelInternal(purchase);
                        break;
                    }
                // The entry is removed, so a rejected purchase is never checked again.
                case CheckResultType.CheckNegative:
                    {
                        Debug.Log("AfterPurchaseCheck: CheckNegative");
                        DelInternal(purchase);
                        ShopDescription.OnFailPurchase(product, ShopDescription.ErrorReason.VerificationError);
                        // Reports "unknown" when the stored ID matches no product.
                        GameEvents.Push(GameEvents.Event.АddMoneyPackFail, "Package", product != null ? product.Name : "unknown", "Reason", "hack", "Transition", BankScreen.Transition);
                        break;
                    }
                // The entry is left in the queue, so DelayedCheck retries it on its next run.
                case CheckResultType.SomeError:
                    {
                        Debug.Log("AfterPurchaseCheck: SomeError");
                        ShopDescription.OnFailPurchase(product, ShopDescription.ErrorReason.NetworkError);
                        GameEvents.Push(GameEvents.Event.АddMoneyPackFail, "Package", product != null ? product.Name : "unknown", "Reason", "network", "Transition", BankScreen.Transition);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// A missing or empty value gives an empty set. Repeated keys collapse into one.
    /// </summary>
    internal static HashSet<string> GetInternalPurchases()
    {
        HashSet<string> result = new HashSet<string>();
        string val = KeyValueStorage.GetValue("INTERNAL_PURCHASES");
        if (val == null || val.Length == 0) return result;
        foreach (string key in val.Split(';')) result.Add(key);
        return result;
    }

    /// <summary>
    /// Joins keys with ';', so {"a","b"} is stored as "a;b" and an empty set as an empty string.
    /// Keys must not contain ';'.
    /// </summary>
    internal static void SetInternalPurchases(HashSet<string> purchases)
    {
        string val = String.Empty;
        foreach (string key in purchases)
            val = (val.Length > 0 ? val + ";" : String.Empty) + key;
        KeyValueStorage.SetValue("INTERNAL_PURCHASES", val);
    }

    /// <summary>
    /// The base key is the seconds since the Unix epoch as a double string. On a clash, suffixes
    /// are tried in order: if "1700.5" is taken, "1700.5_0" is tried next, then "1700.5_1". The
    /// four data entries are written before the key list is saved.
    /// </summary>
    public static string AddInternal(string purchaseJSON, string purchaseSign, string id, string payload)
    {
        System.DateTime baseTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        double currTime = (System.DateTime.UtcNow - baseTime).TotalSeconds;
        string key = currTime.ToString();

        HashSet<string> internalPurchases = GetInternalPurchases();
        int i = 0;
        string realkey = key;
        while (internalPurchases.Contains(realkey))
        {
            realkey = key + '_' + i;
            i++;
        }
        internalPurchases.Add(realkey);
        KeyValueStorage.SetValue(realkey + "JSON", purchaseJSON);
        KeyValueStorage.SetValue(realkey + "SIGN", purchaseSign);
        KeyValueStorage.SetValue(realkey + "ID", id);
        KeyValueStorage.SetValue(realkey + "PAYLOAD", payload);
        SetInternalPurchases(internalPurchases);
        return realkey;
    }

    /// <summary>
    /// Does nothing for a key that is not in the queue. Otherwise it deletes the four data entries
    /// and saves the shortened list.
    /// </summary>
    public static void DelInternal(string purchase)
    {
        HashSet<string> internalPurchases = GetInternalPurchases();
        if (!internalPurchases.Contains(purchase)) return;
        internalPurchases.Remove(purchase);
        KeyValueStorage.DeleteKeyValue(purchase + "JSON");
        KeyValueStorage.DeleteKeyValue(purchase + "SIGN");
        KeyValueStorage.DeleteKeyValue(purchase + "ID");
        KeyValueStorage.DeleteKeyValue(purchase + "PAYLOAD");
        SetInternalPurchases(internalPurchases);
    }
    internal static PurchasableVirtualItem findProduct(string purchase, out string payload)
    {
        string item_ID = KeyValueStorage.GetValue(purchase + "ID");
        payload = KeyValueStorage.GetValue(purchase + "PAYLOAD");
        return ShopDescription.findProduct(item_ID);
    }

    /// <summary>
    /// Entry point for a completed store purchase. The extras must hold "originalJson" and
    /// "signature". If either is missing, every extra is logged and nothing is stored or checked.
    /// </summary>
    internal void AfterPurchaseCheck(string item_ID, string payload, Dictionary<string, string> extra)
    {
        string purchaseJSON, purchaseSign;
        if (!extra.TryGetValue("originalJson", out purchaseJSON) ||
            !extra.TryGetValue("signature", out purchaseSign))
        {
            Debug.LogError("AfterPurchaseCheck: No required data in purchase extras - unable check");
            foreach (KeyValuePair<string, string> p in extra) Debug.LogError("AfterPurchaseCheck: extra key: " + p.Key + " value: " + p.Value);
            return;
        }

        // The purchase is saved before the check starts, so a network error leaves it queued for
        // DelayedCheck.
        string purchaseUniqKey = AddInternal(purchaseJSON, purchaseSign, item_ID, payload);
        Settings.Instance.StartCoroutine(PurchaseCheck.AfterPurchaseCheck(purchaseUniqKey, purchaseJSON, purchaseSign));
    }
}
