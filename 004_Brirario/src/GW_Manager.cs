/*
 * Computes guild-war battle stats for two sides and simulates fights between them.
 * GW_Manager.GetBattleHpAndAP turns vehicle and weapon upgrade levels into base HP and AP, then
 * scales them through layered item modifiers parsed from ';'-separated strings that the Append
 * helpers build. GetBattleChance wraps the resulting HPAndAPData in two Fighter objects and runs
 * BattleInternal repeatedly to estimate win rate, damage and war points. Fighter holds mutable
 * per-battle state (hit points and dodge, critical and counter chances) that its items set up once
 * and ResetBaseValues restores between runs. BattleEvent snapshots that state when logging is on.
 */
using System;
using System.Collections.Generic;
using DradeLix.Enums;

/// <summary>
/// Static helpers only; the class has no fields, so nothing is shared between calls.
/// </summary>
public class GW_Manager
{
	/// <summary>
	/// Computes one side alone by running the two-sided calculation with an empty defender (id -1,
	/// zero levels, no attack bonus, null item strings) and keeping index 0. The defender slot
	/// still serves as index 0's opponent for targeted modifiers, so tier or collection bonuses
	/// apply only if the lookups for id -1 return data.
	/// </summary>
	public static HPAndAPData GetBaseHpAndAP(int v_id, int v_evolveLevel, int v_fuelLevel, int v_armorLevel, int w_id, int w_evolveLevel, int w_damageLevel, int w_reloadLevel, bool useAttackBonus, string items_vehicle_abilities, string items_weapon_abilities = null, string items_vehicle_sockets = null, string items_weapon_sockets = null, string items_guildwar = null, string items_building = null, string items_player = null, float warProgress = 0f, Balance balance = null)
	{
		HPAndAPData[] datas = GetBattleHpAndAP(v_id, v_evolveLevel, v_fuelLevel, v_armorLevel, w_id, w_evolveLevel, w_damageLevel, w_reloadLevel, useAttackBonus, items_vehicle_abilities, items_weapon_abilities, items_vehicle_sockets, items_weapon_sockets, items_guildwar, items_building, items_player,
														  -1, 0, 0, 0, -1, 0, 0, 0, false, null, null, null, null, null, null, null, warProgress, balance);

		return datas[0];
	}

