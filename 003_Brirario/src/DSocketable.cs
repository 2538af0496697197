/// <summary>
/// Base for socketable items, which passes an empty name, no price and display order zero to DItem.
/// The two subclasses expose forging details through IForgeableItem in matching ways. Each one
/// lazily fetches its own data type with GetDatas and fetches it again while the cached copy is
/// null or has ItemID none. The forging getters fall back to 0 or null when that data is
/// unavailable, while IsForgeable asks the general Data instead.
/// </summary>
public class DSocketable : DItem {

    public DSocketable(eItemID itemId, int specialID) : base(itemId, specialID, "", null, 0) {

    }
}

public class DSocketableGeneralItem : DSocketable, IForgeableItem {

    

    private SockettableGeneralItemDatas socketGeneralData;
    private SockettableGeneralItemDatas SocketGeneralData {
        get {
            // An entry whose ItemID is none is not kept; it is fetched again on the next access.
            if (socketGeneralData == null || socketGeneralData.ItemID == eItemID.none)
                socketGeneralData = GetDatas<SockettableGeneralItemDatas>();
            return socketGeneralData;
        }
    }

    public DSocketableGeneralItem(eItemID itemID, int specialID) : base(itemID, specialID) {

    }

    public eItemID GetItemID() {
        return ItemID;
    }

    public int GetSpecialID() {
        return SpecialID;
    }

    public int GetPriceCoin() {
        // The coin price to forge comes from CashToForge, or 0 without data.
        if (SocketGeneralData != null)
            return SocketGeneralData.CashToForge;
        return 0;
    }

    public int GetTimeToForge() {
        if (SocketGeneralData != null)
            return SocketGeneralData.TimeToForge;
        return 0;
    }

    /// <summary>
    /// Reads the data's GetConvertForm, or returns null when no data is found.
    /// </summary>
    public DReward GetConvertFrom() {
        if (SocketGeneralData != null)
            return SocketGeneralData.GetConvertForm();
        return null;
    }

    public DReward GetConvertTo() {
        if (SocketGeneralData != null)
            return SocketGeneralData.GetConvertTo();
        return null;
    }

    public int GetPrestigePoint() {
        if (SocketGeneralData != null)
            return SocketGeneralData.GetPrestigePoint();
        return 0;
    }

    public int GetGoldPriceToForge() {
        if (SocketGeneralData != null)
            return SocketGeneralData.GoldPriceToForge;
        return 0;
    }

    /// <summary>
    /// Forgeability is decided by the general item data, not by the socket-specific data the other
    /// getters use.
    /// </summary>
    public override bool IsForgeable() {
        return Data.IsForgeable();
    }
}

public class DSocketableWarItem : DSocketable, IForgeableItem {

    

    private SockettableWarItemDatas socketWarData;
    private SockettableWarItemDatas SocketWarData {
        get {
            // Same caching rule as the general item: an entry with ItemID none is fetched again on
            // the next access.
            if (socketWarData == null || socketWarData.ItemID == eItemID.none)
                socketWarData = GetDatas<SockettableWarItemDatas>();
            return socketWarData;
        }
    }

    public DSocketableWarItem(eItemID itemID, int specialID) : base(itemID, specialID) {

    }

    public eItemID GetItemID() {
        return ItemID;
    }

    public int GetSpecialID() {
        return SpecialID;
    }

    public int GetPriceCoin() {
        if (SocketWarData != null)
            return SocketWarData.CashToForge;
        return 0;
    }

    public int GetTimeToForge() {
        if (SocketWarData != null)
            return SocketWarData.TimeToForge;
        return 0;
    }

    public DReward GetConvertFrom() {
        if (SocketWarData != null)
            return SocketWarData.GetConvertForm();
        return null;
    }

    public DReward GetConvertTo() {
        if (SocketWarData != null)
            return SocketWarData.GetConvertTo();
        return null;
    }

    public int GetPrestigePoint() {
        if (SocketWarData != null)
            return SocketWarData.GetPrestigePoint();
        return 0;
    }

    /// <summary>
    /// The gold price to forge comes from GoldPriceToForge, or 0 without data.
    /// </summary>
    public int GetGoldPriceToForge() {
        if (SocketWarData != null)
            return SocketWarData.GoldPriceToForge;
        return 0;
    }

    /// <summary>
    /// As in the general item, forgeability comes from Data, not from SocketWarData.
    /// </summary>
    public override bool IsForgeable() {
        return Data.IsForgeable();
    }
}
