/// <summary>
/// Exposes forging data for a general socketable item through IForgeableItem. Each getter reads a
/// SockettableGeneralItemDatas record fetched by item and special ID and cached, fetching it again
/// while it is missing or of kind none. When no record exists, the getters fall back to 0 or null.
/// The coin price, forge time, conversion rewards, prestige points and gold price all come from
/// that record, while IsForgeable asks the general item record through Data instead.
/// </summary>
public class DSocketableGeneralItem : DSocketable, IForgeableItem 
{
    private SockettableGeneralItemDatas socketGeneralData;

    public DSocketableGeneralItem(eItemID itemID, int specialID) : base(itemID, specialID)
    {
    }

    private SockettableGeneralItemDatas SocketGeneralData
    {
        get
        {
            if (socketGeneralData == null || socketGeneralData.ItemID == eItemID.none)
            {
                socketGeneralData = GetDatas<SockettableGeneralItemDatas>();
            }
            return socketGeneralData;
        }
    }

    public eItemID GetItemID()
    {
        return ItemID;
    }

    public int GetSpecialID()
    {
        return SpecialID;
    }

    public int GetPriceCoin()
    {
        if (SocketGeneralData != null)
            return SocketGeneralData.CashToForge;
        return 0;
    }

    public int GetTimeToForge()
    {
        if (SocketGeneralData != null)
            return SocketGeneralData.TimeToForge;
        return 0;
    }

    public DReward GetConvertFrom()
    {
        if (SocketGeneralData != null)
            return SocketGeneralData.GetConvertForm();
        return null;
    }

    public DReward GetConvertTo()
    {
        if (SocketGeneralData != null)
            return SocketGeneralData.GetConvertTo();
        return null;
    }

    public int GetPrestigePoint()
    {
        if (SocketGeneralData != null)
            return SocketGeneralData.GetPrestigePoint();
        return 0;
    }

    public int GetGoldPriceToForge()
    {
        if (SocketGeneralData != null)
            return SocketGeneralData.GoldPriceToForge;
        return 0;
    }

    public override bool IsForgeable()
    {
        return Data.IsForgeable();
    }

}
