/// <summary>
/// A socketable item: a DItem with a kind and special ID but no name or price.
/// </summary>
public class DSocketable : DItem {
    

    public DSocketable(eItemID itemId, int specialID) : base(itemId, specialID, string.Empty, null, 0)
    {
    }
}
