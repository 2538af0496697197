/*
 * Describes a game item by an eItemID plus up to four integer special ids; these alone define
 * equality and hashing, while name, price and display order are extra data. Static data is looked
 * up lazily from ItemID and the first special id and then cached, and most descriptive and
 * category queries read from it. Create turns a raw id tuple into the matching subclass or a plain
 * DItem. GetItemPriority derives a cached sort key from the category or, failing that, from the
 * item id.
 */
using System.Collections.Generic;

public class DItem
{
    protected eItemID _itemID;
    protected DReward _price;

    /// <summary>
    /// Four extra ids that, together with _itemID, form the item's identity for Equals, == and
    /// GetHashCode; unset ones stay 0.
    /// </summary>
    protected int _specialID1;
    protected int _specialID2;
    protected int _specialID3;
    protected int _specialID4;

    protected int _displayOrder;

    /// <summary>
    /// Cached static data, filled only through the Data property.
    /// </summary>
    protected ItemDatas data;

    /// <summary>
    /// Returns _name when it is not empty, including when it is null. With an empty _name it
    /// returns Data.Name if static data exists, else the empty name, e.g. a DItem built by Create's
    /// default branch resolves its name through Data.
    /// </summary>
    public string Name
    {
        get
        {
            var name = _name;
            if (name != "")
            {
                return name;
            }
            if (_name != "" || Data == null)
            {
                return _name;
            }
            return Data.Name;
        }
    }

    public int SpecialID
    {
        get
        {
            return _specialID1;
        }
    }
    public int SpecialID2
    {
        get
        {
            return _specialID2;
        }
    }
    public int SpecialID3
    {
        get
        {
            return _specialID3;
        }
    }
    public int SpecialID4
    {
        get
        {
            return _specialID4;
        }
    }
    public DReward Price
    {
        get
        {
            return _price;
        }
    }
    public eItemID ItemID
    {
        get
        {
            return _itemID;
        }
    }
    public int DisplayOrder
    {
        get
        {
            return _displayOrder;
        }
    }

    /// <summary>
    /// The name-taking constructors chain down to the four-id constructor and then to the five-id
    /// one, so they always leave SpecialID4 at 0. The id-only constructors leave the name empty,
    /// the price null and the display order 0.
    /// </summary>
    public DItem(eItemID itemID, int specialID, string name, DReward price, int displayOrder)
        : this(itemID, specialID, 0, 0, name, price, displayOrder)
    {
    }
    public DItem(eItemID itemID, int specialID, int specialID2, string name, DReward price, int displayOrder)
        : this(itemID, specialID, specialID2, 0, name, price, displayOrder)
    {
    }

    public DItem(eItemID itemID, int specialID, int specialID2, int specialID3, string name, DReward price, int displayOrder)
        : this(itemID, specialID, specialID2, specialID3)
    {

        // The field initializer for _name runs first, in the five-id constructor, and is
        // overwritten here.
        _name = name;
        _price = price;
        _displayOrder = displayOrder;
    }

    public DItem(eItemID itemID)
        : this(itemID, 0, 0, 0)
    {
    }
    public DItem(eItemID itemID, int specialID)
        : this(itemID, specialID, 0, 0, 0)
    {
    }
    public DItem(eItemID itemID, int specialID, int specialID2)
        : this(itemID, specialID, specialID2, 0, 0)
    {
    }
    public DItem(eItemID itemID, int specialID, int specialID2, int specialID3)
        : this(itemID, specialID, specialID2, specialID3, 0)
    {
    }
    protected string _name = "";
    public DItem(eItemID itemID, int specialID, int specialID2, int specialID3, int specialID4)
    {
        _itemID = itemID;
        _specialID1 = specialID;
        _specialID2 = specialID2;
        _specialID3 = specialID3;
        _specialID4 = specialID4;
    }

    /// <summary>
    /// Base items are always available; DBundle overrides this with its live-ops and flag checks.
    /// </summary>
    virtual public bool IsAvailable(System.DateTime serverTimeNow)
    {
        return true;
    }

