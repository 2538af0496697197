/// <summary>
/// A DItem named "Guild Badge" whose GuildBadgeDatas is looked up by item and special ID on first
/// use and then cached.
/// </summary>
public class DGuildBadge : DItem 
{
    private GuildBadgeDatas _data;

    public DGuildBadge(eItemID itemId, int specialID) : base(itemId, specialID, "Guild Badge", null, 0)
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
