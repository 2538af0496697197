/*
 * Computes guild-war hit points (HP) and attack points (AP) for an attacker and a defender, then
 * simulates battles between them. GetBattleHpAndAP turns vehicle and weapon upgrade values into
 * base HP and AP, then applies layers of item modifiers that GetItemModifiers parses from
 * ';'-separated "id#special#amount" strings built by the Append helpers. GetBattleChance wraps the
 * resulting HPAndAPData pair in two Fighter objects and runs BattleInternal 100 times, restoring
 * base values between runs, to estimate the win chance and the ranges of damage and war points
 * from GetWarPoints. Fighter holds per-battle HP, chances and its own random source, and
 * BattleEvent snapshots both fighters when logging is on. A Balance, when given, supplies tables
 * and general data; BattleInternal, GetWarPoints, GetBattleChance and Fighter call it directly, so
 * they need a non-null one.
 */
using System;
using System.Collections.Generic;
using DradeLix;
using DradeLix.Enums;

/// <summary>
/// Holds no state; every member is static.
/// </summary>
public class GW_Manager
{
    //input: ids. outputs: final hp, final ap, modified hp, modified ap
    public static HPAndAPData GetBaseHpAndAP(int v_id, int v_evolveLevel, int v_fuelLevel, int v_armorLevel,
                                        int w_id, int w_evolveLevel, int w_damageLevel, int w_reloadLevel,
                                        bool useAttackBonus,
                                        string items_vehicle_abilities, string items_weapon_abilities, string items_vehicle_sockets, string items_weapon_sockets, string items_guildwar, string items_building, string items_player,
                                        float warProgress, Balance balance = null)
    {
        // Single-side variant: the defender slots get id -1, zero levels, no bonus and null item
        // strings, and only index 0 of the pair is returned. Because the attacker's tier- and
        // collection-conditioned items are matched against the defender's data, they can only
        // apply if id -1 resolves to data.
        return GW_Manager.GetBattleHpAndAP(v_id, v_evolveLevel, v_fuelLevel, v_armorLevel,
                                            w_id, w_evolveLevel, w_damageLevel, w_reloadLevel,
                                            useAttackBonus,
                                            items_vehicle_abilities, items_weapon_abilities, items_vehicle_sockets, items_weapon_sockets, items_guildwar, items_building, items_player,
                                            -1, 0, 0, 0,
                                            -1, 0, 0, 0, false, null, null, null, null, null, null, null,
                                            warProgress, balance)[0];
    }

