// Stand-in for the device's app store billing service and its plugin's product type (IAPProduct), which the
// game's PurchaseManager asks. It lists the products it is asked about, each at one listed price (it has no
// store console with prices of its own), and answers at once. A purchase is answered on a later frame, as
// the store's purchase sheet answers the app: unpaid (failed) every time, so nothing is ever bought and
// nothing is owned. Only a test's own call to AnswerNextPurchaseForTests may make it answer otherwise.
// Each request and answer is written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A product as the store lists it.</summary>
public class IAPProduct
{
    public string productId;
    public string price;
    public string description;
}

/// <summary>How the store answers a purchase.</summary>
public enum BillingAnswer
{
    Paid,
    Cancelled,
    Failed
}

public static class BillingStore
{
    /// <summary>The price every listed product is shown at.</summary>
    public const string ListedPrice = "$0.99";

    static readonly Queue<BillingAnswer> answersForTests = new Queue<BillingAnswer>();
    static readonly HashSet<string> owned = new HashSet<string>();
    static StoreSheet sheet;

    /// <summary>Lists the asked products and passes the list to onListed before returning.</summary>
    public static void RequestProducts(IEnumerable<string> productIds, Action<List<IAPProduct>> onListed)
    {
        List<IAPProduct> products = new List<IAPProduct>();
        foreach (string id in productIds)
        {
            products.Add(new IAPProduct { productId = id, price = ListedPrice, description = id });
        }
        Debug.Log("Billing: listed " + products.Count + " products");
        onListed(products);
    }

    public static void PurchaseConsumable(string productId, Action<BillingAnswer> onAnswered)
    {
        Purchase(productId, false, onAnswered);
    }

    /// <summary>A non-consumable answered Paid is owned from then on.</summary>
    public static void PurchaseNonConsumable(string productId, Action<BillingAnswer> onAnswered)
    {
        Purchase(productId, true, onAnswered);
    }

    public static bool IsOwned(string productId)
    {
        return owned.Contains(productId);
    }

    /// <summary>
    /// Tests only: the next purchase is answered with the given answer instead of Failed; each call queues
    /// one answer.
    /// </summary>
    public static void AnswerNextPurchaseForTests(BillingAnswer answer)
    {
        answersForTests.Enqueue(answer);
    }

    static void Purchase(string productId, bool nonConsumable, Action<BillingAnswer> onAnswered)
    {
        Debug.Log("Billing: purchase of " + productId + " asked");
        BillingAnswer answer = answersForTests.Count > 0 ? answersForTests.Dequeue() : BillingAnswer.Failed;
        if (sheet == null)
        {
            GameObject go = new GameObject("BillingStore");
            UnityEngine.Object.DontDestroyOnLoad(go);
            sheet = go.AddComponent<StoreSheet>();
        }
        sheet.Enqueue(() =>
        {
            if (answer == BillingAnswer.Paid && nonConsumable)
            {
                owned.Add(productId);
            }
            Debug.Log("Billing: purchase of " + productId + " answered " + answer);
            onAnswered(answer);
        });
    }

    /// <summary>Answers the asked purchases in the next frame (time scale does not hold it up).</summary>
    sealed class StoreSheet : MonoBehaviour
    {
        internal readonly Queue<KeyValuePair<int, Action>> pending = new Queue<KeyValuePair<int, Action>>();

        internal void Enqueue(Action action)
        {
            pending.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        void Update()
        {
            while (pending.Count > 0 && pending.Peek().Key < Time.frameCount)
            {
                pending.Dequeue().Value();
            }
        }
    }
}
