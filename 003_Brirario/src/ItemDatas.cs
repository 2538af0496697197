/*
 * Loads item definitions from a serialized balance string and keeps them in two static lists: one
 * holds every item definition, and the other holds the subset that can be converted (forged).
 * LoadBalance splits the string into '#'-separated records, builds a category-specific subclass
 * for each record and registers forgeable ones as well. The GetDatas overloads and the forgeable
 * lookups then scan these lists linearly. LoadBalance must run before any lookup, or the lookups
 * only return defaults. Each instance also answers category-range questions and exposes virtual
 * defaults that subclasses override.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Base definition of one item. Records of unrecognised categories are built as this type directly,
/// while known categories use subclasses that add their own parsed values.
/// </summary>
public class ItemDatas
{
    public eItemID ItemID;
    public eItemCategory Category;
    /// <summary>
    /// Variant number that tells apart entries sharing an ItemID. The two-key lookups below match
    /// on ItemID and SpecialID together.
    /// </summary>
    public int SpecialID;
    public string Name = "";

    public string Description = "";

    public string Description2 = "";

    public DReward SellPrice;
    /// <summary>
    /// LoadBalance never assigns BuyPrice, so it stays at its field default unless other code sets
    /// it or a subclass overrides GetBuyPrice.
    /// </summary>
    public DReward BuyPrice;
    //GUI
    private bool _isAvailable; // True if the item can be bought in guides, premium shop, daily sales packs  ... so, everywhere except tier boxes or special offers
    /// <summary>
    /// Filled by LoadBalance with keys 1 to 10, each holding cat_1 to cat_10 parsed as an integer,
    /// whatever the category.
    /// </summary>
    public Dictionary<int, int> ExtraParams;
   
    public ItemDatas()
    {
    }

    public ItemDatas(eItemID itemID, eItemCategory category, int specialID, DReward sellPrice, bool isAvailable)
    {
        ItemID = itemID;
        Category = category;
		SpecialID = specialID;
        SellPrice = sellPrice;
        _isAvailable = isAvailable;
    }

    /// <summary>
    /// The range is exclusive at both ends, so categories 1 to 18 count as user items. Category 0
    /// and category 19 do not.
    /// </summary>
    public bool IsUserItem()
    {
        return ((int)Category > 0 && (int)Category < 19);
    }

    /// <summary>
    /// Categories 501 to 505 inclusive count as guild items. For example, 500 and 506 both return
    /// false.
    /// </summary>
    public bool IsGuildItem()
    {
        return ((int)Category > 500 && (int)Category < 506);
    }

    public bool IsSocketItem()
    {
        return (Category == eItemCategory.socketableGeneralItem || Category == eItemCategory.socketableWarItem);
    }

    public bool IsToken()
    {
        return Category == eItemCategory.token;
    }

    /// <summary>
    /// These virtual methods give neutral defaults for plain items: no effect value, not forgeable,
    /// and no tier or weapon collection. Subclasses override them to report their parsed data.
    /// </summary>
    public virtual float GetEffectValue()
    {
        return 0;
    }

    public virtual DReward GetBuyPrice()
    {
        return BuyPrice;
    }

    public virtual bool IsForgeable()
    {
        return false;
    }

    public virtual eTier GetAgainstVehicleTier()
    {
        return eTier.none;
    }

    public virtual eWeaponCollection GetAgainstWeaponCollection()
    {
        return eWeaponCollection.none;
    }

    public bool IsAvailable()
    {
        return _isAvailable;
    }

    #region STATIC_LIST

    /// <summary>
    /// Filled in record order by LoadBalance and cleared at the start of each load. Nothing removes
    /// duplicates, so every lookup returns the first matching entry.
    /// </summary>
    public static List<ItemDatas> datas = new List<ItemDatas>();

    /// <summary>
    /// Holds forgeable identities registered during LoadBalance, one per token, general socketable
    /// or war socketable record, in load order.
    /// </summary>
    public static List<IForgeableItem> forgeableItems = new List<IForgeableItem>();

    /// <summary>
    /// On a miss this returns a fresh, empty ItemDatas instead of null. Callers therefore cannot
    /// detect a missing item with a null check and must inspect the returned fields instead.
    /// </summary>
    public static ItemDatas GetDatas(eItemID itemID)
    {
        if (datas != null)
        {
            foreach (ItemDatas data in datas)
            {
                if (data.ItemID == itemID)
                {
                    return data;
                }
            }
        }
        return new ItemDatas();
    }

    /// <summary>
    /// The `is T` test filters on runtime type, so asking for a subclass skips base entries that
    /// share the ItemID. On a miss it builds T through Activator.CreateInstance, which needs T to
    /// have a public parameterless constructor.
    /// </summary>
    public static T GetDatas<T>(eItemID itemID)
    {
        if (datas != null)
        {
            foreach (ItemDatas data in datas)
            {
                if ((object)data is T && data.ItemID == itemID)
                {
                    return (T)(object)data;
                }
            }
        }
        return Activator.CreateInstance<T>();
    }

    /// <summary>
    /// The list is created lazily on the first match, so this returns null rather than an empty
    /// list when no entry is of type T.
    /// </summary>
    public static List<T> GetDatas<T>()
    {
        List<T> list = null;
        if (datas != null)
        {
            foreach (ItemDatas data in datas)
            {
                if ((object)data is T)
                {
                    if (list == null)
                    {
                        list = new List<T>();
                    }
                    list.Add((T)(object)data);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Needs ItemID and SpecialID to match together. As with the single-key overload, a miss yields
    /// a new empty ItemDatas rather than null.
    /// </summary>
    public static ItemDatas GetDatas(eItemID itemID, int specialID)
    {
        if (datas != null)
        {
            foreach (ItemDatas data in datas)
            {
                if (data.ItemID == itemID && data.SpecialID == specialID)
                {
                    return data;
                }
            }
        }
        return new ItemDatas();
    }

    public static T GetDatas<T>(eItemID itemID, int specialID)
    {
        if (datas != null)
        {
            foreach (ItemDatas data in datas)
            {
                if ((object)data is T && data.ItemID == itemID && data.SpecialID == specialID)
                {
                    return (T)(object)data;
                }
            }
        }
        return Activator.CreateInstance<T>();
    }

    /// <summary>
    /// Exactly eleven IDs count as multiplier modifiers. Every other ID, including new ones added
    /// to the enum, returns false until it is listed here.
    /// </summary>
    public static bool IsMultiplierModifierItem(eItemID itemID)
    {
        switch (itemID)
        {
            case eItemID.guild_war_defensePercentage:
            case eItemID.guild_war_attackPercentage:
            case eItemID.guild_war_hitpointPercentage:
            case eItemID.modifier_battle_hitPointPercentage:
            case eItemID.modifier_battle_attackPercentage:
            case eItemID.modifier_battle_damagePercentage:
            case eItemID.modifier_battle_armorPercentage:
            case eItemID.modifier_vhc_beastModeSpeedMultiplier:
            case eItemID.modifier_vhc_cashMultiplier:
            case eItemID.modifier_vhc_scoreMultiplier:
            case eItemID.modifier_vhc_hitResistMultiplier:
                return true;
        }
        return false;
    }

    /// <summary>
    /// tsd.id is first read as a token convert type. If it maps to a token, that token is looked up
    /// by ID alone. Otherwise tsd.id and tsd.id2 are used directly as ItemID and SpecialID. The
    /// found entry's ID pair then selects the matching registered forgeable.
    /// </summary>
    public static IForgeableItem GetForgeableItem(TimerSaveData tsd)
    {
        eItemID id = ConvertTypeToItemID((eTokenConvertType)tsd.id);
        ItemDatas data = null;
        if (id != eItemID.none)
        {
            // A miss here still returns a default-constructed entry, so the search below runs with
            // that entry's default ID and special ID.
            data = GetDatas<ItemDatas>(id);
        }
        else
        {
            data = GetDatas<ItemDatas>((eItemID)tsd.id, tsd.id2);
        }
        if (data != null)
        {
            DItem di = new DItem(data.ItemID, data.SpecialID);
            if (forgeableItems != null)
            {
                foreach (IForgeableItem forgeItem in forgeableItems)
                {
                    if (forgeItem != null)
                    {
                        // Equality here depends on how DItem defines ==, applied to the forgeable
                        // viewed as a DItem.
                        if ((DItem)(object)forgeItem == di)
                        {
                            return forgeItem;
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on the identity reported by the forgeable itself and returns the first hit in
    /// registration order, or null if nothing matches.
    /// </summary>
    public static IForgeableItem GetForgeableItem(eItemID itemID, int specialID)
    {
        if (forgeableItems != null)
        {
            foreach (IForgeableItem forgeItem in forgeableItems)
            {
                if (forgeItem != null)
                {
                    if (forgeItem.GetItemID() == itemID && forgeItem.GetSpecialID() == specialID)
                    {
                        return forgeItem;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Only the first item of each forgeable's conversion result is compared. A forgeable whose
    /// output lists several items is found only through its first one.
    /// </summary>
    public static IForgeableItem GetForgeableItemByToItem(DItem item)
    {
        if (forgeableItems != null)
        {
            foreach (IForgeableItem forgeItem in forgeableItems)
            {
                if (forgeItem != null)
                {
                    if (forgeItem.GetConvertTo().GetFirstItem().Key == item)
                    {
                        return forgeItem;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Mirror of GetForgeableItemByToItem that compares against the first input item of each
    /// conversion.
    /// </summary>
    public static IForgeableItem GetForgeableItemByFromItem(DItem item)
    {
        if (forgeableItems != null)
        {
            foreach (IForgeableItem forgeItem in forgeableItems)
            {
                if (forgeItem != null)
                {
                    if (forgeItem.GetConvertFrom().GetFirstItem().Key == item)
                    {
                        return forgeItem;
                    }
                }
            }
        }
        return null;
    }

    public static bool LoadBalance(string balanceStr)
    {
        // datas is cleared before the empty check, so a null or empty string leaves datas empty
        // and returns false. forgeableItems is only cleared after that check, so in that case it
        // keeps the entries from the previous load.
        datas.Clear();
        if (balanceStr == null || balanceStr == "")
        {
            return false;
        }
        // ';' separates records and '#' separates fields within a record. An empty trailing record
        // fails the 18-field check and is skipped.
        string[] array = balanceStr.Split(new char[1] { ';' });
        bool result = true;
        forgeableItems.Clear();
        // Any exception ends the whole load with false, but records parsed before the failure stay
        // in datas and forgeableItems.
        try
        {
            string[] array2 = array;
            foreach (string text in array2)
            {
                string[] array3 = text.Split(new char[1] { '#' });
                // Records with fewer than 18 fields are skipped silently, since the reads below go
                // up to field 18.
                if (array3.Length >= 18)
                {
                    // num advances once per read, so fields are strictly positional. Fields beyond
                    // the eighteenth are ignored, and inserting a column would shift every later
                    // read.
                    int num = 0;
                    // The category integer is cast without a range check. A value with no named
                    // case falls through to the default branch and becomes a plain ItemDatas.
                    eItemCategory itemCategory = (eItemCategory)Util_Server.Int_TryParse(array3[num++]); //1
                    eItemID itemID = (eItemID)Util_Server.Int_TryParse(array3[num++]); //2
                    int specialID = Util_Server.Int_TryParse(array3[num++]); //3
                    string itemName = array3[num++]; //4
                    string description = array3[num++]; //5
                    string description2 = array3[num++]; //6
                    string cat_1 = array3[num++]; //7
                    string cat_2 = array3[num++]; //8
                    string cat_3 = array3[num++]; //9
                    string cat_4 = array3[num++]; //10
                    string cat_5 = array3[num++]; //11
                    string cat_6 = array3[num++]; //12
                    string cat_7 = array3[num++]; //13
                    string cat_8 = array3[num++]; //14
                    string cat_9 = array3[num++]; //15
                    string cat_10 = array3[num++]; //16
                    // sell/buy prices can't be different for now, so we use only the sell price
                    int sellPrice = Util_Server.Int_TryParse(array3[num++]); //17
                    // Only the exact value 1 marks an item as available, so for example 2 or an
                    // empty field both give false.
                    bool isAvailable = Util_Server.Int_TryParse(array3[num++]) == 1; //18 
                    ItemDatas temp = null;
                    switch (itemCategory)
                    {

                        case eItemCategory.token:

                            // Token records read cat_4 to cat_9 and ignore the record's specialID.
                            // Both the definition and the registered DToken use special ID 0, so
                            // GetForgeableItem finds tokens only with 0.
                            int oro = Util_Server.Int_TryParse(cat_4);
                            int silver = Util_Server.Int_TryParse(cat_5);
                            int bronze = Util_Server.Int_TryParse(cat_6);
                            int amount = Util_Server.Int_TryParse(cat_7);
                            int multiply_oro = Util_Server.Int_TryParse(cat_8);
                            int multiply_silver = Util_Server.Int_TryParse(cat_9);
                            DReward price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            temp = new TokenDatas(itemID, 0, price, isAvailable, oro, silver, bronze, amount, multiply_oro, multiply_silver);
                            forgeableItems.Add(new DToken(itemID, 0));
                            break;
                        case eItemCategory.ammo:


                            // Ammo likewise forces special ID 0 and is not registered as
                            // forgeable.
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            int power = Util_Server.Int_TryParse(cat_1);
                            int fireRate = Util_Server.Int_TryParse(cat_2);
                            int radius = Util_Server.Int_TryParse(cat_3);
                            int maxReplay = Util_Server.Int_TryParse(cat_4);
                            temp = new AmmoDatas(itemID, 0, price, isAvailable, power, fireRate, radius, maxReplay);
                            break;
                        case eItemCategory.socketableGeneralItem:


                            // Socketable general items are the only place, along with war items,
                            // where cat_1 is parsed as a float. ExtraParams still stores cat_1
                            // through the integer parser.
                            float value = Util_Server.Float_TryParse(cat_1);
                            int vhcLvl = Util_Server.Int_TryParse(cat_4);
                            int wpnLvl = Util_Server.Int_TryParse(cat_5);
                            int maxCopys = Util_Server.Int_TryParse(cat_6);
                            int refineTier0Guide = Util_Server.Int_TryParse(cat_7);
                            int refineTier1Guide = Util_Server.Int_TryParse(cat_8);
                            int refineTier2Guide = Util_Server.Int_TryParse(cat_9);
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            temp = new SockettableGeneralItemDatas(itemID, specialID, price, isAvailable, value, vhcLvl, wpnLvl, maxCopys, refineTier0Guide, refineTier1Guide, refineTier2Guide);
                            // Registering with the record's specialID lets socketable variants of
                            // one ItemID be told apart by the forgeable lookups.
                            forgeableItems.Add(new DSocketableGeneralItem(itemID, specialID));
                            break;
                        case eItemCategory.socketableWarItem:


                            // This branch reuses the value and price locals declared in earlier
                            // cases. Every branch reassigns them before use, so no value carries
                            // over from a previous record.
                            value = Util_Server.Float_TryParse(cat_1);
                            eTier tier = (eTier)Util_Server.Int_TryParse(cat_2);
                            eWeaponCollection weaponCollection = (eWeaponCollection)Util_Server.Int_TryParse(cat_3);
                            int startedTime = Util_Server.Int_TryParse(cat_4);
                            int startCostConvertOro = Util_Server.Int_TryParse(cat_5);
                            int startCostConvertSilver = Util_Server.Int_TryParse(cat_6);
                            int expireGuide = Util_Server.Int_TryParse(cat_7);
                            int repairGuide = Util_Server.Int_TryParse(cat_8);
                            int replayCostGem = Util_Server.Int_TryParse(cat_9);
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            temp = new SockettableWarItemDatas(itemID, specialID, price, isAvailable, value, tier, weaponCollection, startedTime, startCostConvertOro, startCostConvertSilver, expireGuide, repairGuide, replayCostGem);
                            forgeableItems.Add(new DSocketableWarItem(itemID, specialID));
                            break;
                        case eItemCategory.userGuildWarItem:


                            // The cat_1 value is stored unchanged. How it is interpreted is left
                            // to UserGuildWarItemDatas.
                            int guildWarSpecialVal = Util_Server.Int_TryParse(cat_1); //representa a duração quando for aplicado manualmente, ou a probabilidade de destroi o edifício ao falhar nas guildWarBuildingActiveItem
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            temp = new UserGuildWarItemDatas(itemID, specialID, price, isAvailable, guildWarSpecialVal);
                            break;
                        case eItemCategory.userGuildWarBuildingActiveItem:

                            // Same single-parameter pattern as the other user guild war cases,
                            // here used as a duration.
                            int guildWarBuildingActiveItemDuration = Util_Server.Int_TryParse(cat_1);
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            temp = new UserGuildWarBuildingActiveItemDatas(itemID, specialID, price, isAvailable, guildWarBuildingActiveItemDuration);
                            break;
                        case eItemCategory.userGuildWarBuildingRepairItem:


                            //GUILD WAR : cat_1; representa a porcentagem em que a vida do edifício será recuperada
                            int repairPerc = Util_Server.Int_TryParse(cat_1);
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            temp = new UserGuildWarBuildingRepairItemDatas(itemID, specialID, price, isAvailable, repairPerc);
                            break;
                        case eItemCategory.userGuildWarEnergyItem:


                            // The cat_1 value is passed through as an integer recharge percentage.
                            int energyItemPercRecharge = Util_Server.Int_TryParse(cat_1);
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            temp = new UserGuildWarEnergyItemDatas(itemID, specialID, price, isAvailable, energyItemPercRecharge);
                            break;
                        case eItemCategory.guildGeneralItem:


                            // The value is read through the integer parser and widened to float,
                            // so this category never gets a fractional value from cat_1.
                            float guildGeneralValue = Util_Server.Int_TryParse(cat_1); // porcentagem de vida ou ataque
                            int guildGeneralMaxLV = Util_Server.Int_TryParse(cat_2);
                            int guildGeneralInitialExpCost = Util_Server.Int_TryParse(cat_3);
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            // The upgrade cost is one coin entry whose amount is cat_3. The
                            // maximum level comes from cat_2.
                            DReward upgradeCost = new DReward();
                            upgradeCost.AddItem(new DItem(eItemID.coin), guildGeneralInitialExpCost);
                            temp = new GuildGeneralItemDatas(itemID, specialID, price, upgradeCost, isAvailable, guildGeneralValue, guildGeneralMaxLV);
                            break;
                        case eItemCategory.guildBannerItem:


                            // As with availability, only 1 enables canGoLeft.
                            bool canGoLeft = Util_Server.Int_TryParse(cat_1) == 1;
                            int nColors = Util_Server.Int_TryParse(cat_2);
                            int defPattern = Util_Server.Int_TryParse(cat_3);
                            int iconGraphic = Util_Server.Int_TryParse(cat_4);
                            int iconColor = Util_Server.Int_TryParse(cat_5);
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            bool canUpdateGuildFlag = isAvailable;
                            // The byte casts keep only the low 8 bits in the default unchecked
                            // context, so for example 300 becomes 44. The record's availability
                            // flag is passed on as canUpdateGuildFlag.
                            temp = new GuildFlagItemDatas(itemID, specialID, (byte)defPattern, (byte)iconGraphic, (byte)iconColor, price, canUpdateGuildFlag, canGoLeft, nColors);
                            break;
                        case eItemCategory.guildWarItem:


                            // Like guildGeneralItem, this reads cat_1 as an integer widened to
                            // float and builds a coin upgrade cost from cat_3.
                            float guildFlatValue = Util_Server.Int_TryParse(cat_1);
                            int guildFlatMaxTB = Util_Server.Int_TryParse(cat_2);//representa o máximo de upgrades ou o tempo máximo de guerra;
                            int guildFlatInitialExp = Util_Server.Int_TryParse(cat_3);
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            upgradeCost = new DReward();
                            upgradeCost.AddItem(new DItem(eItemID.coin), guildFlatInitialExp);
                            temp = new GuildWarItemDatas(itemID, specialID, price, upgradeCost, isAvailable, guildFlatValue, guildFlatMaxTB);
                            break;
                        case eItemCategory.guildWarBuildingActiveItem:


                            // cat_2 is skipped here. Only cat_1 and cat_3 feed this category.
                            int destroyProb = Util_Server.Int_TryParse(cat_1);
                            int startGuildExpCost = Util_Server.Int_TryParse(cat_3);
                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            upgradeCost = new DReward();
                            upgradeCost.AddItem(new DItem(eItemID.coin), startGuildExpCost);
                            temp = new GuildWarBuildingActiveItemDatas(itemID, specialID, price, upgradeCost, isAvailable, destroyProb);
                            break;
                        case eItemCategory.guildBadge:


                            // Badges are built from specialID, cat_1 and cat_2 only. The record's
                            // itemID and sell price are not passed to this constructor.
                            int guildBadgeLevelToReceive = Util_Server.Int_TryParse(cat_1);
                            int guildBadgePeriodicity = Util_Server.Int_TryParse(cat_2);
                            temp = new GuildBadgeDatas(specialID, guildBadgeLevelToReceive, guildBadgePeriodicity, isAvailable);
                            break;
                        default:

                            price = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), sellPrice } } };
                            temp = new ItemDatas(itemID, itemCategory, specialID, price, isAvailable);
                            break;
                    }
                    // Every branch assigns temp, so each accepted record gets its name,
                    // descriptions and ExtraParams and is appended.
                    if (temp != null)
                    {
                        temp.Name = itemName;
                        temp.Description = description;
                        temp.Description2 = description2;

                        if (temp.ExtraParams == null)
                        {
                            temp.ExtraParams = new Dictionary<int, int>();
                        }
                        // Clearing before the ten Add calls ensures none of them hits an existing
                        // key and throws, even if a subclass constructor had already filled the
                        // dictionary.
                        temp.ExtraParams.Clear();
                        // Adding all Values to the ExtraParams, allows direct access in the GUI
                        // Use the cat_x numbers for setting an item, in stead of just 1,2,3 - separated into categories in the dictionary
                        temp.ExtraParams.Add(1, Util_Server.Int_TryParse(cat_1));
                        temp.ExtraParams.Add(2, Util_Server.Int_TryParse(cat_2));
                        temp.ExtraParams.Add(3, Util_Server.Int_TryParse(cat_3));

                        temp.ExtraParams.Add(4, Util_Server.Int_TryParse(cat_4));
                        temp.ExtraParams.Add(5, Util_Server.Int_TryParse(cat_5));
                        temp.ExtraParams.Add(6, Util_Server.Int_TryParse(cat_6));

                        temp.ExtraParams.Add(7, Util_Server.Int_TryParse(cat_7));
                        temp.ExtraParams.Add(8, Util_Server.Int_TryParse(cat_8));
                        temp.ExtraParams.Add(9, Util_Server.Int_TryParse(cat_9));
                        temp.ExtraParams.Add(10, Util_Server.Int_TryParse(cat_10));
                        // Records are appended without any duplicate check, so two records with
                        // the same ItemID and SpecialID are both kept.
                        datas.Add(temp);
                    }
                }
            }
        }
        catch
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Each convert type maps to the lower-tier token it consumes, for example
    /// vehicle_silver_to_gold gives token_vehicle_silver. Any unlisted type gives none, which
    /// GetForgeableItem uses to switch to its direct ID lookup.
    /// </summary>
    public static eItemID ConvertTypeToItemID(eTokenConvertType type)
    {
        switch (type)
        {
            case eTokenConvertType.vehicle_bronze_to_silver:
                return eItemID.token_vehicle_bronze;
            case eTokenConvertType.vehicle_silver_to_gold:
                return eItemID.token_vehicle_silver;
            case eTokenConvertType.vehicle_upgrade_bronze_to_silver:
                return eItemID.token_vehicle_upgrade_bronze;
            case eTokenConvertType.vehicle_upgrade_silver_to_gold:
                return eItemID.token_vehicle_upgrade_silver;
            case eTokenConvertType.vehicle_part_bronze_to_silver:
                return eItemID.token_vehicle_parts_bronze;
            case eTokenConvertType.vehicle_part_silver_to_gold:
                return eItemID.token_vehicle_parts_silver;
            case eTokenConvertType.weapon_bronze_to_silver:
                return eItemID.token_weapon_bronze;
            case eTokenConvertType.weapon_silver_to_gold:
                return eItemID.token_weapon_silver;
            case eTokenConvertType.weapon_upgrade_bronze_to_silver:
                return eItemID.token_weapon_upgrade_bronze;
            case eTokenConvertType.weapon_upgrade_silver_to_gold:
                return eItemID.token_weapon_upgrade_silver;
            default:
                return eItemID.none;
        }
    }

    /// <summary>
    /// The user check takes precedence: if isUserItem is true the guild branch is never reached,
    /// even when isGuildItem is also true. Within each branch the server list is checked first, and
    /// the item's own category test is the fallback. With both flags false the result is always
    /// false.
    /// </summary>
    public static bool IsSavedItem(bool isUserItem, bool isGuildItem, DItem item)
    {
        if (isUserItem)
        {
            if (GameDatas.SERVER_USER_SAVED_ITEMS.Contains(item.ItemID))
            {
                return true;
            }
            return item.IsUserItem();
        }

        if (isGuildItem)
        {
            if (GameDatas.SERVER_GUILD_SAVED_ITEMS.Contains(item.ItemID))
            {
                return true;
            }

            return item.IsGuildItem();
        }
        return false;
    }

    #endregion
}
