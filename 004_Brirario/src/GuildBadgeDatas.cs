/// <summary>
/// A guild war badge item whose base is fixed to eItemID.guild_badge_warevent in the guildBadge
/// category; the event sprite comes from GuildWarEventDatas.GetWarSprite(EventID), and the type
/// sprite is 4900 + (Type - 1), so Type 1 gives 4900.
/// </summary>
public class GuildBadgeDatas : ItemDatas
{
    public int EventID;
    public int Type;

    public GuildBadgeDatas() { }

    public GuildBadgeDatas(int specialID, int eventID, int type, bool isAvailable) : base(eItemID.guild_badge_warevent, eItemCategory.guildBadge, specialID, null, isAvailable)
    {
        EventID = eventID;
        Type = type;
    }

    public int GetEventSprite()
    {
        return GuildWarEventDatas.GetWarSprite(EventID);
    }

    public int GetTypeSprite()
    {
        return 4900 + (Type - 1);
    }
}
