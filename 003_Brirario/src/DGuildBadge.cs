/// <summary>
/// Guild badge item named "Guild Badge" that lazily fetches GuildBadgeDatas by ItemID and
/// SpecialID, retrying while the result is null.
/// </summary>
public class DGuildBadge : DItem
{
    private GuildBadgeDatas _data;
    public DGuildBadge(eItemID itemId, int specialID)
        : base(itemId, specialID, "Guild Badge", null, 0)
    {

    }

    public GuildBadgeDatas GetData()
    {
        if (_data == null)
        {
            _data = GetDatas<GuildBadgeDatas>();
        }
        return _data;
    }
}
