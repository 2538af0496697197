/// <summary>
/// The purchase state shared by the store screens: what the last purchase was started from (for
/// the purchase analytics) and the shape of the receipt check the store adapter calls.
/// </summary>
public static class IAPManager
{
    public delegate void ValidateReceiptDelegate(string receipt, string signature, UnityEngine.Purchasing.Product product, eIAP iap, int bundleID, string rec2 = null);

    public static bool isFlashSale;
    public static string LastIAPName = string.Empty;
}
