/*
 * Parses item balance data from a delimited string into static registries and answers lookups
 * against them. LoadBalance empties and refills the static `datas` list. For token and socketable
 * categories it also fills the `forgeableItems` list with wrappers, choosing a data subclass per
 * row by category. Every lookup is a linear scan over these lists, so LoadBalance has to run
 * before they return loaded entries. On a miss, the single-item lookups return a fresh default
 * instance rather than null, while the list lookup and the forgeable lookups return null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class ItemDatas
{
   
    /// <summary>
    /// Shared registry filled by LoadBalance in row order. Lookups return the first match, so if a
    /// row repeats an ID and special ID, the later copies are never returned.
    /// </summary>
    public static List<ItemDatas> datas = new List<ItemDatas>();
    /// <summary>
    /// Holds one wrapper per token or socketable row, added by LoadBalance next to the matching
    /// data entry. Only the GetForgeableItem methods read it.
    /// </summary>
    public static List<IForgeableItem> forgeableItems = new List<IForgeableItem>();

    public eItemID ItemID;
    public eItemCategory Category;
    /// <summary>
    /// Secondary key compared by the two-key lookups. LoadBalance passes 0 here for token and ammo
    /// rows, whatever the row's own special ID column holds.
    /// </summary>
    public int SpecialID;
    /// <summary>
    /// LoadBalance sets this to a reward of coin_value coins for every category except guild
    /// badges, whose constructor receives no reward.
    /// </summary>
    public DReward SellPrice;
    /// <summary>
    /// The constructors shown here never set this field, so GetBuyPrice returns its default unless
    /// a derived type overrides it or sets the field.
    /// </summary>
    public DReward BuyPrice;
    public string Name = string.Empty;
    public string Description = string.Empty;
    public string Description2 = string.Empty;
    /// <summary>
    /// LoadBalance rewrites this for every loaded row with keys 1 to 10, one per parameter column,
    /// each parsed as an int.
    /// </summary>
    public Dictionary<int, int> ExtraParams;		// Index;Value

    /// <summary>
    /// Set only through the five-argument constructor and read by IsAvailable; an instance from the
    /// parameterless constructor reports false.
    /// </summary>
    bool _isAvailable = false;

    /// <summary>
    /// Also serves as the miss result of the non-generic lookups: default IDs, empty strings and
    /// null ExtraParams.
    /// </summary>
    public ItemDatas() { }

    public ItemDatas(eItemID itemID, eItemCategory category, int specialID, DReward sellPrice, bool isAvailable)
    {
        ItemID = itemID;
        Category = category;
        SpecialID = specialID;
        SellPrice = sellPrice;
        _isAvailable = isAvailable;

    }

    /// <summary>
    /// Both bounds are exclusive, so category values 1 through 18 count as user items and 0 and 19
    /// do not.
    /// </summary>
    public bool IsUserItem()
    {
        return ((int)this.Category > 0 && (int)this.Category < 19);
    }

    /// <summary>
    /// Exclusive bounds again: category values 501 through 505 count as guild items.
    /// </summary>
    public bool IsGuildItem()
    {
        return ((int)this.Category > 500 && (int)this.Category < 506);
    }

    public bool IsSocketItem()
    {
        return this.Category == eItemCategory.socketableGeneralItem || this.Category == eItemCategory.socketableWarItem;
    }

    public bool IsToken()
    {
        return this.Category == eItemCategory.token;
    }

    /// <summary>
    /// The base class returns neutral values from these virtuals (0, BuyPrice, false, none);
    /// derived data types may override them.
    /// </summary>
    public virtual float GetEffectValue()
    {
        return 0f;
    }

    public virtual DReward GetBuyPrice()
    {
        return this.BuyPrice;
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
        return this._isAvailable;
    }

    /// <summary>
    /// Matches on ItemID only and returns the first hit. A miss yields a new empty ItemDatas
    /// instead of null, so callers detect a miss by its ItemID, not by a null check.
    /// </summary>
    public static ItemDatas GetDatas(eItemID itemID)
    {
        if (datas != null)
        {
            foreach (ItemDatas data in datas)
            {
                if (data.ItemID == itemID)
                    return data;
            }
        }

        return new ItemDatas();
    }

    /// <summary>
    /// On a miss this calls Activator.CreateInstance&lt;T&gt;(), which throws if T has no public
    /// parameterless constructor and otherwise returns a new default object, not null.
    /// </summary>
    public static T GetDatas<T>(eItemID itemID)
    {
        if (datas != null)
        {
            foreach (ItemDatas data in datas)
            {
                // The `is T` test keeps only entries of the requested runtime type; with T as
                // ItemDatas, every entry qualifies.
                if (data is T && data.ItemID == itemID)
                    return (T)(object)data;
            }
        }

        return System.Activator.CreateInstance<T>();
    }

    /// <summary>
    /// The list is created only at the first match, so this returns null, not an empty list, when
    /// no entry is of type T or nothing is loaded.
    /// </summary>
    public static List<T> GetDatas<T>()
    {
        List<T> result = null;

        if (datas != null)
        {
            foreach (ItemDatas data in datas)
            {
                if (data is T)
                {
                    if (result == null)
                        result = new List<T>();
                    result.Add((T)(object)data);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Both ItemID and SpecialID must match. Token and ammo entries are stored with SpecialID 0, so
    /// they are found only with specialID 0.
    /// </summary>
    public static ItemDatas GetDatas(eItemID itemID, int specialID)
    {
        if (datas != null)
        {
            foreach (ItemDatas data in datas)
            {
                if (data.ItemID == itemID && data.SpecialID == specialID)
                    return data;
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
                if (data is T && data.ItemID == itemID && data.SpecialID == specialID)
                    return (T)(object)data;
            }
        }

        return System.Activator.CreateInstance<T>();
    }

    /// <summary>
    /// Returns true for the eleven listed modifier and guild percentage IDs and false for every
    /// other ID.
    /// </summary>
    public static bool IsMultiplierModifierItem(eItemID itemID)
    {
        switch (itemID)
        {
            case eItemID.modifier_vhc_beastModeSpeedMultiplier:
            case eItemID.modifier_vhc_cashMultiplier:
            case eItemID.modifier_vhc_scoreMultiplier:
            case eItemID.modifier_vhc_hitResistMultiplier:

            case eItemID.guild_war_defensePercentage:
            case eItemID.guild_war_attackPercentage:
            case eItemID.guild_war_hitpointPercentage:

            case eItemID.modifier_battle_hitPointPercentage:
            case eItemID.modifier_battle_attackPercentage:
            case eItemID.modifier_battle_damagePercentage:
            case eItemID.modifier_battle_armorPercentage:
                return true;
            default: break;
        }

        return false;
    }

    /// <summary>
    /// Reads tsd.id first as a token conversion type. If it maps to a token, the lookup uses that
    /// item ID alone; otherwise tsd.id is taken as an eItemID and tsd.id2 as its special ID. A
    /// missed lookup returns a default instance, whose IDs are then used for the match.
    /// </summary>
    public static IForgeableItem GetForgeableItem(TimerSaveData tsd)
    {
        eItemID itemID = ConvertTypeToItemID((eTokenConvertType)tsd.id);
        ItemDatas id = null;
        if (itemID != eItemID.none)
        {
            id = GetDatas<ItemDatas>(itemID);
        }
        else
        {
            id = GetDatas<ItemDatas>((eItemID)tsd.id, tsd.id2);
        }

        if (id != null)
        {
            DItem item = new DItem(id.ItemID, id.SpecialID);
            if (forgeableItems != null)
            {
                foreach (IForgeableItem last in forgeableItems)
                {
                    // Each wrapper is cast to DItem and compared with the == operator of DItem
                    // against the looked-up ID pair; the first equal wrapper is returned.
                    if (last != null && (DItem)last == item)
                        return last;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Compares the wrapper's own ID accessors directly and returns null when no wrapper matches
    /// both IDs.
    /// </summary>
    public static IForgeableItem GetForgeableItem(eItemID itemID, int specialID)
    {
        if (forgeableItems != null)
        {
            foreach (IForgeableItem last in forgeableItems)
            {
                if (last != null && last.GetItemID() == itemID && last.GetSpecialID() == specialID)
                    return last;
            }
        }

        return null;
    }

    /// <summary>
    /// Compares only the first item of each wrapper's convert-to reward; the first wrapper whose
    /// first item equals the given item wins, and null means no match.
    /// </summary>
    public static IForgeableItem GetForgeableItemByToItem(DItem item)
    {
        if (forgeableItems != null)
        {
            foreach (IForgeableItem last in forgeableItems)
            {
                if (last != null)
                {
                    if (last.GetConvertTo().GetFirstItem().Key == item)
                        return last;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The mirror of the lookup above, matching on the first item of each wrapper's convert-from
    /// reward.
    /// </summary>
    public static IForgeableItem GetForgeableItemByFromItem(DItem item)
    {
        if (forgeableItems != null)
        {
            foreach (IForgeableItem last in forgeableItems)
            {
                if (last != null)
                {
                    if (last.GetConvertFrom().GetFirstItem().Key == item)
                        return last;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Clears `datas` before the empty check, so a null or empty string leaves the registry empty
    /// and returns false. `forgeableItems` is cleared only past that check. Any exception ends
    /// parsing and returns false, and rows added before it stay loaded.
    /// </summary>
    public static bool LoadBalance(string balanceStr)
    {
        datas.Clear();

        if (balanceStr == null || balanceStr == string.Empty)
            return false;

        // Rows are separated by ';' and fields by '#'. An empty trailing row splits into one field
        // and fails the length test below.
        string[] strArray = balanceStr.Split(';');
        bool flag = true;
        forgeableItems.Clear();

        try
        {
            foreach (string a in strArray)
            {
                string[] strArray1 = a.Split('#');
                // 18 fields are read; shorter rows are skipped.
                if (strArray1.Length >= 18)
                {
                    // Columns in order: category, item ID, special ID, name, description,
                    // description2, ten parameter columns, coin value and an availability flag.
                    // For example, a row with only 17 fields is skipped whole.
                    int num = 0;
                    // The int is cast to the enum without range checking, so an undefined category
                    // value reaches the default branch.
                    eItemCategory category = (eItemCategory)Util_Server.Int_TryParse(strArray1[num++]);
                    eItemID eItemID = (eItemID)Util_Server.Int_TryParse(strArray1[num++]);
                    int specialID = Util_Server.Int_TryParse(strArray1[num++]);
                    string name = strArray1[num++];
                    string description = strArray1[num++];
                    string description2 = strArray1[num++];
                    string parameter = strArray1[num++];
                    string parameter2 = strArray1[num++];
                    string parameter3 = strArray1[num++];
                    string parameter4 = strArray1[num++];
                    string parameter5 = strArray1[num++];
                    string parameter6 = strArray1[num++];
                    string parameter7 = strArray1[num++];
                    string parameter8 = strArray1[num++];
                    string parameter9 = strArray1[num++];
                    string parameter10 = strArray1[num++];
                    int coin_value = Util_Server.Int_TryParse(strArray1[num++]);
                    // Only a value that parses to exactly 1 marks the item available; 2 or 0 both
                    // give false.
                    bool isAvailable = Util_Server.Int_TryParse(strArray1[num++]) == 1;
                    ItemDatas itemDatas = null;
                    // The category picks both the data subclass and what each parameter column
                    // means, and each branch reads a different subset of the columns.
                    switch (category)
                    {
                        // Token rows use parameter 1 as the token type, 4 to 6 as costs and 7 to 9
                        // as min, max and multiplier. Parameters 2, 3 and 10 reach only
                        // ExtraParams, and the entry and its DToken wrapper use special ID 0.
                        case eItemCategory.token:
                            {
                                TokenDatas.eType type = (TokenDatas.eType)Util_Server.Int_TryParse(parameter);
                                int spentToken_Bronze = Util_Server.Int_TryParse(parameter4);
                                int spentToken_Silver = Util_Server.Int_TryParse(parameter5);
                                int spentCoins = Util_Server.Int_TryParse(parameter6);

                                int minSV = Util_Server.Int_TryParse(parameter7);
                                int maxSV = Util_Server.Int_TryParse(parameter8);
                                int multiplier = Util_Server.Int_TryParse(parameter9);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };
                                itemDatas = new TokenDatas(eItemID, 0, DReward, isAvailable, type, spentToken_Bronze, spentToken_Silver, spentCoins, minSV, maxSV, multiplier);

                                forgeableItems.Add(new DToken(eItemID, 0));
                                break;
                            }

                        // Ammo reads parameters 1 to 4 and, unlike tokens and socketables, adds no
                        // forgeable wrapper.
                        case eItemCategory.ammo:
                            {
                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };
                                int shotCount = Util_Server.Int_TryParse(parameter);
                                int magCount = Util_Server.Int_TryParse(parameter2);
                                int roundCost = Util_Server.Int_TryParse(parameter3);
                                int reloadCost = Util_Server.Int_TryParse(parameter4);
                                itemDatas = new AmmoDatas(eItemID, 0, DReward, isAvailable, shotCount, magCount, roundCost, reloadCost);
                                break;
                            }

                        // Only the socketable branches parse parameter 1 with Float_TryParse.
                        // Parameters 4 to 9 are coin cost, max level, three token costs and max
                        // scale.
                        case eItemCategory.socketableGeneralItem:
                            {
                                float parameter_float = Util_Server.Float_TryParse(parameter);
                                int spentCoins = Util_Server.Int_TryParse(parameter4);
                                int maxLevel = Util_Server.Int_TryParse(parameter5);
                                int spentToken_Bronze = Util_Server.Int_TryParse(parameter6);
                                int spentToken_Silver = Util_Server.Int_TryParse(parameter7);
                                int spentToken_Gold = Util_Server.Int_TryParse(parameter8);
                                int maxScale = Util_Server.Int_TryParse(parameter9);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };

                                itemDatas = new SockettableGeneralItemDatas(eItemID, specialID, DReward, isAvailable, parameter_float,
                                                                            spentCoins, maxLevel, spentToken_Bronze, spentToken_Silver, spentToken_Gold, maxScale);

                                forgeableItems.Add(new DSocketableGeneralItem(eItemID, specialID));
                                break;
                            }

                        // Same layout as the general socketable, except that parameter 2 is the
                        // target tier and parameter 3 the weapon collection.
                        case eItemCategory.socketableWarItem:
                            {
                                float parameter_float = Util_Server.Float_TryParse(parameter);
                                eTier forAgainstTier = (eTier)Util_Server.Int_TryParse(parameter2);
                                eWeaponCollection forOfCollection = (eWeaponCollection)Util_Server.Int_TryParse(parameter3);
                                int spentCoins = Util_Server.Int_TryParse(parameter4);
                                int maxLevel = Util_Server.Int_TryParse(parameter5);
                                int spentToken_Bronze = Util_Server.Int_TryParse(parameter6);
                                int spentToken_Silver = Util_Server.Int_TryParse(parameter7);
                                int spentToken_Gold = Util_Server.Int_TryParse(parameter8);
                                int maxScale = Util_Server.Int_TryParse(parameter9);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };

                                itemDatas = new SockettableWarItemDatas(eItemID, specialID, DReward, isAvailable, parameter_float, forAgainstTier,
                                                                        forOfCollection, spentCoins, maxLevel, spentToken_Bronze, spentToken_Silver, spentToken_Gold, maxScale);

                                forgeableItems.Add(new DSocketableWarItem(eItemID, specialID));
                                break;
                            }

                        // Each of the four user guild war branches passes parameter 1, parsed as
                        // an int and widened to float, as the only extra value.
                        case eItemCategory.userGuildWarItem:
                            {
                                int parameter_int = Util_Server.Int_TryParse(parameter);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };

                                itemDatas = new UserGuildWarItemDatas(eItemID, specialID, DReward, isAvailable, (float)parameter_int);
                                break;
                            }

                        case eItemCategory.userGuildWarBuildingActiveItem:
                            {
                                int parameter_int = Util_Server.Int_TryParse(parameter);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };

                                itemDatas = new UserGuildWarBuildingActiveItemDatas(eItemID, specialID, DReward, isAvailable, (float)parameter_int);
                                break;
                            }

                        case eItemCategory.userGuildWarBuildingRepairItem:
                            {
                                int parameter_int = Util_Server.Int_TryParse(parameter);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };

                                itemDatas = new UserGuildWarBuildingRepairItemDatas(eItemID, specialID, DReward, isAvailable, (float)parameter_int);
                                break;
                            }
							
                        case eItemCategory.userGuildWarEnergyItem:
                            {
                                int parameter_int = Util_Server.Int_TryParse(parameter);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };

                                itemDatas = new UserGuildWarEnergyItemDatas(eItemID, specialID, DReward, isAvailable, (float)parameter_int);
                                break;
                            }

                        // Parameter 1 is parsed as an int before it is stored in a float.
                        // Parameter 2 is the max level, and parameter 3 sets the coin count of a
                        // second reward passed next to the sell price.
                        case eItemCategory.guildGeneralItem:
                            {
                                float parameter_float = Util_Server.Int_TryParse(parameter);
                                int maxLevel = Util_Server.Int_TryParse(parameter2);
                                int token_parameter = Util_Server.Int_TryParse(parameter3);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };
                                DReward buySell = new DReward();
                                buySell.AddItem(new DItem(eItemID.coin), token_parameter);

                                itemDatas = new GuildGeneralItemDatas(eItemID, specialID, DReward, buySell, isAvailable, parameter_float, maxLevel);
                                break;
                            }

                        // Parameters 3 to 5 are narrowed to byte. In the default unchecked context
                        // a value above 255 wraps, so 300 becomes 44.
                        case eItemCategory.guildBannerItem:
                            {
                                bool parameter_bool = Util_Server.Int_TryParse(parameter) == 1;
                                int maxLevel = Util_Server.Int_TryParse(parameter2);
                                int index = Util_Server.Int_TryParse(parameter3);
                                int eye = Util_Server.Int_TryParse(parameter4);
                                int nose = Util_Server.Int_TryParse(parameter5);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };

                                itemDatas = new GuildFlagItemDatas(eItemID, specialID, (byte)index, (byte)eye, (byte)nose, DReward, isAvailable, parameter_bool, maxLevel);
                                break;
                            }

                        // Reads the same columns as the general guild item: effect, max level and
                        // the coin count for the second reward.
                        case eItemCategory.guildWarItem:
                            {
                                float parameter_float = Util_Server.Int_TryParse(parameter);
                                int maxLevel = Util_Server.Int_TryParse(parameter2);
                                int token_parameter = Util_Server.Int_TryParse(parameter3);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };
                                DReward buySell = new DReward();
                                buySell.AddItem(new DItem(eItemID.coin), token_parameter);

                                itemDatas = new GuildWarItemDatas(eItemID, specialID, DReward, buySell, isAvailable, parameter_float, maxLevel);
                                break;
                            }


                        // Parameter 1 is the effect value and parameter 3 the coin count of the
                        // second reward; parameter 2 is not read here.
                        case eItemCategory.guildWarBuildingActiveItem:
                            {
                                int parameter_int = Util_Server.Int_TryParse(parameter);
                                int price_token = Util_Server.Int_TryParse(parameter3);

                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };
                                DReward buySell = new DReward();
                                buySell.AddItem(new DItem(eItemID.coin), price_token);

                                itemDatas = new GuildWarBuildingActiveItemDatas(eItemID, specialID, DReward, buySell, isAvailable, (float)parameter_int);
                                break;
                            }
                        // Badges get no coin reward and pass no item ID or category to their
                        // constructor; parameters 1 and 2 are the major and minor values.
                        case eItemCategory.guildBadge:
                            {
                                int major = Util_Server.Int_TryParse(parameter);
                                int minor = Util_Server.Int_TryParse(parameter2);
                                itemDatas = new GuildBadgeDatas(specialID, major, minor, isAvailable);
                                break;
                            }

                        // Any other category, including undefined values, becomes a plain
                        // ItemDatas that keeps the row's category and special ID.
                        default:
                            {
                                DReward DReward = new DReward { Items = new Dictionary<DItem, int> { { new DItem(eItemID.coin), coin_value } } };

                                itemDatas = new ItemDatas(eItemID, category, specialID, DReward, isAvailable);
                                break;
                            }
                    }

                    if (itemDatas != null)
                    {
                        // Text fields are set after construction, so every subclass gets them the
                        // same way.
                        itemDatas.Name = name;
                        itemDatas.Description = description;
                        itemDatas.Description2 = description2;

                        // A constructor may leave ExtraParams null. Creating it here and then
                        // clearing it lets the ten Add calls below run without a duplicate-key
                        // exception.
                        if (itemDatas.ExtraParams == null)
                        {
                            itemDatas.ExtraParams = new Dictionary<int, int>();
                        }

                        itemDatas.ExtraParams.Clear();
                        // All ten columns are stored as raw ints whatever the branch, so
                        // ExtraParams keeps values that a branch ignored or read as a float.
                        itemDatas.ExtraParams.Add(1, Util_Server.Int_TryParse(parameter));
                        itemDatas.ExtraParams.Add(2, Util_Server.Int_TryParse(parameter2));
                        itemDatas.ExtraParams.Add(3, Util_Server.Int_TryParse(parameter3));
                        itemDatas.ExtraParams.Add(4, Util_Server.Int_TryParse(parameter4));
                        itemDatas.ExtraParams.Add(5, Util_Server.Int_TryParse(parameter5));
                        itemDatas.ExtraParams.Add(6, Util_Server.Int_TryParse(parameter6));
                        itemDatas.ExtraParams.Add(7, Util_Server.Int_TryParse(parameter7));
                        itemDatas.ExtraParams.Add(8, Util_Server.Int_TryParse(parameter8));
                        itemDatas.ExtraParams.Add(9, Util_Server.Int_TryParse(parameter9));
                        itemDatas.ExtraParams.Add(10, Util_Server.Int_TryParse(parameter10));

                        // Each entry is appended without a duplicate check, so the lookups return
                        // the earliest loaded copy.
                        datas.Add(itemDatas);
                    }
                }
            }
        }
        catch
        {
            // Reached on any exception from any row; the return value turns false, but earlier
            // rows are not removed.
            flag = false;
        }

        return flag;
    }

    /// <summary>
    /// Maps each of the ten conversion types to the lower-tier token named in it; for example
    /// weapon_silver_to_gold gives token_weapon_silver, and any other type gives none.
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
    /// The flags are checked in order, so isUserItem wins when both are true. An ID in the matching
    /// GameDatas list counts as saved; otherwise the item's own category test decides, and with
    /// neither flag the result is false.
    /// </summary>
    public static bool IsSavedItem(bool isUserItem, bool isGuildItem, DItem item)
    {
        if (isUserItem)
        {
            if (GameDatas.SERVER_USER_SAVED_ITEMS.Contains(item.ItemID)) return true;
            return item.IsUserItem();
        }
        else if (isGuildItem)
        {
            if (GameDatas.SERVER_GUILD_SAVED_ITEMS.Contains(item.ItemID)) return true;
            return item.IsGuildItem();
        }
        else return false;
    }

}
