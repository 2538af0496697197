/// <summary>
/// Item data in the userGuildWarBuildingActiveItem category: the constructor passes id, special id,
/// sell price and availability to ItemDatas, and GetEffectValue returns the stored Value.
/// </summary>
public class UserGuildWarBuildingActiveItemDatas : ItemDatas
{
	public float Value;
	public UserGuildWarBuildingActiveItemDatas()
	{
	}
	public UserGuildWarBuildingActiveItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value)
        : base(itemID, ItemDatas.eItemCategory.userGuildWarBuildingActiveItem, specialID, sellPrice, isAvailable)
	{
		this.Value=value;
	}
	public override float GetEffectValue()
	{
		return Value;
	}
}
