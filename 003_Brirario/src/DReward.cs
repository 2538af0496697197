/*
 * Keeps a collection of items with counts, and provides operators to add, subtract and scale
 * collections, lookups by item ID and special IDs, and writers that turn entries into
 * ';'-separated strings. Adding goes through AddItem, which stores vehicle, weapon and part
 * objects as keys as they are. It turns the six level IDs into edits on a vehicle or weapon
 * already held, and rebuilds other items with DItem.Create before AddToItemList sums their counts.
 * SetItem and SetItemAmount replace counts instead of summing them. A reward built from another
 * reward's dictionary shares its DItem key objects, so a change to a key's fields shows in both.
 */
using System;
using System.Collections.Generic;

public class DReward
{
    /// <summary>
    /// The setter keeps the caller's dictionary object rather than a copy, so changes made through
    /// either reference are seen by both.
    /// </summary>
    public Dictionary<DItem, int> Items {
        get { return _itemList; }
        set { _itemList = value; } 
    }

    protected Dictionary<DItem, int> _itemList = new Dictionary<DItem, int>();

    public DReward()
    {
        _itemList = new Dictionary<DItem, int>();
    }
    /// <summary>
    /// Adding or removing entries here leaves the argument untouched, but the DItem keys are the
    /// same objects. The new dictionary also uses DItem's default equality, not any comparer the
    /// argument had.
    /// </summary>
    public DReward(Dictionary<DItem, int> itemList)
    {
        _itemList = new Dictionary<DItem, int>(itemList);
    }

    /// <summary>
    /// add rewards
    /// </summary>
    public static DReward operator +(DReward a, DReward b)
    {
        // A null operand is not copied: with one side null the other reward object itself is
        // returned, so changing the sum changes that operand.
        if (a == null && b == null) {
            return new DReward();
        }
        if (a == null) {
            return b;
        }
        if (b == null) {
            return a;
        }

        // The sum starts from a copy of a's entries and folds in b's entries through AddItem. So
        // {X:100} + {X:50} gives {X:150} when the rebuilt key equals the existing one, while b's
        // level IDs only edit a vehicle or weapon that c already holds.
        DReward c = new DReward(a.Items);
        foreach (KeyValuePair<DItem, int> pair in b.Items) {
            c.AddItem(pair.Key, pair.Value);
        }
        return c;
    }

    /// <summary>
    /// subtract rewards
    /// </summary>
    public static DReward operator -(DReward a, DReward b)
    {
        // A null left side gives an empty reward, and a null right side returns a itself.
        if (a == null) {
            return new DReward();
        }
        if (b == null) {
            return a;
        }

        // Starting from a = {X:5}, subtracting {X:3} leaves {X:2} and subtracting {X:7} drops X,
        // while keys absent from a are ignored. Every key touched here ends with a positive count
        // or is removed.
        DReward c = new DReward(a.Items);
        foreach (KeyValuePair<DItem, int> pair in b.Items) {
            c.RemoveItem(pair.Key, pair.Value);
        }
        return c;
    }

    /// <summary>
    /// Scales every count through AddItem into a fresh reward, so {X:3} * 4 gives {X:12}. A null
    /// reward or a factor of 0 gives an empty reward, and a negative factor leaves negative counts
    /// in place.
    /// </summary>
    public static DReward operator *(DReward a, int b)
    {
        if (a == null) {
            return new DReward();
        }
        if (b == 0) {
            return new DReward();
        }

        DReward c = new DReward();
        foreach (KeyValuePair<DItem, int> pair in a.Items) {
            c.AddItem(pair.Key, pair.Value * b);   
        }
        return c;
    }

