/*
 * Loads part records for each vehicle from a ';'-separated balance string of 13-field '#' records
 * into a static dictionary keyed by vehicle id. Game flags decide whether the coin cost and
 * research timer are kept or set to zero. GetPartData reads that dictionary after LoadPartDatas
 * has filled it. A second static dictionary separately records which vehicle and part-type pairs
 * the player has already been shown.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PartDatas
{
	public int vehicleID;
	public int partID;
	public DReward Requirement;	//cost of the part
	public int timer;	//time required to research the part
	public int vehicleLevelRequired;
	public int prestigePoint;
	
	public VehicleParameters Parameters;
	public bool isAvailable = true;

	/// <summary>
	/// Vehicle id to its parts, in load order.
	/// </summary>
	public static Dictionary<int, List<PartDatas>> partdatas = new Dictionary<int, List<PartDatas>>();

	private static List<PartDatas> _tempPartDatas = null;
	/// <summary>
	/// Only part ids strictly between 2000 and 2100 count, so 2000 and 2100 both return false.
	/// </summary>
	public bool IsWeapon() {
		return (partID > 2000 &&
		        partID < 2100);
	}
	/// <summary>
	/// Entries with one field, such as an empty one after a trailing ';', are skipped. Any other
	/// count besides 13 returns false at once, leaving the cleared dictionary partly filled.
	/// </summary>
	public static bool LoadPartDatas(string balanceString) {
		string[] score = balanceString.Trim().Split(';');
		if (score != null) {
			partdatas.Clear();
			foreach (string datas in score) {
				var data_score = datas.Trim().Split('#');
				if (data_score != null && data_score.Length > 1) {
					if (data_score.Length == 13) {
						int index = 0;
						PartDatas data = new PartDatas();
						data.vehicleID = Util_Server.Int_TryParse(data_score[index++]);
						data.partID = Util_Server.Int_TryParse(data_score[index++]);
						data.Requirement = new DReward();
						int cashPrice = Util_Server.Int_TryParse(data_score[index++]);
						// The coin entry is always present; with the flag off its amount is 0
						// rather than omitted.
						if(GameDatas.USE_CASH_FOR_VEHICLE_PARTS){
							data.Requirement.SetItemAmount(new DItem(eItemID.coin), cashPrice);
						}else{
							data.Requirement.SetItemAmount(new DItem(eItemID.coin), 0);
						}
						data.Requirement.SetItemAmount(new DItem(eItemID.gold), Util_Server.Int_TryParse(data_score[index++]));
						data.Requirement.SetItemAmount(new DItem(eItemID.token_vehicle_parts_bronze), Util_Server.Int_TryParse(data_score[index++]));
						data.Requirement.SetItemAmount(new DItem(eItemID.token_vehicle_parts_silver), Util_Server.Int_TryParse(data_score[index++]));
						data.Requirement.SetItemAmount(new DItem(eItemID.token_vehicle_parts_gold), Util_Server.Int_TryParse(data_score[index++]));
						data.vehicleLevelRequired = Util_Server.Int_TryParse(data_score[index++]);
						data.timer = Util_Server.Int_TryParse(data_score[index++]);
						if(!GameDatas.USE_TIMER_FOR_VEHICLE_PARTS){
							data.timer = 0;
						}
						data.prestigePoint = Util_Server.Int_TryParse(data_score[index++]);

						// The last two value fields before availability give one extra item and
						// its amount, stored with count 1 in the part's extras.
						eItemID itemID = (eItemID)Util_Server.Int_TryParse(data_score[index++]);
						int amount = Util_Server.Int_TryParse(data_score[index++]);
						data.Parameters = new VehicleParameters();
						data.Parameters.extras = new DReward();
						data.Parameters.extras.AddItem(new DItem(itemID, amount), 1);

						// Overrides the default of true: only "1" keeps the part available.
						data.isAvailable = Util_Server.Int_TryParse(data_score[index++]) == 1;

						// A repeated part id for the same vehicle is kept twice, and GetPartData
						// returns the first one.
						if (!partdatas.ContainsKey(data.vehicleID)) {
							partdatas.Add(data.vehicleID, new List<PartDatas>(){data});
						} else {
							partdatas[data.vehicleID].Add(data);
						}
					} else {
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns null when the vehicle is unknown or has no part with that id.
	/// </summary>
	public static PartDatas GetPartData(int vhcId, int partID) {
		_tempPartDatas = null;
		if (partdatas.ContainsKey(vhcId)) {
			_tempPartDatas = partdatas[vhcId];
		}
		if (_tempPartDatas != null) {
			foreach (PartDatas data in _tempPartDatas) {
				if (data.vehicleID == vhcId && data.partID == partID) {
					return data;
				}
			}
		}
		return null;
	}

	// Check if a player has displayed a pair of (vhcID, partType) or not.
	public static Dictionary<int, Dictionary<int, bool>> showedParts=new Dictionary<int, Dictionary<int, bool>>();
	/// <summary>
	/// Creates the inner dictionary on first use; after the call the pair always reads as shown.
	/// </summary>
	public static void SetShowed(int vhcID, int partType){
		if(!showedParts.ContainsKey(vhcID)){
			showedParts.Add(vhcID, new Dictionary<int, bool>{{partType, true}});
		}else{
			if(!showedParts[vhcID].ContainsKey(partType)){
				showedParts[vhcID].Add(partType, true);
			}else{
				showedParts[vhcID][partType]=true;
			}
		}
	}
	/// <summary>
	/// Pairs never passed to SetShowed read as not shown.
	/// </summary>
	public static bool IsShowed(int vhcID, int partType){
		if(showedParts.ContainsKey(vhcID)){
			if(showedParts[vhcID].ContainsKey(partType)){
				return showedParts[vhcID][partType];
			}
		}
		return false;
	}
}
