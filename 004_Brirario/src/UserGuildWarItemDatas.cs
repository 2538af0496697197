/*
 * Item data for a general guild war item, whose single float effect value is returned through
 * GetEffectValue.
 */
using UnityEngine;

public class UserGuildWarItemDatas : ItemDatas {
	public float Value;
	
	public UserGuildWarItemDatas() {
		
	}
	
	public UserGuildWarItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value) : base(itemID, eItemCategory.userGuildWarItem, specialID, sellPrice, isAvailable){
		this.Value = value;
	}
	
	public override float GetEffectValue() {
		return Value;
	}
}
