using System;
using UnityEngine.Purchasing;

/// <summary>
/// The game's side of in-app purchases: PluginManager.iap. Calls go to the store adapter; the
/// adapter's answers come back through the callbacks the game sets here.
/// </summary>
public class IAPManager
{
    public delegate void ValidateReceiptDelegate(string receipt, string signature, Product product, eIAP iap, int bundleID, string rec2 = null);

    /// <summary>
    /// The name and flash-sale flag of the product being bought, set by the screen that starts the
    /// purchase and sent with its analytics.
    /// </summary>
    public static string LastIAPName;
    public static bool isFlashSale;

    public Action<eIAP, int> OnPurchaseSuccess;
    public Action<eIAP> OnPurchaseCancelled;
    public Action<eIAP, PurchaseFailureReason> OnPurchaseFailed;
    public Action OnProductsSet;
    public Action OnReceiptValidationFailed;

    /// <summary>
    /// Set by the adapter once the store is ready; a paid purchase's receipt goes through it to the
    /// game server.
    /// </summary>
    public ValidateReceiptDelegate ValidateReceiptMethod;

    private IIAPAdapter adapter;

    public IAPManager(IIAPAdapter adapter)
    {
        this.adapter = adapter;
    }

    public void Init()
    {
        adapter.Init();
    }

    public void PurchaseProduct(eIAP id)
    {
        adapter.Purchase(id);
    }

    public void RestorePurchase()
    {
        adapter.RestorePurchase();
    }

    /// <summary>
    /// Null until the store has listed the product.
    /// </summary>
    public IAPProduct GetIAPProduct(eIAP id)
    {
        IAPProduct product;
        adapter.GetIAPs().TryGetValue(id, out product);
        return product;
    }
}
