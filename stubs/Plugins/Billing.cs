// Stand-in for the mobile billing plug-ins (unified, Google Play and App Store): it answers
// unpaid. Billing connects; a purchase ends unsuccessful; nothing is owned; a restore finds
// nothing. Only a test's own call to SetOwnedByTest marks a product owned.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UM_BillingConnectionResult
{
    public bool isSuccess;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    // The store's record, which outlives a run of the app.
    private static readonly HashSet<string> owned = new HashSet<string>();

    public static void SetOwnedByTest(string productId, bool isOwned)
    {
        if (isOwned) owned.Add(productId);
        else owned.Remove(productId);
    }

    public void Init()
    {
        dispatch("on_billing_connect_finished", new UM_BillingConnectionResult { isSuccess = true });
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            ISN_Singleton<IOSInAppPurchaseManager>.instance.OnStoreKitInitComplete?.Invoke(new ISN_Result(true));
        }
    }

    public bool IsProductPurchased(string productId)
    {
        return owned.Contains(productId);
    }

    public void Purchase(string productId)
    {
        Debug.Log("Billing: purchase of " + productId + " not paid");
        dispatch("on_purchase_flow_finished", new UM_PurchaseResult { isSuccess = false });
    }
}

public class AndroidProductDetails
{
    public string price;
}

public class AndroidInventory
{
    private static readonly Dictionary<string, string> prices = new Dictionary<string, string> { { "noads", "0.99" } };

    public AndroidProductDetails GetProductDetails(string productId)
    {
        return prices.TryGetValue(productId, out string price) ? new AndroidProductDetails { price = price } : null;
    }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public AndroidInventory inventory = new AndroidInventory();
}

public class ISN_Result
{
    public bool IsSucceeded { get; private set; }
    public ISN_Result(bool succeeded) { IsSucceeded = succeeded; }
}

public class IOSProductTemplate
{
    public string localizedPrice;
}

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
{
    public Action<ISN_Result> OnStoreKitInitComplete;
    public Action<ISN_Result> OnRestoreComplete;
    public List<IOSProductTemplate> products = new List<IOSProductTemplate> { new IOSProductTemplate { localizedPrice = "0.99" } };

    public void restorePurchases()
    {
        StartCoroutine(Restore());
    }

    /// <summary>The store answers a frame later, finding nothing to restore.</summary>
    private IEnumerator Restore()
    {
        yield return null;
        OnRestoreComplete?.Invoke(new ISN_Result(false));
    }
}
