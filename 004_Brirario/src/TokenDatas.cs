/*
 * Data for a token of a given grade with forge rules. ForgeCount tokens convert into one token
 * whose item id is this id plus one, so forging depends on the layout of the eItemID enum.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TokenDatas : ItemDatas {

	public enum eType
	{
		none = 0,
		bronze = 1,
		silver = 2,
		gold = 3
	}

	public eType Type;
	public int NextItemIDToForge;
	public int ForgeCount;
	public int CashToForge;
	public int TimeToForge;
	public int GoldPriceToForge;
	public int PrestigePointToForge;

	private DReward _convertForm;
	private DReward _convertTo;

	public TokenDatas() {

	}

	public TokenDatas(eItemID itemID, int specialID, DReward sellPrice, bool isAvailable, eType type,
	int nextItemToForge, int forgeCount, int cashToForge, int timeToForge, int goldPriceToForge,
	int prestigePointToForge) : base(itemID, eItemCategory.token, specialID, sellPrice, isAvailable){
		this.Type = type;
		this.NextItemIDToForge = nextItemToForge;
		this.ForgeCount = forgeCount;
		this.CashToForge = cashToForge;
		this.TimeToForge = timeToForge;
		this.GoldPriceToForge = goldPriceToForge;
		this.PrestigePointToForge = prestigePointToForge;
	}

	public DReward GetConvertForm() {
		if (_convertForm == null) {
			_convertForm = new DReward {Items = new Dictionary<DItem, int> {{new DItem(ItemID, SpecialID), ForgeCount}}};
		}
		return _convertForm;
	}

	public DReward GetConvertTo() {
		if (_convertTo == null) {
			// The target ignores NextItemIDToForge: it is the eItemID numbered one above this one,
			// with special id 0, cached after the first call.
			_convertTo = new DReward {Items = new Dictionary<DItem, int> {{new DItem(ItemID + 1, 0), 1}}};
		}
		return _convertTo;
	}

	public int GetPrestigePoint() {
		return PrestigePointToForge;
	}

	/// <summary>
	/// Forgeable only when ItemID + 1 is a defined eItemID; the call also builds and caches the
	/// convert-to reward.
	/// </summary>
	public override bool IsForgeable() {
		return Enum.IsDefined(typeof(eItemID), GetConvertTo().GetFirstItem().Key.ItemID);
	}
}
