/*
 * Parses a two-section balance string into a shared static list of vehicle definitions, then
 * answers per-vehicle questions about purchase cost, stock stats, evolve costs and the fuel and
 * armor upgrade tracks. LoadVehicleDatas clears the list and builds one VehicleDatas for each
 * stock row, with empty upgrade tables. It then routes each upgrade row by its label into those
 * tables, so a vehicle's stock row must load before its upgrade rows can be stored. The getters
 * read tables keyed by zero-based evolve level, where each list holds a placeholder at index 0 and
 * real upgrade levels start at 1. The fuel and armor getters, apart from the two maximum ones,
 * insert a placeholder list for an absent evolve level, so lookups change the tables.
 */
using System.Collections.Generic;
using System;

public class VehicleDatas {
	public int vehicleID;
	private string _vehicleName = string.Empty;
	public bool isPublished;
	public bool isEnabled;
	public DateTime startTime;
	public int durationHour;
	
	public bool isOnlyGift;
	public bool isOnlyIAP;
	public int prestigePoint;
	public int socketSlotCount;
	public eIAP iapId = eIAP.none;
	public VehicleParameters stockParameters;
	public VehicleParametersSealed stockPhysicsParameter;
	public DReward Requirement;
	public eTier tier;
	/// <summary>
	/// Buy unlock timer taken from the stock row by the loader; it is 0 when buy timers are
	/// disabled.
	/// </summary>
	public float timer;
	public int earlyUnlockGold;
	
	public int requiredLevelId;
	
	
	/// <summary>
	/// Fuel upgrade tables keyed by zero-based evolve level. In each list, index 0 is a placeholder
	/// (0 or an empty DReward) and index n holds upgrade level n, appended in the order rows appear
	/// in the balance string. All eight tables stay null until LoadVehicleDatas creates them, and
	/// the getters return null or 0 while they are null.
	/// </summary>
	private Dictionary<int, List<float>> fuelUpgradeValues;
	private Dictionary<int, List<float>> fuelUpgradeTimes;	
	private Dictionary<int, List<DReward>> fuelUpgradeRequirement;
	private Dictionary<int, List<int>> fuelUpgradePrestigePoints;
	private Dictionary<int, List<float>> armorUpgradeValues;
	private Dictionary<int, List<float>> armorUpgradeTimes;	
	private Dictionary<int, List<DReward>> armorUpgradeRequirement;
	private Dictionary<int, List<int>> armorUpgradePrestigePoints;
	
	/// <summary>
	/// Entry i comes from the i-th "E" row for this vehicle, with no placeholder at index 0. Both
	/// lists must be non-null before GetEvolveRequirement or GetEvolvePrestigePoint is called.
	/// </summary>
	public List<DReward> evolveRequirement;
	public List<int> evolvePrestigePoints;
	
	/// <summary>
	/// Shared by every caller: LoadVehicleDatas clears and refills it, and GetSortedVehicleDatas
	/// reorders it in place.
	/// </summary>
	public static List<VehicleDatas> datas = new List<VehicleDatas>();
	
	public int displayOrder;
	
	public VehicleDatas(int vehicleID, eTier tier, bool isPublished, DReward requirement, int requiredLevelId, string vehicleName, float timer, VehicleParameters stockParams, VehicleParametersSealed sealedParams) {
		this.vehicleID = vehicleID;
		this.tier = tier;
		this.isPublished = isPublished;
		this.Requirement = requirement;
		this.requiredLevelId = requiredLevelId;
		_vehicleName = vehicleName;
		this.timer = timer;
		this.stockParameters = stockParams;
		this.stockPhysicsParameter = sealedParams;
	}
	
