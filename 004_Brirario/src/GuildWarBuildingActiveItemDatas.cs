/// <summary>
/// A guild war building active item in the guildWarBuildingActiveItem category; it adds a buy price
/// and a float Value that GetEffectValue returns as is.
/// </summary>
public class GuildWarBuildingActiveItemDatas : ItemDatas
{
    public float Value;

    public GuildWarBuildingActiveItemDatas() { }

    public GuildWarBuildingActiveItemDatas(eItemID itemID, int specialID, DReward sellPrice, DReward buyPrice, bool isAvailable, float value)
        : base(itemID, eItemCategory.guildWarBuildingActiveItem, specialID, sellPrice, isAvailable)
    {
        Value = value;
        BuyPrice = buyPrice;
    }

    public override float GetEffectValue()
    {
        return Value;
    }
}