    public override bool Equals(object obj)
    {
        // Compares ItemID and the four special ids and ignores name, price and display order, so
        // items built by different constructors can still be equal.
        return obj is DItem && (
            ((DItem)obj).ItemID == ItemID &&
            ((DItem)obj).SpecialID == SpecialID &&
            ((DItem)obj).SpecialID2 == SpecialID2 &&
            ((DItem)obj).SpecialID3 == SpecialID3 &&
            ((DItem)obj).SpecialID4 == SpecialID4
        );
    }

    public override int GetHashCode()
    {
        // Uses the same fields as Equals, so equal items hash alike, e.g. item value 3 with
        // special ids 2, 1, 0, 0 gives 300000 + 20000 + 1000 = 321000. Different items can share a
        // hash, such as specialID3 1 and specialID4 100, which only costs lookup time.
        return (int)_itemID * 100000
        + _specialID1 * 10000
        + _specialID2 * 1000
        + _specialID3 * 100
        + _specialID4;
    }

    /// <summary>
    /// Cached result of GetItemPriority; -1 means it has not been computed yet.
    /// </summary>
    private int priority = -1;

    public int GetDisplayOrder(bool isNotOpenedMysterybox)
    {
        if (isNotOpenedMysterybox)
        {
            // E.g. a display order of 5 becomes -9995.
            return DisplayOrder - 10000; // to move it to the top, always.
        }
        return DisplayOrder;
    }

    /// <summary>
    /// Create uses this to apply displayOrder to subclasses whose constructors do not take it.
    /// </summary>
    public void SetDisplayOrder(int displayOrder)
    {
        _displayOrder = displayOrder;
    }

    public static bool operator ==(DItem a, DItem b)
    {
        // ReferenceEquals makes two nulls, or the same instance, equal without touching any field.
        if (System.Object.ReferenceEquals(a, b))
        {
            return true;
        }

        // Casting to object compares references, so this null check does not call the operator
        // again.
        if (((object)a == null) || ((object)b == null))
        {
            return false;
        }

        return a.ItemID == b.ItemID
        && a.SpecialID == b.SpecialID
        && a.SpecialID2 == b.SpecialID2
        && a.SpecialID3 == b.SpecialID3
        && a.SpecialID4 == b.SpecialID4;
    }

    public static bool operator !=(DItem a, DItem b)
    {
        return !(a == b);
    }

    public ItemDatas Data
    {
        get
        {
            // Refetches whenever the cache is null or holds an entry with ItemID none, so a failed
            // lookup is retried on every access instead of being kept.
            if (data == null || data.ItemID == eItemID.none)
            {
                data = ItemDatas.GetDatas(ItemID, SpecialID);
            }
            return data;
        }
    }

    /// <summary>
    /// Typed lookup keyed like Data but not cached here; DGuildBadge and DGuildFlagItem keep their
    /// own copies.
    /// </summary>
    protected T GetDatas<T>()
    {
        return ItemDatas.GetDatas<T>(ItemID, SpecialID);
    }

    virtual public eItemCategory Category
    {
        get
        {
            // This member and the delegating members below dereference Data directly, so they
            // throw NullReferenceException when Data is null.
            return Data.Category;
        }
    }

    public string ItemName
    {
        get
        {
            return Data.Name;
        }
    }

    virtual public string Description
    {
        get
        {
            return Data.Description;
        }
    }

    public string Description2
    {
        get
        {
            return Data.Description2;
        }
    }

    public bool IsUserItem()
    {
        // Data.IsUserItem() is evaluated first, so none, gold and mysteryBox still need static
        // data; the id checks then count those three in regardless of what the data reports.
        return Data.IsUserItem()
            || ItemID == eItemID.none
            || ItemID == eItemID.gold
            || ItemID == eItemID.mysteryBox;
    }
    public bool IsGuildItem()
    {
        return Data.IsGuildItem();
    }
    public bool IsSocketItem()
    {
        return Data.IsSocketItem();
    }

