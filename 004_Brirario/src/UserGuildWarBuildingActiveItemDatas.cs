/*
 * Item data for a guild war building active item, which carries one float effect value returned
 * through GetEffectValue.
 */
using UnityEngine;

public class UserGuildWarBuildingActiveItemDatas : ItemDatas {
	
	public float Value;

	public UserGuildWarBuildingActiveItemDatas() {

	}

	public UserGuildWarBuildingActiveItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value) : base(itemID, eItemCategory.userGuildWarBuildingActiveItem, specialID, sellPrice, isAvailable){
		this.Value = value;
	}

	public override float GetEffectValue() {
		return Value;
	}
}
