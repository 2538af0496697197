/*
 * Item data for a guild war energy item, whose single float effect value is returned through
 * GetEffectValue.
 */
using UnityEngine;

public class UserGuildWarEnergyItemDatas : ItemDatas {
	public float Value;
	
	public UserGuildWarEnergyItemDatas() {
		
	}
	
	public UserGuildWarEnergyItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value) : base(itemID, eItemCategory.userGuildWarEnergyItem, specialID, sellPrice, isAvailable){
		this.Value = value;
	}
	
	public override float GetEffectValue() {
		return Value;
	}
}
