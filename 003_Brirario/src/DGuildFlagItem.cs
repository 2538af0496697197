/// <summary>
/// Guild flag item with an empty name that lazily fetches GuildFlagItemDatas by ItemID and
/// SpecialID, retrying while the result is null.
/// </summary>
public class DGuildFlagItem : DItem
{
    private GuildFlagItemDatas _data;
    public DGuildFlagItem(eItemID itemId, int specialID)
        : base(itemId, specialID, "", null, 0)
    {

    }

    public GuildFlagItemDatas GetData()
    {
        if (_data == null)
        {
            _data = GetDatas<GuildFlagItemDatas>();
        }
        return _data;
    }
}