	/// <summary>
	/// Returns two results, index 0 for the attacker and 1 for the defender. Each side starts from
	/// (armor + fuel) and (damage + reload) upgrade values scaled by global multipliers, then
	/// passes through the ability, socket, central-building, guild, building and player layers in
	/// that order, each applying value = (int)(value * Mul) + Add. Because each layer truncates and
	/// then adds, reordering layers changes results. Example: armor 100, fuel 50 and HP multiplier
	/// 2 give 300; an ability HPMul of 1.5 with HPAdd 5 then gives 455.
	/// </summary>
	public static HPAndAPData[] GetBattleHpAndAP(int v_id_attacker, int v_evolveLevel_attacker, int v_fuelLevel_attacker, int v_armorLevel_attacker, int w_id_attacker, int w_evolveLevel_attacker, int w_damageLevel_attacker, int w_reloadLevel_attacker, bool useAttackBonus_attacker, string items_attacker_vehicle_abilities, string items_attacker_weapon_abilities, string items_attacker_vehicle_sockets, string items_attacker_weapon_sockets, string items_attacker_guildwar, string items_attacker_building, string items_attacker_player,
													 int v_id_defender, int v_evolveLevel_defender, int v_fuelLevel_defender, int v_armorLevel_defender, int w_id_defender, int w_evolveLevel_defender, int w_damageLevel_defender, int w_reloadLevel_defender, bool useAttackBonus_defender, string items_defender_vehicle_abilities, string items_defender_weapon_abilities, string items_defender_vehicle_sockets, string items_defender_weapon_sockets, string items_defender_guildwar, string items_defender_building, string items_defender_player, float warProgress, Balance balance = null)
	{
		// Slot 0 is the attacker and slot 1 the defender throughout; each side's modifiers read
		// the other slot as its opponent.
		VehicleDatas[] vehicleDatas = new VehicleDatas[2];
		WeaponDatas[] weaponDatas = new WeaponDatas[2];

		float globalMultiplierHP = 1f;
		float globalMultiplierAP = 1f;

		// These stay at 1 unless the side's useAttackBonus flag is set.
		float attackMultiplierAttacker = 1f;
		float attackMultiplierDefender = 1f;

		float attackPercentageMin = 1f;
		float attackPercentageMax = 1f;

		// With a Balance, ids missing from its dictionaries leave null data; without one, the
		// static lookups and GameDatas values are used instead.
		if(balance != null)
		{
			vehicleDatas[0] = balance._VehicleDatas.ContainsKey(v_id_attacker) ? balance._VehicleDatas[v_id_attacker] : null;
			weaponDatas[0] = balance._WeaponDatas.ContainsKey(w_id_attacker) ? balance._WeaponDatas[w_id_attacker] : null;
			vehicleDatas[1] = balance._VehicleDatas.ContainsKey(v_id_defender) ? balance._VehicleDatas[v_id_defender] : null;
			weaponDatas[1] = balance._WeaponDatas.ContainsKey(w_id_defender) ? balance._WeaponDatas[w_id_defender] : null;

			globalMultiplierHP = balance._GeneralDatas[170];
			globalMultiplierAP = balance._GeneralDatas[171];

			attackPercentageMin = balance._GeneralDatas[150];
			attackPercentageMax = balance._GeneralDatas[151];
		}
		else
		{
			vehicleDatas[0] = VehicleDatas.GetVehicleDatas(v_id_attacker);
			weaponDatas[0] = WeaponDatas.GetDatas(w_id_attacker);
			vehicleDatas[1] = VehicleDatas.GetVehicleDatas(v_id_defender);
			weaponDatas[1] = WeaponDatas.GetDatas(w_id_defender);

			globalMultiplierHP = GameDatas.GUILD_WAR_HP_MULTILIER;
			globalMultiplierAP = GameDatas.GUILD_WAR_AP_MULTILIER;

			attackPercentageMin = GameDatas.GUILD_WAR_BUILDING_ATTACK_BONUS_0_PERCENT;
			attackPercentageMax = GameDatas.GUILD_WAR_BUILDING_ATTACK_BONUS_1_PERCENT;
		}

		HPAndAPData[] ret = new HPAndAPData[2];

		if(vehicleDatas == null || weaponDatas == null)
		{
			return ret;
		}

		float[] armorValue = new float[2];
		float[] fuelValue = new float[2];
		float[] damageValue = new float[2];
		float[] reloadValue = new float[2];

		// A null vehicle or weapon leaves its two upgrade values at 0, so that side's HP or AP
		// base is 0 before modifiers.
		if(vehicleDatas[0] != null)
		{
			armorValue[0] = vehicleDatas[0].GetArmorUpgradeValue(v_evolveLevel_attacker, v_armorLevel_attacker);
			fuelValue[0] = vehicleDatas[0].GetFuelUpgradeValue(v_evolveLevel_attacker, v_fuelLevel_attacker);
		}

		if(weaponDatas[0] != null)
		{
			damageValue[0] = weaponDatas[0].GetDamageUpgradeValue(w_evolveLevel_attacker, w_damageLevel_attacker);
			reloadValue[0] = weaponDatas[0].GetCooldownUpgradeValue(w_evolveLevel_attacker, w_reloadLevel_attacker);
		}

		if(vehicleDatas[1] != null)
		{
			armorValue[1] = vehicleDatas[1].GetArmorUpgradeValue(v_evolveLevel_defender, v_armorLevel_defender);
			fuelValue[1] = vehicleDatas[1].GetFuelUpgradeValue(v_evolveLevel_defender, v_fuelLevel_defender);
		}

		if(weaponDatas[1] != null)
		{
			damageValue[1] = weaponDatas[1].GetDamageUpgradeValue(w_evolveLevel_defender, w_damageLevel_defender);
			reloadValue[1] = weaponDatas[1].GetCooldownUpgradeValue(w_evolveLevel_defender, w_reloadLevel_defender);
		}

		// The bonus interpolates linearly between the min and max percentages by warProgress.
		// Example: min 10, max 30 and warProgress 0.5 give 1 + (10 + 0.5 * 20) / 100 = 1.2. It
		// scales AP only, after the socket layer and before the guild layer.
		if(useAttackBonus_attacker)
		{
			attackMultiplierAttacker = 1f + ((attackPercentageMin + warProgress * (attackPercentageMax - attackPercentageMin)) / 100f);
		}

		if(useAttackBonus_defender)
		{
			attackMultiplierDefender = 1f + ((attackPercentageMin + warProgress * (attackPercentageMax - attackPercentageMin)) / 100f);
		}

		// Vehicle and weapon strings are merged with ';' so that each layer is parsed in one
		// GetItemModifiers call. When both parts are null the result stays null, which yields
		// neutral modifiers.
		string items_attacker = AppendString(items_attacker_vehicle_abilities, items_attacker_weapon_abilities);
		string items_attacker_sockets = AppendString(items_attacker_vehicle_sockets, items_attacker_weapon_sockets);
		string items_defender = AppendString(items_defender_vehicle_abilities, items_defender_weapon_abilities);
		string items_defender_sockets = AppendString(items_defender_vehicle_sockets, items_defender_weapon_sockets);

		ret[0] = new HPAndAPData();
		ret[1] = new HPAndAPData();

		// The cast truncates after scaling: 150 * 1.5 gives 225, but 151 * 1.5 = 226.5 becomes
		// 226.
		ret[0].HP = (int)((armorValue[0] + fuelValue[0]) * globalMultiplierHP);
		
		ret[0].AP = (int)((damageValue[0] + reloadValue[0]) * globalMultiplierAP);
		
		ret[0].Armor = (int)armorValue[0];
		ret[0].Fuel = (int)fuelValue[0];
		ret[0].Damage = (int)damageValue[0];
		ret[0].Reload = (int)reloadValue[0];

		// GeneralHP and GeneralAP keep the stats after the global multipliers and before any item
		// layer, because HP and AP are overwritten layer by layer below.
		ret[0].GeneralHP = ret[0].HP;
		ret[0].GeneralAP = ret[0].AP;

		ret[1].HP = (int)((armorValue[1] + fuelValue[1]) * globalMultiplierHP);
		
		ret[1].AP = (int)((damageValue[1] + reloadValue[1]) * globalMultiplierAP);
		
		ret[1].Armor = (int)armorValue[1];
		ret[1].Fuel = (int)fuelValue[1];
		ret[1].Damage = (int)damageValue[1];
		ret[1].Reload = (int)reloadValue[1];

		ret[1].GeneralHP = ret[1].HP;
		ret[1].GeneralAP = ret[1].AP;

		// Reused for every layer. Each GetItemModifiers call returns a new [HPAdd, APAdd, HPMul,
		// APMul] array, which is copied into the matching fields before the next call.
		float[] modifiers = null;

		//Calc attacker ABILITY modifiers
		 
		modifiers = GetItemModifiers(items_attacker, vehicleDatas[1], weaponDatas[1]);

		ret[0].AbilityHPAdd = (int) (modifiers[0]);
		ret[0].AbilityAPAdd = (int) (modifiers[1]);
		ret[0].AbilityHPMul = modifiers[2];
		ret[0].AbilityAPMul = modifiers[3];
		 
		//Calc defender ABILITY modifiers
		 
		modifiers = GetItemModifiers(items_defender, vehicleDatas[0], weaponDatas[0]);
		 
		ret[1].AbilityHPAdd = (int) (modifiers[0]);
		ret[1].AbilityAPAdd = (int) (modifiers[1]);
		ret[1].AbilityHPMul = modifiers[2];
		ret[1].AbilityAPMul = modifiers[3];

		//Calc attacker total HP&AP
		ret[0].HP = ((int)((ret[0].HP) * ret[0].AbilityHPMul)) + ret[0].AbilityHPAdd;
		ret[0].AP = ((int)((ret[0].AP) * ret[0].AbilityAPMul)) + ret[0].AbilityAPAdd;
		 
		//Calc defender total HP&AP
		ret[1].HP = ((int)((ret[1].HP) * ret[1].AbilityHPMul)) + ret[1].AbilityHPAdd;
		ret[1].AP = ((int)((ret[1].AP) * ret[1].AbilityAPMul)) + ret[1].AbilityAPAdd;

		//Calc attacker SOCKET modifiers
		 
		modifiers = GetItemModifiers(items_attacker_sockets, vehicleDatas[1], weaponDatas[1]);

		ret[0].SocketHPAdd = (int) (modifiers[0]);
		ret[0].SocketAPAdd = (int) (modifiers[1]);
		ret[0].SocketHPMul = modifiers[2];
		ret[0].SocketAPMul = modifiers[3];
		 
		//Calc defender SOCKET modifiers
		 
		modifiers = GetItemModifiers(items_defender_sockets, vehicleDatas[0], weaponDatas[0]);
		 
		ret[1].SocketHPAdd = (int) (modifiers[0]);
		ret[1].SocketAPAdd = (int) (modifiers[1]);
		ret[1].SocketHPMul = modifiers[2];
		ret[1].SocketAPMul = modifiers[3];

		//Calc attacker total HP&AP
		ret[0].HP = ((int)((ret[0].HP) * ret[0].SocketHPMul)) + ret[0].SocketHPAdd;
		ret[0].AP = ((int)((ret[0].AP) * ret[0].SocketAPMul)) + ret[0].SocketAPAdd;
		 
		//Calc defender total HP&AP
		ret[1].HP = ((int)((ret[1].HP) * ret[1].SocketHPMul)) + ret[1].SocketHPAdd;
		ret[1].AP = ((int)((ret[1].AP) * ret[1].SocketAPMul)) + ret[1].SocketAPAdd;

		// The central-building multiplier scales AP only and has no additive part; it is stored on
		// the result so the breakdown shows it.
		ret[0].CentralBuildingAPMul = attackMultiplierAttacker;
		ret[1].CentralBuildingAPMul = attackMultiplierDefender;
		 
		// This also truncates: AP 101 with a multiplier of 1.2 gives 121.
		ret[0].AP = (int) (ret[0].AP * ret[0].CentralBuildingAPMul);
		ret[1].AP = (int) (ret[1].AP * ret[1].CentralBuildingAPMul);

		//Calc attacker GUILD modifiers
		 
		modifiers = GetItemModifiers(items_attacker_guildwar, vehicleDatas[1], weaponDatas[1], balance);

		// The guild layer is the only one whose GetItemModifiers call receives balance. The
		// ability, socket, building and player layers look items up through ItemDatas.GetDatas
		// even when a Balance was supplied.
		ret[0].GuildHPAdd = (int) (modifiers[0]);
		ret[0].GuildAPAdd = (int) (modifiers[1]);
		ret[0].GuildHPMul = modifiers[2];
		ret[0].GuildAPMul = modifiers[3];
		 
		//Calc defender GUILD modifiers
		 
		modifiers = GetItemModifiers(items_defender_guildwar, vehicleDatas[0], weaponDatas[0], balance);
		 
		ret[1].GuildHPAdd = (int) (modifiers[0]);
		ret[1].GuildAPAdd = (int) (modifiers[1]);
		ret[1].GuildHPMul = modifiers[2];
		ret[1].GuildAPMul = modifiers[3];

		//Calc attacker total HP&AP
		ret[0].HP = ((int)((ret[0].HP) * ret[0].GuildHPMul)) + ret[0].GuildHPAdd;
		ret[0].AP = ((int)((ret[0].AP) * ret[0].GuildAPMul)) + ret[0].GuildAPAdd;
		 
		//Calc defender total HP&AP
		ret[1].HP = ((int)((ret[1].HP) * ret[1].GuildHPMul)) + ret[1].GuildHPAdd;
		ret[1].AP = ((int)((ret[1].AP) * ret[1].GuildAPMul)) + ret[1].GuildAPAdd;

		//Calc attacker BUILDING modifiers
		 
		modifiers = GetItemModifiers(items_attacker_building, vehicleDatas[1], weaponDatas[1]);

		ret[0].BuildingHPAdd = (int) (modifiers[0]);
		ret[0].BuildingAPAdd = (int) (modifiers[1]);
		ret[0].BuildingHPMul = modifiers[2];
		ret[0].BuildingAPMul = modifiers[3];
		 
		//Calc defender BUILDING modifiers
		 
		modifiers = GetItemModifiers(items_defender_building, vehicleDatas[0], weaponDatas[0]);
		 
		ret[1].BuildingHPAdd = (int) (modifiers[0]);
		ret[1].BuildingAPAdd = (int) (modifiers[1]);
		ret[1].BuildingHPMul = modifiers[2];
		ret[1].BuildingAPMul = modifiers[3];

		//Calc attacker total HP&AP
		ret[0].HP = ((int)((ret[0].HP) * ret[0].BuildingHPMul)) + ret[0].BuildingHPAdd;
		ret[0].AP = ((int)((ret[0].AP) * ret[0].BuildingAPMul)) + ret[0].BuildingAPAdd;
		 
		//Calc defender total HP&AP
		ret[1].HP = ((int)((ret[1].HP) * ret[1].BuildingHPMul)) + ret[1].BuildingHPAdd;
		ret[1].AP = ((int)((ret[1].AP) * ret[1].BuildingAPMul)) + ret[1].BuildingAPAdd;

		//Calc attacker PLAYER modifiers
		 
		modifiers = GetItemModifiers(items_attacker_player, vehicleDatas[1], weaponDatas[1]);

		ret[0].PlayerHPAdd = (int) (modifiers[0]);
		ret[0].PlayerAPAdd = (int) (modifiers[1]);
		ret[0].PlayerHPMul = modifiers[2];
		ret[0].PlayerAPMul = modifiers[3];
		 
		//Calc defender PLAYER modifiers
		 
		modifiers = GetItemModifiers(items_defender_player, vehicleDatas[0], weaponDatas[0]);
		 
		ret[1].PlayerHPAdd = (int) (modifiers[0]);
		ret[1].PlayerAPAdd = (int) (modifiers[1]);
		ret[1].PlayerHPMul = modifiers[2];
		ret[1].PlayerAPMul = modifiers[3];

		//Calc attacker total HP&AP
		ret[0].HP = ((int)((ret[0].HP) * ret[0].PlayerHPMul)) + ret[0].PlayerHPAdd;
		ret[0].AP = ((int)((ret[0].AP) * ret[0].PlayerAPMul)) + ret[0].PlayerAPAdd;
		 
		//Calc defender total HP&AP
		ret[1].HP = ((int)((ret[1].HP) * ret[1].PlayerHPMul)) + ret[1].PlayerHPAdd;
		ret[1].AP = ((int)((ret[1].AP) * ret[1].PlayerAPMul)) + ret[1].PlayerAPAdd;

		return ret;
	}