    /// <summary>
    /// Builds both sides' final HP and AP. Index 0 is always the attacker and index 1 the defender.
    /// The result is base upgrade values, then abilities, sockets, the central-building AP bonus,
    /// guild, building and player item layers, in that order. Each layer's multipliers and
    /// additions are recorded on the HPAndAPData so the breakdown can be shown.
    /// </summary>
    public static HPAndAPData[] GetBattleHpAndAP(int v_id_attacker, int v_evolveLevel_attacker, int v_fuelLevel_attacker, int v_armorLevel_attacker,
                                                int w_id_attacker, int w_evolveLevel_attacker, int w_damageLevel_attacker, int w_reloadLevel_attacker,
                                                bool useAttackBonus_attacker,
                                                string items_attacker_vehicle_abilities, string items_attacker_weapon_abilities, string items_attacker_vehicle_sockets, string items_attacker_weapon_sockets, string items_attacker_guildwar, string items_attacker_building, string items_attacker_player,
                                                int v_id_defender, int v_evolveLevel_defender, int v_fuelLevel_defender, int v_armorLevel_defender,
                                                int w_id_defender, int w_evolveLevel_defender, int w_damageLevel_defender, int w_reloadLevel_defender,
                                                bool useAttackBonus_defender,
                                                string items_defender_vehicle_abilities, string items_defender_weapon_abilities, string items_defender_vehicle_sockets, string items_defender_weapon_sockets, string items_defender_guildwar, string items_defender_building, string items_defender_player,
                                                float warProgress, Balance balance = null)
    {
        VehicleDatas[] vehicleDatas = new VehicleDatas[2];
        WeaponDatas[] weaponDatas = new WeaponDatas[2];

        // These neutral 1.0 starts are overwritten in both branches below; they only document the
        // neutral value.
        float HP_MULTILIER = 1.0f;
        float AP_MULTILIER = 1.0f;
        float ATTACK_BONUS_MULTIPLIER_ATTACKER = 1.0f;
        float ATTACK_BONUS_MULTIPLIER_DEFENDER = 1.0f;

        float min_bonus_percent = 1.0f;
        float max_bonus_percent = 1.0f;

        if (balance != null)
        {
            // An id missing from the Balance tables maps to null, which leaves that side's upgrade
            // values at 0 further down.
            vehicleDatas[0] = balance._VehicleDatas.ContainsKey(v_id_attacker) ? balance._VehicleDatas[v_id_attacker] : null;
            weaponDatas[0] = balance._WeaponDatas.ContainsKey(w_id_attacker) ? balance._WeaponDatas[w_id_attacker] : null;
            vehicleDatas[1] = balance._VehicleDatas.ContainsKey(v_id_defender) ? balance._VehicleDatas[v_id_defender] : null;
            weaponDatas[1] = balance._WeaponDatas.ContainsKey(w_id_defender) ? balance._WeaponDatas[w_id_defender] : null;

            // General data 170/171 scale base HP and AP, and 150/151 are the attack-bonus
            // percentages at the start and end of war progress.
            HP_MULTILIER = balance._GeneralDatas[170];
            AP_MULTILIER = balance._GeneralDatas[171];

            min_bonus_percent = balance._GeneralDatas[150];
            max_bonus_percent = balance._GeneralDatas[151];
        }
        else
        {
            // Without a Balance, the same values come from the static data classes and GameDatas
            // constants.
            vehicleDatas[0] = VehicleDatas.GetVehicleDatas(v_id_attacker);
            weaponDatas[0] = WeaponDatas.GetDatas(w_id_attacker);
            vehicleDatas[1] = VehicleDatas.GetVehicleDatas(v_id_defender);
            weaponDatas[1] = WeaponDatas.GetDatas(w_id_defender);

            HP_MULTILIER = GameDatas.GUILD_WAR_HP_MULTILIER;
            AP_MULTILIER = GameDatas.GUILD_WAR_AP_MULTILIER;

            min_bonus_percent = GameDatas.GUILD_WAR_BUILDING_ATTACK_BONUS_0_PERCENT;
            max_bonus_percent = GameDatas.GUILD_WAR_BUILDING_ATTACK_BONUS_1_PERCENT;
        }

        HPAndAPData[] hpDatas = new HPAndAPData[2];

        if (vehicleDatas == null || weaponDatas == null)
            return hpDatas;

        // Despite the _attacker suffix, index 1 of each of these arrays holds the defender's
        // values.
        float[] armor_attacker = new float[2];
        float[] fuel_attacker = new float[2];
        float[] damage_attacker = new float[2];
        float[] reload_attacker = new float[2];

        if (vehicleDatas[0] != null)
        {
            armor_attacker[0] = vehicleDatas[0].GetArmorUpgradeValue(v_evolveLevel_attacker, v_armorLevel_attacker);
            fuel_attacker[0]  = vehicleDatas[0].GetFuelUpgradeValue(v_evolveLevel_attacker, v_fuelLevel_attacker);
        }

        if (weaponDatas[0] != null)
        {
            damage_attacker[0] = weaponDatas[0].GetDamageUpgradeValue(w_evolveLevel_attacker, w_damageLevel_attacker);
            reload_attacker[0] = weaponDatas[0].GetCooldownUpgradeValue(w_evolveLevel_attacker, w_reloadLevel_attacker);
        }

        if (vehicleDatas[1] != null)
        {
            armor_attacker[1] = vehicleDatas[1].GetArmorUpgradeValue(v_evolveLevel_defender, v_armorLevel_defender);
            fuel_attacker[1]  = vehicleDatas[1].GetFuelUpgradeValue(v_evolveLevel_defender, v_fuelLevel_defender);
        }

        if (weaponDatas[1] != null)
        {
            damage_attacker[1] = weaponDatas[1].GetDamageUpgradeValue(w_evolveLevel_defender, w_damageLevel_defender);
            reload_attacker[1] = weaponDatas[1].GetCooldownUpgradeValue(w_evolveLevel_defender, w_reloadLevel_defender);
        }

        // The bonus interpolates linearly between the two percentages by warProgress. For example,
        // min 10, max 30 and progress 0.5 give 10 + 0.5 * 20 = 20 percent, so the multiplier
        // becomes 1.2.
        if (useAttackBonus_attacker)
            ATTACK_BONUS_MULTIPLIER_ATTACKER += ((min_bonus_percent + warProgress * (max_bonus_percent - min_bonus_percent)) / 100.0f);

        if (useAttackBonus_defender)
            ATTACK_BONUS_MULTIPLIER_DEFENDER += ((min_bonus_percent + warProgress * (max_bonus_percent - min_bonus_percent)) / 100.0f);

        // The ability layer treats vehicle and weapon abilities as one ';'-joined list, and the
        // socket layer does the same on the next lines.
        string items_attacker = AppendString(items_attacker_vehicle_abilities, items_attacker_weapon_abilities); //string appending
        string items_attacker_sockets = AppendString(items_attacker_vehicle_sockets, items_attacker_weapon_sockets);
        string items_defender = AppendString(items_defender_vehicle_abilities, items_defender_weapon_abilities);
        string items_defender_sockets = AppendString(items_defender_vehicle_sockets, items_defender_weapon_sockets);

        hpDatas[0] = new HPAndAPData();
        hpDatas[1] = new HPAndAPData();

        // Base HP is (armor + fuel) scaled by the HP multiplier and truncated to int; AP is
        // (damage + reload) scaled the same way.
        hpDatas[0].HP = (int)((armor_attacker[0] + fuel_attacker[0]) * HP_MULTILIER);
        hpDatas[0].AP = (int)((damage_attacker[0] + reload_attacker[0]) * AP_MULTILIER);

        hpDatas[0].Armor  = (int)armor_attacker[0];
        hpDatas[0].Fuel   = (int)fuel_attacker[0];
        hpDatas[0].Damage = (int)damage_attacker[0];
        hpDatas[0].Reload = (int)reload_attacker[0];

        // GeneralHP/GeneralAP keep the pre-modifier totals, since HP and AP are overwritten by
        // every layer below.
        hpDatas[0].GeneralHP = hpDatas[0].HP;
        hpDatas[0].GeneralAP = hpDatas[0].AP;

        hpDatas[1].HP = (int)((armor_attacker[1] + fuel_attacker[1]) * HP_MULTILIER);
        hpDatas[1].AP = (int)((damage_attacker[1] + reload_attacker[1]) * AP_MULTILIER);

        hpDatas[1].Armor  = (int)armor_attacker[1];
        hpDatas[1].Fuel   = (int)fuel_attacker[1];
        hpDatas[1].Damage = (int)damage_attacker[1];
        hpDatas[1].Reload = (int)reload_attacker[1];

        hpDatas[1].GeneralHP = hpDatas[1].HP;
        hpDatas[1].GeneralAP = hpDatas[1].AP;

        float[] useModifiers = null;
        float[] oppModifiers = null;

        //abilities
        useModifiers = GW_Manager.GetItemModifiers(items_attacker, vehicleDatas[1], weaponDatas[1], balance);
        // Each side's items are matched against the other side's vehicle and weapon data (the
        // attacker's list against index 1, the defender's against index 0), so tier and collection
        // conditions always refer to the opponent.
        oppModifiers = GW_Manager.GetItemModifiers(items_defender, vehicleDatas[0], weaponDatas[0], balance);

        hpDatas[0].AbilityHPAdd = (int)useModifiers[0];
        hpDatas[0].AbilityAPAdd = (int)useModifiers[1];
        hpDatas[0].AbilityHPMul = useModifiers[2];
        hpDatas[0].AbilityAPMul = useModifiers[3];

        hpDatas[1].AbilityHPAdd = (int)oppModifiers[0];
        hpDatas[1].AbilityAPAdd = (int)oppModifiers[1];
        hpDatas[1].AbilityHPMul = oppModifiers[2];
        hpDatas[1].AbilityAPMul = oppModifiers[3];

        // Each layer applies its multiplier first, truncates, then adds its flat bonus. For
        // example, HP 1000 with multiplier 1.1 and add 50 gives 1150, and a later socket
        // multiplier of 1.2 then scales that to 1380. Additions from earlier layers are therefore
        // multiplied by every later layer, so reordering the layers changes the results.
        hpDatas[0].HP = (int)((float)hpDatas[0].HP * hpDatas[0].AbilityHPMul) + hpDatas[0].AbilityHPAdd;
        hpDatas[0].AP = (int)((float)hpDatas[0].AP * hpDatas[0].AbilityAPMul) + hpDatas[0].AbilityAPAdd;

        hpDatas[1].HP = (int)((float)hpDatas[1].HP * hpDatas[1].AbilityHPMul) + hpDatas[1].AbilityHPAdd;
        hpDatas[1].AP = (int)((float)hpDatas[1].AP * hpDatas[1].AbilityAPMul) + hpDatas[1].AbilityAPAdd;

        //sockets
        useModifiers = GW_Manager.GetItemModifiers(items_attacker_sockets, vehicleDatas[1], weaponDatas[1], balance);
        oppModifiers = GW_Manager.GetItemModifiers(items_defender_sockets, vehicleDatas[0], weaponDatas[0], balance);

        hpDatas[0].SocketHPAdd = (int)useModifiers[0];
        hpDatas[0].SocketAPAdd = (int)useModifiers[1];
        hpDatas[0].SocketHPMul = useModifiers[2];
        hpDatas[0].SocketAPMul = useModifiers[3];

        hpDatas[1].SocketHPAdd = (int)oppModifiers[0];
        hpDatas[1].SocketAPAdd = (int)oppModifiers[1];
        hpDatas[1].SocketHPMul = oppModifiers[2];
        hpDatas[1].SocketAPMul = oppModifiers[3];

        // Sockets apply on top of the ability-adjusted values, not on the base.
        hpDatas[0].HP = (int)((float)hpDatas[0].HP * hpDatas[0].SocketHPMul) + hpDatas[0].SocketHPAdd;
        hpDatas[0].AP = (int)((float)hpDatas[0].AP * hpDatas[0].SocketAPMul) + hpDatas[0].SocketAPAdd;

        hpDatas[1].HP = (int)((float)hpDatas[1].HP * hpDatas[1].SocketHPMul) + hpDatas[1].SocketHPAdd;
        hpDatas[1].AP = (int)((float)hpDatas[1].AP * hpDatas[1].SocketAPMul) + hpDatas[1].SocketAPAdd;

        //Central Building
        hpDatas[0].CentralBuildingAPMul = ATTACK_BONUS_MULTIPLIER_ATTACKER;
        hpDatas[1].CentralBuildingAPMul = ATTACK_BONUS_MULTIPLIER_DEFENDER;
        // The central building affects AP only and has no flat part. With a multiplier of 1.2, AP
        // 1380 becomes 1656; without the bonus flag, the multiplier stays at 1.0.
        hpDatas[0].AP = (int)((float)hpDatas[0].AP * hpDatas[0].CentralBuildingAPMul);
        hpDatas[1].AP = (int)((float)hpDatas[1].AP * hpDatas[1].CentralBuildingAPMul);

        //guild
        useModifiers = GW_Manager.GetItemModifiers(items_attacker_guildwar, vehicleDatas[1], weaponDatas[1], balance);
        // Guild, building and player strings are each passed alone, unlike the joined ability and
        // socket lists.
        oppModifiers = GW_Manager.GetItemModifiers(items_defender_guildwar, vehicleDatas[0], weaponDatas[0], balance);

        hpDatas[0].GuildHPAdd = (int)useModifiers[0];
        hpDatas[0].GuildAPAdd = (int)useModifiers[1];
        hpDatas[0].GuildHPMul = useModifiers[2];
        hpDatas[0].GuildAPMul = useModifiers[3];

        hpDatas[1].GuildHPAdd = (int)oppModifiers[0];
        hpDatas[1].GuildAPAdd = (int)oppModifiers[1];
        hpDatas[1].GuildHPMul = oppModifiers[2];
        hpDatas[1].GuildAPMul = oppModifiers[3];

        // Guild modifiers apply after the central-building bonus, so that bonus does not scale
        // guild additions.
        hpDatas[0].HP = (int)((float)hpDatas[0].HP * hpDatas[0].GuildHPMul) + hpDatas[0].GuildHPAdd;
        hpDatas[0].AP = (int)((float)hpDatas[0].AP * hpDatas[0].GuildAPMul) + hpDatas[0].GuildAPAdd;

        hpDatas[1].HP = (int)((float)hpDatas[1].HP * hpDatas[1].GuildHPMul) + hpDatas[1].GuildHPAdd;
        hpDatas[1].AP = (int)((float)hpDatas[1].AP * hpDatas[1].GuildAPMul) + hpDatas[1].GuildAPAdd;

        //building
        useModifiers = GW_Manager.GetItemModifiers(items_attacker_building, vehicleDatas[1], weaponDatas[1], balance);
        oppModifiers = GW_Manager.GetItemModifiers(items_defender_building,  vehicleDatas[0], weaponDatas[0], balance);

        hpDatas[0].BuildingHPAdd = (int)useModifiers[0];
        hpDatas[0].BuildingAPAdd = (int)useModifiers[1];
        hpDatas[0].BuildingHPMul = useModifiers[2];
        hpDatas[0].BuildingAPMul = useModifiers[3];

        hpDatas[1].BuildingHPAdd = (int)oppModifiers[0];
        hpDatas[1].BuildingAPAdd = (int)oppModifiers[1];
        hpDatas[1].BuildingHPMul = oppModifiers[2];
        hpDatas[1].BuildingAPMul = oppModifiers[3];

        // The building layer follows the guild layer, using the same multiply-then-add step.
        hpDatas[0].HP = (int)((float)hpDatas[0].HP * hpDatas[0].BuildingHPMul) + hpDatas[0].BuildingHPAdd;
        hpDatas[0].AP = (int)((float)hpDatas[0].AP * hpDatas[0].BuildingAPMul) + hpDatas[0].BuildingAPAdd;

        hpDatas[1].HP = (int)((float)hpDatas[1].HP * hpDatas[1].BuildingHPMul) + hpDatas[1].BuildingHPAdd;
        hpDatas[1].AP = (int)((float)hpDatas[1].AP * hpDatas[1].BuildingAPMul) + hpDatas[1].BuildingAPAdd;

        //player
        useModifiers = GW_Manager.GetItemModifiers(items_attacker_player, vehicleDatas[1], weaponDatas[1], balance);
        oppModifiers = GW_Manager.GetItemModifiers(items_defender_player, vehicleDatas[0], weaponDatas[0], balance);

        hpDatas[0].PlayerHPAdd = (int)useModifiers[0];
        hpDatas[0].PlayerAPAdd = (int)useModifiers[1];
        hpDatas[0].PlayerHPMul = useModifiers[2];
        hpDatas[0].PlayerAPMul = useModifiers[3];

        hpDatas[1].PlayerHPAdd = (int)oppModifiers[0];
        hpDatas[1].PlayerAPAdd = (int)oppModifiers[1];
        hpDatas[1].PlayerHPMul = oppModifiers[2];
        hpDatas[1].PlayerAPMul = oppModifiers[3];

        // The player layer is the last one, so its flat additions are never scaled by any
        // multiplier.
        hpDatas[0].HP = (int)((float)hpDatas[0].HP * hpDatas[0].PlayerHPMul) + hpDatas[0].PlayerHPAdd;
        hpDatas[0].AP = (int)((float)hpDatas[0].AP * hpDatas[0].PlayerAPMul) + hpDatas[0].PlayerAPAdd;

        hpDatas[1].HP = (int)((float)hpDatas[1].HP * hpDatas[1].PlayerHPMul) + hpDatas[1].PlayerHPAdd;
        hpDatas[1].AP = (int)((float)hpDatas[1].AP * hpDatas[1].PlayerAPMul) + hpDatas[1].PlayerAPAdd;

        // Both entries are always filled on this path; the caller reads index 0 for the attacker
        // and index 1 for the defender.
        return hpDatas;
    }

