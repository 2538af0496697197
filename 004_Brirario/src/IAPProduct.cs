/// <summary>
/// A store product as the IAP adapter reports it, with the price already formatted by the store.
/// </summary>
public class IAPProduct
{
    public string title;
    public string description;
    public string formattedPrice;

    public IAPProduct(string title, string description, string formattedPrice)
    {
        this.title = title;
        this.description = description;
        this.formattedPrice = formattedPrice;
    }
}
