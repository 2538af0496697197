/*
 * Holds the balance data of each vehicle and loads it from one text string into the shared static
 * list datas. LoadVehicleDatas has to run first: it clears the list and builds one VehicleDatas
 * with empty upgrade tables per row of the first '|' section. It then reads the second section's
 * rows and appends fuel, armor and evolve steps to the matching vehicle. The per-evolve-level
 * getters read those tables, and some of them store placeholder entries for missing levels.
 * GetVehicleDatas finds a vehicle by id, and GetSortedVehicleDatas orders the same shared list by
 * tier and display order.
 */
using System;
using System.Collections.Generic;

public class VehicleDatas
{
	public int vehicleID;
	public bool isPublished;
	public bool isEnabled;
	public DateTime startTime;
	public int durationHour;

	public bool isOnlyGift;
	public bool isOnlyIAP;
	public int prestigePoint;
	public int socketSlotCount;

	public VehicleParameters stockParameters;
	public VehicleParametersSealed stockPhysicsParameter;
	public DReward Requirement;
	public eTier tier;
	public float timer;
	public int earlyUnlockGold;
	public int requiredLevelId;
	public eIAP iapId=eIAP.none;

	string _vehicleName="";

	/// <summary>
	/// Keyed by evolve level, which is the number after the type letter minus one. Each list starts
	/// with a placeholder at index 0 (0, an empty DReward or 0), so the real upgrade steps sit at
	/// index 1 upward.
	/// </summary>
	Dictionary<int,List<float>> fuelUpgradeValues;
	Dictionary<int,List<float>> fuelUpgradeTimes;
	Dictionary<int,List<DReward>> fuelUpgradeRequirement;
	Dictionary<int,List<int>> fuelUpgradePrestigePoints;

	/// <summary>
	/// Same layout as the fuel tables, filled from the A rows of the upgrade section.
	/// </summary>
	Dictionary<int,List<float>> armorUpgradeValues;
	Dictionary<int,List<float>> armorUpgradeTimes;
	Dictionary<int,List<DReward>> armorUpgradeRequirement;
	Dictionary<int,List<int>> armorUpgradePrestigePoints;

	/// <summary>
	/// Both lists grow in the order the E rows appear, so index n is the nth E row for this vehicle
	/// and not a parsed level.
	/// </summary>
	public List<DReward> evolveRequirement;
	public List<int> evolvePrestigePoints;

	public int displayOrder;

	/// <summary>
	/// Returns the key that the armor value table enumerates last: for keys 0 and 1 (from type
	/// codes A1 and A2) that is 1. Gives 0 when the table is null or empty.
	/// </summary>
	public int GetEvolveLevels()
	{
		if(this.armorUpgradeValues!=null)
		{
			List<int> keys=new List<int>(this.armorUpgradeValues.Keys);
			if(keys.Count<=0)
				return 0;

			return keys[keys.Count-1];
		}
		return 0;
	}

	// --- FUEL ---
	public List<float> GetFuelUpgradeValues(int evolveLevel)
	{
		if(this.fuelUpgradeValues!=null)
		{
			// A missing level gives a placeholder list holding only 0; the table is not changed.
			if(!fuelUpgradeValues.ContainsKey(evolveLevel))
				return new List<float>(){0};
			return this.fuelUpgradeValues[evolveLevel];
		}
		return null;
	}
	/// <summary>
	/// Level 0 is the value before this evolve level's first step: the last value of the previous
	/// evolve level, or stock fuel when there is none. Example with evolve 0 holding {0, 120, 150}:
	/// (0,2) gives 150, (1,0) gives 150 and (0,0) gives stockParameters.getFuel(). A level past the
	/// end of the list gives 0.
	/// </summary>
	public float GetFuelUpgradeValue(int evolveLevel, int level)
	{
		if(this.fuelUpgradeValues!=null)
		{
			// A missing evolve level with level 0 still reaches the fallback below, so it can
			// return the previous level's last value.
			if(!fuelUpgradeValues.ContainsKey(evolveLevel) && level!=0)
				return 0;
			if(level==0)
			{
				if(this.fuelUpgradeValues.ContainsKey(evolveLevel-1))
					return this.fuelUpgradeValues[evolveLevel-1][this.fuelUpgradeValues[evolveLevel-1].Count-1];
				else
					return this.stockParameters.getFuel();
			}
			if(this.fuelUpgradeValues[evolveLevel].Count>level)
				return this.fuelUpgradeValues[evolveLevel][level];
		}

		return 0;
	}
	/// <summary>
	/// Returns the final entry of the list under the key enumerated last. Gives 0 when the table is
	/// null or empty.
	/// </summary>
	public float GetMaxFuelUpgradeValue()
	{
		if(this.fuelUpgradeValues!=null)
		{
			// -1 marks that the loop found no key.
			int evolveLevel=-1;
			foreach(KeyValuePair<int,List<float>> vals in this.fuelUpgradeValues)
			{
				evolveLevel=vals.Key;
			}
			if(evolveLevel!=-1)
			{
				return this.fuelUpgradeValues[evolveLevel][this.fuelUpgradeValues[evolveLevel].Count-1];
			}
		}
		return 0;

	}

