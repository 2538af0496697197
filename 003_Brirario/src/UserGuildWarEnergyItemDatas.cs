/// <summary>
/// Item data in the userGuildWarEnergyItem category: the base constructor gets id, special id, sell
/// price and availability, and GetEffectValue returns the stored Value.
/// </summary>
public class UserGuildWarEnergyItemDatas : ItemDatas
{
	public float Value;
	public UserGuildWarEnergyItemDatas()
	{
	}
	public UserGuildWarEnergyItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value)
        : base(itemID, ItemDatas.eItemCategory.userGuildWarEnergyItem, specialID, sellPrice, isAvailable)
	{
		this.Value=value;
	}
	public override float GetEffectValue()
	{
		return Value;
	}
}
