/*
 * Defines the base game item, identified by an item kind and up to four special IDs, with an
 * optional name, price and display order. Category, descriptions and flags come from an ItemDatas
 * record that Data fetches on first use and caches per instance, so getters that go through Data
 * need such a record to exist. Equality, hashing and the == operator use only the kind and the
 * four special IDs. Create turns stored IDs into the matching subclass, and GetItemPriority
 * computes and caches a sort key from the category or kind.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DItem 
{
	#region Attributes
    
	protected eItemID _itemID;
	protected DReward _price;
	protected int _specialID1, _specialID2, _specialID3, _specialID4;
	protected int _displayOrder = 0;
	protected ItemDatas data;

    /// <summary>
    /// Constructors that take a name, price and display order all pass through the three-special-ID
    /// constructor. That one reaches the five-argument constructor that stores the IDs, and any
    /// unspecified special ID is 0.
    /// </summary>
    public DItem(eItemID itemID, int specialID, string name, DReward price = null, int displayOrder = 0) : this(itemID, specialID, 0, 0, name, price, displayOrder)
    {
    }

    public DItem(eItemID itemID, int specialID, int specialID2, string name, DReward price, int displayOrder) : this(itemID, specialID, specialID2, 0, name, price, displayOrder)
    {
    }

    public DItem(eItemID itemID, int specialID, int specialID2, int specialID3, string name, DReward price, int displayOrder) : this(itemID, specialID, specialID2, specialID3)
    {
        _name = name;
        _price = price;
        _displayOrder = displayOrder;
    }

	public DItem(eItemID itemID) : this(itemID, 0, 0, 0)
	{
	}

	public DItem(eItemID itemID, int specialID) : this(itemID, specialID, 0, 0, 0)
	{
	}

	public DItem(eItemID itemID, int specialID, int specialID2) : this(itemID, specialID, specialID2, 0, 0)
	{
	}
	
	public DItem(eItemID itemID, int specialID, int specialID2, int specialID3) : this(itemID, specialID, specialID2, specialID3, 0)
	{
	}

    public DItem(eItemID itemID, int specialID, int specialID2, int specialID3, int specialID4)
    {
        _itemID = itemID;
        _specialID1 = specialID;
        _specialID2 = specialID2;
        _specialID3 = specialID3;
        _specialID4 = specialID4;
    }

	/// <summary>
	/// Field initializers run before any constructor body, so the name stays empty unless a
	/// constructor assigns one. A priority of -1 marks the sort key as not yet computed.
	/// </summary>
	protected string _name = string.Empty;
    private int priority = -1;

    #endregion

    #region Methods

    public string Name
	{
		get
        {
            // Only the empty string triggers the lookup, so a null name passed to a constructor is
            // returned as null.
            if (_name != string.Empty) return _name;

            // This is reached only with an empty name, so it gives Data.Name, or the empty name
            // when no record exists.
            return (_name != string.Empty || Data == null) ? _name : Data.Name;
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

	public virtual bool IsAvailable(DateTime serverTimeNow)
	{
		return true;	
	}

    public override bool Equals(object obj)
    {
        var item = obj as DItem;

        // Name, price and display order take no part, so two items with the same kind and IDs but
        // different prices compare equal.
        return item != null && (item.ItemID == ItemID && item.SpecialID == SpecialID && item.SpecialID2 == SpecialID2 && item.SpecialID3 == SpecialID3 && item.SpecialID4 == SpecialID4);
    }

    public override int GetHashCode()
    {
        // Weighted sum of the kind and IDs: kind value 3 with IDs 2, 1, 0, 4 gives 300000 + 20000
        // + 1000 + 0 + 4 = 321004. Equal items always get equal codes, but different items can
        // collide, for instance first two IDs 1, 0 against 0, 10.
        return (int)_itemID * 100000 + _specialID1 * 10000 + _specialID2 * 1000 + _specialID3 * 100 + _specialID4;
    }

    public int GetDisplayOrder(bool isNotOpenedMysterybox)
    {
        // Shifting by 10000 places unopened mystery boxes ahead of other items when sorting by
        // ascending order.
        return isNotOpenedMysterybox ? DisplayOrder - 10000 : DisplayOrder;
    }

    public void SetDisplayOrder(int displayOrder)
    {
        _displayOrder = displayOrder;
    }

    public static bool operator ==(DItem a, DItem b)
    {
        // The reference check covers the same instance and two nulls. The object casts keep this
        // operator from calling itself.
        if ((object)a == (object)b) return true;

        if ((object)a == null || (object)b == null)
        {
            return false;
        }

        return a.ItemID == b.ItemID && a.SpecialID == b.SpecialID && a.SpecialID2 == b.SpecialID2 && a.SpecialID3 == b.SpecialID3 && a.SpecialID4 == b.SpecialID4;
    }

    public static bool operator !=(DItem a, DItem b)
    {
        return !(a == b);
    }

    public ItemDatas Data
    {
        get
        {
            // Re-fetches while the cached record is missing or has kind none, so a placeholder
            // record is replaced on the next access.
            if (data == null || data.ItemID == eItemID.none)
            {
                data = ItemDatas.GetDatas(ItemID, SpecialID);
            }

            return data;
        }

    }

    protected T GetDatas<T>()
    {
        return ItemDatas.GetDatas<T>(ItemID, SpecialID);
    }

    public virtual eItemCategory Category
    {
        get { return Data.Category; }
    }

    public string ItemName
    {
        get { return Data.Name; }
    }

    public virtual string Description
    {
        get { return Data.Description; }
    }

    public string Description2
    {
        get { return Data.Description2; }
    }

    public bool IsUserItem()
    {
        // Data is consulted first, so a record must exist even for gold, none or mystery boxes.
        return Data.IsUserItem() || ItemID == eItemID.none || ItemID == eItemID.gold || ItemID == eItemID.mysteryBox;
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

    public virtual bool IsForgeable()
    {
        return Data.IsForgeable();
    }

    public virtual eTier GetAgainstVehicleTier()
    {
        return Data.GetAgainstVehicleTier();
    }

    public virtual eWeaponCollection GetAgainstWeaponCollection()
    {
        return Data.GetAgainstWeaponCollection();
    }

    public virtual int GetPrestigePointToGet()
    {
        return 0;
    }

    public static DItem Create(eItemID itemID, int specialID1, int specialID2, int specialID3, int specialID4 = 0, int specialID5 = 0, int
            displayOrder = 0)
    {
        if (itemID == eItemID.none) return null;
        switch (itemID)
        {
            case eItemID.vehiclePart:
                
                // Vehicle and part IDs come from the first two special IDs, and the part is built
                // as not owned but equipped.
                var dPart = new DPart(specialID1, specialID2, false, true);
                dPart.SetDisplayOrder(displayOrder);
                return dPart;
            case eItemID.vehicle:
                var dVehicle = new DVehicle(specialID1, specialID2, specialID3, specialID4, new Dictionary<int, DSocketable> ());
                dVehicle.SetDisplayOrder(displayOrder);
                return dVehicle;
            case eItemID.weapon:
                var dWeapon = new DWeapon(specialID1, specialID2, specialID3, specialID4, new Dictionary<int, DSocketable> ());
                dWeapon.SetDisplayOrder(displayOrder);
                return dWeapon;
            case eItemID.mysteryBox:
                // The box starts as a copy of the configured box for specialID1 and then takes
                // these IDs. RewardAmount stores specialID2 again in the same slot.
                var dMysteryBox = new DMysteryBox(MysteryBoxDatas.GetMysteryBoxData(specialID1), specialID1, specialID2, specialID3, specialID4);
                dMysteryBox.RewardAmount = specialID2;
                dMysteryBox.SetDisplayOrder(displayOrder);
                return dMysteryBox;
            case eItemID.guild_banner_color:
            case eItemID.guild_banner_pattern:
            case eItemID.guild_banner_frame:
            case eItemID.guild_banner_frame_color:
            case eItemID.guild_banner_logo:
            case eItemID.guild_banner_logo_color:
                // Guild flag and badge items keep only the first special ID and ignore the display
                // order.
                var dGuildFlagItem = new DGuildFlagItem(itemID, specialID1);
                return dGuildFlagItem;
            case eItemID.guild_badge_warevent:
                var dGuildBadge = new DGuildBadge(itemID, specialID1);
                return dGuildBadge;
            default:
                // Any other kind becomes a plain DItem that keeps the first three special IDs.
                var dItem = new DItem(itemID, specialID1, specialID2, specialID3, string.Empty, null, displayOrder);
                return dItem;
        }
    }

    public int GetItemPriority()
    {
        // Only a positive value counts as cached, so a result of zero or below is recomputed on
        // every call.
        if (priority > 0)
        {
            return priority;
        }

        // Category reads Data, so a record is needed. Categories not listed leave priority at -1
        // and go on to the kind switch below. For example, an ammo item of kind value 2 gets 20 +
        // 800000 = 800020.
        switch (Category)
        {
            case eItemCategory.ammo:
                priority = (int)ItemID * 10 + 800000;
                break;
            case eItemCategory.general:
                // Subtracting the special ID orders variants of one kind downward. A general item
                // of kind value 1 with special ID 12 gets -2 and so falls through to the kind
                // switch.
                priority = (int)ItemID * 10 - SpecialID;
                break;
            case eItemCategory.guildGeneralItem:
                priority = (int)ItemID * 10 + 400000 - SpecialID;
                break;
            case eItemCategory.guildWarBuildingActiveItem:
                priority = (int)ItemID * 10 + 400000 - SpecialID;
                break;
            case eItemCategory.guildWarItem:
                priority = (int)ItemID * 10 + 400000 - SpecialID;
                break;
            case eItemCategory.userGuildWarBuildingActiveItem:
                priority = (int)ItemID * 10 + 300000 - SpecialID;
                break;
            case eItemCategory.userGuildWarBuildingRepairItem:
                priority = (int)ItemID * 10 + 300000 - SpecialID;
                break;
            case eItemCategory.userGuildWarItem:
                priority = (int)ItemID * 10 + 300000 - SpecialID;
                break;
            case eItemCategory.socketableGeneralItem:
                priority = (int)ItemID * 10 + 200000 - SpecialID;
                break;
            case eItemCategory.socketableWarItem:
                priority = (int)ItemID * 10 + 100000 - SpecialID;
                break;
        }

        if (priority < 0)
        {
            // Fallback bands by kind, each plus ten times the kind value: coin 1000000, gold
            // 900000, bronze tokens 700000, silver tokens 600000, gold tokens 500000. Any other
            // kind gets 1500000.
            switch (ItemID)
            {
                case eItemID.coin:
                    priority = (int)ItemID * 10 + 1000000;
                    break;
                case eItemID.gold:
                    priority = (int)ItemID * 10 + 900000;
                    break;
                case eItemID.token_vehicle_bronze:
                case eItemID.token_vehicle_upgrade_bronze:
                case eItemID.token_weapon_bronze:
                case eItemID.token_weapon_upgrade_bronze:
                case eItemID.token_vehicle_parts_bronze:
                    priority = (int)ItemID * 10 + 700000;
                    break;
                case eItemID.token_vehicle_silver:
                case eItemID.token_vehicle_upgrade_silver:
                case eItemID.token_weapon_silver:
                case eItemID.token_weapon_upgrade_silver:
                case eItemID.token_vehicle_parts_silver:
                    priority = (int)ItemID * 10 + 600000;
                    break;
                case eItemID.token_vehicle_gold:
                case eItemID.token_vehicle_upgrade_gold:
                case eItemID.token_weapon_gold:
                case eItemID.token_weapon_upgrade_gold:
                case eItemID.token_vehicle_parts_gold:
                    priority = (int)ItemID * 10 + 500000;
                    break;
                default:
                    priority = (int)ItemID * 10 + 1500000;
                    break;
            }
        }

        return priority;
    }
    
	#endregion Methods
}