    /// <summary>
    /// The order of item not to be counted
    /// </summary>
    public bool Contains(DReward reward)
    {
        // Every entry of the argument must be held here with at least its count, and entries only
        // this reward has do not matter. With this = {X:5, Y:1}, {X:3} is contained but {X:6} and
        // {Z:1} are not, and an empty argument is always contained.
        foreach (KeyValuePair<DItem, int> item in reward.Items) {
            if (_itemList.ContainsKey(item.Key) == false)
                return false;
            if (_itemList[item.Key] < item.Value)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Adds an item using the given item data
    /// </summary>
    public void AddItem(DItem item, int amount)
    {
        // A null item is ignored. Vehicles, weapons and parts are stored under the given object,
        // so later edits to that object show here. Other items go through the private overload
        // with specialID5 set to 0.
        if (item == null)
            return;

        if (item is DVehicle)
        {
            AddToItemList(item, amount);
            return;
        }
        if (item is DWeapon)
        {
            AddToItemList(item, amount);
            return;
        }
        if (item is DPart)
        {
            AddToItemList(item, amount);
            return;
        }

        AddItem(item.ItemID, item.SpecialID, item.SpecialID2, item.SpecialID3, item.SpecialID4, 0, item.DisplayOrder, amount);
    }

    /// <summary>
    /// Missing keys are ignored. From a count of 5, removing 3 leaves 2 and removing 5 or more
    /// drops the key, while a negative amount raises the count.
    /// </summary>
    public void RemoveItem(DItem item, int amount)
    {
        if (_itemList.ContainsKey(item) == false)
            return;

        int prev = _itemList[item];
        prev -= amount;
        if (prev > 0)
        {
            _itemList[item] = prev;
        }
        else
        {
            _itemList.Remove(item);
        }
    }

    /// <summary>
    /// remove all items
    /// </summary>
    public void Clear()
    {
        if (_itemList != null)
        {
            _itemList.Clear();
        }
    }

    /// <summary>
    /// An absent key gives false even when amount is 0 or less.
    /// </summary>
    public bool HasItem(DItem item, int amount)
    {
        if (_itemList.ContainsKey(item) == false)
            return false;

        return _itemList[item] >= amount;
    }

    /// <summary>
    /// All three GetItem overloads return the first match in the dictionary's enumeration order.
    /// With no match they return the default pair, whose Key is null and Value is 0, so callers
    /// must test Key before using it.
    /// </summary>
    public KeyValuePair<DItem, int> GetItem(eItemID itemID)
    {
        if (_itemList != null)
        {
            foreach (KeyValuePair<DItem, int> pair in _itemList)
            {
                if (pair.Key.ItemID == itemID)
                    return pair;
            }
        }
        return new KeyValuePair<DItem, int>();
    }

    public KeyValuePair<DItem, int> GetItem(eItemID itemID, int specialID)
    {
        if (_itemList != null)
        {
            foreach (KeyValuePair<DItem, int> pair in _itemList)
            {
                if (pair.Key.ItemID == itemID && pair.Key.SpecialID == specialID)
                    return pair;
            }
        }
        return new KeyValuePair<DItem, int>();
    }

    public KeyValuePair<DItem, int> GetItem(eItemID itemID, int specialID, int specialID2)
    {
        if (_itemList != null)
        {
            foreach (KeyValuePair<DItem, int> pair in _itemList)
            {
                if (pair.Key.ItemID == itemID && pair.Key.SpecialID == specialID && pair.Key.SpecialID2 == specialID2)
                    return pair;
            }
        }
        return new KeyValuePair<DItem, int>();
    }

    /// <summary>
    /// Returns 0 for an absent key; a stored count that is zero or negative, as AddNegativeReward
    /// can leave, is returned as it is.
    /// </summary>
    public int GetItemAmount(DItem item)
    {
        if (_itemList.ContainsKey(item) == false)
            return 0;

        return _itemList[item];
    }

    /// <summary>
    /// Returns the count of the first entry with this ID, not a total, so two entries of one ID
    /// with counts 1 and 1 give 1.
    /// </summary>
    public int GetItemAmount(eItemID itemID)
    {
        if (_itemList != null)
        {
            foreach (KeyValuePair<DItem, int> pair in _itemList)
            {
                if (pair.Key.ItemID == itemID && _itemList.ContainsKey(pair.Key))
                    return _itemList[pair.Key];
            }
        }
        return 0;
    }

    /// <summary>
    /// An item worth 5 points held 3 times adds 15; null keys and counts of zero or below are
    /// skipped.
    /// </summary>
    public int GetPrestigePointToGet()
    {
        int result = 0;
        if (Items != null)
        {
            foreach (KeyValuePair<DItem, int> pair in Items)
            {
                if (pair.Key != null && pair.Value > 0)
                {
                    result += pair.Key.GetPrestigePointToGet() * pair.Value;
                }
            }
        }
        return result;
    }

    public KeyValuePair<DItem, int> GetFirstItem()
    {
        if (_itemList != null)
        {
            foreach (KeyValuePair<DItem, int> pair in _itemList)
            {
                return pair;
            }
        }
        return new KeyValuePair<DItem, int>();
    }

    /// <summary>
    /// Amounts of zero or below remove the entry, except for item IDs whose integer value is 100 to
    /// 103, which are kept with the amount raised to 0. So -5 on ID 7 removes the key, while -5 on
    /// ID 101 stores 0.
    /// </summary>
    public void SetItemAmount(DItem item, int amount)
    {
        if (amount <= 0 && ((int)item.ItemID < 100 || (int)item.ItemID >= 104))
        {
            if (_itemList.ContainsKey(item))
            {
                _itemList.Remove(item);
            }
        }
        else
        {
            amount = Math.Max(0, amount);
            if (_itemList.ContainsKey(item))
            {
                _itemList[item] = amount;
            }
            else
            {
                _itemList.Add(item, amount);
            }
        }
    }

    /// <summary>
    /// Loops over a snapshot of the keys so that it never writes into the dictionary it is
    /// enumerating. Nothing is removed or clamped, so an amount of 0 or less is stored on every
    /// entry.
    /// </summary>
    public void SetAllItemAmount(int amount)
    {
        if (_itemList != null)
        {
            List<DItem> keyList = new List<DItem>(_itemList.Keys);

            foreach (DItem key in keyList)
            {
                _itemList[key] = amount;
            }
        }
    }

    /// <summary>
    /// The six level IDs add no entry and ignore amount. They look up the vehicle or weapon whose
    /// SpecialID equals specialID1 and set one of its levels from specialID2, or do nothing if
    /// there is none.
    /// </summary>
    private void AddItem(eItemID itemID, int specialID1, int specialID2, int specialID3, int specialID4, int specialID5, int displayOrder, int amount)
    {
        if (itemID == eItemID.none)
            return;

        DItem item = null;

        switch (itemID)
        {
            case eItemID.vehicleArmorLevel:
                KeyValuePair<DItem, int> pair = GetItem(eItemID.vehicle, specialID1);
                if (pair.Key is DVehicle)
                    ((DVehicle)pair.Key).armorLevel = specialID2;
                break;
            case eItemID.vehicleFuelLevel:
                KeyValuePair<DItem, int> pair2 = GetItem(eItemID.vehicle, specialID1);
                if (pair2.Key is DVehicle)
                    ((DVehicle)pair2.Key).fuelLevel = specialID2;
                break;
            // Evolve levels are stored one lower, so a specialID2 of 3 sets evolveLevel to 2; the
            // weapon case follows the same rule.
            case eItemID.vehicleEvolveLevel:
                KeyValuePair<DItem, int> pair3 = GetItem(eItemID.vehicle, specialID1);
                if (pair3.Key is DVehicle)
                    ((DVehicle)pair3.Key).evolveLevel = specialID2 - 1;
                break;
            case eItemID.weaponDamageLevel:
                KeyValuePair<DItem, int> pair4 = GetItem(eItemID.weapon, specialID1);
                if (pair4.Key is DWeapon)
                    ((DWeapon)pair4.Key).damageLevel = specialID2;
                break;
            case eItemID.weaponReloadLevel:
                KeyValuePair<DItem, int> pair5 = GetItem(eItemID.weapon, specialID1);
                if (pair5.Key is DWeapon)
                    ((DWeapon)pair5.Key).reloadLevel = specialID2;
                break;
            case eItemID.weaponEvolveLevel:
                KeyValuePair<DItem, int> pair6 = GetItem(eItemID.weapon, specialID1);
                if (pair6.Key is DWeapon)
                    ((DWeapon)pair6.Key).evolveLevel = specialID2 - 1;
                break;
            default:
                item = DItem.Create(itemID, specialID1, specialID2, specialID3, specialID4, specialID5, displayOrder);
                AddToItemList(item, amount);
                break;
        }
    }

    /// <summary>
    /// Nothing is removed here, so negative amounts from AddNegativeReward or a negative * factor
    /// can leave entries at zero or below.
    /// </summary>
    private void AddToItemList(DItem item, int amount)
    {
        if (_itemList.ContainsKey(item) == false)
        {
            _itemList.Add(item, amount);
        }
        else
        {
            _itemList[item] += amount;
        }
    }

    public void SetItem(eItemID itemID, int specialID1, int specialID2, int specialID3, int specialID4, int specialID5, int amount)
    {
        SetItem(itemID, specialID1, specialID2, specialID3, specialID4, specialID5, 0, amount);
    }

    /// <summary>
    /// Set an item to reward directly when item has special parameter
    /// </summary>
    public void SetItem(eItemID itemID, int specialID1, int specialID2, int specialID3, int specialID4, int specialID5, int displayOrder, int amount)
    {
        // Sets the count instead of adding to it, through SetItemAmount, so the removal rule for
        // amounts of zero or below applies here too.
        switch (itemID)
        {
            case eItemID.mysteryBox:
                DMysteryBox box = new DMysteryBox(MysteryBoxDatas.GetMysteryBoxData(specialID1), specialID1, specialID2, specialID3, specialID4);
                box.RewardAmount = specialID2;
                SetItemAmount(box, amount);
                break;

            case eItemID.weapon:
                // When an equal weapon is already held, its existing object is updated through Set
                // and its count stays as it was; amount only counts for a new weapon. Vehicles and
                // parts below work the same way.
                DWeapon newWeapon = new DWeapon(specialID1, specialID2, specialID3, specialID4, new Dictionary<int, DSocketable>());
                if (Items.ContainsKey(newWeapon) == false)
                {
                    SetItemAmount(newWeapon, amount);
                }
                else
                {
                    foreach (KeyValuePair<DItem, int> item in Items)
                    {
                        if (item.Key == newWeapon)
                        {
                            ((DWeapon)item.Key).Set(newWeapon, false);
                        }
                    }
                }
                break;

            case eItemID.vehicle:
                DVehicle newVehicle = new DVehicle(specialID1, specialID2, specialID3, specialID4, new Dictionary<int, DSocketable>());
                if (Items.ContainsKey(newVehicle) == false)
                {
                    SetItemAmount(newVehicle, amount);
                }
                else
                {
                    foreach (KeyValuePair<DItem, int> item in Items)
                    {
                        if (item.Key == newVehicle)
                        {
                            ((DVehicle)item.Key).Set(newVehicle, false);
                        }
                    }
                }
                break;

            case eItemID.vehiclePart:
                DPart newPart = new DPart(specialID1, specialID2, true, (specialID3 == 1) ? true : false);
                if (Items.ContainsKey(newPart) == false)
                {
                    SetItemAmount(newPart, amount);
                }
                else
                {
                    foreach (KeyValuePair<DItem, int> item in Items)
                    {
                        if (item.Key == newPart)
                        {
                            ((DPart)item.Key).Set(newPart);
                        }
                    }
                }
                break;

            case eItemID.guild_badge_warevent:
                DGuildBadge badge = new DGuildBadge(itemID, specialID1);
                SetItemAmount(badge, amount);
                break;

            case eItemID.guild_banner_color:
            case eItemID.guild_banner_pattern:
            case eItemID.guild_banner_frame:
            case eItemID.guild_banner_frame_color:
            case eItemID.guild_banner_logo:
            case eItemID.guild_banner_logo_color:
                DGuildFlagItem guildFlagItem = new DGuildFlagItem(itemID, specialID1);
                SetItemAmount(guildFlagItem, amount);
                break;
            default:
                // The Category of a throwaway DItem built from the same IDs picks between the two
                // socketable subclasses and a plain DItem.
                switch (new DItem(itemID, specialID1, specialID2, specialID3).Category)
                {
                    case eItemCategory.socketableGeneralItem:
                        DSocketableGeneralItem generalItem = new DSocketableGeneralItem(itemID, specialID1);
                        SetItemAmount(generalItem, amount);
                        break;
                    case eItemCategory.socketableWarItem:
                        DSocketableWarItem warItem = new DSocketableWarItem(itemID, specialID1);
                        SetItemAmount(warItem, amount);
                        break;
                    default:
                        SetItemAmount(new DItem(itemID, specialID1, specialID2, specialID3), amount);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// An entry with the part ID that is not a DPart object is added as null by the as cast.
    /// </summary>
    public List<DPart> GetParts(int vehicleID)
    {
        List<DPart> parts = new List<DPart>();

        foreach (KeyValuePair<DItem, int> pair in Items)
        {
            if (pair.Key.ItemID == eItemID.vehiclePart)
            {
                if (pair.Key.SpecialID == vehicleID)
                {
                    parts.Add(pair.Key as DPart);
                }
            }
        }

        return parts;
    }

    /// <summary>
    /// Returns true when an entry with a positive count has one of the listed IDs. It also returns
    /// true when such an entry is a mystery box with a nonzero SpecialID whose box data lists an
    /// item of that ID with a positive amount. An empty list gives false.
    /// </summary>
    public bool HasItems(List<eItemID> rewardTypes)
    {
        foreach (KeyValuePair<DItem, int> pair in Items)
        {
            foreach (eItemID type in rewardTypes)
            {
                if (pair.Value > 0)
                {
                    if (pair.Key.ItemID == type)
                    {
                        return true;
                    }
                    else
                    {
                        if (pair.Key.ItemID == eItemID.mysteryBox)
                        {
                            if (pair.Key.SpecialID != 0)
                            {
                                DMysteryBox box = MysteryBoxDatas.GetMysteryBoxData(pair.Key.SpecialID);
                                if (box != null && box.Items != null)
                                {
                                    foreach (DMysteryItem mysteryItem in box.Items)
                                    {
                                        if (mysteryItem != null && mysteryItem.Amount > 0)
                                        {
                                            if (mysteryItem.Item.ItemID == type)
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    public string GetModifierString()
    {
        if (GetFirstItem().Key != null)
        {
            if (GetFirstItem().Key != null)
            {
                return GetFirstItem().Key.Description;
            }
        }

        return "-";
    }

    /// <summary>
    /// Each matching user item adds its effect value once, whatever its count.
    /// </summary>
    public float GetModifierItemValue(eItemID itemID)
    {
        float value = 0;

        foreach (KeyValuePair<DItem, int> item in Items)
        {
            if (item.Key.ItemID == itemID && item.Key.IsUserItem())
            {
                value += item.Key.GetEffectValue();
            }
        }
        return value;
    }

    /// <summary>
    /// Entries that are not already held are inserted with the negated count, so this {X:5} with
    /// the argument {X:2, Y:1} becomes {X:3, Y:-1}.
    /// </summary>
    public void AddNegativeReward(DReward reward)
    {
        if (reward != null)
        {
            foreach (KeyValuePair<DItem, int> item in reward.Items)
            {
                // An item already in this reward has the amount taken from it.
                AddToItemList(item.Key, -item.Value);
            }
        }
    }

    /// <summary>
    /// Writes one record per entry with a count of zero or more that ItemDatas.IsSavedItem accepts
    /// while at least one flag is set. All three special IDs are written, so ID 7 with count 3 and
    /// special IDs 2, 0, 0 gives 7,-3,2,0,0.
    /// </summary>
    public string GetConsumeItemsStr(bool isUserItem = true, bool isGuildItem = false)
    {
        string retString = "";

        foreach (KeyValuePair<DItem, int> item in Items)
        {
            if (item.Key != null && item.Key.ItemID != eItemID.none)
            {
                if (item.Value >= 0)
                {
                    if ((isUserItem && ItemDatas.IsSavedItem(isUserItem, isGuildItem, item.Key)) || (isGuildItem && ItemDatas.IsSavedItem(isUserItem, isGuildItem, item.Key)))
                    {
                        if (retString != "")
                            retString += ";";

                        retString += (int)item.Key.ItemID + "," + (-item.Value);
                        retString += "," + item.Key.SpecialID;
                        retString += "," + item.Key.SpecialID2;
                        retString += "," + item.Key.SpecialID3;
                    }
                }
            }
        }

        return retString;
    }

    /// <summary>
    /// Uses the same filter, but the count keeps its sign and special IDs of 0 are left out, so the
    /// same entry gives 7,3,2.
    /// </summary>
    public string GetAddItemsStr(bool isUserItem = true, bool isGuildItem = false)
    {
        string retString = "";

        foreach (KeyValuePair<DItem, int> item in Items)
        {
            if (item.Key != null && item.Key.ItemID != eItemID.none)
            {
                if (item.Value >= 0)
                {
                    if ((isUserItem && ItemDatas.IsSavedItem(isUserItem, isGuildItem, item.Key)) || (isGuildItem && ItemDatas.IsSavedItem(isUserItem, isGuildItem, item.Key)))
                    {
                        if (retString != "")
                            retString += ";";

                        retString += (int)item.Key.ItemID + "," + item.Value;
                        if (item.Key.SpecialID != 0) {
                            retString += "," + item.Key.SpecialID;
                        }
                        if (item.Key.SpecialID2 != 0) {
                            retString += "," + item.Key.SpecialID2;
                        }
                        if (item.Key.SpecialID3 != 0) {
                            retString += "," + item.Key.SpecialID3;
                        }
                    }
                }
            }
        }

        return retString;
    }

    /// <summary>
    /// Each vehicle becomes id,count,vehicleID,evolve,fuel,armor, with records joined by ';';
    /// GetWeaponStr uses the part ID and weapon levels in the same layout.
    /// </summary>
    public string GetVehicleStr()
    {
        string retStr = "";
        foreach (KeyValuePair<DItem,int> item in Items)
        {
            if(item.Key.ItemID == eItemID.vehicle)
            {
                DVehicle obj = (DVehicle)item.Key;
                if (retStr != "")
                    retStr += ";";

                retStr += (int)item.Key.ItemID + "," + item.Value + "," + obj.VehicleID + "," + obj.evolveLevel + "," + obj.fuelLevel + "," + obj.armorLevel;
            }
        }

        return retStr;
    }

    public string GetWeaponStr()
    {
        string retStr = "";
        foreach (KeyValuePair<DItem, int> item in Items)
        {
            if (item.Key.ItemID == eItemID.weapon)
            {
                DWeapon obj = (DWeapon)item.Key;
                if (retStr != "")
                    retStr += ";";

                retStr += (int)item.Key.ItemID + "," + item.Value + "," + obj.PartID + "," + obj.evolveLevel + "," + obj.damageLevel + "," + obj.reloadLevel;
            }
        }

        return retStr;
    }

    /// <summary>
    /// Only parts with Equipped set are written, as vehicleID,partID,1, and counts are left out.
    /// </summary>
    public string GetEquippedPartStr()
    {
        string retStr = "";
        foreach (KeyValuePair<DItem, int> item in Items)
        {
            if (item.Key.ItemID == eItemID.vehiclePart)
            {
                DPart obj = (DPart)item.Key;
                if (obj.Equipped)
                {
                    if (retStr != "")
                        retStr += ";";

                    retStr += obj.VehicleID + "," + obj.PartID + ",1";
                }
            }
        }

        return retStr;
    }
}
