/*
 * Balance data for forgeable items: socketable war items and tokens. Both hold forging cost, time,
 * gold price and prestige fields, and build their convert-from and convert-to rewards on first
 * request, caching them in private fields. They differ in the forge target: a war item keeps its
 * ItemID and moves to the special ID NextItemIDToForge, while a token moves to the next eItemID
 * value.
 */
using System;
using System.Collections.Generic;

public class SockettableWarItemDatas : ItemDatas
{
    public float Value;
    public int NextItemIDToForge;
    public int ForgeCount;
    public int CashToForge;
    public int TimeToForge;
    public int GoldPriceToForge;
    public int PrestigePointToForge;
    public eTier AgainstVehicleTier;
    public eWeaponCollection AgainstWeaponCollection;

    private DReward _convertForm;
    private DReward _convertTo;

    public SockettableWarItemDatas()
    {
    }

    public SockettableWarItemDatas(eItemID itemID, int specialID,
            DReward sellPrice, bool isAvailable, float value, eTier againstVehicleTier, eWeaponCollection againstWeapnCollection, int nextItemToForge, int forgeCount, int cashToForge, int timeToForge, int goldPriceToForge, int prestigePointToForge)
        : base(itemID, eItemCategory.socketableWarItem, specialID, sellPrice, isAvailable)
    {
        this.AgainstVehicleTier = againstVehicleTier;
        this.AgainstWeaponCollection = againstWeapnCollection;
        this.Value = value;
        this.NextItemIDToForge = nextItemToForge;
        this.ForgeCount = forgeCount;
        this.CashToForge = cashToForge;
        this.TimeToForge = timeToForge;
        this.GoldPriceToForge = goldPriceToForge;
        this.PrestigePointToForge = prestigePointToForge;
    }

    /// <summary>
    /// Cost side of a forge: ForgeCount copies of this exact item. The reward is built once, so a
    /// later change to ForgeCount does not reach it.
    /// </summary>
    public DReward GetConvertForm()
    {
        if (_convertForm == null)
        {
            _convertForm = new DReward()
            {
                Items = new Dictionary<DItem, int>() { { new DItem(this.ItemID, this.SpecialID), this.ForgeCount} }
            };
        }
        return _convertForm;
    }

    /// <summary>
    /// One item of the same ItemID whose special ID is NextItemIDToForge.
    /// </summary>
    public DReward GetConvertTo()
    {
        if (_convertTo == null)
        {
            _convertTo = new DReward()
            {
                Items = new Dictionary<DItem, int>() { { new DItem(this.ItemID, this.NextItemIDToForge), 1 } }
            };
        }
        return _convertTo;
    }

    public int GetPrestigePoint()
    {
        return this.PrestigePointToForge;
    }

    public override float GetEffectValue()
    {
        return Value;
    }

    /// <summary>
    /// Forgeable only while a positive next special ID is set.
    /// </summary>
    public override bool IsForgeable()
    {
        return this.NextItemIDToForge > 0;
    }

    public override eTier GetAgainstVehicleTier()
    {
        return AgainstVehicleTier;
    }
    public override eWeaponCollection GetAgainstWeaponCollection()
    {
        return AgainstWeaponCollection;
    }
}

public class TokenDatas : ItemDatas
{
    public int NextItemIDToForge;
    public int ForgeCount;
    public int CashToForge;
    public int TimeToForge;
    public int GoldPriceToForge;
    public int PrestigePointToForge;

    private DReward _convertForm;
    private DReward _convertTo;

    public TokenDatas()
    {
    }

    public TokenDatas(eItemID itemID, int specialID,
        DReward sellPrice, bool isAvailable, int nextItemToForge, int forgeCount, int cashToForge, int timeToForge, int goldPriceToForge, int prestigePointToForge)
        : base(itemID, eItemCategory.token, specialID, sellPrice, isAvailable)
    {
        this.NextItemIDToForge = nextItemToForge;
        this.ForgeCount = forgeCount;
        this.CashToForge = cashToForge;
        this.TimeToForge = timeToForge;
        this.GoldPriceToForge = goldPriceToForge;
        this.PrestigePointToForge = prestigePointToForge;
    }

    /// <summary>
    /// ForgeCount copies of this token, cached after the first call.
    /// </summary>
    public DReward GetConvertForm()
    {
        if (_convertForm == null)
        {
            _convertForm = new DReward() {
                Items = new Dictionary<DItem, int>(){{new DItem(this.ItemID, this.SpecialID), this.ForgeCount}}
            };
        }
        return _convertForm;
    }

    public DReward GetConvertTo()
    {
        if (_convertTo == null)
        {
            // The target is the next eItemID value with special ID 0; for example, an ID whose
            // integer is 40 forges into 41.
            _convertTo = new DReward()
            {
                Items = new Dictionary<DItem, int>() { { new DItem((eItemID)(this.ItemID + 1), 0), 1 } }
            };
        }
        return _convertTo;
    }

    public int GetPrestigePoint()
    {
        return this.PrestigePointToForge;
    }

    /// <summary>
    /// Forgeable only when ItemID + 1 is a defined eItemID member, so the enum's last member, or
    /// one followed by a gap, cannot be forged.
    /// </summary>
    public override bool IsForgeable()
    {
        return Enum.IsDefined(typeof(eItemID), this.GetConvertTo().GetFirstItem().Key.ItemID);
    }
}