	/// <summary>
	/// Returns the last key in the armor table's enumeration order; for example, keys added as 0,
	/// 1, 2 give 2. Armor getters add keys for any level they are asked about, so the result can
	/// grow after lookups. Fuel tables are not consulted.
	/// </summary>
	public int GetEvolveLevels() {
		if(armorUpgradeValues != null) {
			List<int> keys = new List<int>(this.armorUpgradeValues.Keys);
			return keys.Count > 0 ? keys[keys.Count - 1] : 0;
		}
		return 0;
	}
	
	
	/// <summary>
	/// Returns the list only when the table holds more keys than evolveLevel, checked after any
	/// placeholder is added. With keys 0 and 1, evolveLevel 2 adds a key and returns [0], while
	/// evolveLevel 5 adds a key and returns null.
	/// </summary>
	public List<float> GetFuelUpgradeValues(int evolveLevel) {
		if(fuelUpgradeValues != null) {
			if(!fuelUpgradeValues.ContainsKey(evolveLevel)) {
				this.fuelUpgradeValues.Add(evolveLevel, new List<float>() { 0 });
			}
			if(fuelUpgradeValues.Count > evolveLevel) {
				return fuelUpgradeValues[evolveLevel];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Level 0 means the value carried into this evolve level: the last entry of the previous
	/// level's list, or the stock fuel when there is no previous level. With {0: [0, 10, 20]}, (1,
	/// 0) gives 20, (0, 2) gives 20, (0, 0) gives stockParameters.getFuel(), and (0, 5) gives 0.
	/// </summary>
	public float GetFuelUpgradeValue(int evolveLevel, int level) {
		if(fuelUpgradeValues != null) {
			if(!fuelUpgradeValues.ContainsKey(evolveLevel)) {
				this.fuelUpgradeValues.Add(evolveLevel, new List<float>() { 0 });
			}
			if(level == 0) {
				if(fuelUpgradeValues.ContainsKey(evolveLevel - 1)) {
					return fuelUpgradeValues[evolveLevel - 1][fuelUpgradeValues[evolveLevel - 1].Count - 1];
				} else {
					return stockParameters.getFuel();
				}
			} else {
				if(fuelUpgradeValues[evolveLevel].Count > level) {
					return fuelUpgradeValues[evolveLevel][level];
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Treats the last key met while enumerating as the top evolve level and returns the final
	/// entry of that key's list. With an empty table, maxKey stays -1 and the result is 0; a
	/// placeholder-only list yields its 0.
	/// </summary>
	public float GetMaxFuelUpgradeValue() {
		if (fuelUpgradeValues != null) {
			int maxKey = -1;
			foreach (KeyValuePair<int, List<float>> kvp in fuelUpgradeValues) {
				maxKey = kvp.Key;
			}

			if (maxKey != -1) {
				return fuelUpgradeValues[maxKey][fuelUpgradeValues[maxKey].Count - 1];
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Returns the stored list itself, so callers that modify it change the table. An absent level
	/// is created as [0].
	/// </summary>
	public List<float> GetFuelUpgradeTimes(int evolveLevel) {
		if(fuelUpgradeTimes != null) {
			if(!fuelUpgradeTimes.ContainsKey(evolveLevel)) {
				this.fuelUpgradeTimes.Add(evolveLevel, new List<float>() { 0 });
			}
			return fuelUpgradeTimes[evolveLevel];
		}
		return null;
	}

	/// <summary>
	/// An absent level gets a list holding one empty DReward, so index 0 never carries a real cost.
	/// </summary>
	public List<DReward> GetFuelUpgradeRequirement(int evolveLevel) {
		if(this.fuelUpgradeRequirement != null) {
			if(!fuelUpgradeRequirement.ContainsKey(evolveLevel)) {
				this.fuelUpgradeRequirement.Add(evolveLevel, new List<DReward>() { new DReward() });
			}
			return this.fuelUpgradeRequirement[evolveLevel];
		}
		return null;
	}
	
	/// <summary>
	/// List form of the fuel prestige points; an absent level is created as [0].
	/// </summary>
	public List<int> GetFuelUpgradePrestigePoint(int evolveLevel) {
		if(this.fuelUpgradePrestigePoints != null) {
			if(!fuelUpgradePrestigePoints.ContainsKey(evolveLevel)) {
				this.fuelUpgradePrestigePoints.Add(evolveLevel, new List<int>() { 0 });
			}
			return this.fuelUpgradePrestigePoints[evolveLevel];
		}
		return null;
	}
	
	/// <summary>
	/// Returns 0 both for a missing table and for a level past the list end, so callers cannot tell
	/// an absent level from a zero award.
	/// </summary>
	public int GetFuelUpgradePrestigePoint(int evolveLevel, int level) {
		if(fuelUpgradePrestigePoints != null) {
			if(!fuelUpgradePrestigePoints.ContainsKey(evolveLevel)) {
				this.fuelUpgradePrestigePoints.Add(evolveLevel, new List<int>() { 0 });
			}
			if(fuelUpgradePrestigePoints[evolveLevel].Count > level) {
				return fuelUpgradePrestigePoints[evolveLevel][level];
			}
		}
		return 0;
	}
	
	/// <summary>
	/// IsEvolveEnabled and GetEvolveLevels read this table's keys, so asking here for an absent
	/// level makes that level count as existing.
	/// </summary>
	public List<float> GetArmorUpgradeValues(int evolveLevel) {
		if(armorUpgradeValues != null) {
			if(!armorUpgradeValues.ContainsKey(evolveLevel)) {
				this.armorUpgradeValues.Add(evolveLevel, new List<float>() { 0 });
			}
			return armorUpgradeValues[evolveLevel];
		}
		return null;
	}
	
	/// <summary>
	/// Mirrors GetFuelUpgradeValue. Level 0 gives the previous evolve level's last armor value or
	/// the stock armor, other levels index the list, and levels past the end give 0.
	/// </summary>
	public float GetArmorUpgradeValue(int evolveLevel, int level) {
		if(armorUpgradeValues != null) {
			if(!armorUpgradeValues.ContainsKey(evolveLevel)) {
				this.armorUpgradeValues.Add(evolveLevel, new List<float>() { 0 });
			}
			if(level == 0) {
				if(armorUpgradeValues.ContainsKey(evolveLevel - 1)) {
					return armorUpgradeValues[evolveLevel - 1][armorUpgradeValues[evolveLevel - 1].Count - 1];
				} else {
					return stockParameters.getArmor();
				}
			} else {
				if(armorUpgradeValues[evolveLevel].Count > level) {
					return armorUpgradeValues[evolveLevel][level];
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Uses the same last-enumerated-key rule as GetMaxFuelUpgradeValue, applied to armor.
	/// </summary>
	public float GetMaxArmorUpgradeValue() {
		if (armorUpgradeValues != null) {
			int maxKey = -1;
			foreach (KeyValuePair<int, List<float>> kvp in armorUpgradeValues) {
				maxKey = kvp.Key;
			}

			if (maxKey != -1) {
				return armorUpgradeValues[maxKey][armorUpgradeValues[maxKey].Count - 1];
			}
		}
		return 0;
	}
	
	/// <summary>
	/// An absent level is created as [0]. When upgrade timers are off, every real entry is also 0.
	/// </summary>
	public List<float> GetArmorUpgradeTimes(int evolveLevel) {
		if(armorUpgradeTimes != null) {
			if(!armorUpgradeTimes.ContainsKey(evolveLevel)) {
				this.armorUpgradeTimes.Add(evolveLevel, new List<float>() { 0 });
			}
			return armorUpgradeTimes[evolveLevel];
		}
		return null;
	}
	
	/// <summary>
	/// An absent level gets a single empty DReward placeholder.
	/// </summary>
	public List<DReward> GetArmorUpgradeRequirement(int evolveLevel) {
		if(armorUpgradeRequirement != null) {
			if(!armorUpgradeRequirement.ContainsKey(evolveLevel)) {
				this.armorUpgradeRequirement.Add(evolveLevel, new List<DReward>() { new DReward() });
			}
			return this.armorUpgradeRequirement[evolveLevel];
		}
		return null;
	}
	
	/// <summary>
	/// List form of the armor prestige points; an absent level is created as [0].
	/// </summary>
	public List<int> GetArmorUpgradePrestigePoint(int evolveLevel) {
		if(this.armorUpgradePrestigePoints != null) {
			if(!armorUpgradePrestigePoints.ContainsKey(evolveLevel)) {
				this.armorUpgradePrestigePoints.Add(evolveLevel, new List<int>() { 0 });
			}
			return this.armorUpgradePrestigePoints[evolveLevel];
		}
		return null;
	}
	
	/// <summary>
	/// Returns 0 for a missing table or an index past the list end.
	/// </summary>
	public int GetArmorUpgradePrestigePoint(int evolveLevel, int level) {
		if(armorUpgradePrestigePoints != null) {
			if(!armorUpgradePrestigePoints.ContainsKey(evolveLevel)) {
				this.armorUpgradePrestigePoints.Add(evolveLevel, new List<int>() { 0 });
			}
			if(armorUpgradePrestigePoints[evolveLevel].Count > level) {
				return armorUpgradePrestigePoints[evolveLevel][level];
			}
		}
		return 0;
	}
	
	
	
	/// <summary>
	/// The index is the evolve order, not shifted by a placeholder. An index past the end yields
	/// null, and a null evolveRequirement throws NullReferenceException.
	/// </summary>
	public DReward GetEvolveRequirement(int evolveLevel) {
		if(evolveRequirement.Count > evolveLevel) {
			return evolveRequirement[evolveLevel];
		}
		return null;
	}
	
	/// <summary>
	/// An index past the end yields 0; a null list throws NullReferenceException.
	/// </summary>
	public int GetEvolvePrestigePoint(int evolveLevel) {
		if(evolvePrestigePoints.Count > evolveLevel) {
			return evolvePrestigePoints[evolveLevel];
		}
		return 0;
	}
	
	/// <summary>
	/// Packs tier above display order; for example, tier 2 with displayOrder 15 gives 2015. Tiers
	/// stay separated only while displayOrder is between 0 and 999.
	/// </summary>
	public int GetSortValue() {
		return (int) this.tier * 1000 + displayOrder;
	}
	
	/// <summary>
	/// Returns false only when the string does not split into exactly two '|' sections. The list is
	/// cleared first, so a false result leaves it empty. Rows with the wrong field count or a blank
	/// first field are skipped silently, and a null balanceString throws at Trim.
	/// </summary>
	public static bool LoadVehicleDatas(string balanceString) {
		datas.Clear();
		
		// Section 0 holds stock rows and section 1 holds upgrade rows; rows are separated by ';'
		// and fields by '#'.
		string[] balanceStrs = balanceString.Trim().Split('|');
		if(balanceStrs != null && balanceStrs.Length == 2) {
			//load stock datas
			string[] subs = balanceStrs[0].Trim().Split(';');
			if(subs != null) {
				foreach(string str in subs) {
					string[] valueStrs = str.Trim().Split('#');
					if(valueStrs != null) {
                        int k = 0;
						// Stock rows need exactly 33 fields, read in a fixed order through k.
						// Adding or removing a read shifts every later column.
						if(valueStrs.Length == 33 && valueStrs[k].Trim() != string.Empty) {
							int vehicleId = Util_Server.Int_TryParse(valueStrs[k++]);
							eTier tier = (eTier) Util_Server.Int_TryParse(valueStrs[k++]);
							int nameId = Util_Server.Int_TryParse(valueStrs[k++]);
							DReward requirement = new DReward();
							int priceCoin = Util_Server.Int_TryParse(valueStrs[k++]);
							// The coin price enters the cost only when cash buying is enabled, and
							// each token type is set only for a positive amount, so a row of
							// all-zero prices gives an empty requirement.
							if(GameDatas.USE_CASH_FOR_VEHICLE_BUY && priceCoin > 0) {
								requirement.SetItemAmount(new DItem(eItemID.coin), priceCoin);
							}
							int requireBronzeToken = Util_Server.Int_TryParse(valueStrs[k++]);
							int requireSilverToken = Util_Server.Int_TryParse(valueStrs[k++]);
							int requireGoldToken = Util_Server.Int_TryParse(valueStrs[k++]);
							if(requireBronzeToken > 0) {
								requirement.SetItemAmount(new DItem(eItemID.token_vehicle_bronze), requireBronzeToken);							
							}
							if(requireSilverToken > 0) {
								requirement.SetItemAmount(new DItem(eItemID.token_vehicle_silver), requireSilverToken);							
							}
							if(requireGoldToken > 0) {
								requirement.SetItemAmount(new DItem(eItemID.token_vehicle_gold), requireGoldToken);							
							}
							// Parsed as an integer, then stored as a float; it is zeroed when buy
							// timers are disabled.
							float buyingUnlockTimer = Util_Server.Int_TryParse(valueStrs[k++]);
							if(!GameDatas.USE_TIMER_FOR_VEHICLE_BUY) {
								buyingUnlockTimer = 0;
							}
							int prestigePoint = Util_Server.Int_TryParse(valueStrs[k++]);
							int socketSlotCount = Util_Server.Int_TryParse(valueStrs[k++]);
							
							//sealed
							VehicleParameters vehicleParams = new VehicleParameters();
							// Built with the default struct constructor, so fields not set below,
							// including beastModeFill and the min and max pairs, stay 0.
							VehicleParametersSealed physicsParam = new VehicleParametersSealed();
							vehicleParams.speed = Util_Server.Float_TryParse(valueStrs[k++]);
							vehicleParams.acceleration = Util_Server.Float_TryParse(valueStrs[k++]);
							vehicleParams.displaySpeed = Util_Server.Int_TryParse(valueStrs[k++]);
							physicsParam.turnSpeed = Util_Server.Float_TryParse(valueStrs[k++]);
							physicsParam.maxTurnAngle = Util_Server.Float_TryParse(valueStrs[k++]);
							vehicleParams.displayHandling = Util_Server.Int_TryParse(valueStrs[k++]);
							vehicleParams.hitSlowdown = Util_Server.Float_TryParse(valueStrs[k++]);	
							vehicleParams.rageFillSpeedMultiplier = Util_Server.Int_TryParse(valueStrs[k++]);
							vehicleParams.rageDuration = Util_Server.Float_TryParse(valueStrs[k++]);
							vehicleParams.cashMul = Util_Server.Int_TryParse(valueStrs[k++]);
							physicsParam.drifting = Util_Server.Float_TryParse(valueStrs[k++]);
							physicsParam.suspension = Util_Server.Float_TryParse(valueStrs[k++]);
							
							vehicleParams.abilities = new DReward();
							
							// AddItem is called for all three ability slots, whatever type and
							// amount each one parses to.
							eItemID abilityType = (eItemID) Util_Server.Int_TryParse(valueStrs[k++]);
							int abilityAmount = Util_Server.Int_TryParse(valueStrs[k++]);
							vehicleParams.abilities.AddItem(new DItem(abilityType, abilityAmount), 1);
							
							eItemID abilityType2 = (eItemID) Util_Server.Int_TryParse(valueStrs[k++]);
							int abilityAmount2 = Util_Server.Int_TryParse(valueStrs[k++]);
							vehicleParams.abilities.AddItem(new DItem(abilityType2, abilityAmount2), 1);
							
							eItemID abilityType3 = (eItemID) Util_Server.Int_TryParse(valueStrs[k++]);
							int abilityAmount3 = Util_Server.Int_TryParse(valueStrs[k++]);
							vehicleParams.abilities.AddItem(new DItem(abilityType3, abilityAmount3), 1);
							
							int displayOrder = Util_Server.Int_TryParse(valueStrs[k++]);
							// Each flag is true only when its field parses to exactly 1.
							bool onlyGift = Util_Server.Int_TryParse(valueStrs[k++]) == 1;
							bool onlyIap = Util_Server.Int_TryParse(valueStrs[k++]) == 1;
							bool published = Util_Server.Int_TryParse(valueStrs[k++]) == 1;
							bool enabled = Util_Server.Int_TryParse(valueStrs[k++]) == 1;
							// Name key built from the id; for example, id 7 gives
							// "VEHICLE_7_name".
							string vehicleName = "VEHICLE_" + vehicleId.ToString() + "_name";
							
							VehicleDatas data = new VehicleDatas(vehicleId, tier, published, requirement, nameId, vehicleName, buyingUnlockTimer, vehicleParams, physicsParam);
							
							data.displayOrder = displayOrder;
							data.isOnlyGift = onlyGift;
							data.isOnlyIAP = onlyIap;
							data.isEnabled = enabled;
							data.prestigePoint = prestigePoint;
							data.socketSlotCount = socketSlotCount;
							
							// Tables are created empty here so the getters work for every loaded
							// vehicle, even one that no upgrade row names.
							data.fuelUpgradeValues = new Dictionary<int, List<float>>();
							data.fuelUpgradeRequirement = new Dictionary<int, List<DReward>>();
							data.fuelUpgradeTimes = new Dictionary<int, List<float>>();
							data.fuelUpgradePrestigePoints = new Dictionary<int, List<int>>();
							
							data.armorUpgradeValues = new Dictionary<int, List<float>>();
							data.armorUpgradeRequirement = new Dictionary<int, List<DReward>>();
							data.armorUpgradeTimes = new Dictionary<int, List<float>>();
							data.armorUpgradePrestigePoints = new Dictionary<int, List<int>>();
							data.evolvePrestigePoints = new List<int>();
							data.evolveRequirement = new List<DReward>();
							// A repeated vehicle id adds a second entry. GetVehicleDatas returns
							// the first one, so upgrade rows reach only that entry.
							VehicleDatas.datas.Add(data);

						}
					}
				}
			}
			//load upgrades
			subs = balanceStrs[1].Trim().Split(';');
			if(subs != null) {
				foreach(string str in subs) {
					string[] valueStrs = str.Trim().Split('#');
					if(valueStrs != null) {
						int k = 0;
						
						// Upgrade rows have 9 fields: vehicle id, label, coin, bronze, silver and
						// gold prices, value, time and prestige points. Each branch advances k
						// past the columns it ignores, so later reads land on the right field.
						if(valueStrs.Length == 9 && valueStrs[k].Trim() != string.Empty) {
							
							int vehicleId = Util_Server.Int_TryParse(valueStrs[k++]);
							// An id missing from the stock section yields null here. The next
							// access to data then throws NullReferenceException, which ends the
							// whole load.
							VehicleDatas data = VehicleDatas.GetVehicleDatas(vehicleId);
							string upgradeId = valueStrs[k++];
							// "F0" and "A0" are tested before the Contains checks because they
							// also contain "F" and "A". They skip the four price columns and set
							// the stock value from the value column.
							if(upgradeId == "F0") {
								k++; k++; k++; k++;
								data.stockParameters.fuel = Util_Server.Int_TryParse(valueStrs[k++]);
							} else if(upgradeId == "A0") {
								k++; k++; k++; k++;
								data.stockParameters.armor = Util_Server.Int_TryParse(valueStrs[k++]);
							} else if(upgradeId.Contains("E")) {
								// Labels are matched by "E" before "F" and "A", so any label
								// containing "E" is treated as an evolve row.
								DReward evolveUpgrade = new DReward();
								int priceCoin = Util_Server.Int_TryParse(valueStrs[k++]);
								if(GameDatas.USE_CASH_FOR_WEAPON_UPGRADE && priceCoin > 0) {
									evolveUpgrade.SetItemAmount(new DItem(eItemID.coin), priceCoin);
								}
								int priceBronzeToken = Util_Server.Int_TryParse(valueStrs[k++]);
								int priceSilverToken = Util_Server.Int_TryParse(valueStrs[k++]);
								int priceGoldToken = Util_Server.Int_TryParse(valueStrs[k++]);
								// Evolve costs use the vehicle token items, while fuel and armor
								// upgrades use the upgrade token items.
								if(priceBronzeToken > 0) {
									evolveUpgrade.SetItemAmount(new DItem(eItemID.token_vehicle_bronze), priceBronzeToken);							
								}
								if(priceSilverToken > 0) {
									evolveUpgrade.SetItemAmount(new DItem(eItemID.token_vehicle_silver), priceSilverToken);							
								}
								if(priceGoldToken > 0) {
									evolveUpgrade.SetItemAmount(new DItem(eItemID.token_vehicle_gold), priceGoldToken);							
								}
								data.evolveRequirement.Add(evolveUpgrade);
								// Skips the value and time columns, which evolve rows do not read.
								k++;
								k++;
								data.evolvePrestigePoints.Add(Util_Server.Int_TryParse(valueStrs[k++]));
							} else if(upgradeId.Contains("F")) {
								string[] label = upgradeId.Split('_');
								// The level is the number after the first letter of the part
								// before '_', minus one: "F2_3" gives "F2", then "2", then evolve
								// level 1. The part after '_' is not read, so the order of
								// upgrades within a level comes from row order.
								int evolveLevel = Util_Server.Int_TryParse(label[0].Remove(0, 1)) - 1;
								
								DReward fuelUpgrade = new DReward();
								int priceCoin = Util_Server.Int_TryParse(valueStrs[k++]);
								if(GameDatas.USE_CASH_FOR_VEHICLE_UPGRADE && priceCoin > 0) {
									fuelUpgrade.SetItemAmount(new DItem(eItemID.coin), priceCoin);
								}
								int priceBronzeToken = Util_Server.Int_TryParse(valueStrs[k++]);
								int priceSilverToken = Util_Server.Int_TryParse(valueStrs[k++]);
								int priceGoldToken = Util_Server.Int_TryParse(valueStrs[k++]);
								if(priceBronzeToken > 0) {
									fuelUpgrade.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_bronze), priceBronzeToken);							
								}
								if(priceSilverToken > 0) {
									fuelUpgrade.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_silver), priceSilverToken);							
								}
								if(priceGoldToken > 0) {
									fuelUpgrade.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_gold), priceGoldToken);							
								}
								// Each list is created with its placeholder before the first
								// append, which puts the first real upgrade at index 1. This
								// matches level 0 meaning the carried-over value in
								// GetFuelUpgradeValue.
								if (!data.fuelUpgradeRequirement.ContainsKey(evolveLevel)) {
									data.fuelUpgradeRequirement.Add(evolveLevel, new List<DReward>() { new DReward() });
								}
								data.fuelUpgradeRequirement[evolveLevel].Add(fuelUpgrade);
								if (!data.fuelUpgradeValues.ContainsKey(evolveLevel)) {
									data.fuelUpgradeValues.Add(evolveLevel, new List<float>() { 0 });
								}
								data.fuelUpgradeValues[evolveLevel].Add(Util_Server.Float_TryParse(valueStrs[k++]));
								if (!data.fuelUpgradeTimes.ContainsKey(evolveLevel)) {
									data.fuelUpgradeTimes.Add(evolveLevel, new List<float>() { 0 });
								}
								// With timers off, a 0 is stored and k still advances, so the
								// prestige column that follows is read from the right place.
								if(GameDatas.USE_TIMER_FOR_VEHICLE_UPGRADE) {
									data.fuelUpgradeTimes[evolveLevel].Add(Util_Server.Float_TryParse(valueStrs[k++]));
								} else {
									data.fuelUpgradeTimes[evolveLevel].Add(0);
									k++;
								}
								if (!data.fuelUpgradePrestigePoints.ContainsKey(evolveLevel)) {
									data.fuelUpgradePrestigePoints.Add(evolveLevel, new List<int>() { 0 });
								}
								data.fuelUpgradePrestigePoints[evolveLevel].Add(Util_Server.Int_TryParse(valueStrs[k++]));
							} else if(upgradeId.Contains("A")) {
								string[] label = upgradeId.Split('_');
								// Armor labels are decoded the same way; for example, "A1_2" gives
								// evolve level 0.
								int evolveLevel = Util_Server.Int_TryParse(label[0].Remove(0, 1)) - 1;
								
								DReward armorUpgrade = new DReward();
								int priceCoin = Util_Server.Int_TryParse(valueStrs[k++]);
								if(GameDatas.USE_CASH_FOR_VEHICLE_UPGRADE && priceCoin > 0) {
									armorUpgrade.SetItemAmount(new DItem(eItemID.coin), priceCoin);
								}
								int priceBronzeToken = Util_Server.Int_TryParse(valueStrs[k++]);
								int priceSilverToken = Util_Server.Int_TryParse(valueStrs[k++]);
								int priceGoldToken = Util_Server.Int_TryParse(valueStrs[k++]);
								if(priceBronzeToken > 0) {
									armorUpgrade.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_bronze), priceBronzeToken);							
								}
								if(priceSilverToken > 0) {
									armorUpgrade.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_silver), priceSilverToken);							
								}
								if(priceGoldToken > 0) {
									armorUpgrade.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_gold), priceGoldToken);							
								}
								if (!data.armorUpgradeRequirement.ContainsKey(evolveLevel)) {
									data.armorUpgradeRequirement.Add(evolveLevel, new List<DReward>() { new DReward() });
								}
								data.armorUpgradeRequirement[evolveLevel].Add(armorUpgrade);
								if (!data.armorUpgradeValues.ContainsKey(evolveLevel)) {
									data.armorUpgradeValues.Add(evolveLevel, new List<float>() { 0 });
								}
								data.armorUpgradeValues[evolveLevel].Add(Util_Server.Float_TryParse(valueStrs[k++]));
								if (!data.armorUpgradeTimes.ContainsKey(evolveLevel)) {
									data.armorUpgradeTimes.Add(evolveLevel, new List<float>() { 0 });
								}
								if(GameDatas.USE_TIMER_FOR_VEHICLE_UPGRADE) {
									data.armorUpgradeTimes[evolveLevel].Add(Util_Server.Float_TryParse(valueStrs[k++]));
								} else {
									data.armorUpgradeTimes[evolveLevel].Add(0);
									k++;
								}
								if (!data.armorUpgradePrestigePoints.ContainsKey(evolveLevel)) {
									data.armorUpgradePrestigePoints.Add(evolveLevel, new List<int>() { 0 });
								}
								data.armorUpgradePrestigePoints[evolveLevel].Add(Util_Server.Int_TryParse(valueStrs[k++]));
							}
						}
					}
				}
			}
		} else {
			return false;
		}
	
		return true;
	}

	/// <summary>
	/// True when armor data exists for the next evolve level; for example, IsEvolveEnabled(0)
	/// checks key 1. Fuel data is not consulted, and the armor table must be non-null.
	/// </summary>
	public bool IsEvolveEnabled(int evolveLevel) {
		return this.armorUpgradeValues.ContainsKey(evolveLevel + 1);
	}
	
	public bool IsPublished() {
		return this.isPublished;
	}
	
	/// <summary>
	/// An unpublished vehicle is never enabled. Otherwise, a live-ops entry for this vehicle
	/// decides, by whether it is active at serverTimeNow, and the isEnabled flag applies only when
	/// no such entry exists.
	/// </summary>
	public bool IsEnabled(DateTime serverTimeNow) {
		if(!this.isPublished) {
			return false;
		}
		
		LiveOpsDatas specEvent = LiveOpsDatas.Get(LiveOpsDatas.eType.vehicle, vehicleID);
		if (specEvent != null) {
			return LiveOpsDatas.IsActiveNow(specEvent, serverTimeNow);
		}
		
		return this.isEnabled;
	}
	
	/// <summary>
	/// Linear search that returns the first match, or null when no vehicle has the id.
	/// </summary>
	public static VehicleDatas GetVehicleDatas(int vehicleId) {
		if(datas != null) {
			foreach (VehicleDatas data in datas) {
				if(data.vehicleID == vehicleId) {
					return data;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Sorts the shared datas list itself and returns that same list, so every holder of
	/// VehicleDatas.datas sees the new order. List.Sort is not stable, so vehicles with equal tier
	/// and displayOrder may swap.
	/// </summary>
	public static List<VehicleDatas> GetSortedVehicleDatas() {
		List<VehicleDatas> firstPlacements = VehicleDatas.datas;
		firstPlacements.Sort(delegate(VehicleDatas v1, VehicleDatas v2) 
		{ 
			// Within one tier the sort value differs only by displayOrder, so the result is
			// ordered by tier, then displayOrder.
			if(v1.tier != v2.tier) {
				return v1.tier.CompareTo(v2.tier);
			} else {
				return v1.GetSortValue().CompareTo(v2.GetSortValue());
			}
	    });
	    
		return firstPlacements;
	}
}

/// <summary>
/// Handling values kept apart from VehicleParameters. LoadVehicleDatas sets turnSpeed,
/// maxTurnAngle, drifting and suspension, while the four-argument constructor fills the min and max
/// pairs and beastModeFill.
/// </summary>
public struct VehicleParametersSealed {
	//Upgrade value
	public float turnSpeedMin;
	public float turnSpeedMax;
	public float maxTurnAngleMin;
	public float maxTurnAngleMax;
	public float driftMin;
	public float driftMax;
	
	//permanent value	
	public float suspension;
	
	//constant value	
	public float turnSpeed;
	public float maxTurnAngle;
	public float hitSlowdown;
	public float drifting;
	public float beastModeFill;
	
	/// <summary>
	/// Each upgrade range starts collapsed to its given value and beastModeFill starts at 1. The
	/// constant fields are zeroed, so ts, mta and dr land only in the min and max pairs, never in
	/// turnSpeed, maxTurnAngle or drifting.
	/// </summary>
	public VehicleParametersSealed(float ts, float mta, float dr, float susp) {
		//upgrade min = max
		this.turnSpeedMin = this.turnSpeedMax = ts;
		this.maxTurnAngleMin = this.maxTurnAngleMax = mta;
		this.driftMin = this.driftMax = dr;
		this.suspension = susp;
		this.beastModeFill = 1.0f;
		
		this.turnSpeed = this.maxTurnAngle = this.hitSlowdown = this.drifting = 0; 
		
	}
}
