/// <summary>
/// A guild banner item holding one colour as a three-byte array in r, g, b order. IsLocked returns
/// true if prestige is below the requirement or the item is not free, so a non-free item is locked
/// at any prestige. The static colour lookups scan the shared ItemDatas.datas list and return the
/// colour array of the first entry with the matching banner item ID and SpecialID. That array is
/// the item's own field, not a copy, and a new {0,0,0} is returned when nothing matches.
/// GetFlagDatasByType collects the available entries of one item ID in list order.
/// </summary>
public class GuildFlagItemDatas : ItemDatas
{
    public readonly byte[] color;
    public readonly bool IsFree;
    public readonly int PrestigeRequirement;
    private readonly bool _isAvailable;


    public GuildFlagItemDatas(eItemID itemID, int specialID, byte r, byte g, byte b, DReward sellPrice, bool isAvailable, bool isFree, int prestigeRequirement)
        : base(itemID, eItemCategory.guildBannerItem, specialID, sellPrice, isAvailable)
    {
        color = new byte[3];
        color[0] = r;
        color[1] = g;
        color[2] = b;
        IsFree = isFree;
        PrestigeRequirement = prestigeRequirement;
        _isAvailable = isAvailable;
    }

    public bool IsLocked(double guildPrestige)
    {
        return (guildPrestige < PrestigeRequirement || !IsFree);
    }

    public static byte[] GetBackgroundColorByID(int id)
    {
        foreach (ItemDatas data in ItemDatas.datas)
        {
            if (data != null && data.ItemID == eItemID.guild_banner_color && data.SpecialID == id)
            {
                return (data as GuildFlagItemDatas).color;
            }
        }

        return new byte[3] { 0, 0, 0 };
    }

    public static byte[] GetLogoColorByID(int id)
    {
        foreach (ItemDatas data in ItemDatas.datas)
        {
            if (data != null && data.ItemID == eItemID.guild_banner_logo_color && data.SpecialID == id)
            {
                return (data as GuildFlagItemDatas).color;
            }
        }

        return new byte[3] { 0, 0, 0 };
    }

    public static byte[] GetBorderColorByID(int id)
    {
        foreach (ItemDatas data in ItemDatas.datas)
        {
            if (data != null && data.ItemID == eItemID.guild_banner_frame_color && data.SpecialID == id)
            {
                return (data as GuildFlagItemDatas).color;
            }
        }

        return new byte[3] { 0, 0, 0 };
    }

    public static System.Collections.Generic.List<GuildFlagItemDatas> GetFlagDatasByType(eItemID type)
    {
        System.Collections.Generic.List<GuildFlagItemDatas> flagDatas = new System.Collections.Generic.List<GuildFlagItemDatas>();

        foreach (ItemDatas data in ItemDatas.datas)
        {
            if (data.ItemID == type)
            {
                if (data.IsAvailable())
                {
                    flagDatas.Add((GuildFlagItemDatas)data);
                }
            }
        }

        return flagDatas;
    }
}
