/// <summary>
/// Item data in the userGuildWarItem category: the base constructor gets id, special id, sell price
/// and availability, and GetEffectValue returns Value.
/// </summary>
public class UserGuildWarItemDatas : ItemDatas
{
	public float Value;
	public UserGuildWarItemDatas()
	{
	}
	public UserGuildWarItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value)
        : base(itemID, ItemDatas.eItemCategory.userGuildWarItem, specialID, sellPrice, isAvailable)
	{
		this.Value=value;
	}
	public override float GetEffectValue()
	{
		return Value;
	}
}
