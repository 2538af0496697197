using System;
using UnityEngine.Purchasing;

/// <summary>
/// The store's product table: a product's index is its eIAP value, so IAPs holds the ids of every
/// eIAP below none, in order, and Types their kind by the same index.
/// </summary>
public static class PlatformData
{
    public static readonly string[] IAPs = Array.ConvertAll(Array.FindAll((eIAP[])Enum.GetValues(typeof(eIAP)), iap => iap < eIAP.none), iap => iap.ToString());

    public static readonly ProductType[] Types = Array.ConvertAll(IAPs, id => id == "noAds" || id == "permanent_pack" || id.StartsWith("unlimited") ? ProductType.NonConsumable : ProductType.Consumable);
}
