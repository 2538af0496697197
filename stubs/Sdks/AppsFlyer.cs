// Stand-in for the AppsFlyer attribution SDK: nothing is tracked outside the process.
public static class AppsFlyer
{
    public static void setCurrencyCode(string currencyCode)
    {
    }

    public static void setCustomerUserID(string id)
    {
    }
}

public static class AFInAppEvents
{
    public const string CURRENCY = "af_currency";
    public const string REVENUE = "af_revenue";
    public const string QUANTITY = "af_quantity";
}