    public bool IsToken()
    {
        return Data.IsToken();
    }

    public float GetEffectValue()
    {
        return Data.GetEffectValue();
    }

    public DReward GetSellPrice()
    {
        return Data.SellPrice;
    }

    public DReward GetBuyPrice()
    {
        return Data.GetBuyPrice();
    }

    virtual public bool IsForgeable()
    {
        return Data.IsForgeable();
    }

    virtual public eTier GetAgainstVehicleTier()
    {
        return Data.GetAgainstVehicleTier();
    }

    virtual public eWeaponCollection GetAgainstWeaponCollection()
    {
        return Data.GetAgainstWeaponCollection();
    }

    virtual public int GetPrestigePointToGet()
    {
        return 0;
    }

    static public DItem Create(eItemID itemID, int specialID1, int specialID2, int specialID3, int specialID4, int specialID5, int displayOrder)
    {
        // Returns null for none. Each other branch builds the matching type from the raw ids.
        if (itemID == eItemID.none)
        {
            return null;
        }

        switch (itemID)
        {
            case eItemID.vehiclePart:
                DPart dPart = new DPart(specialID1, specialID2, false, true);
                dPart.SetDisplayOrder(displayOrder);
                return dPart;
            case eItemID.vehicle:
                // Vehicles and weapons start with an empty socket dictionary, and the first four
                // special ids pass through.
                var dvehicle = new DVehicle(specialID1, specialID2, specialID3, specialID4, new Dictionary<int, DSocketable>());
                dvehicle.SetDisplayOrder(displayOrder);
                return dvehicle;
            case eItemID.weapon:
                var dweapon = new DWeapon(specialID1, specialID2, specialID3, specialID4, new Dictionary<int, DSocketable>());
                dweapon.SetDisplayOrder(displayOrder);
                return dweapon;
            case eItemID.mysteryBox:
                // specialID1 selects the MysteryBoxDatas entry and specialID2 becomes
                // RewardAmount.
                var dmb = new DMysteryBox(MysteryBoxDatas.GetMysteryBoxData(specialID1)) { RewardAmount = specialID2 };
                dmb.SetDisplayOrder(displayOrder);
                return dmb;
            // Guild flag and badge items take only itemID and specialID1, and displayOrder is not
            // applied to them, so their display order stays 0.
            case eItemID.guild_banner_color:
            case eItemID.guild_banner_pattern:
            case eItemID.guild_banner_frame:
            case eItemID.guild_banner_frame_color:
            case eItemID.guild_banner_logo:
            case eItemID.guild_banner_logo_color:
                return new DGuildFlagItem(itemID, specialID1);
            case eItemID.guild_badge_warevent:
                return new DGuildBadge(itemID, specialID1);
            default:
                // Keeps the first three special ids and an empty name, so Name resolves through
                // Data.Name when static data exists.
                return new DItem(itemID, specialID1, specialID2, specialID3, "", null, displayOrder);
        }
    }