	/// <summary>
	/// Parses entries in the form "itemID#specialID#amount" separated by ';' and sums their effects
	/// into [HPAdd, APAdd, HPMul, APMul]. Null or empty input, entries with fewer than three fields
	/// and items whose lookup fails all leave the defaults {0, 0, 1, 1}. Percentage points become
	/// multipliers as 1 + sum / 100, so entries of 5 and 10 give 1.15.
	/// </summary>
	public static float[] GetItemModifiers(string items, VehicleDatas vd_opponent, WeaponDatas wd_oppponent, Balance balance = null)
	{
		// modifierHPMul and modifierAPMul collect flat values that end up in ret[0] and ret[1];
		// the Perc pair collects percentage points for ret[2] and ret[3].
		float modifierHPMul = 0f;
		float modifierAPMul = 0f;
		float modifierHPMulPerc = 0f;
		float modifierAPMulPerc = 0f;

		float[] ret = new float[4] {0f, 0f, 1f, 1f};

		if(items != null)
		{
			string[] itemss = items.Split(';');
			if(itemss != null)
			{
				int len = itemss.Length;
				for(int i = 0; i < len; ++i)
				{
					// Fields after the third are ignored; an entry with fewer than three fields is
					// skipped.
					string[] item = itemss[i].Split('#');
					if(item != null && item.Length > 2)
					{
						int itemID = Util_Server.Int_TryParse(item[0]);
						int specialID = Util_Server.Int_TryParse(item[1]);
						int amount = Util_Server.Int_TryParse(item[2]);
						// With a Balance, a key missing from balance._ItemDatas returns null and
						// the entry is skipped.
						ItemDatas id = GetItemDatas(itemID, specialID, balance);
						if(id != null)
						{
							// The switch uses the looked-up id.ItemID. Item kinds not listed here
							// add nothing; Fighter reads the chance-based items on its own.
							switch(id.ItemID)
							{
							// ExtraParams[1] is the value, ExtraParams[2] an opponent vehicle tier
							// and ExtraParams[3] an opponent weapon collection. When both targets
							// are 0 the value applies unconditionally, and each of the three
							// checks adds it independently; a null opponent skips its check.
							// Example: value 20 with tier 3 against an opponent of tier 3 and
							// collection 5 adds 20. None of the four modifier_battle cases reads
							// amount.
							case eItemID.modifier_battle_hitPointAdd:
							{
								if(id.ExtraParams[2] == 0 && id.ExtraParams[3] == 0)
								{
									modifierHPMul += (id.ExtraParams[1]);
								}

								if(vd_opponent != null && (int)vd_opponent.tier == id.ExtraParams[2])
								{
									modifierHPMul += (id.ExtraParams[1]);
								}

								if(wd_oppponent != null && (int)wd_oppponent.collection == id.ExtraParams[3])
								{
									modifierHPMul += (id.ExtraParams[1]);
								}

								break;
							}
							// Same targeting rules as the hit-point case, summed into the flat AP
							// total.
							case eItemID.modifier_battle_attackAdd:
							{
								if(id.ExtraParams[2] == 0 && id.ExtraParams[3] == 0)
								{
									modifierAPMul += (id.ExtraParams[1]);
								}

								if(vd_opponent != null && (int)vd_opponent.tier == id.ExtraParams[2])
								{
									modifierAPMul += (id.ExtraParams[1]);
								}

								if(wd_oppponent != null && (int)wd_oppponent.collection == id.ExtraParams[3])
								{
									modifierAPMul += (id.ExtraParams[1]);
								}

								break;
							}
							// Same targeting rules, summed as HP percentage points.
							case eItemID.modifier_battle_hitPointPercentage:
							{
								if(id.ExtraParams[2] == 0 && id.ExtraParams[3] == 0)
								{
									modifierHPMulPerc += (id.ExtraParams[1]);
								}

								if(vd_opponent != null && (int)vd_opponent.tier == id.ExtraParams[2])
								{
									modifierHPMulPerc += (id.ExtraParams[1]);
								}

								if(wd_oppponent != null && (int)wd_oppponent.collection == id.ExtraParams[3])
								{
									modifierHPMulPerc += (id.ExtraParams[1]);
								}

								break;
							}
							case eItemID.modifier_battle_attackPercentage:
							{
								if(id.ExtraParams[2] == 0 && id.ExtraParams[3] == 0)
								{
									modifierAPMulPerc += (id.ExtraParams[1]);
								}

								if(vd_opponent != null && (int)vd_opponent.tier == id.ExtraParams[2])
								{
									modifierAPMulPerc += (id.ExtraParams[1]);
								}

								if(wd_oppponent != null && (int)wd_oppponent.collection == id.ExtraParams[3])
								{
									modifierAPMulPerc += (id.ExtraParams[1]);
								}

								break;
							}
							// Guild-war entries ignore targeting and scale by amount.
							// ExtraParams[1] of 5 with amount 3 adds 15 points, giving an HPMul of
							// 1.15 if nothing else applies.
							case eItemID.guild_war_hitpointPercentage:
							{
								modifierHPMulPerc += (id.ExtraParams[1] * amount);
								break;
							}
							case eItemID.guild_war_attackPercentage:
							{
								modifierAPMulPerc += (id.ExtraParams[1] * amount);
								break;
							}
							}
						}
					}
				}
			}
		}

		ret[0] = modifierHPMul;
		ret[1] = modifierAPMul;
		// Negative sums shrink the stat: -20 points give 0.8.
		ret[2] = 1f + (modifierHPMulPerc / 100f);
		ret[3] = 1f + (modifierAPMulPerc / 100f);
		return ret;
	}

