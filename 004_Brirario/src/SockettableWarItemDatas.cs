/*
 * Data for a socketable war item: an effect value aimed at a vehicle tier and weapon collection,
 * plus forge rules in which ForgeCount copies of this item convert into one item whose special id
 * is NextItemIDToForge. The tier and collection are exposed through the base-class overrides.
 */
using UnityEngine;
using System.Collections.Generic;

public class SockettableWarItemDatas : ItemDatas {
	public float Value;

	public int NextItemIDToForge;
	public int ForgeCount;
	public int CashToForge;
	public int TimeToForge;
	public int GoldPriceToForge;
	public int PrestigePointToForge;

	public eTier AgainstVehicleTier;
	public eWeaponCollection AgainstWeaponCollection;

	private DReward _convertForm;
	private DReward _convertTo;

	public SockettableWarItemDatas() {

	}

	public SockettableWarItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value,
	eTier againstVehicleTier, eWeaponCollection againstWeapnCollection,
	int nextItemToForge, int forgeCount, int cashToForge, int timeToForge, int goldPriceToForge,
	int prestigePointToForge) : base(itemID, eItemCategory.socketableWarItem, specialID, sellPrice, isAvailable){
		this.AgainstVehicleTier = againstVehicleTier;
		this.AgainstWeaponCollection = againstWeapnCollection;
		this.Value = value;
		this.NextItemIDToForge = nextItemToForge;
		this.ForgeCount = forgeCount;
		this.CashToForge = cashToForge;
		this.TimeToForge = timeToForge;
		this.GoldPriceToForge = goldPriceToForge;
		this.PrestigePointToForge = prestigePointToForge;
	}

	/// <summary>
	/// Built once and cached, so later changes to ForgeCount or SpecialID do not change the result.
	/// </summary>
	public DReward GetConvertForm() {
		if (_convertForm == null) {
			_convertForm = new DReward {Items = new Dictionary<DItem, int> {{new DItem(ItemID, SpecialID), ForgeCount}}};
		}
		return _convertForm;
	}

	/// <summary>
	/// Cached like GetConvertForm; the result is one item with the same ItemID and
	/// NextItemIDToForge as its special id.
	/// </summary>
	public DReward GetConvertTo() {
		if (_convertTo == null) {
			_convertTo = new DReward {Items = new Dictionary<DItem, int> {{new DItem(ItemID, NextItemIDToForge), 1}}};
		}		
		return _convertTo;
	}

	public int GetPrestigePoint() {
		return PrestigePointToForge;
	}

	public override float GetEffectValue(){
		return Value;
	}

	/// <summary>
	/// Forgeable only while a positive next id is set.
	/// </summary>
	public override bool IsForgeable() {
		return NextItemIDToForge > 0;
	}

	/// <summary>
	/// These two overrides give the target this item's value is aimed at.
	/// </summary>
	public override eTier GetAgainstVehicleTier() {
		return AgainstVehicleTier;
	}

	public override eWeaponCollection GetAgainstWeaponCollection() {
		return AgainstWeaponCollection;
	}
}
