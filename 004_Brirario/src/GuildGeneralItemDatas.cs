/// <summary>
/// A guild general item whose base category is fixed to guildGeneralItem; it stores a buy price, a
/// prestige requirement, and a float Value that GetEffectValue returns unchanged.
/// </summary>
public class GuildGeneralItemDatas : ItemDatas
{
    public float Value;
    public readonly int PrestigeRequirement;

    public GuildGeneralItemDatas(eItemID itemID, int specialID, DReward sellPrice, DReward buyPrice, bool isAvailable, float value, int prestigeRequirement)
        : base(itemID, eItemCategory.guildGeneralItem, specialID, sellPrice, isAvailable)
    {
        Value = value;
        PrestigeRequirement = prestigeRequirement;
        BuyPrice = buyPrice;
    }

    public override float GetEffectValue()
    {
        return Value;
    }
}