    public int GetItemPriority()
    {
        // Only a positive cached value is reused, so a computed priority of 0 or below is worked
        // out again on each call.
        if (priority > 0)
        {
            return priority;
        }

        // Category reads Data. Each band adds a fixed offset to ItemID times 10, and most subtract
        // SpecialID, e.g. a guildGeneralItem with ItemID value 12 and SpecialID 3 gives 120 +
        // 400000 - 3 = 400117. Ammo ignores SpecialID.
        switch (Category)
        {
            case eItemCategory.ammo:
                priority = ((int)ItemID) * 10 + 800000;
                break;
            case eItemCategory.general:
                priority = ((int)ItemID) * 10 - SpecialID;
                break;
            case eItemCategory.guildGeneralItem:
                priority = ((int)ItemID) * 10 + 400000 - SpecialID;
                break;
            case eItemCategory.guildWarBuildingActiveItem:
                priority = ((int)ItemID) * 10 + 400000 - SpecialID;
                break;
            case eItemCategory.guildWarItem:
                priority = ((int)ItemID) * 10 + 400000 - SpecialID;
                break;
            case eItemCategory.userGuildWarBuildingActiveItem:
                priority = ((int)ItemID) * 10 + 300000 - SpecialID;
                break;
            case eItemCategory.userGuildWarBuildingRepairItem:
                priority = ((int)ItemID) * 10 + 300000 - SpecialID;
                break;
            case eItemCategory.userGuildWarItem:
                priority = ((int)ItemID) * 10 + 300000 - SpecialID;
                break;
            case eItemCategory.socketableGeneralItem:
                priority = ((int)ItemID) * 10 + 200000 - SpecialID;
                break;
            case eItemCategory.socketableWarItem:
                priority = ((int)ItemID) * 10 + 100000 - SpecialID;
                break;
        }

        // Runs when no category case matched, or when a formula went negative, as general does
        // once SpecialID exceeds ItemID times 10. Coin, gold and the bronze, silver and gold token
        // groups get fixed offsets, and anything else gets 1500000, e.g. ItemID value 12 gives
        // 1500120.
        if (priority < 0)
        {
            switch (ItemID)
            {
                case eItemID.coin:
                    priority = ((int)ItemID) * 10 + 1000000;
                    break;
                case eItemID.gold:
                    priority = ((int)ItemID) * 10 + 900000;
                    break;

                case eItemID.token_vehicle_bronze:
                case eItemID.token_vehicle_upgrade_bronze:
                case eItemID.token_weapon_bronze:
                case eItemID.token_weapon_upgrade_bronze:
                case eItemID.token_vehicle_parts_bronze:
                    priority = ((int)ItemID) * 10 + 700000;
                    break;

                case eItemID.token_vehicle_silver:
                case eItemID.token_vehicle_upgrade_silver:
                case eItemID.token_weapon_silver:
                case eItemID.token_weapon_upgrade_silver:
                case eItemID.token_vehicle_parts_silver:
                    priority = ((int)ItemID) * 10 + 600000;
                    break;
                case eItemID.token_vehicle_gold:
                case eItemID.token_vehicle_upgrade_gold:
                case eItemID.token_weapon_gold:
                case eItemID.token_weapon_upgrade_gold:
                case eItemID.token_vehicle_parts_gold:
                    priority = ((int)ItemID) * 10 + 500000;
                    break;
                default:
                    priority = ((int)ItemID) * 10 + 1500000;
                    break;
            }
        }

        return priority;
    }

    /// <summary>
    /// Maps a fixed set of numeric ids to English labels and appends a plural suffix when asked,
    /// e.g. 221 with plural gives "Bronze Wrenches". Any other id gives "requested item" or
    /// "requested items".
    /// </summary>
    private string GetItemName(int id, bool plural = false)
    {
        switch (id)
        {
            case 201:
                return "Bronze Car Token" + (plural ? "s" : "");
            case 202:
                return "Silver Car Token" + (plural ? "s" : "");
            case 203:
                return "Gold Car Token" + (plural ? "s" : "");

            case 221:
                return "Bronze Wrench" + (plural ? "es" : "");
            case 222:
                return "silver Wrench" + (plural ? "es" : "");
            case 223:
                return "Gold Wrench" + (plural ? "es" : "");

            case 241:
                return "Bronze Weapon Token" + (plural ? "s" : "");
            case 242:
                return "Silver Weapon Token" + (plural ? "s" : "");
            case 243:
                return "Gold Weapon Token" + (plural ? "s" : "");

            case 261:
                return "Bronze Spring" + (plural ? "s" : "");
            case 262:
                return "Silver Spring" + (plural ? "s" : "");
            case 263:
                return "Gold Spring" + (plural ? "s" : "");

            case 281:
                return "Bronze Gear" + (plural ? "s" : "");
            case 282:
                return "Silver Gear" + (plural ? "s" : "");
            case 283:
                return "Gold Gear" + (plural ? "s" : "");
        }

        return "requested item" + (plural ? "s" : "");
    }

