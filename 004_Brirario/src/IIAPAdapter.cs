using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// Base of the store adapters that IAPManager drives. An adapter reports back through the
/// protected On* methods, which raise IAPManager's callbacks.
/// </summary>
public abstract class IIAPAdapter
{
    public abstract void Init();
    public abstract void Purchase(eIAP id);
    public abstract void Consume(eIAP id);
    public abstract bool IsAvailable();
    public abstract void RestorePurchase();
    public abstract Dictionary<eIAP, IAPProduct> GetIAPs();

    protected void OnProductsArrived(Dictionary<eIAP, IAPProduct> products)
    {
        if (PluginManager.iap.OnProductsSet != null)
        {
            PluginManager.iap.OnProductsSet();
        }
    }

    protected void OnPurchaseSuccess(eIAP id, int bundleID)
    {
        if (PluginManager.iap.OnPurchaseSuccess != null)
        {
            PluginManager.iap.OnPurchaseSuccess(id, bundleID);
        }
    }

    protected void OnPurchaseFailed(eIAP id, PurchaseFailureReason reason)
    {
        if (PluginManager.iap.OnPurchaseFailed != null)
        {
            PluginManager.iap.OnPurchaseFailed(id, reason);
        }
    }
}