	/// <summary>
	/// With a Balance, the item is resolved through GetItemUniqueKey in its dictionary, and a
	/// missing key returns null; without one, the static ItemDatas.GetDatas is used.
	/// </summary>
	private static ItemDatas GetItemDatas(int itemID, int specialID, Balance balance = null)
	{
		if(balance != null)
		{
			string key = balance.GetItemUniqueKey(itemID, specialID);
			if(balance._ItemDatas.ContainsKey(key))
			{
				return balance._ItemDatas[key];
			}
		}
		else
		{
			return ItemDatas.GetDatas((eItemID)itemID, specialID);
		}
		return null;
	}
    
	/// <summary>
	/// Writes one entry in the "itemID#specialID#amount" form that GetItemModifiers and Fighter
	/// parse, adding ';' only when ret already has content. A null item leaves ret unchanged, and
	/// string concatenation treats a null ret as empty.
	/// </summary>
	private static string AppendItemString(string ret, DItem item, int amount)
	{
		if(item != null)
		{
			if(ret == null || ret == string.Empty)
			{
				ret += ((int)item.ItemID) + "#" + item.SpecialID + "#" + amount;
			}
			else
			{
				ret += ";" + ((int)item.ItemID) + "#" + item.SpecialID + "#" + amount;
			}
		}
		return ret;
	}

