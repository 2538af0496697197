/// <summary>
/// A guild war item in the guildWarItem category; it stores a buy price, a prestige requirement,
/// and a float Value returned as is by GetEffectValue.
/// </summary>
public class GuildWarItemDatas : ItemDatas
{
    public float Value;
    public readonly int PrestigeRequirement;

    public GuildWarItemDatas(eItemID itemID, int specialID, DReward sellPrice, DReward buyPrice, bool isAvailable, float value, int prestigeRequirement)
        : base(itemID, eItemCategory.guildWarItem, specialID, sellPrice, isAvailable)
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