    /// <summary>
    /// Public, static and mutable, so a change is seen by every caller. Only none, coin, gold and
    /// vehicle carry text, and every other listed id maps to the empty string. The indexer throws
    /// KeyNotFoundException for an id that is not listed.
    /// </summary>
    static public Dictionary<eItemID, string> ItemNames = new Dictionary<eItemID, string>{
        { eItemID.none, "INVALID"},
        { eItemID.coin, "Coin"},
        { eItemID.gold, "Gold"},
        { eItemID.vehicle, "Vehicle"},
        { eItemID.weapon, ""},
        { eItemID.challengeTicket, ""},
        { eItemID.noAds, ""},
        { eItemID.doubleCoin, ""},
        { eItemID.enduranceTicket, ""},
        { eItemID.timerTicket0, ""},
        { eItemID.timerTicket1, ""},
        { eItemID.timerTicket2, ""},
        { eItemID.timerTicket3, ""},
        { eItemID.doubleCoinTime, ""},
        { eItemID.specialVehicle, ""},
        { eItemID.mysteryBox, ""},
        { eItemID.vipPoint, ""},
        { eItemID.prestigePoint, ""},
        { eItemID.warPoint, ""},
        { eItemID.nameChanger, ""},
        { eItemID.bundle, ""},
        { eItemID.ammo_minigun, ""},
        { eItemID.ammo_shotgun, ""},
        { eItemID.ammo_rocket, ""},
        { eItemID.ammo_rifle, ""},
        { eItemID.ammo_max, ""},
        { eItemID.token_vehicle_bronze, ""},
        { eItemID.token_vehicle_silver, ""},
        { eItemID.token_vehicle_gold, ""},
        { eItemID.token_vehicle_upgrade_bronze, ""},
        { eItemID.token_vehicle_upgrade_silver, ""},
        { eItemID.token_vehicle_upgrade_gold, ""},
        { eItemID.token_weapon_bronze, ""},
        { eItemID.token_weapon_silver, ""},
        { eItemID.token_weapon_gold, ""},
        { eItemID.token_weapon_upgrade_bronze, ""},
        { eItemID.token_weapon_upgrade_silver, ""},
        { eItemID.token_weapon_upgrade_gold, ""},
        { eItemID.token_vehicle_parts_bronze, ""},
        { eItemID.token_vehicle_parts_silver, ""},
        { eItemID.token_vehicle_parts_gold, ""},
        { eItemID.user_guild_war_defense_repair_kit, ""},
        { eItemID.user_guild_war_defense_trap, ""},
        { eItemID.user_guild_war_sabotage_kit, ""},
        { eItemID.user_guild_war_battle_energy_kit, ""},
        { eItemID.vehiclePart, ""},
        { eItemID.vehicleEvolveLevel, ""},
        { eItemID.vehicleFuelLevel, ""},
        { eItemID.vehicleArmorLevel, ""},
        { eItemID.weaponEvolveLevel, ""},
        { eItemID.weaponDamageLevel, ""},
        { eItemID.weaponReloadLevel, ""},
        { eItemID.bounty_skull_1, ""},
        { eItemID.bounty_skull_2, ""},
        { eItemID.guild_banner_color, ""},
        { eItemID.guild_banner_pattern, ""},
        { eItemID.guild_banner_frame, ""},
        { eItemID.guild_banner_frame_color, ""},
        { eItemID.guild_banner_logo, ""},
        { eItemID.guild_banner_logo_color, ""},
        { eItemID.guild_name_changer, ""},
        { eItemID.guild_badge_warevent, ""},
        { eItemID.guild_war_defensePercentage, ""},
        { eItemID.guild_war_attackPercentage, ""},
        { eItemID.guild_war_hitpointPercentage, ""},
        { eItemID.guild_war_dodge_chance, ""},
        { eItemID.guild_war_critical_chance, ""},
        { eItemID.guild_war_counter_chance, ""},
        { eItemID.guid_war_defense_trap, ""},
        { eItemID.guild_war_sabotage_kit, ""},
        { eItemID.tier, ""},
        { eItemID.forge, ""},
        { eItemID.notUsed, ""},
        { eItemID.iap, ""},
        { eItemID.tokenConvert, ""},
        { eItemID.video, ""},
        { eItemID.bountySystem, ""},
        { eItemID.bountyReward, ""},
        { eItemID.car_series, ""},
        { eItemID.gameMode_endurance, ""},
        { eItemID.gameMode_challenge, ""},
        { eItemID.gameMode_explore, ""},
        { eItemID.gameMode_turret, ""},
        { eItemID.gameMode_pvp, ""},
        { eItemID.guild, ""},
        { eItemID.modifier_battle_hitPointAdd, ""},
        { eItemID.modifier_battle_hitPointPercentage, ""},
        { eItemID.modifier_battle_attackAdd, ""},
        { eItemID.modifier_battle_attackPercentage, ""},
        { eItemID.modifier_battle_damageAdd, ""},
        { eItemID.modifier_battle_damagePercentage, ""},
        { eItemID.modifier_battle_criticalChance, ""},
        { eItemID.modifier_battle_dodgeChance, ""},
        { eItemID.modifier_battle_counterChance, ""},
        { eItemID.modifier_battle_criticalChance_increasePerTurn, ""},
        { eItemID.modifier_battle_dodgeChance_increasePerTurn, ""},
        { eItemID.modifier_battle_counterChance_increasePerTurn, ""},
        { eItemID.modifier_battle_armorPercentage, ""},
        { eItemID.modifier_battle_rage, ""},
        { eItemID.modifier_battle_criticalChance_afterDodge, ""},
        { eItemID.modifier_battle_hitPointsAdd_afterEnemyDodge, ""},
        { eItemID.modifier_battle_counterChance_whenEnemyCrits, ""},
        { eItemID.modifier_PVP_winPointsAdd, ""},
        { eItemID.modifier_PVP_prestigeAdd, ""},
        { eItemID.modifier_vhc_speedAdd, ""},
        { eItemID.modifier_vhc_beastModeTimeAdd, ""},
        { eItemID.modifier_vhc_beastModeSpeedMultiplier, ""},
        { eItemID.modifier_vhc_cashMultiplier, ""},
        { eItemID.modifier_vhc_scoreMultiplier, ""},
        { eItemID.modifier_vhc_hitResistMultiplier, ""},
        { eItemID.modifier_vhc_comboTimeAdd, ""},
        { eItemID.modifier_vhc_fuelAdd, ""},
        { eItemID.modifier_vhc_armorAdd, ""},
        { eItemID.modifier_wp_damageAdd, ""},
        { eItemID.modifier_wp_reloadAdd, ""},
        { eItemID.energy_story, ""},
        { eItemID.energy_challenge, ""},
        { eItemID.energy_endurance, ""},
        { eItemID.energy_pvp, ""},
        { eItemID.energy_turret, ""},
        { eItemID.energy_guild, ""},
        { eItemID.unlimitedStoryEnergy, ""},
        { eItemID.unlimitedTurretEnergy, ""},
        { eItemID.unlimitedChallengeEnergy, ""},
        { eItemID.unlimitedEnduranceEnergy, ""},
        { eItemID.unlimitedPVPEnergy, ""},
        { eItemID.unlimitedGuildEnergy, ""},
        { eItemID.refillStoryEnergy, ""},
        { eItemID.refillTurretEnergy, ""},
        { eItemID.refillChallengeEnergy, ""},
        { eItemID.refillEnduranceEnergy, ""},
        { eItemID.refillPVPEnergy, ""},
        { eItemID.refillGuildEnergy, ""}
    };
}