    /// <summary>
    /// Sums the battle modifiers found in an item string and returns [flat HP, flat AP, HP factor,
    /// AP factor]. The factors are derived from summed percentages.
    /// </summary>
    public static float[] GetItemModifiers(string items, VehicleDatas vd_opponent, WeaponDatas wd_oppponent, Balance balance = null)
    {
        float addHP = 0.0f;
        float addAP = 0.0f;

        float mulHP = 0.0f;
        float mulAP = 0.0f;

        // These are the neutral values returned for a null string: no flat bonus and factors of 1.
        float[] ret = new float[4] { 0.0f, 0.0f, 1.0f, 1.0f };
        if (items != null)
        {
            // Entries are separated by ';', and within an entry the fields are
            // itemID#specialID#amount.
            string[] split = items.Split(new char[] { ';' });
            if (split != null)
            {
                int splitLength = split.Length;
                for (int i = 0; i < splitLength; ++i)
                {
                    string[] splitItem = split[i].Split(new char[] { '#' });
                    // Entries with fewer than three fields are skipped, including the empty entry
                    // a trailing or doubled ';' produces.
                    if (splitItem != null && splitItem.Length > 2)
                    {
                        int itemID = Util_Server.Int_TryParse(splitItem[0]);
                        int specialID = Util_Server.Int_TryParse(splitItem[1]);
                        int amount = Util_Server.Int_TryParse(splitItem[2]);

                        // With a Balance, items resolve from its tables; without one, from the static
                        // ItemDatas tables.
                        ItemDatas itemDatas = GetItemDatas(itemID, specialID, balance);
                        // Items that resolve to no data, and item kinds not handled by the switch,
                        // contribute nothing.
                        if (itemDatas != null)
                        {
                            switch (itemDatas.ItemID)
                            {
                                case DradeLix.Enums.eItemID.modifier_battle_hitPointAdd:
                                    // ExtraParams[1] is the value, [2] a required opponent vehicle
                                    // tier and [3] a required opponent weapon collection. The
                                    // three checks are independent, so one entry can add its value
                                    // once, twice or three times.
                                    if (itemDatas.ExtraParams[2] == 0 && itemDatas.ExtraParams[3] == 0)
                                        addHP += itemDatas.ExtraParams[1];

                                    if (vd_opponent != null && (int)vd_opponent.tier == itemDatas.ExtraParams[2])
                                        addHP += itemDatas.ExtraParams[1];

                                    if (wd_oppponent != null && (int)wd_oppponent.collection == itemDatas.ExtraParams[3])
                                        addHP += itemDatas.ExtraParams[1];

                                    break;
                                case DradeLix.Enums.eItemID.modifier_battle_attackAdd:
                                    if (itemDatas.ExtraParams[2] == 0 && itemDatas.ExtraParams[3] == 0)
                                        addAP += itemDatas.ExtraParams[1];

                                    if (vd_opponent != null && (int)vd_opponent.tier == itemDatas.ExtraParams[2])
                                        addAP += itemDatas.ExtraParams[1];

                                    if (wd_oppponent != null && (int)wd_oppponent.collection == itemDatas.ExtraParams[3])
                                        addAP += itemDatas.ExtraParams[1];

                                    break;
                                case DradeLix.Enums.eItemID.modifier_battle_hitPointPercentage:
                                    if (itemDatas.ExtraParams[2] == 0 && itemDatas.ExtraParams[3] == 0)
                                        mulHP += itemDatas.ExtraParams[1];

                                    if (vd_opponent != null && (int)vd_opponent.tier == itemDatas.ExtraParams[2])
                                        mulHP += itemDatas.ExtraParams[1];

                                    if (wd_oppponent != null && (int)wd_oppponent.collection == itemDatas.ExtraParams[3])
                                        mulHP += itemDatas.ExtraParams[1];

                                    break;
                                case DradeLix.Enums.eItemID.modifier_battle_attackPercentage:
                                    if (itemDatas.ExtraParams[2] == 0 && itemDatas.ExtraParams[3] == 0)
                                        mulAP += itemDatas.ExtraParams[1];

                                    if (vd_opponent != null && (int)vd_opponent.tier == itemDatas.ExtraParams[2])
                                        mulAP += itemDatas.ExtraParams[1];

                                    if (wd_oppponent != null && (int)wd_oppponent.collection == itemDatas.ExtraParams[3])
                                        mulAP += itemDatas.ExtraParams[1];

                                    break;
                                // The guild-war percentage kinds apply unconditionally, without
                                // tier or collection checks.
                                case DradeLix.Enums.eItemID.guild_war_hitpointPercentage:
                                    mulHP += itemDatas.ExtraParams[1];
                                    break;
                                case DradeLix.Enums.eItemID.guild_war_attackPercentage:
                                    mulAP += itemDatas.ExtraParams[1];
                                    break;
                            }
                        }
                    }
                }
            }
        }

        // Percentages become factors. For example, two HP percentage items of 10 and 5 give mulHP
        // 15, so ret[2] = 1 + 15 / 100 = 1.15.
        ret[0] = addHP;
        ret[1] = addAP;
        ret[2] = 1.0f + mulHP / 100.0f;
        ret[3] = 1.0f + mulAP / 100.0f;

        return ret;
    }

