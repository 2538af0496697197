/*
 * Data for a socketable general item: a float effect value plus forge rules, where ForgeCount
 * copies of this item convert into one item whose special id is NextItemIDToForge, paid for with
 * cash, gold, prestige and time.
 */
using UnityEngine;
using System.Collections.Generic;

public class SockettableGeneralItemDatas : ItemDatas {
	public float Value;

	public int NextItemIDToForge;
	public int ForgeCount;
	public int CashToForge;
	public int TimeToForge;
	public int GoldPriceToForge;
	public int PrestigePointToForge;

	private DReward _convertForm;
	private DReward _convertTo;

	public SockettableGeneralItemDatas() {

	}

	public SockettableGeneralItemDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, float value,
	int nextItemToForge, int forgeCount, int cashToForge, int timeToForge, int goldPriceToForge, int prestigePointToForge) : base(itemID, eItemCategory.socketableGeneralItem, specialID, sellPrice, isAvailable){
		this.Value = value;
		this.NextItemIDToForge = nextItemToForge;
		this.ForgeCount = forgeCount;
		this.CashToForge = cashToForge;
		this.TimeToForge = timeToForge;
		this.GoldPriceToForge = goldPriceToForge;
		this.PrestigePointToForge = prestigePointToForge;
	}

	/// <summary>
	/// Built on first call and cached, so later changes to ForgeCount or SpecialID are not
	/// reflected.
	/// </summary>
	public DReward GetConvertForm() {
		if (_convertForm == null) {
			_convertForm = new DReward {Items = new Dictionary<DItem, int> {{new DItem(ItemID, SpecialID), ForgeCount}}};
		}
		return _convertForm;
	}

	/// <summary>
	/// Same caching rule; the target keeps this ItemID and takes NextItemIDToForge as its special
	/// id.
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
	/// A next id of 0 or less marks the end of the forge chain.
	/// </summary>
	public override bool IsForgeable() {
		return NextItemIDToForge > 0;
	}
}
