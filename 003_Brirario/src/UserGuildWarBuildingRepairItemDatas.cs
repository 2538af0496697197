/// <summary>
/// Item data in the userGuildWarBuildingRepairItem category: the constructor passes id, special id,
/// sell price and availability to ItemDatas, and GetEffectValue returns the stored Value.
/// </summary>
public class UserGuildWarBuildingRepairItemDatas : ItemDatas
{
	public float Value;
	public UserGuildWarBuildingRepairItemDatas()
	{
	}
	public UserGuildWarBuildingRepairItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value)
        : base(itemID, ItemDatas.eItemCategory.userGuildWarBuildingRepairItem, specialID, sellPrice, isAvailable)
	{
		this.Value=value;
	}
	public override float GetEffectValue()
	{
		return Value;
	}
}