    /// <summary>
    /// Resolves item data either from the Balance tables by their unique key or from the static
    /// ItemDatas lookup.
    /// </summary>
    private static ItemDatas GetItemDatas(int itemID, int specialID, Balance balance = null)
    {
        if (balance != null)
        {
            string key = balance.GetItemUniqueKey(itemID, specialID);

            // A Balance without this key yields null, and the caller skips the entry.
            if (balance._ItemDatas.ContainsKey(key))
            {
                return balance._ItemDatas[key];
            }
        }
        else
        {
            return ItemDatas.GetDatas((DradeLix.Enums.eItemID)itemID, specialID);
        }
        return null;
    }

    /// <summary>
    /// Appends one "id#special#amount" entry, adding the ';' separator only when ret already has
    /// content. A null item leaves ret unchanged.
    /// </summary>
    private static string AppendItemString(string ret, DItem item, int amount)
    {
        if (item != null)
        {
            if (ret == null || ret == "")
            {
                ret = (int)item.ItemID + "#" + item.SpecialID + "#" + amount;
            }
            else
            {
                ret += ";" + (int)item.ItemID + "#" + item.SpecialID + "#" + amount;
            }
        }
        return ret;
    }

    /// <summary>
    /// Joins two item strings with ';'. An empty or null ret is replaced by newStr, which may
    /// itself be null. A null newStr leaves ret as it is. An empty newStr adds a bare ';', whose
    /// empty entry GetItemModifiers skips.
    /// </summary>
    public static string AppendString(string ret, string newStr)
    {
        if (ret == null || ret == "")
        {
            ret = newStr;
        }
        else
        {
            if (newStr != null)
            {
                ret += ";" + newStr;
            }
        }
        return ret;
    }

