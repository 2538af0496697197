/*
 * Item data for a guild war building repair item, which carries one float effect value returned
 * through GetEffectValue.
 */
using UnityEngine;

public class UserGuildWarBuildingRepairItemDatas : ItemDatas {
	public float Value;

	public UserGuildWarBuildingRepairItemDatas() {

	}

	public UserGuildWarBuildingRepairItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value) : base(itemID, eItemCategory.userGuildWarBuildingRepairItem, specialID, sellPrice, isAvailable){
		this.Value = value;
	}

	public override float GetEffectValue() {
		return Value;
	}
}
