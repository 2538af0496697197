/// <summary>
/// A guild flag item with no name or price. GetData looks up its GuildFlagItemDatas on first use
/// and caches a non-null result.
/// </summary>
public class DGuildFlagItem : DItem
{
    private GuildFlagItemDatas _data;

    public DGuildFlagItem(eItemID itemId, int specialID) : base(itemId, specialID, string.Empty, null, 0)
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