	/// <summary>
	/// Unlike GetFuelUpgradeValues, this stores a missing level as a {0} list in the table, so the
	/// caller gets the stored list and later calls see it.
	/// </summary>
	public List<float> GetFuelUpgradeTimes(int evolveLevel)
	{
		if(this.fuelUpgradeTimes!=null)
		{
			if(!this.fuelUpgradeTimes.ContainsKey(evolveLevel))
				this.fuelUpgradeTimes.Add(evolveLevel,new List<float>(){0});
			return this.fuelUpgradeTimes[evolveLevel];
		}
		return null;
	}

	/// <summary>
	/// A missing level is stored with one empty DReward, the same placeholder the loader puts at
	/// index 0.
	/// </summary>
	public List<DReward> GetFuelUpgradeRequirement(int evolveLevel)
	{
		if(this.fuelUpgradeRequirement!=null)
		{
			if(!this.fuelUpgradeRequirement.ContainsKey(evolveLevel))
				this.fuelUpgradeRequirement.Add(evolveLevel,new List<DReward>(){new DReward()});
			return this.fuelUpgradeRequirement[evolveLevel];
		}
		return null;
	}

	/// <summary>
	/// A missing level is stored as {0} before the list is returned.
	/// </summary>
	public List<int> GetFuelUpgradePrestigePoint(int evolveLevel)
	{
		if(this.fuelUpgradePrestigePoints!=null)
		{
			if(!this.fuelUpgradePrestigePoints.ContainsKey(evolveLevel))
				this.fuelUpgradePrestigePoints.Add(evolveLevel,new List<int>(){0});
			return this.fuelUpgradePrestigePoints[evolveLevel];
		}
		return null;
	}

	/// <summary>
	/// Index 0 is the placeholder, so level 0 gives 0, and a level past the end of the list also
	/// gives 0. A missing evolve level is first stored as {0}.
	/// </summary>
	public int GetFuelUpgradePrestigePoint(int evolveLevel, int level)
	{
		if(this.fuelUpgradePrestigePoints!=null)
		{
			if(!this.fuelUpgradePrestigePoints.ContainsKey(evolveLevel))
				this.fuelUpgradePrestigePoints.Add(evolveLevel,new List<int>(){0});
			if(this.fuelUpgradePrestigePoints[evolveLevel].Count>level)
				return this.fuelUpgradePrestigePoints[evolveLevel][level];
		}

		return 0;
	}

	// --- ARMOR ---
	public List<float> GetArmorUpgradeValues(int evolveLevel)
	{
		if(this.armorUpgradeValues!=null)
		{
			if(!this.armorUpgradeValues.ContainsKey(evolveLevel))
				return new List<float>(){0};
			return this.armorUpgradeValues[evolveLevel];
		}
		return null;
	}
	/// <summary>
	/// Same rules as GetFuelUpgradeValue, with stockParameters.getArmor() as the level-0 fallback
	/// when no previous evolve level exists.
	/// </summary>
	public float GetArmorUpgradeValue(int evolveLevel, int level)
	{
		if(this.armorUpgradeValues!=null)
		{
			if(!this.armorUpgradeValues.ContainsKey(evolveLevel) && level!=0)
				return 0;
			if(level==0)
			{
				if(this.armorUpgradeValues.ContainsKey(evolveLevel-1))
					return this.armorUpgradeValues[evolveLevel-1][this.armorUpgradeValues[evolveLevel-1].Count-1];
				else
					return this.stockParameters.getArmor();
			}
			if(this.armorUpgradeValues[evolveLevel].Count>level)
				return this.armorUpgradeValues[evolveLevel][level];
		}

		return 0;
	}
	/// <summary>
	/// Returns the final entry of the list under the key enumerated last, or 0 for a null or empty
	/// table.
	/// </summary>
	public float GetMaxArmorUpgradeValue()
	{
		if(this.armorUpgradeValues!=null)
		{
			int evolveLevel=-1;
			foreach(KeyValuePair<int,List<float>> vals in this.armorUpgradeValues)
			{
				evolveLevel=vals.Key;
			}
			if(evolveLevel!=-1)
			{
				return this.armorUpgradeValues[evolveLevel][this.armorUpgradeValues[evolveLevel].Count-1];
			}
		}
		return 0;
	}