    /// <summary>
    /// Appends each non-null item with its count as amount, in the dictionary's enumeration order.
    /// </summary>
    public static string AppendItemString(string ret, Dictionary<DItem, int> items)
    {
        if (items != null)
        {
            foreach (KeyValuePair<DItem, int> kvp in items)
            {
                if (kvp.Key != null)
                {
                    ret = AppendItemString(ret, kvp.Key, kvp.Value);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Socket entries always get amount 1, and the dictionary keys are not written to the string.
    /// </summary>
    public static string AppendSocketItemString(string ret, Dictionary<int, DSocketable> items)
    {
        if (items != null)
        {
            foreach (KeyValuePair<int, DSocketable> kvp in items)
            {
                if (kvp.Value != null)
                {
                    ret = AppendItemString(ret, kvp.Value, 1);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Concatenates all sources into one string in a fixed order: guild, building, vehicle
    /// abilities, weapon abilities, vehicle sockets, weapon sockets.
    /// </summary>
    public static string AppendAllItemString(string ret,
                                        Dictionary<DItem, int> guildItems,
                                        Dictionary<DItem, int> buildingItems,
                                        Dictionary<int, DSocketable> vehicleSocketItems,
                                        Dictionary<int, DSocketable> weaponSocketItems,
                                        Dictionary<DItem, int> vehicleAbilities,
                                        Dictionary<DItem, int> weaponAbilities)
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
    /// Returns [turn points, damage points, win-streak bonus, total]. For example, with general
    /// data 145 = 10, 173 = 5 and 174 = 10, three turns and 2000 damage give 30 and 100. Two
    /// consecutive wins then add 130 * 20 / 100 = 26, for a total of 156.
    /// </summary>
    public static int[] GetWarPoints(int turn, int totalDamage, int consecutiveWins, Balance balance)
    {
        int[] ret = new int[4];
        ret[0] = turn * balance.GetGeneralData(145);
        ret[1] = (int)(totalDamage * balance.GetGeneralData(173) / 100.0f);
        ret[2] = (int)((ret[0] + ret[1]) * (consecutiveWins * balance.GetGeneralData(174)) / 100.0f);
        ret[3] = ret[0] + ret[1] + ret[2];
        return ret;
    }

    /// <summary>
    /// The event list must be non-null; BattleInternal calls this only when logging is on and a
    /// list was created.
    /// </summary>
    private static void LogBattleEvent(Fighter attacker, Fighter defender, List<BattleEvent> eventlist, eCutScene battleEvent)
    {
        BattleEvent log = new BattleEvent(attacker, defender, battleEvent);
        eventlist.Add(log);
    }

    /// <summary>
    /// Simulates one battle in which the two fighters alternate strikes until one reaches 0 HP.
    /// HitPoints and chances on both Fighter objects are mutated in place, so callers must reset
    /// them before reusing the objects. The returned list is null unless DoLog is true. Events
    /// always record the original Attacker and Defender, never the swapped roles.
    /// </summary>
    public static List<BattleEvent> BattleInternal(Fighter Attacker, Fighter Defender, Balance balance,
                                    out int turns, out int totalDamage,
                                    out bool attackerWon,
                                    bool DoLog = false)
    {

        List<BattleEvent> ret = null;
        if (DoLog)
        {
            ret = new List<BattleEvent>();
        }

        // Both criticalMultiplier and the sudden-death reduction are percentages taken from
        // general data.
        float criticalMultiplier = balance.GetGeneralData(189); // critical bonus in percent
        int suddenDeathTurn = balance.GetGeneralData(175); // turn that sudden death battle begins
        int suddenDeathHpReductionPercentage = balance.GetGeneralData(176); // hp will be cut down by this percentage

        Fighter atk = Attacker;
        Fighter def = Defender;
        Fighter won = null;
        turns = 0;

        // For example, a 10 percent reduction gives a multiplier of 0.9.
        float suddenDeathMultiplier = (100 - suddenDeathHpReductionPercentage) / 100.0f;

        // The defender's starting HP is kept here because Defender.HitPoints changes during the
        // fight and this value is needed for the damage result.
        int defenderTotalHP = Defender.HitPoints;

        // The loop has no exit other than a strike or a counterattack bringing one side to 0.
        while (true)
        {
            // A turn is counted only when the original attacker is about to strike, so one turn
            // covers one strike from each side.
            if (Attacker == atk)
            {
                ++turns;
                if (turns >= suddenDeathTurn)
                {
                    // Sudden death applies again on every later turn, so the cuts compound. For
                    // example, with a multiplier of 0.9, HP 1000 becomes 900, then 810.
                    atk.HitPoints = (int)Math.Round(suddenDeathMultiplier * atk.HitPoints);
                    def.HitPoints = (int)Math.Round(suddenDeathMultiplier * def.HitPoints);
                    if (DoLog)
                    {
                        LogBattleEvent(Attacker, Defender, ret, eCutScene.SUDDEN_DEATH);
                    }
                }
            }

            // On a dodge, the striker deals no damage, the dodger's critical chance rises and the
            // striker gains its after-dodge HP bonus.
            if (def.HasDodge())
            {
                if (DoLog)
                {
                    LogBattleEvent(Attacker, Defender, ret, atk == Attacker ? eCutScene.ATK_WON_VS_DODGE : eCutScene.DEF_WON_AFTER_DODGE);
                }

                def.RecalcCritChanceAfterDodge();
                atk.RecalcHpAfterEnemyDodge();
            }
            else
            {
                // Each strike draws a scattered attack value, and a critical scales it. For
                // example, with criticalMultiplier 50, an attack of 200 becomes round(200 * 1.5) =
                // 300.
                int attack = atk.GetAttackPoint();
                bool crit = atk.HasCriticalHit();
                if (crit)
                {
                    attack = (int)Math.Round(attack * (criticalMultiplier / 100.0f + 1.0f));
                }
                // HP is clamped at 0, so it never goes negative.
                def.HitPoints = Math.Max(def.HitPoints - attack, 0);

                if (def.HitPoints <= 0)
                {
                    if (crit)
                    {
                        if (DoLog)
                        {
                            LogBattleEvent(Attacker, Defender, ret, atk == Attacker ? eCutScene.ATK_WON_VS_CRITICAL : eCutScene.DEF_WON_VS_CRITICAL);
                        }
                    }
                    else
                    {
                        if (DoLog)
                        {
                            LogBattleEvent(Attacker, Defender, ret, atk == Attacker ? eCutScene.ATK_WON : eCutScene.DEF_WON);
                        }
                    }
                    // The current striker wins, which can be either the original Attacker or the
                    // Defender depending on whose strike this was.
                    won = atk;
                    break;
                }

                // A critical hit suppresses any counterattack on the same strike.
                bool attackBack = false;
                if (!crit)
                {
                    attackBack = def.HasCounterAttack();
                }

                if (attackBack)
                {
                    // A counterattack draws a fresh scattered attack value and never crits.
                    attack = def.GetAttackPoint();
                    atk.HitPoints = Math.Max(atk.HitPoints - attack, 0);

                    if (atk.HitPoints <= 0)
                    {
                        if (DoLog)
                        {
                            LogBattleEvent(Attacker, Defender, ret, atk == Attacker ? eCutScene.ATK_WON_VS_CA : eCutScene.DEF_WON_VS_CA);
                        }
                        won = def;
                        break;
                    }
                }

                // This point is reached only when both sides survived the exchange. After a
                // critical hit, the defender's counter chance grows by its after-critical
                // increment.
                if (crit)
                {
                    if (DoLog)
                    {
                        LogBattleEvent(Attacker, Defender, ret, atk == Attacker ? eCutScene.NORMAL_ATK_VS_CRITICAL : eCutScene.NORMAL_DEF_VS_CRITICAL);
                    }
                    def.RecalcCounterAttackChanceAfterCritical();
                }
                else if (attackBack)
                {
                    if (DoLog)
                    {
                        LogBattleEvent(Attacker, Defender, ret, atk == Attacker ? eCutScene.NORMAL_ATK_VS_CA : eCutScene.NORMAL_DEF_VS_CA);
                    }
                }
                else
                { // normal turn
                    if (DoLog)
                    {
                        LogBattleEvent(Attacker, Defender, ret, atk == Attacker ? eCutScene.NORMAL_ATK : eCutScene.NORMAL_DEF);
                    }
                }
            }

            // Chance growth happens once per full turn, after the original defender's strike, and
            // both fighters grow together.
            if (Attacker == def)
            {
                atk.RecalcChances();
                def.RecalcChances();
            }

            // The roles swap, so the next pass lets the other fighter strike.
            Fighter tempAtk = atk;
            atk = def;
            def = tempAtk;
        }

        // A win counts the defender's full starting HP as damage. A loss counts the HP the
        // defender lost, which includes any sudden-death cuts.
        if (won == Attacker)
        {
            attackerWon = true;
            totalDamage = defenderTotalHP;
        }
        else
        {
            attackerWon = false;
            totalDamage = defenderTotalHP - Defender.HitPoints;
        }

        return ret;
    }

    /// <summary>
    /// Estimates an attack outcome by Monte Carlo sampling. It runs a fixed number of simulated
    /// battles between fighters built from hpAndAp[0] and hpAndAp[1], then reports the range of
    /// damage, the range of war points over won battles, and the win percentage.
    /// </summary>
    public static void GetBattleChance(HPAndAPData[] hpAndAp, string items_attacker, string items_defender, int consecutiveWins, Balance balance,
                                    out int minDamage, out int maxDamage, out int minWarPoints, out int maxWarPoints, out int chance)
    {
        // Extreme sentinels make the first run set both bounds; they are replaced by 0 below if
        // never touched.
        minDamage = int.MaxValue;
        maxDamage = int.MinValue;
        minWarPoints = int.MaxValue;
        maxWarPoints = int.MinValue;
        chance = 0;

        // The Fighters are built once, which parses their items once; each run then restores their
        // stored base values instead of rebuilding them.
        Fighter attacker = new Fighter(hpAndAp[0], items_attacker, balance);

        Fighter defender = new Fighter(hpAndAp[1], items_defender, balance);

        float success = 0;
        int battleTestCount = 100; // Can be set to faster when this is a bottleneck

        int turns = 0;
        int totalDamage = 0;
        bool attackerWon = false;

        for (int i = 0; i < battleTestCount; ++i)
        {
            // Resetting is required because BattleInternal leaves HP and chances mutated from the
            // previous run.
            attacker.ResetBaseValues();
            defender.ResetBaseValues();

            GW_Manager.BattleInternal(attacker, defender, balance, out turns, out totalDamage, out attackerWon);

            if (totalDamage < minDamage)
            {
                minDamage = totalDamage;
            }
            if (totalDamage > maxDamage)
            {
                maxDamage = totalDamage;
            }

            // War points are sampled only for runs the attacker won, so with no wins both war
            // point bounds end up at 0.
            if (attackerWon == true)
            {
                ++success;

                int[] warPoints = GW_Manager.GetWarPoints(turns, totalDamage, consecutiveWins, balance);
                if (warPoints != null)
                {
                    if (warPoints[3] < minWarPoints)
                    {
                        minWarPoints = warPoints[3];
                    }

                    if (warPoints[3] > maxWarPoints)
                    {
                        maxWarPoints = warPoints[3];
                    }
                }
            }
        }

        // This fallback only triggers when no battle ran.
        if (minDamage == int.MaxValue)
        {
            minDamage = 0;
        }

        if (maxDamage == int.MinValue)
        {
            maxDamage = 0;
        }

        if (minWarPoints == int.MaxValue)
        {
            minWarPoints = 0;
        }

        if (maxWarPoints == int.MinValue)
        {
            maxWarPoints = 0;
        }

        // General data 188 is added as a flat offset to both damage bounds after sampling.
        minDamage += balance.GetGeneralData(188);
        maxDamage += balance.GetGeneralData(188);
        // The chance is the win percentage over the runs. For example, 37 wins out of 100 gives
        // 37.
        chance = (int)((success / (float)battleTestCount) * 100f);
    }
}

/// <summary>
/// Holds one combatant's battle state: current HP, a fixed attack value, and dodge, critical and
/// counter chances in percent. These chances grow through item effects during a fight.
/// </summary>
public class Fighter
{
    /// <summary>
    /// This is public and writable because BattleInternal applies damage, clamping and sudden-death
    /// cuts directly to it.
    /// </summary>
    public int HitPoints;
    public int Attack
    {
        get;
        private set;
    }
    public int DodgeChance
    {
        get;
        private set;
    }
    public int CriticalChance
    {
        get;
        private set;
    }
    public int CounterAttackChance
    {
        get;
        private set;
    }

    /// <summary>
    /// APScatter is the percent range by which each attack roll may deviate from Attack.
    /// </summary>
    private int APScatter;
    private double SurpriseMultiplier;

    /// <summary>
    /// These are snapshots taken after item processing, and ResetBaseValues restores them.
    /// </summary>
    private int BaseDodgeChance;
    private int BaseCriticalChance;
    private int BaseCounterAttackChance;
    private int BaseHP;

    /// <summary>
    /// These are per-full-turn increments, added by RecalcChances.
    /// </summary>
    private int DodgeChanceIncrease;
    private int CriticalChanceIncrease;
    private int CounterAttackChanceIncrease;

    /// <summary>
    /// These are increments that apply only after a dodge or a critical hit, via the Recalc methods
    /// below.
    /// </summary>
    private int IncCriticalChanceAfterDodge;
    private int IncCounterChanceAfterCrits;

    private int AddHitPointsAfterDodge;

    private string Items;
    private Balance _Balance;

    /// <summary>
    /// These are the only item ids ProcessItems acts on; every other id in the string is ignored.
    /// </summary>
    private static HashSet<int> itemlist = new HashSet<int>()
    {
        (int)DradeLix.Enums.eItemID.modifier_boss_attackCriticalChancePercentageAdd,
        (int)DradeLix.Enums.eItemID.modifier_boss_attackCriticalChancePercentageSet,
        (int)DradeLix.Enums.eItemID.modifier_boss_attackDodgeChancePercentageAdd,
        (int)DradeLix.Enums.eItemID.modifier_boss_attackDodgeChancePercentageSet,
        (int)DradeLix.Enums.eItemID.modifier_boss_attackCounterChancePercentageAdd,
        (int)DradeLix.Enums.eItemID.modifier_boss_attackCounterChancePercentageSet,
        (int)DradeLix.Enums.eItemID.modifier_boss_attackCriticalChancePercentageSetAfterDodgeAdd,
        (int)DradeLix.Enums.eItemID.modifier_boss_attackHitPointsAddAfterDodge,
        (int)DradeLix.Enums.eItemID.modifier_boss_attackCounterChancePercentageSetAfterCriticalAdd,
        (int)DradeLix.Enums.eItemID.modifier_self_attackCriticalChancePercentageAdd,
        (int)DradeLix.Enums.eItemID.modifier_self_attackDodgeChancePercentageAdd,
        (int)DradeLix.Enums.eItemID.modifier_self_attackCounterChancePercentageAdd
    };

    /// <summary>
    /// Each Fighter draws its dodge, critical, counter and scatter rolls from its own Random
    /// instance.
    /// </summary>
    private Random rnd = new Random();

    public Fighter(HPAndAPData HpAndAp, string items, Balance balance, bool IsSurpriseAttack = false)
    {
        this._Balance = balance;
        this.HitPoints = HpAndAp.HP;
        // A surprise attack raises AP by general data 165 percent. For example, 20 gives a factor
        // of 1.2, turning AP 500 into 600.
        this.SurpriseMultiplier = 1.0f + (IsSurpriseAttack ? balance.GetGeneralData(165) / 100.0f : 0.0f);
        this.Attack = (int)Math.Round(HpAndAp.AP * this.SurpriseMultiplier);
        this.Items = items;

        this.APScatter = balance.GetGeneralData(172);

        // Items are processed before the snapshot, so the base values include the item chance
        // bonuses and a reset returns to that post-item state.
        this.ProcessItems();
        this.StoreBaseValues();
    }

    /// <summary>
    /// Attack is not reset because no method changes it after construction.
    /// </summary>
    public void ResetBaseValues()
    {
        this.HitPoints = this.BaseHP;
        this.CounterAttackChance = this.BaseCounterAttackChance;
        this.CriticalChance = this.BaseCriticalChance;
        this.DodgeChance = this.BaseDodgeChance;
    }

    private void StoreBaseValues()
    {
        this.BaseHP = this.HitPoints;
        this.BaseCounterAttackChance = this.CounterAttackChance;
        this.BaseCriticalChance = this.CriticalChance;
        this.BaseDodgeChance = this.DodgeChance;
    }

    /// <summary>
    /// Chances are capped at 75 percent, so 70 + 10 gives 75. There is no lower bound.
    /// </summary>
    private void IncreaseCriticalChance(int inc)
    {
        this.CriticalChance = Math.Min(75, this.CriticalChance + inc);
    }
    private void IncreaseDodgeChance(int inc)
    {
        this.DodgeChance = Math.Min(75, this.DodgeChance + inc);
    }
    private void IncreaseCounterChance(int inc)
    {
        this.CounterAttackChance = Math.Min(75, this.CounterAttackChance + inc);
    }

    /// <summary>
    /// Applies chance-related items from the Balance item table. The Add kinds raise a chance
    /// immediately. The Set kinds accumulate a per-turn increment. The after-dodge and
    /// after-critical kinds accumulate increments used only on those events.
    /// </summary>
    private void ProcessItems()
    {
        // Items must be non-null here, since Split is called on it directly.
        string[] itemKVPs = this.Items.Split(new char[] { ';' });
        foreach (string item in itemKVPs)
        {
            string[] slotItemPair = item.Split(new char[] { '#' });
            if (slotItemPair.Length > 2)
            {
                // int.Parse throws on a non-numeric field rather than skipping the entry.
                int id = int.Parse(slotItemPair[0]);
                int specialID = int.Parse(slotItemPair[1]);
                if (itemlist.Contains(id))
                {
                    string key = _Balance.GetItemUniqueKey(id, specialID);

                    if (_Balance._ItemDatas.ContainsKey(key))
                    {
                        ItemDatas itemDatas = _Balance._ItemDatas[key];

                        // ExtraParams[1] carries the amount for every kind handled here.
                        int value0 = itemDatas.ExtraParams[1];

                        switch (id)
                        {
                            default: continue;
                            // These raise the current chance at once, subject to the 75 cap, so
                            // the boost is part of the stored base.
                            case (int)DradeLix.Enums.eItemID.modifier_boss_attackCriticalChancePercentageAdd:
                                this.IncreaseCriticalChance(value0); break;
                            case (int)DradeLix.Enums.eItemID.modifier_boss_attackDodgeChancePercentageAdd:
                                this.IncreaseDodgeChance(value0); break;
                            case (int)DradeLix.Enums.eItemID.modifier_boss_attackCounterChancePercentageAdd:
                                this.IncreaseCounterChance(value0); break;
                            // These do not change the chance now; RecalcChances adds them after
                            // every full turn.
                            case (int)DradeLix.Enums.eItemID.modifier_boss_attackCriticalChancePercentageSet:
                                this.CriticalChanceIncrease += value0; break;
                            case (int)DradeLix.Enums.eItemID.modifier_boss_attackDodgeChancePercentageSet:
                                this.DodgeChanceIncrease += value0; break;
                            case (int)DradeLix.Enums.eItemID.modifier_boss_attackCounterChancePercentageSet:
                                this.CounterAttackChanceIncrease += value0; break;
                            case (int)DradeLix.Enums.eItemID.modifier_self_attackCriticalChancePercentageAdd:
                                this.IncreaseCriticalChance(value0); break;
                            case (int)DradeLix.Enums.eItemID.modifier_self_attackDodgeChancePercentageAdd:
                                this.IncreaseDodgeChance(value0); break;
                            case (int)DradeLix.Enums.eItemID.modifier_self_attackCounterChancePercentageAdd:
                                this.IncreaseCounterChance(value0); break;
                            // These are applied only by RecalcCritChanceAfterDodge,
                            // RecalcHpAfterEnemyDodge and RecalcCounterAttackChanceAfterCritical.
                            case (int)DradeLix.Enums.eItemID.modifier_boss_attackCriticalChancePercentageSetAfterDodgeAdd:
                                this.IncCriticalChanceAfterDodge += value0; break;
                            case (int)DradeLix.Enums.eItemID.modifier_boss_attackHitPointsAddAfterDodge:
                                this.AddHitPointsAfterDodge += value0; break;
                            case (int)DradeLix.Enums.eItemID.modifier_boss_attackCounterChancePercentageSetAfterCriticalAdd:
                                this.IncCounterChanceAfterCrits += value0; break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This is called on the fighter that dodged.
    /// </summary>
    public void RecalcCritChanceAfterDodge()
    {
        this.IncreaseCriticalChance(this.IncCriticalChanceAfterDodge);
    }
    /// <summary>
    /// This is called on the fighter whose strike was dodged, and it is not capped by any maximum
    /// HP.
    /// </summary>
    public void RecalcHpAfterEnemyDodge()
    {
        this.HitPoints += this.AddHitPointsAfterDodge;
    }
    public void RecalcCounterAttackChanceAfterCritical()
    {
        this.IncreaseCounterChance(this.IncCounterChanceAfterCrits);
    }

    /// <summary>
    /// The scatter roll falls in [-APScatter, APScatter - 1]. For example, APScatter 10 and Attack
    /// 100 give values from 90 to 109.
    /// </summary>
    public int GetAttackPoint()
    {
        int random = rnd.Next(this.APScatter * 2) - this.APScatter;
        return (int)Math.Round(this.Attack * (1.0f + (random / 100.0f)));
    }

    /// <summary>
    /// rnd.Next(100) yields 0 to 99, so a chance of 25 succeeds on 25 of the 100 values. The same
    /// holds for the critical and dodge checks below.
    /// </summary>
    public bool HasCounterAttack()
    {
        if (rnd.Next(100) < this.CounterAttackChance)
        {
            return true;
        }
        return false;
    }

    public bool HasCriticalHit()
    {
        if (rnd.Next(100) < this.CriticalChance)
        {
            return true;
        }
        return false;
    }

    public bool HasDodge()
    {
        if (rnd.Next(100) < this.DodgeChance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// This runs once per full turn on both fighters, adding the per-turn increments subject to the
    /// 75 cap.
    /// </summary>
    public void RecalcChances()
    {
        this.IncreaseDodgeChance(this.DodgeChanceIncrease);
        this.IncreaseCriticalChance(this.CriticalChanceIncrease);
        this.IncreaseCounterChance(this.CounterAttackChanceIncrease);
    }
}

/// <summary>
/// Records an immutable snapshot of both fighters' HP and chances at the moment an event is logged.
/// </summary>
public class BattleEvent
{
    public DradeLix.Enums.eCutScene _eventID { get; private set; }

    public int _CarA_HP { get; private set; }
    public int _CarA_dodgeChance { get; private set; }
    public int _CarA_criticalChance { get; private set; }
    public int _CarA_counterChance { get; private set; }

    public int _CarB_HP { get; private set; }
    public int _CarB_dodgeChance { get; private set; }
    public int _CarB_criticalChance { get; private set; }
    public int _CarB_counterChance { get; private set; }

    public BattleEvent(Fighter attacker, Fighter defender, DradeLix.Enums.eCutScene eventID)
    {
        this._eventID = eventID;

        // CarA is whatever the first argument is; BattleInternal always passes its original
        // Attacker here and the original Defender as CarB.
        this._CarA_HP = attacker.HitPoints;
        this._CarA_dodgeChance = attacker.DodgeChance;
        this._CarA_criticalChance = attacker.CriticalChance;
        this._CarA_counterChance = attacker.CounterAttackChance;

        this._CarB_HP = defender.HitPoints;
        this._CarB_dodgeChance = defender.DodgeChance;
        this._CarB_criticalChance = defender.CriticalChance;
        this._CarB_counterChance = defender.CounterAttackChance;
    }
}

/// <summary>
/// Carries the final HP and AP plus the per-layer breakdown produced by GetBattleHpAndAP, and
/// serves as the input for building a Fighter.
/// </summary>
public class HPAndAPData
{
    /// <summary>
    /// HP and AP hold the final values after every layer; the other fields record the intermediate
    /// pieces.
    /// </summary>
    public int HP = 0;
    public int AP = 0;
    public int Armor = 0;
    public int Fuel = 0;
    public int Damage = 0;
    public int Reload = 0;
    public int GeneralHP = 0;
    public int GeneralAP = 0;
    public int AbilityHPAdd = 0;
    /// <summary>
    /// Multipliers default to 0, not 1; GetBattleHpAndAP always fills them from GetItemModifiers,
    /// which yields 1 when there are no items.
    /// </summary>
    public float AbilityHPMul = 0.0f;
    public int AbilityAPAdd = 0;
    public float AbilityAPMul = 0.0f;
    public int SocketHPAdd = 0;
    public float SocketHPMul = 0.0f;
    public int SocketAPAdd = 0;
    public float SocketAPMul = 0.0f;
    public float CentralBuildingAPMul = 0.0f;
    public int GuildHPAdd = 0;
    public float GuildHPMul = 0.0f;
    public int GuildAPAdd = 0;
    public float GuildAPMul = 0.0f;
    public int BuildingHPAdd = 0;
    public float BuildingHPMul = 0.0f;
    public int BuildingAPAdd = 0;
    public float BuildingAPMul = 0.0f;
    public int PlayerHPAdd = 0;
    public float PlayerHPMul = 0.0f;
    public int PlayerAPAdd = 0;
    public float PlayerAPMul = 0.0f;
}