	/// <summary>
	/// Joins two ';'-separated lists. If ret is null or empty the result is newStr itself, possibly
	/// null; a null newStr returns ret as it was. An empty newStr after content leaves a trailing
	/// ';', and both parsers skip the resulting empty entry.
	/// </summary>
	public static string AppendString(string ret, string newStr)
	{
		if(ret == null || ret == string.Empty)
		{
			ret = newStr;
		}
		else if(newStr != null)
		{
			ret += ";" + newStr;
		}
		return ret;
	}

	/// <summary>
	/// Writes one entry per non-null key, using the dictionary value as the amount.
	/// </summary>
	public static string AppendItemString(string ret, Dictionary<DItem, int> items)
	{
		if(items != null)
		{
			foreach(KeyValuePair<DItem, int> item in items)
			{
				if(item.Key != null)
				{
					ret = AppendItemString(ret, item.Key, item.Value);
				}
			}
		}
		return ret;
	}


	/// <summary>
	/// Each socketed item is written once with amount 1; the int keys are not written.
	/// </summary>
	public static string AppendSocketItemString(string ret, Dictionary<int, DSocketable> items)
	{
		if(items != null)
		{
			foreach(KeyValuePair<int, DSocketable> item in items)
			{
				if(item.Value != null)
				{
					ret = AppendItemString(ret, item.Value, 1);
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Appends to whatever ret already holds, in this order: guild, building, vehicle abilities,
	/// weapon abilities, vehicle sockets, weapon sockets.
	/// </summary>
	public static string AppendAllItemString(string ret, Dictionary<DItem, int> guildItems, Dictionary<DItem, int> buildingItems, Dictionary<int, DSocketable> vehicleSocketItems, Dictionary<int, DSocketable> weaponSocketItems, Dictionary<DItem, int> vehicleAbilities, Dictionary<DItem, int> weaponAbilities)
	{
		ret = AppendItemString(ret, guildItems);
		ret = AppendItemString(ret, buildingItems);
		ret = AppendItemString(ret, vehicleAbilities);
		ret = AppendItemString(ret, weaponAbilities);
		ret = AppendSocketItemString(ret, vehicleSocketItems);
		ret = AppendSocketItemString(ret, weaponSocketItems);
		return ret;
	}

	/// <summary>
	/// Returns [turn points, HP points, streak bonus, total]. Turn points are turn times general
	/// data 145. HP points are remainingHP times general data 173 percent. The streak bonus is
	/// consecutiveWins times general data 174, taken as a percentage of the first two. With values
	/// 10, 50 and 5, a win in 3 turns with 200 HP left and 2 consecutive wins gives 30, 100, 13 and
	/// 143; each cast truncates.
	/// </summary>
	public static int[] GetWarPoints(int turn, int remainingHP, int consecutiveWins, Balance balance)
	{
		int[] wpData = new int[4];

		wpData[0] = (turn * balance.GetGeneralData(145));
		wpData[1] = (int)(remainingHP * balance.GetGeneralData(173) / 100f);
		wpData[2] = (int)((wpData[0] + wpData[1]) * (consecutiveWins * balance.GetGeneralData(174)) / 100f);
		wpData[3] = wpData[0] + wpData[1] + wpData[2];
		return wpData;
	}

	/// <summary>
	/// Records both fighters' current HP and chances. eventlist must be non-null, which is why
	/// every caller checks DoLog first.
	/// </summary>
	private static void LogBattleEvent(Fighter attacker, Fighter defender, List<BattleEvent> eventlist, eCutScene battleEvent)
	{
		BattleEvent be = new BattleEvent(attacker, defender, battleEvent);
		eventlist.Add(be);
	}

	/// <summary>
	/// Simulates one fight until a fighter's HP reaches 0, changing both Fighter objects in place,
	/// so callers must reset them between runs. F1 always strikes F2 and the two swap after each
	/// strike, so the attacker acts first and the sides alternate. On an attacker win, remainingHP
	/// and totalDamage both equal the attacker's final HP; otherwise both are 0 and attackerWon is
	/// false. The event list is returned only when DoLog is true, otherwise null.
	/// </summary>
	public static List<BattleEvent> BattleInternal(Fighter Attacker, Fighter Defender, Balance balance, out int turns, out int totalDamage, out bool attackerWon, out int remainingHP, bool DoLog = false)
	{
		List<BattleEvent> evlist = null;

		if(DoLog)
		{
			evlist = new List<BattleEvent>();
		}

		// A critical hit scales damage by 1 + criticalMultiplier / 100: 100 AP with a value of 50
		// becomes 150.
		float criticalMultiplier = balance.GetGeneralData(189);

		int turnLimit = balance.GetGeneralData(175);
		int turnTimeReductionPercent = balance.GetGeneralData(176);

		Fighter F1 = Attacker;
		Fighter F2 = Defender;

		Fighter Winner = null;

		turns = 0;
		// From the turn limit on, both sides lose this fraction of HP each turn; a 10 percent
		// reduction turns 500 HP into 450.
		float turnTimeReductionMultiplier = (100 - turnTimeReductionPercent) / 100.0f;

		int attackerMaxHitPoint = F1.HitPoints;
		int defenderMaxHitPoint = F2.HitPoints;

		while(true)
		{
			// Turns are counted only when the original attacker is about to strike, so one turn
			// covers an attacker strike plus the following defender strike.
			if((object)Attacker == (object)F1)
			{
				turns++;

				// The reduction repeats at the start of every turn from turnLimit onward and
				// compounds: 500 becomes 450, then 405.
				if(turns >= turnLimit)
				{
					F1.HitPoints = (int)Math.Round((double)(turnTimeReductionMultiplier * F1.HitPoints));
					F2.HitPoints = (int)Math.Round((double)(turnTimeReductionMultiplier * F2.HitPoints));

					if(DoLog)
					{
						LogBattleEvent(Attacker, Defender, evlist, eCutScene.SUDDEN_DEATH);
					}
				}
			}

			// A dodge cancels the whole strike, with no damage, critical roll or counter. The
			// dodger then gains its after-dodge critical bonus, and the striker gains its
			// after-enemy-dodge HP.
			bool isDodgeF2 = F2.HasDodge();

			if(isDodgeF2)
			{
				if(DoLog)
				{
					// In event names, A is always the original attacker and B the original
					// defender, whichever fighter is striking; every snapshot passes Attacker and
					// Defender in that order.
					LogBattleEvent(Attacker, Defender, evlist, ((object)F1 == (object)Attacker) ? eCutScene.A_ATTACK_B_AND_B_DODGE : eCutScene.B_ATTACK_A_AND_A_DODGE);
				}
				F2.RecalcCritChanceAfterDodge();
				F1.RecalcHpAfterEnemyDodge();
			}
			else
			{
				int tmpAttackPointF1 = F1.GetAttackPoint();
				bool isCriticalHit = F1.HasCriticalHit();

				if(isCriticalHit)
				{
					// Math.Round on a double rounds halves to even, so 2.5 becomes 2.
					tmpAttackPointF1 = (int)Math.Round((double)(tmpAttackPointF1 * ((criticalMultiplier / 100.0f) + 1.0f)));
				}

				// HP is clamped at 0, so a killing blow never leaves negative HP in snapshots or
				// results.
				F2.HitPoints = Math.Max(F2.HitPoints - tmpAttackPointF1, 0);

				if(F2.HitPoints <= 0)
				{
					if(isCriticalHit)
					{
						if(DoLog)
						{
							LogBattleEvent(Attacker, Defender, evlist, ((object)F1 == (object)Attacker) ? eCutScene.A_CRITICALHIT_KILL_B : eCutScene.B_CRITICALHIT_KILL_A);
						}
					}
					else
					{
						if(DoLog)
						{
							LogBattleEvent(Attacker, Defender, evlist, ((object)F1 == (object)Attacker) ? eCutScene.A_KILL_B : eCutScene.B_KILL_A);
						}
					}
					Winner = F1;
					break;
				}

				// A counter is rolled only after a non-critical hit, and only when the target
				// survived it.
				bool isCounterAttack = false;

				if(!isCriticalHit)
				{
					isCounterAttack = F2.HasCounterAttack();
				}

				if(isCounterAttack)
				{
					// Reuses the variable for the counter damage; the counter rolls its own
					// scatter but can never be critical.
					tmpAttackPointF1 = F2.GetAttackPoint();
					F1.HitPoints = Math.Max(F1.HitPoints - tmpAttackPointF1, 0);

					if(F1.HitPoints <= 0)
					{
						if(DoLog)
						{
							LogBattleEvent(Attacker, Defender, evlist, ((object)F1 == (object)Attacker) ? eCutScene.A_ATTACK_B_AND_B_COUNTERATTACK_KILL_A : eCutScene.B_ATTACK_A_AND_A_COUNTERATTACK_KILL_B);
						}
						Winner = F2;
						break;
					}
				}

				// A critical hit raises the target's counter chance by its after-crit bonus for
				// later strikes.
				if(isCriticalHit)
				{
					if(DoLog)
					{
						LogBattleEvent(Attacker, Defender, evlist, ((object)F1 == (object)Attacker) ? eCutScene.A_CRITICALHIT_B : eCutScene.B_CRITICALHIT_A);
					}
					F2.RecalcCounterAttackChanceAfterCritical();
				}
				else if(isCounterAttack)
				{
					if(DoLog)
					{
						LogBattleEvent(Attacker, Defender, evlist, ((object)F1 == (object)Attacker) ? eCutScene.A_ATTACK_B_AND_B_COUNTERATTACK_A : eCutScene.B_ATTACK_A_AND_A_COUNTERATTACK_B);
					}
				}
				else
				{
					if(DoLog)
					{
						LogBattleEvent(Attacker, Defender, evlist, ((object)F1 == (object)Attacker) ? eCutScene.A_ATTACK_B : eCutScene.B_ATTACK_A);
					}
				}
			}

			// When the original defender has just struck, the turn is complete, and both fighters
			// apply their per-turn chance increases.
			if((object)Attacker == (object)F2)
			{
				F1.RecalcChances();
				F2.RecalcChances();
			}

			Fighter swap = F1;
			F1 = F2;
			F2 = swap;
		}

		// The attacker's final HP can exceed its starting HP through after-dodge gains, or have
		// been lowered by the turn-limit reduction.
		if((object)Winner == (object)Attacker)
		{
			attackerWon = true;
			remainingHP = Attacker.HitPoints;
			totalDamage = remainingHP;
		}
		else
		{
			attackerWon = false;
			totalDamage = 0;
			remainingHP = 0;
    	}

		return evlist;
	}

	/// <summary>
	/// Runs 100 simulations on the same two Fighter objects and resets both before each run. chance
	/// is the attacker's win percentage, truncated, and the damage and war-point outputs are the
	/// lowest and highest values across runs. The item strings only supply Fighter's chance items;
	/// HP and AP come from hpAndAp.
	/// </summary>
	public static void GetBattleChance(HPAndAPData[] hpAndAp, string items_attacker, string items_defender, int consecutiveWins, Balance balance, out int minDamage, out int maxDamage, out long minWarPoints, out long maxWarPoints, out int chance)
	{
		minDamage = int.MaxValue;
		maxDamage = int.MinValue;
		minWarPoints = int.MaxValue;
		maxWarPoints = int.MinValue;
		chance = 0;

		Fighter Attacker = new Fighter(hpAndAp[0], items_attacker, balance);
		Fighter Defender = new Fighter(hpAndAp[1], items_defender, balance);

		float won = 0.0f;
		int battleTimes = 100;

		int turns = 0;
		int totalDamage = 0;
		bool attackerWon = false;
		int remainingHP = 0;
		int totalWarPoints = 0;
		// Added to the damage of each won run, so a win with 120 HP left and a multiplier of 50
		// reports 170; lost runs report 0.
		int multiplier = balance.GetGeneralData(188);

		for(int i = 0; i < battleTimes; ++i)
		{
			Attacker.ResetBaseValues();
			Defender.ResetBaseValues();
			BattleInternal(Attacker, Defender, balance, out turns, out totalDamage, out attackerWon, out remainingHP);
			if(attackerWon)
			{
				won += 1;
				totalDamage += multiplier;

				// War points are recomputed for each won run, because turns and remainingHP vary
				// with the random rolls.
				int[] WpData = GetWarPoints(turns, remainingHP, consecutiveWins, balance);
				if(WpData != null)
				{
					totalWarPoints = WpData[3];
				}
			}
			else
			{
				#region If the Attacker Lost, use the Attacker Loss Bonus as War Points
				totalWarPoints = balance.GetGeneralData(215);
				#endregion
			}

			if(totalDamage < minDamage)
				minDamage = totalDamage;
			if(totalDamage > maxDamage)
				maxDamage = totalDamage;

			if(totalWarPoints < minWarPoints)
				minWarPoints = totalWarPoints;
			if(totalWarPoints > maxWarPoints)
				maxWarPoints = totalWarPoints;
		}

		if(minDamage == int.MaxValue)
		{
			minDamage = 0;
		}

		if(maxDamage == int.MinValue)
		{
			maxDamage = 0;
		}

		if(minWarPoints == int.MaxValue)
		{
			minWarPoints = 0;
		}

		if(maxWarPoints == int.MinValue)
		{
			maxWarPoints = 0;
		}

		// Example: 37 wins out of 100 give 37.
		chance = (int) ((won / battleTimes) * 100);
		return;
	}
}

public class Fighter
{
	/// <summary>
	/// The item ids ProcessItems acts on; any other id in the string is skipped before lookup.
	/// </summary>
	private static HashSet<int> itemlist = new HashSet<int>() {
		(int) eItemID.modifier_battle_criticalChance,
		(int) eItemID.modifier_battle_dodgeChance,
		(int) eItemID.modifier_battle_counterChance,
		(int) eItemID.modifier_battle_criticalChance_increasePerTurn,
		(int) eItemID.modifier_battle_dodgeChance_increasePerTurn,
		(int) eItemID.modifier_battle_counterChance_increasePerTurn,
		(int) eItemID.modifier_battle_criticalChance_afterDodge,
		(int) eItemID.modifier_battle_hitPointsAdd_afterEnemyDodge,
		(int) eItemID.modifier_battle_counterChance_whenEnemyCrits,
		(int) eItemID.debuff_0,
		(int) eItemID.debuff_1,
		(int) eItemID.debuff_2
	};

	/// <summary>
	/// Current HP, which changes during battle; BaseHP holds the value that ResetBaseValues
	/// restores.
	/// </summary>
	public int HitPoints;
	/// <summary>
	/// Percentage spread used by GetAttackPoint, read from general data 172.
	/// </summary>
	private int APScatter;
	private double SurpriseMultiplier;
    
	private int BaseDodgeChance;
	private int BaseCriticalChance;
	private int BaseCounterAttackChance;

    private int BaseHP;

	/// <summary>
	/// Per-turn increments that RecalcChances applies after each full turn.
	/// </summary>
	private int DodgeChanceIncrease;
	private int CriticalChanceIncrease;
	private int CounterAttackChanceIncrease;

	/// <summary>
	/// Bonus to this fighter's own critical chance after it dodges, and to its own counter chance
	/// after it takes a critical hit.
	/// </summary>
	private int IncCriticalChanceAfterDodge;
	private int IncCounterChanceAfterCrits;

	/// <summary>
	/// HP gained each time the enemy dodges this fighter's strike.
	/// </summary>
	private int AddHitPointsAfterDodge;

	private string Items;

    private Balance _Balance;

    private Random rnd = new Random();
    /// <summary>
    /// Upper cap for every chance; the constructor replaces 65 with general data 186.
    /// </summary>
    private int maxItemPercentage = 65;

	/// <summary>
	/// Builds a fighter from final HP and AP. As a surprise attacker, AP is boosted by general data
	/// 165 percent, so AP 200 with 20 becomes 240. Items are parsed before StoreBaseValues so that
	/// the stored base chances already include item bonuses; the chances start at 0. balance and
	/// items must be non-null.
	/// </summary>
	public Fighter(HPAndAPData HpAndAp, string items, Balance balance, bool IsSurpriseAttack = false)
	{
        _Balance = balance;
        maxItemPercentage = balance.GetGeneralData(186);

		HitPoints = HpAndAp.HP;

		SurpriseMultiplier = 1.0f + (IsSurpriseAttack ? balance.GetGeneralData(165) / 100f : 0f);
		// Attack is fixed once the fighter is built; ResetBaseValues does not change it.
		Attack = (int)Math.Round(HpAndAp.AP * SurpriseMultiplier);

		Items = items;

		APScatter = balance.GetGeneralData(172);

		ProcessItems();

		StoreBaseValues();
	}

	public int Attack { get; private set; }
	public int DodgeChance { get; private set; }
	public int CriticalChance { get; private set; }
	public int CounterAttackChance { get; private set; }

	/// <summary>
	/// Restores HP and the three chances to their values after construction. Per-turn increments
	/// and after-event bonuses remain as configured, so each run starts from the same setup.
	/// </summary>
	public void ResetBaseValues()
	{
		HitPoints = BaseHP;
		CounterAttackChance = BaseCounterAttackChance;
		CriticalChance = BaseCriticalChance;
		DodgeChance = BaseDodgeChance;
	}

	private void StoreBaseValues()
	{
		BaseHP = HitPoints;
		BaseCounterAttackChance = CounterAttackChance;
		BaseCriticalChance = CriticalChance;
		BaseDodgeChance = DodgeChance;
	}

	/// <summary>
	/// Caps only from above: with a cap of 65, 60 + 10 gives 65, while a negative inc lowers the
	/// chance.
	/// </summary>
	private void IncreaseCriticalChance(int inc)
	{
		CriticalChance = Math.Min(maxItemPercentage, CriticalChance + inc);
	}

	private void IncreaseDodgeChance(int inc)
	{
		DodgeChance = Math.Min(maxItemPercentage, DodgeChance + inc);
	}

	private void IncreaseCounterChance(int inc)
	{
		CounterAttackChance = Math.Min(maxItemPercentage, CounterAttackChance + inc);
	}

	/// <summary>
	/// Each entry with at least three fields has its first two fields parsed with int.Parse, which
	/// throws on non-numeric text; the amount field is not read. Items are looked up only in the
	/// Balance, and missing keys are skipped. Direct-chance items and debuffs raise a chance at
	/// once, capped; per-turn and after-event items accumulate uncapped increments that are applied
	/// later.
	/// </summary>
	private void ProcessItems()
	{
        string[] itemss = Items.Split(';');

		for(int i = 0; i < itemss.Length; ++i)
		{
            string[] itemss_item = itemss[i].Split('#');

			if(itemss_item.Length <= 2)
			{
				continue;
			}

			int itemID = int.Parse(itemss_item[0]);
			int specialID = int.Parse(itemss_item[1]);

			if(itemlist.Contains(itemID))
			{
				ItemDatas item;

				String balDataKey = _Balance.GetItemUniqueKey(itemID, specialID);
				
                if (_Balance._ItemDatas.ContainsKey(balDataKey)) {
					item = _Balance._ItemDatas [balDataKey];
				} else {
					continue;
				}

				// ExtraParams[1] is the percentage that every case below applies.
				int itemChance = item.ExtraParams[1];
				int itemPower = item.ExtraParams[2];

				switch(itemID)
				{
					case (int)eItemID.modifier_battle_criticalChance:
					{
						IncreaseCriticalChance(itemChance);
						break;
					}
					case (int)eItemID.modifier_battle_dodgeChance:
					{
						IncreaseDodgeChance(itemChance);
						break;
					}
					case (int)eItemID.modifier_battle_counterChance:
					{
						IncreaseCounterChance(itemChance);
						break;
					}
					case (int)eItemID.modifier_battle_criticalChance_increasePerTurn:
					{
						CriticalChanceIncrease += itemChance;
						break;
					}
					case (int)eItemID.modifier_battle_dodgeChance_increasePerTurn:
					{
						DodgeChanceIncrease += itemChance;
						break;
					}
					case (int)eItemID.modifier_battle_counterChance_increasePerTurn:
					{
						CounterAttackChanceIncrease += itemChance;
						break;
					}
					// debuff_0, debuff_1 and debuff_2 add to dodge, critical and counter chance
					// respectively, in the same way as the direct modifiers.
					case (int)eItemID.debuff_0:
					{
						IncreaseDodgeChance(itemChance);
						break;
					}
					case (int)eItemID.debuff_1:
					{
						IncreaseCriticalChance(itemChance);
						break;
					}
					case (int)eItemID.debuff_2:
					{
						IncreaseCounterChance(itemChance);
						break;
					}
					case (int)eItemID.modifier_battle_criticalChance_afterDodge:
					{
						IncCriticalChanceAfterDodge += itemChance;
						break;
					}
					case (int)eItemID.modifier_battle_hitPointsAdd_afterEnemyDodge:
					{
						AddHitPointsAfterDodge += itemChance;
						break;
					}
					case (int)eItemID.modifier_battle_counterChance_whenEnemyCrits:
					{
						IncCounterChanceAfterCrits += itemChance;
						break;
					}
					default:
					{
						break;
					}
				}
			}
		}
	}

	public void RecalcCritChanceAfterDodge()
	{
		IncreaseCriticalChance(IncCriticalChanceAfterDodge);
	}

	/// <summary>
	/// No cap applies, so HP can rise above its starting value.
	/// </summary>
	public void RecalcHpAfterEnemyDodge()
	{
		HitPoints += AddHitPointsAfterDodge;
	}

	public void RecalcCounterAttackChanceAfterCritical()
	{
		IncreaseCounterChance(IncCounterChanceAfterCrits);
	}

	/// <summary>
	/// Scatter is a whole percentage in [-APScatter, APScatter - 1]; with APScatter 10 and Attack
	/// 200, the result ranges from 180 to 218. APScatter 0 gives Next(0) = 0 and the exact Attack
	/// value, while a negative value makes Next throw.
	/// </summary>
	public int GetAttackPoint()
	{
		int actPercent = rnd.Next(APScatter * 2) - APScatter;

        double f = (Attack * ((actPercent / 100f) + 1f));
		int af = (int)(Math.Round(f));

		return af;
	}

	/// <summary>
	/// rnd.Next(100) returns 0 to 99, so a chance of c succeeds c percent of the time, and a chance
	/// of 0 never does. The cap keeps every chance at or below maxItemPercentage.
	/// </summary>
	public bool HasCounterAttack()
	{
		int r = rnd.Next(100);

		if(r < CounterAttackChance)
		{
			return true;
		}
		
        return false;
	}

	/// <summary>
	/// Uses the same roll as HasCounterAttack, against CriticalChance.
	/// </summary>
	public bool HasCriticalHit()
	{
		int r = rnd.Next(100);
		
        if(r < CriticalChance)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Uses the same roll as HasCounterAttack, against DodgeChance.
	/// </summary>
	public bool HasDodge()
	{
		int r = rnd.Next(100);
		
        if(r < DodgeChance)
		{
			return true;
		}
		
        return false;
	}

	/// <summary>
	/// BattleInternal calls this once per full turn, so the increments accumulate across turns
	/// until they reach the cap.
	/// </summary>
	public void RecalcChances()
	{
		IncreaseDodgeChance(DodgeChanceIncrease);
		IncreaseCriticalChance(CriticalChanceIncrease);
		IncreaseCounterChance(CounterAttackChanceIncrease);
	}
}

#region battleEvent
/// <summary>
/// Fixed snapshot taken when an event is logged. The CarA fields come from the first constructor
/// argument, which BattleInternal always passes as the original attacker.
/// </summary>
public class BattleEvent
{
	public BattleEvent(Fighter attacker, Fighter defender, eCutScene eventID)
	{
		_eventID = eventID;
		_CarA_HP = attacker.HitPoints;
		_CarA_dodgeChance = attacker.DodgeChance;
		_CarA_criticalChance = attacker.CriticalChance;
		_CarA_counterChance = attacker.CounterAttackChance;
		_CarB_HP = defender.HitPoints;
		_CarB_dodgeChance = defender.DodgeChance;
		_CarB_criticalChance = defender.CriticalChance;
		_CarB_counterChance = defender.CounterAttackChance;
	}

	public eCutScene _eventID { get; private set; }
	public int _CarA_HP { get; private set; }
	public int _CarA_dodgeChance { get; private set; }
	public int _CarA_criticalChance { get; private set; }
	public int _CarA_counterChance { get; private set; }

	public int _CarB_HP { get; private set; }
	public int _CarB_dodgeChance { get; private set; }
	public int _CarB_criticalChance { get; private set; }
	public int _CarB_counterChance { get; private set; }
}
#endregion

/// <summary>
/// Result of GetBattleHpAndAP. HP and AP hold the final values after every layer, Armor through
/// Reload the truncated upgrade values, and GeneralHP and GeneralAP the values after the global
/// multipliers; each Add and Mul pair records one layer's contribution. A freshly constructed
/// instance has every multiplier at 0, not 1, until GetBattleHpAndAP fills it in.
/// </summary>
public class HPAndAPData
{
	public int HP;
	public int AP;

	public int Armor;
	public int Fuel;
	public int Damage;
	public int Reload;

	public int GeneralHP;
	public int GeneralAP;

	public int AbilityHPAdd;
	public float AbilityHPMul;
	public int AbilityAPAdd;
	public float AbilityAPMul;

	public int SocketHPAdd;
	public float SocketHPMul;
	public int SocketAPAdd;
	public float SocketAPMul;

	public float CentralBuildingAPMul;

	public int GuildHPAdd;
	public float GuildHPMul;
	public int GuildAPAdd;
	public float GuildAPMul;

	public int BuildingHPAdd;
	public float BuildingHPMul;
	public int BuildingAPAdd;
	public float BuildingAPMul;

	public int PlayerHPAdd;
	public float PlayerHPMul;
	public int PlayerAPAdd;
	public float PlayerAPMul;

}