	/// <summary>
	/// Stores a {0} placeholder for a missing level, like the fuel version.
	/// </summary>
	public List<float> GetArmorUpgradeTimes(int evolveLevel)
	{
		if(this.armorUpgradeTimes!=null)
		{
			if(!this.armorUpgradeTimes.ContainsKey(evolveLevel))
				this.armorUpgradeTimes.Add(evolveLevel,new List<float>(){0});
			return this.armorUpgradeTimes[evolveLevel];
		}
		return null;
	}

	/// <summary>
	/// A missing level is stored with one empty DReward before the list is returned.
	/// </summary>
	public List<DReward> GetArmorUpgradeRequirement(int evolveLevel)
	{
		if(this.armorUpgradeRequirement!=null)
		{
			if(!this.armorUpgradeRequirement.ContainsKey(evolveLevel))
				this.armorUpgradeRequirement.Add(evolveLevel,new List<DReward>(){new DReward()});
			return this.armorUpgradeRequirement[evolveLevel];
		}
		return null;
	}

	public List<int> GetArmorUpgradePrestigePoint(int evolveLevel)
	{
		if(this.armorUpgradePrestigePoints!=null)
		{
			if(!this.armorUpgradePrestigePoints.ContainsKey(evolveLevel))
				this.armorUpgradePrestigePoints.Add(evolveLevel,new List<int>(){0});
			return this.armorUpgradePrestigePoints[evolveLevel];
		}
		return null;
	}

	/// <summary>
	/// Level 0 and levels past the end give 0. A missing evolve level is stored as {0} first.
	/// </summary>
	public int GetArmorUpgradePrestigePoint(int evolveLevel, int level)
	{
		if(this.armorUpgradePrestigePoints!=null)
		{
			if(!this.armorUpgradePrestigePoints.ContainsKey(evolveLevel))
				this.armorUpgradePrestigePoints.Add(evolveLevel,new List<int>(){0});
			if(this.armorUpgradePrestigePoints[evolveLevel].Count>level)
				return this.armorUpgradePrestigePoints[evolveLevel][level];
		}

		return 0;
	}

	/// <summary>
	/// Indexes the E rows in load order. An index at or past the count gives null.
	/// </summary>
	public DReward GetEvolveRequirement(int evolveLevel)
	{
		if(this.evolveRequirement.Count>evolveLevel)
			return this.evolveRequirement[evolveLevel];

		return null;
	}

	/// <summary>
	/// Gives 0 when evolveLevel is at or past the count.
	/// </summary>
	public int GetEvolvePrestigePoint(int evolveLevel)
	{
		if(this.evolvePrestigePoints.Count>evolveLevel)
			return this.evolvePrestigePoints[evolveLevel];

		return 0;
	}

	/// <summary>
	/// Each tier step is worth 1000, so tier 2 with displayOrder 15 gives 2015. Tiers stay apart as
	/// long as displayOrder is below 1000.
	/// </summary>
	public int GetSortValue()
	{
		return ((int)this.tier*1000)+this.displayOrder;
	}
	
	/// <summary>
	/// The upgrade tables and evolve lists stay null here, and only LoadVehicleDatas creates them.
	/// Until then the fuel and armor getters return null or 0.
	/// </summary>
	public VehicleDatas(int vehicleID, eTier tier, bool isPublished,
	                    DReward requirement, int requiredLevelId,
	                    string vehicleName,
	                    float timer, VehicleParameters stockParams, VehicleParametersSealed sealedParams)
	{
		this.vehicleID=vehicleID;
		this.tier=tier;
		this.isPublished=isPublished;
		
		this.Requirement=requirement;

		this.requiredLevelId=requiredLevelId;
		
		this._vehicleName=vehicleName;
		
		this.timer=timer;
		
		this.stockParameters=stockParams;
		this.stockPhysicsParameter=sealedParams;
	}

	/// <summary>
	/// Expects two sections split by '|', first vehicle rows and then upgrade rows. Each section
	/// splits into rows by ';' and each row into fields by '#'. Returns false only when there are
	/// not exactly two sections, after the list has already been cleared. A row with the wrong
	/// field count or an empty first field is skipped without notice, and the result stays true.
	/// </summary>
	public static bool LoadVehicleDatas(string balanceString)
	{
		// Loading replaces any earlier data instead of adding to it.
		datas.Clear();

		string[] mainSplit=balanceString.Trim().Split('|');
		if(mainSplit!=null && mainSplit.Length==2)
		{
			// --- VEHICLE CONFIG ---
			string[] split=mainSplit[0].Trim().Split(';');
			if(split!=null)
			{
				foreach(string val in split)
				{
					string[] currSplit = val.Trim().Split('#');
					if(currSplit!=null)
					{
						int index=0;
						// A vehicle row has 33 fields, read in a fixed order through index++.
						// Adding or moving a column means changing this count and the read order
						// together.
						if(currSplit.Length==33)
						{
							if(currSplit[index].Trim()!="")
							{
								int ID=Util_Server.Int_TryParse(currSplit[index++]);
								eTier tier=(eTier)Util_Server.Int_TryParse(currSplit[index++]);
								// This column becomes requiredLevelId in the constructor.
								int tournamentReq=Util_Server.Int_TryParse(currSplit[index++]);
								DReward reqs=new DReward();
								int costC=Util_Server.Int_TryParse(currSplit[index++]);
								// Cash counts as a cost only when the game flag allows it. The
								// token costs below are added whenever they are positive.
								if(GameDatas.USE_CASH_FOR_VEHICLE_BUY && costC>0)
									reqs.SetItemAmount(new DItem(eItemID.coin),costC);
								int costBT=Util_Server.Int_TryParse(currSplit[index++]);
								int costST=Util_Server.Int_TryParse(currSplit[index++]);
								int costGT=Util_Server.Int_TryParse(currSplit[index++]);
								if(costBT>0)
									reqs.SetItemAmount(new DItem(eItemID.token_vehicle_bronze),costBT);
								if(costST>0)
									reqs.SetItemAmount(new DItem(eItemID.token_vehicle_silver),costST);
								if(costGT>0)
									reqs.SetItemAmount(new DItem(eItemID.token_vehicle_gold),costGT);
								// Parsed as an integer and stored as a float. Forced to 0 when buy
								// timers are off.
								float sellTime=Util_Server.Int_TryParse(currSplit[index++]);
								if(!GameDatas.USE_TIMER_FOR_VEHICLE_BUY)
									sellTime=0;
								int prestigePoint=Util_Server.Int_TryParse(currSplit[index++]);
								int socketSlot=Util_Server.Int_TryParse(currSplit[index++]);
								VehicleParameters parameters=new VehicleParameters();
								VehicleParametersSealed sealParams=new VehicleParametersSealed();
								parameters.speed=Util_Server.Float_TryParse(currSplit[index++]);
								parameters.acceleration=Util_Server.Float_TryParse(currSplit[index++]);
								parameters.displaySpeed=Util_Server.Int_TryParse(currSplit[index++]);
								sealParams.turnSpeed=Util_Server.Float_TryParse(currSplit[index++]);
								sealParams.maxTurnAngle=Util_Server.Float_TryParse(currSplit[index++]);
								parameters.displayHandling=Util_Server.Int_TryParse(currSplit[index++]);
								parameters.hitSlowdown=Util_Server.Float_TryParse(currSplit[index++]);
								parameters.rageFillSpeedMultiplier=Util_Server.Int_TryParse(currSplit[index++]);
								parameters.rageDuration=Util_Server.Float_TryParse(currSplit[index++]);
								parameters.cashMul=Util_Server.Int_TryParse(currSplit[index++]);
								sealParams.drifting=Util_Server.Float_TryParse(currSplit[index++]);
								sealParams.suspension=Util_Server.Float_TryParse(currSplit[index++]);
								parameters.abilities=new DReward();
								eItemID abilType=(eItemID)Util_Server.Int_TryParse(currSplit[index++]);
								int abilLvl=Util_Server.Int_TryParse(currSplit[index++]);
								// Each of the three ability slots is added with amount 1, with the
								// level carried in the item itself; an empty slot (id 0) is skipped.
								if(abilType>eItemID.coin) parameters.abilities.AddItem(new DItem(abilType,abilLvl),1);
								eItemID abilType2=(eItemID)Util_Server.Int_TryParse(currSplit[index++]);
								int abilLvl2=Util_Server.Int_TryParse(currSplit[index++]);
								if(abilType2>eItemID.coin) parameters.abilities.AddItem(new DItem(abilType2,abilLvl2),1);
								eItemID abilType3=(eItemID)Util_Server.Int_TryParse(currSplit[index++]);
								int abilLvl3=Util_Server.Int_TryParse(currSplit[index++]);
								if(abilType3>eItemID.coin) parameters.abilities.AddItem(new DItem(abilType3,abilLvl3),1);
								int displayOrder=Util_Server.Int_TryParse(currSplit[index++]);
								bool isOnlyGift=Util_Server.Int_TryParse(currSplit[index++])==1;
								bool isOnlyIAP=Util_Server.Int_TryParse(currSplit[index++])==1;
								bool isPublished=Util_Server.Int_TryParse(currSplit[index++])==1;
								bool isEnabled=Util_Server.Int_TryParse(currSplit[index++])==1;

								// A key built from the id, e.g. id 7 gives VEHICLE_7_name.
								string vehicleName="VEHICLE_"+ID+"_name";
								VehicleDatas datas=new VehicleDatas(ID,tier,isPublished,reqs,tournamentReq,vehicleName,sellTime,parameters,sealParams);
								datas.displayOrder=displayOrder;
								datas.isOnlyGift=isOnlyGift;
								datas.isOnlyIAP=isOnlyIAP;
								datas.isEnabled=isEnabled;
								datas.prestigePoint=prestigePoint;
								datas.socketSlotCount=socketSlot;

								//UPGRADE INITS
								datas.fuelUpgradeValues=new Dictionary<int, List<float>>();
								datas.fuelUpgradeRequirement=new Dictionary<int, List<DReward>>();
								datas.fuelUpgradeTimes=new Dictionary<int, List<float>>();
								datas.fuelUpgradePrestigePoints=new Dictionary<int, List<int>>();
								
								datas.armorUpgradeValues=new Dictionary<int, List<float>>();
								datas.armorUpgradeRequirement=new Dictionary<int, List<DReward>>();
								datas.armorUpgradeTimes=new Dictionary<int, List<float>>();
								datas.armorUpgradePrestigePoints=new Dictionary<int, List<int>>();
								
								datas.evolvePrestigePoints=new List<int>();
								datas.evolveRequirement=new List<DReward>();

								VehicleDatas.datas.Add(datas);
							}
						}
					}
				}
			}
			// --- UPGRADE CONFIG ---
			split=mainSplit[1].Trim().Split(';');
			if(split!=null)
			{
				foreach(string val in split)
				{
					string[] currSplit = val.Trim().Split('#');
					if(currSplit!=null)
					{
						int index=0;
						// An upgrade row has 9 fields: vehicle id, type code, four costs (cash,
						// bronze, silver, gold), value, time and prestige points.
						if(currSplit.Length==9)
						{
							if(currSplit[index].Trim()!="")
							{
								VehicleDatas vDatas=VehicleDatas.GetVehicleDatas(Util_Server.Int_TryParse(currSplit[index++]));
								string type=currSplit[index++];
								// The exact codes F0 and A0 are tested before the Contains checks,
								// so they set a stock value instead of adding an upgrade step. The
								// four cost fields are skipped and the value field is read.
								if(type=="F0")
								{
									index++;
									index++;
									index++;
									index++;
									vDatas.stockParameters.fuel=Util_Server.Int_TryParse(currSplit[index++]);
								}
								else if(type=="A0")
								{
									index++;
									index++;
									index++;
									index++;
									vDatas.stockParameters.armor=Util_Server.Int_TryParse(currSplit[index++]);
								}
								else if(type.Contains("E"))
								{
									DReward reqs=new DReward();
									int costC=Util_Server.Int_TryParse(currSplit[index++]);
									if(GameDatas.USE_CASH_FOR_VEHICLE_UPGRADE && costC>0)
										reqs.SetItemAmount(new DItem(eItemID.coin),costC);
									int costBT=Util_Server.Int_TryParse(currSplit[index++]);
									int costST=Util_Server.Int_TryParse(currSplit[index++]);
									int costGT=Util_Server.Int_TryParse(currSplit[index++]);
									if(costBT>0)
										reqs.SetItemAmount(new DItem(eItemID.token_vehicle_bronze),costBT);
									if(costST>0)
										reqs.SetItemAmount(new DItem(eItemID.token_vehicle_silver),costST);
									if(costGT>0)
										reqs.SetItemAmount(new DItem(eItemID.token_vehicle_gold),costGT);
									vDatas.evolveRequirement.Add(reqs);
									index++;
									index++;
									int points=Util_Server.Int_TryParse(currSplit[index++]);
									vDatas.evolvePrestigePoints.Add(points);
								}
								else if(type.Contains("F"))
								{
									// The evolve level is the number after the first letter of the
									// part before any '_', minus one: F2_3 gives "2", and 2 - 1 =
									// 1.
									int level=Util_Server.Int_TryParse(type.Split('_')[0].Remove(0,1))-1;
									DReward reqs=new DReward();
									int costC=Util_Server.Int_TryParse(currSplit[index++]);
									if(GameDatas.USE_CASH_FOR_VEHICLE_UPGRADE && costC>0)
										reqs.SetItemAmount(new DItem(eItemID.coin),costC);
									int costBT=Util_Server.Int_TryParse(currSplit[index++]);
									int costST=Util_Server.Int_TryParse(currSplit[index++]);
									int costGT=Util_Server.Int_TryParse(currSplit[index++]);
									// Upgrade steps cost upgrade tokens, while vehicle buys and
									// evolves use vehicle tokens.
									if(costBT>0)
										reqs.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_bronze),costBT);
									if(costST>0)
										reqs.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_silver),costST);
									if(costGT>0)
										reqs.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_gold),costGT);
									// The first row for a level creates each list with its index-0
									// placeholder, and every row after that appends. Steps must
									// therefore be listed in order within a level.
									if(!vDatas.fuelUpgradeRequirement.ContainsKey(level))
										vDatas.fuelUpgradeRequirement.Add(level,new List<DReward>(){new DReward()});
									vDatas.fuelUpgradeRequirement[level].Add(reqs);
									if(!vDatas.fuelUpgradeValues.ContainsKey(level))
										vDatas.fuelUpgradeValues.Add(level,new List<float>(){0});
									vDatas.fuelUpgradeValues[level].Add(Util_Server.Float_TryParse(currSplit[index++]));
									if(!vDatas.fuelUpgradeTimes.ContainsKey(level))
										vDatas.fuelUpgradeTimes.Add(level,new List<float>(){0});
									// With timers off, the time field is skipped through index++
									// so that the prestige points are still read from the right
									// column.
									if(GameDatas.USE_TIMER_FOR_VEHICLE_UPGRADE)
										vDatas.fuelUpgradeTimes[level].Add(Util_Server.Float_TryParse(currSplit[index++]));
									else
									{
										vDatas.fuelUpgradeTimes[level].Add(0f);
										index++;
									}
									if(!vDatas.fuelUpgradePrestigePoints.ContainsKey(level))
										vDatas.fuelUpgradePrestigePoints.Add(level,new List<int>(){0});
									vDatas.fuelUpgradePrestigePoints[level].Add(Util_Server.Int_TryParse(currSplit[index++]));
								}
								else if(type.Contains("A"))
								{
									// Same layout and level rule as the fuel branch, filling the
									// armor tables instead.
									int level=Util_Server.Int_TryParse(type.Split('_')[0].Remove(0,1))-1;
									DReward reqs=new DReward();
									int costC=Util_Server.Int_TryParse(currSplit[index++]);
									if(GameDatas.USE_CASH_FOR_VEHICLE_UPGRADE && costC>0)
										reqs.SetItemAmount(new DItem(eItemID.coin),costC);
									int costBT=Util_Server.Int_TryParse(currSplit[index++]);
									int costST=Util_Server.Int_TryParse(currSplit[index++]);
									int costGT=Util_Server.Int_TryParse(currSplit[index++]);
									if(costBT>0)
										reqs.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_bronze),costBT);
									if(costST>0)
										reqs.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_silver),costST);
									if(costGT>0)
										reqs.SetItemAmount(new DItem(eItemID.token_vehicle_upgrade_gold),costGT);
									if(!vDatas.armorUpgradeRequirement.ContainsKey(level))
										vDatas.armorUpgradeRequirement.Add(level,new List<DReward>(){new DReward()});
									vDatas.armorUpgradeRequirement[level].Add(reqs);
									if(!vDatas.armorUpgradeValues.ContainsKey(level))
										vDatas.armorUpgradeValues.Add(level,new List<float>(){0});
									vDatas.armorUpgradeValues[level].Add(Util_Server.Float_TryParse(currSplit[index++]));
									if(!vDatas.armorUpgradeTimes.ContainsKey(level))
										vDatas.armorUpgradeTimes.Add(level,new List<float>(){0});
									if(GameDatas.USE_TIMER_FOR_VEHICLE_UPGRADE)
										vDatas.armorUpgradeTimes[level].Add(Util_Server.Float_TryParse(currSplit[index++]));
									else
									{
										vDatas.armorUpgradeTimes[level].Add(0f);
										index++;
									}
									if(!vDatas.armorUpgradePrestigePoints.ContainsKey(level))
										vDatas.armorUpgradePrestigePoints.Add(level,new List<int>(){0});
									vDatas.armorUpgradePrestigePoints[level].Add(Util_Server.Int_TryParse(currSplit[index++]));
								}
							}
						}
					}
				}
			}
		}
		else
			return false;
		
		return true;
	}

	/// <summary>
	/// Evolving is possible when the armor table holds the next evolve level. Fuel rows are not
	/// checked.
	/// </summary>
	public bool IsEvolveEnabled(int evolveLevel)
	{
		return this.armorUpgradeValues.ContainsKey(evolveLevel+1);
	}
	
	public bool IsPublished()
	{
		return this.isPublished;
	}
	
	/// <summary>
	/// An unpublished vehicle is never enabled. Otherwise a matching live-ops entry decides, and
	/// isEnabled is used only when no such entry exists.
	/// </summary>
	public bool IsEnabled(DateTime serverTimeNow)
	{
		if(!isPublished)
			return false;

		LiveOpsDatas liveDatas=LiveOpsDatas.Get(LiveOpsDatas.eType.vehicle,this.vehicleID);
		if(liveDatas!=null)
		{
			return LiveOpsDatas.IsActiveNow(liveDatas,serverTimeNow);
		}

		return this.isEnabled;
	}

	/// <summary>
	/// A linear search that returns the first match, or null when no vehicle has this id.
	/// </summary>
	public static VehicleDatas GetVehicleDatas(int vehicleId)
	{
		if(datas!=null)
		{
			foreach(VehicleDatas data in datas)
			{
				if(data.vehicleID==vehicleId)
					return data;
			}
		}
		return null;
	}

	/// <summary>
	/// Sorts the shared datas list in place and returns that same list, so the stored order changes
	/// for every caller.
	/// </summary>
	public static List<VehicleDatas> GetSortedVehicleDatas()
	{
		List<VehicleDatas> returnList=datas;

		// --- SORT BY TIER, THEN BY SortValue() ---
		returnList.Sort((VehicleDatas v1, VehicleDatas v2)=>
		                {
			
			// Within one tier, GetSortValue differs only by displayOrder, so this branch orders by
			// displayOrder.
			if(v1.tier!=v2.tier)
				return v1.tier.CompareTo(v2.tier);
			else
				return v1.GetSortValue().CompareTo(v2.GetSortValue());
		});

		return returnList;
	}

	/// <summary>
	/// Shared by all loaders and lookups. Only LoadVehicleDatas fills it.
	/// </summary>
	public static List<VehicleDatas> datas=new List<VehicleDatas>();
}
