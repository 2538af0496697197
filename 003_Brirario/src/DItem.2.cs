/*
 * Item classes for tokens, vehicles and weapons that tie a DItem's ID and special ID to balance
 * data loaded on first use. DToken reads its forging cost, time and conversion rewards from
 * TokenDatas, and falls back to 0 or null when no data is found. DVehicle and DWeapon hold upgrade
 * levels plus a slot-keyed dictionary of socketed items. Their constructors that take levels clamp
 * those levels against the loaded data with CheckValues, then build a socket string with
 * RefreshItemsString. That string is passed to GW_Manager.GetBaseHpAndAP each time DefensePoint or
 * AttackPoint is read, and ToHashtable writes the levels under the same keys the Hashtable
 * constructors read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// DToken represents a token that user can collect in the game
/// </summary>
public class DToken : DItem , IForgeableItem
{
    /// <summary>
    /// Cached token balance data, filled through TokenData.
    /// </summary>
    private TokenDatas tokenData;

    /// <summary>
    /// Fetches the data with GetDatas on first use. It fetches again whenever the cache is null or
    /// still carries eItemID.none, so a failed lookup is retried on the next access.
    /// </summary>
    private TokenDatas TokenData {
        get {
            if (tokenData == null || tokenData.ItemID == eItemID.none) {
                tokenData = GetDatas<TokenDatas> ();
            }
            return tokenData;
        }
    }

    public DToken (eItemID itemID, int specialID) : base(itemID, specialID) { }
    public eItemID GetItemID() {
        return this.ItemID;
    }
    public int GetSpecialID() {
        return this.SpecialID;
    }
    /// <summary>
    /// Each getter below returns 0 or null instead of throwing when no TokenDatas is found for this
    /// item.
    /// </summary>
    public int GetPriceCoin() {
        if(TokenData != null) {
            return TokenData.CashToForge;
        }
        return 0;
    }
    public int GetTimeToForge() {
        if(TokenData != null) {
            return TokenData.TimeToForge;
        }
        return 0;
    }
    public DReward GetConvertFrom() {
        if(TokenData != null) {
            return TokenData.GetConvertForm();
        }
        return null;
    }
    public DReward GetConvertTo() {
        if(TokenData != null) {
            return TokenData.GetConvertTo();
        }
        return null;
    }
    public int GetPrestigePoint() {
        if(TokenData != null) {
            return TokenData.GetPrestigePoint();
        }
        return 0;
    }
    public int GetGoldPriceToForge(){
        if (TokenData != null) {
            return TokenData.GoldPriceToForge;
        }
        return 0;
    }

    /// <summary>
    /// Decides through the inherited Data, not the cached TokenData.
    /// </summary>
    public override bool IsForgeable (){
        return this.Data.IsForgeable ();
    }
}

/// <summary>
/// Vehicle item holding evolve, fuel and armor levels plus socketed modifiers; its vehicle ID is
/// stored as the special ID.
/// </summary>
public class DVehicle: DItem
{

    /// <summary>
    /// Socketed items keyed by slot index. SetSocket only admits slots below the data's
    /// socketSlotCount.
    /// </summary>
    protected Dictionary<int, DSocketable> _modifiers = new Dictionary<int, DSocketable>();
    protected int _evolveLevel;
    protected int _fuelLevel;
    protected int _armorLevel;

    /// <summary>
    /// Gets or sets the vehicle evolve level.
    /// </summary>
    /// <value>The evolve level.</value>
    public int evolveLevel { 
        get {
            return _evolveLevel;
        }
        set {
            _evolveLevel = value;
        }
    }

    public int fuelLevel {
        get {
            return _fuelLevel;
        }
        set {
            _fuelLevel = value;
        }
    }

    public int armorLevel {
        get {
            return _armorLevel;
        }
        set {
            _armorLevel = value;
        }
    }

    public Dictionary<int, DSocketable> modifiers {
        get {
            return _modifiers;
        }
    }
    #region Property

    /// <summary>
    /// The vehicle ID is the item's special ID, so Data and the stat lookup both key on it.
    /// </summary>
    public int VehicleID {
        get { return this.SpecialID; }
    }

    /// <summary>
    /// Socket string built by RefreshItemsString from the modifiers and passed to GW_Manager as
    /// itemStr.
    /// </summary>
    private string _itemsString = "";

    /// <summary>
    /// Recomputed on every read. The vehicle ID, the three levels and the socket string go to
    /// GetBaseHpAndAP with all part arguments set to -1, and only the HP half of the result is
    /// returned.
    /// </summary>
    public float DefensePoint {
        get {
            HPAPResult hpApResult = GW_Manager.GetBaseHpAndAP(
                vehicleID: VehicleID,
                vehicleEvolveLevel: this.evolveLevel,
                vehicleFuelLevel: fuelLevel,
                vehicleArmorLevel: armorLevel,
                partID: -1,
                partEvolveLevel: -1,
                partDamageLevel: -1,
                partReloadLevel: -1,
                IsCloneCard: false,
                itemStr: _itemsString, CIdGuiden: null, UIMBoltAction: null, UIMBulletPlus: null, UIMVSpeed:null, UIMEvasion:null  
                , hasScopeUpgradeModule: 0f,useGuidenInfoString : null
            );
            return hpApResult.HP;

        }
    }
        
    public override eItemCategory Category { get { return eItemCategory.vehicle; } }

    private VehicleDatas _data;

    /// <summary>
    /// Loaded from VehicleDatas on first read. Set clears it so the next read loads the data for
    /// the new vehicle ID, and a null result is looked up again on each read.
    /// </summary>
    public VehicleDatas Data {
        get {
            if (_data == null) {
                _data = VehicleDatas.GetVehicleDatas (VehicleID);
            }
            return _data;
        }
    }
    #endregion

    /// <summary>
    /// Copies another vehicle's ID and levels into this one. With needToSetModifier, both vehicles
    /// then refer to the same modifiers dictionary object, so a SetSocket on either changes both;
    /// with false, this vehicle keeps its own sockets.
    /// </summary>
    public void Set (DVehicle dv, bool needToSetModifier = true)
    {
        this._specialID1 = dv.SpecialID;
        // Cleared because the special ID just changed; Data reloads lazily on the next read.
        this._data = null;
        this._evolveLevel = dv.evolveLevel;
        this._fuelLevel = dv.fuelLevel;
        this._armorLevel = dv.armorLevel;

        if (needToSetModifier) {
            this._modifiers = dv.modifiers;
        }
    }

    public DVehicle () : base (eItemID.vehicle)
    {

    }

    /// <summary>
    /// A stock vehicle: every level 0 and no sockets, still passed through the clamps.
    /// </summary>
    public DVehicle (int vehicleID) : this(vehicleID, 0, 0, 0, new Dictionary<int, DSocketable>()) {
       
    }

    public DVehicle (int vID, int evl, int fl, int arl, Dictionary<int, DSocketable> md)
		: base (eItemID.vehicle, vID)
    {
        this._evolveLevel = evl;
        this._fuelLevel = fl;
        this._armorLevel = arl;
        this._modifiers = md;
        this.CheckValues ();
        RefreshItemsString ();
    }

    /// <summary>
    /// Builds from a server Hashtable whose values are read as strings. int.Parse throws on a
    /// present but non-numeric value, and a missing eL becomes -1 as the marker for the fallback
    /// below.
    /// </summary>
    public DVehicle (int vID, Hashtable data) : base (eItemID.vehicle, vID)
    {
        evolveLevel = data ["eL"] != null ? int.Parse (data ["eL"].ToString ()) : -1;
        fuelLevel = data ["fL"] != null ? int.Parse (data ["fL"].ToString ()) : 0;
        armorLevel = data ["aL"] != null ? int.Parse (data ["aL"].ToString ()) : 0;

        // Xu ly neu server tra ve gia tri ko co eL
        // tmpFix fuel -> eL
        if (evolveLevel == -1) {
            if (fuelLevel > 0) {
                evolveLevel = fuelLevel;
                fuelLevel = 0;
                armorLevel = 0;
            } else {
                evolveLevel = 0;
            }
        }

        // Clamping runs after the fallback, so a value moved into evolveLevel is also checked
        // against the data.
        CheckValues ();
        RefreshItemsString ();
    }
    
    /**
    * Prestige point is a value that represent users' prestige when vehicles is at max evolve
    */
    public override int GetPrestigePointToGet ()
    {
        // 0 when no vehicle data exists for this ID.
        if (Data == null) {
            return 0;
        }
        return Data.prestigePoint;
    }

    /// <summary>
    /// Keys match those the Hashtable constructor reads, so the result round-trips through it;
    /// values are stored as strings.
    /// </summary>
    public Hashtable ToHashtable ()
    {
        return new Hashtable {
            {"aL", armorLevel.ToString ()},
            {"fL", fuelLevel.ToString ()},
            {"eL", evolveLevel.ToString()}
        };
    }

    /// <summary>
    /// Clamps each level into 0 to Count-1 of its table; for example, with a 5-entry armor table,
    /// armorLevel 7 becomes 4 and -2 becomes 0. A null or empty table leaves that level unchanged,
    /// and missing data skips every check. The armor and fuel tables are looked up with evolveLevel
    /// as it is before its own clamp at the end.
    /// </summary>
    private void CheckValues ()
    {  
        if (Data != null) {
            if (Data.GetArmorUpgradeValues (evolveLevel) != null && Data.GetArmorUpgradeValues (evolveLevel).Count > 0) {
                if (armorLevel >= Data.GetArmorUpgradeValues (evolveLevel).Count) {
                    armorLevel = System.Math.Max (Data.GetArmorUpgradeValues (evolveLevel).Count - 1, 0);
                }
                if (armorLevel < 0) {
                    armorLevel = 0;
                }
            }

            if (Data.GetFuelUpgradeValues (evolveLevel) != null && Data.GetFuelUpgradeValues (evolveLevel).Count > 0) {
                if (fuelLevel >= Data.GetFuelUpgradeValues (evolveLevel).Count) {
                    fuelLevel = System.Math.Max (Data.GetFuelUpgradeValues (evolveLevel).Count - 1, 0);
                }
                if (fuelLevel < 0) {
                    fuelLevel = 0;
                }
            }

            // The evolve level is bounded by the number of evolve requirement entries.
            if (Data.evolveRequirement != null && Data.evolveRequirement.Count > 0) {
                if (this.evolveLevel >= Data.evolveRequirement.Count) {
                    this.evolveLevel = System.Math.Max (Data.evolveRequirement.Count - 1, 0);
                }
                if (this.evolveLevel < 0) {
                    this.evolveLevel = 0;
                }
            }
        }
    }

    /// <summary>
    /// Gets the stock DVehicle.
    /// </summary>
    /// <returns>The stock.</returns>
    /// <param name="vehicleID">Vehicle I.</param>
    public static DVehicle GetStock (int vehicleID)
    {
        // Same as the one-ID constructor, so the result is clamped and has an empty socket
        // dictionary.
        return new DVehicle (vehicleID);
    }
    
    /// <summary>
    /// Gets the current value of a vehicle parameter
    /// </summary>
    /// <returns>Current value</returns>
    public int GetVehicleParameterValue (eVehicleParameters p)
    {
        // Only armor and fuel map to stored levels; any other parameter gives 0.
        switch (p) {
        case eVehicleParameters.armor:
            return armorLevel;
        case eVehicleParameters.fuel:
            return fuelLevel;
        }
        return 0;
    }

    #region Socket modifier methods

    /// <summary>
    /// Sets socketable item into the specified slot index.
    /// </summary>
    /// <param name="slot">Slot.</param>
    /// <param name="socket">Socket.</param>
    public void SetSocket (int slot, DSocketable socket)
    {
        // Recreated when null so the add below has a dictionary to work on.
        if (_modifiers == null) {
            _modifiers = new Dictionary<int, DSocketable>();
        }
    
        // A slot at or past socketSlotCount, or any slot when data is missing, is ignored without
        // notice. A valid slot is added or overwritten, and the socket string is rebuilt so
        // DefensePoint sees the change.
        if (Data != null && Data.socketSlotCount > slot) {
            if (!_modifiers.ContainsKey(slot)) {
                _modifiers.Add(slot, socket);
            } else {
                _modifiers[slot] = socket;
            }
            RefreshItemsString();
        }
    }

    /// <summary>
    /// Get the socket modifier at the specified slot index
    /// </summary>
    /// <param name="slot">Slot.</param>
    public DSocketable GetModifier (int slot)
    {
        // null when the slot is empty or the dictionary is missing.
        if (_modifiers != null && _modifiers.ContainsKey (slot)) {
            return _modifiers [slot];
        }
        return null;
    }

    /// <summary>
    /// Gets the aggregate parameters from all socket items
    /// </summary>
    /// <returns>The modifier parameters.</returns>
    public VehicleParameters GetModifierParameters ()
    {
        // Each socketed item is passed in turn to VehicleParameters.Set on one shared result.
        VehicleParameters p = new VehicleParameters ();
        foreach (DSocketable s in modifiers.Values) {
            p.Set (s);
        }
        return p;
    }

    /// <summary>
    /// Get the numeric value of a DItem in all socket modifiers
    /// </summary>
    /// <returns>The modifier item value.</returns>
    /// <param name="itemID">Item I.</param>
    public float GetModifierItemValue (eItemID itemID, bool isMultiplier)
    {
        // Starts at the identity for the chosen mode, so with no matching user item the result is
        // 1 for a multiplier and 0 for a sum. Example: user sockets of this item with effects 1.2
        // and 1.5 give 1.8 as a multiplier and 2.7 as a sum.
        float returnVal = isMultiplier ? 1 : 0;
        foreach (DSocketable s in modifiers.Values) {
            if (s.ItemID == itemID && s.IsUserItem()) { // only get user item, not stock one
                if (isMultiplier) {
                    returnVal *= s.GetEffectValue ();
                } else {
                    returnVal += s.GetEffectValue ();
                }
            }
        }
        return returnVal;
    }

    #endregion

    #region UI Helper methods

    public float GetVehicleParameterOnLevel (eVehicleParameters vehicleParam, int level)
    {
        // -1 is the not-found result. It is returned for a negative level, missing data, a level
        // past the table for the current evolve level, or a parameter other than armor and fuel.
        if (level < 0) {
            return -1;
        }

        switch (vehicleParam) {
        case eVehicleParameters.armor:
            if (Data != null) {
                // The list is fetched only to bound-check the level before the single value is
                // requested.
                List<float> values = Data.GetArmorUpgradeValues (this.evolveLevel);
                if (values != null && values.Count > level) {
                    return Data.GetArmorUpgradeValue (this.evolveLevel, level);
                }
            }
            break;
        case eVehicleParameters.fuel:
            if (Data != null) {
                List<float> values = Data.GetFuelUpgradeValues (this.evolveLevel);
                if (values != null && values.Count > level) {
                    return Data.GetFuelUpgradeValue (this.evolveLevel, level);
                }
            }
            break;
        }
            
        return -1;
    }

    // AP & HP kalkulation with vipBonus
    public float GetFuelVehicleParameterOnLevelWithVIP (int level, float vip)
    {
        // The VIP bonus is added only to a found value: value 10 with vip 2 gives 12, while -1
        // stays -1 so callers can still detect not-found.
        float upgradeValue = GetVehicleParameterOnLevel (eVehicleParameters.fuel, level);
        return (upgradeValue >= 0) ? (upgradeValue + vip) : upgradeValue;
    }

    public float GetArmorVehicleParameterOnLevelWithVIP (int level, float vip)
    {
        float upgradeValue = GetVehicleParameterOnLevel (eVehicleParameters.armor, level);
        return (upgradeValue >= 0) ? (upgradeValue + vip) : upgradeValue;
    }


    public string GetVehicleParameterMetric (eVehicleParameters vehicleParam)
    {
        // Armor and fuel have an empty unit string; any other parameter gives null.
        switch (vehicleParam) {
        case eVehicleParameters.armor:
            return "";
        case eVehicleParameters.fuel:
            return "";
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Rebuilt from an empty prefix each time, so the string reflects only the current modifiers.
    /// </summary>
    private void RefreshItemsString ()
    {
        _itemsString = GW_Manager.AppendSocketItemString ("", this.modifiers);
    }
}

/// <summary>
/// Weapon part item with the same layout as DVehicle, but with damage and reload levels, keyed by
/// the part ID held in the special ID.
/// </summary>
public class DWeapon : DItem
{

    protected Dictionary<int, DSocketable> _modifiers = new Dictionary<int, DSocketable>();
    protected int _evolveLevel;
    protected int _damageLevel;
    protected int _reloadLevel;

    /// <summary>
    /// Gets or sets the weapon evolve level.
    /// </summary>
    /// <value>The evolve level.</value>
    public int evolveLevel
    { 
        get
        {
            return _evolveLevel;
        }
        set
        {
            _evolveLevel = value;
        }
    }

    /// <summary>
    /// Gets or sets the damage level.
    /// </summary>
    /// <value>The damage level.</value>
    public int damageLevel { 
        get
        {
            return _damageLevel;
        }
        set
        {
            _damageLevel = value;
        }
    }

    /// <summary>
    /// Gets or sets the reload level.
    /// </summary>
    /// <value>The reload level.</value>
    public int reloadLevel { 
        get
        {
            return _reloadLevel;
        }
        set
        {
            _reloadLevel = value;
        }
    }

    /// <summary>
    /// Gets or sets the modifiers.
    /// </summary>
    /// <value>The modifiers.</value>
    public Dictionary<int, DSocketable> modifiers
    { 
        get
        {
            return _modifiers;
        }
    }

    #region Property

    /// <summary>
    /// The part ID is the item's special ID.
    /// </summary>
    public int PartID {
        get { return this.SpecialID; }
    }

    private string _itemsString = "";

    /// <summary>
    /// Recomputed on every read with all vehicle arguments set to -1. The weapon's socket string
    /// goes in as CIdGuiden rather than itemStr, and only the AP half of the result is returned.
    /// </summary>
    public float AttackPoint {
        get {
            HPAPResult hpApResult = GW_Manager.GetBaseHpAndAP(
                vehicleID: -1,
                vehicleEvolveLevel: -1,
                vehicleFuelLevel: -1,
                vehicleArmorLevel: -1,
                partID: this.PartID,
                partEvolveLevel: this.evolveLevel,
                partDamageLevel: this.damageLevel,
                partReloadLevel: this.reloadLevel, 
                IsCloneCard: false, 
                itemStr: null, CIdGuiden: _itemsString, UIMBoltAction: null, UIMBulletPlus: null, UIMVSpeed: null, UIMEvasion: null, hasScopeUpgradeModule: 0f,useGuidenInfoString : null);
            return hpApResult.AP;
        }
    }

    public override eItemCategory Category { get { return eItemCategory.weapon; } }

    private WeaponDatas _data;

    /// <summary>
    /// Loaded from WeaponDatas on first read and cleared by Set.
    /// </summary>
    public WeaponDatas Data {
        get {
            if (_data == null) {
                _data = WeaponDatas.GetDatas (PartID);
            }
            return _data;
        }
    }

    #endregion

    /// <summary>
    /// Same copy as DVehicle.Set: the modifiers dictionary is shared by reference when
    /// needToSetModifier is true.
    /// </summary>
    public void Set (DWeapon dw, bool needToSetModifier = true)
    {
        this._specialID1 = dw.PartID;
        this._data = null;
        this._evolveLevel = dw.evolveLevel;
        this._damageLevel = dw.damageLevel;
        this._reloadLevel = dw.reloadLevel;

        if (needToSetModifier) {
            this._modifiers = dw.modifiers;
        }
    }

    public DWeapon () : base (eItemID.weapon)
    {

    }

    public DWeapon (int partID, int evolveLevel, int damageLevel, int reloadLevel, Dictionary<int, DSocketable> md) : base (eItemID.weapon, partID)
    {
        this._evolveLevel = evolveLevel;
        this._damageLevel = damageLevel;
        this._reloadLevel = reloadLevel;
        this._modifiers = md;
        this.CheckValues ();
        RefreshItemsString ();
    }

    /// <summary>
    /// Server keys are eL, daL for damage and coL for reload. Missing keys give 0, unlike the
    /// vehicle's -1 marker, and a non-numeric value makes int.Parse throw.
    /// </summary>
    public DWeapon (int partID, Hashtable data) : base (eItemID.weapon, partID)
    {
        evolveLevel = data ["eL"] != null ? int.Parse (data ["eL"].ToString ()) : 0;
        damageLevel = data ["daL"] != null ? int.Parse (data ["daL"].ToString ()) : 0;
        reloadLevel = data ["coL"] != null ? int.Parse (data ["coL"].ToString ()) : 0;

        CheckValues ();
        RefreshItemsString ();
    }
    
    /**
    * Prestige point is a value that represent users' prestige when weapons is at max evolve
    */
    public override int GetPrestigePointToGet ()
    {
        if (Data == null) {
            return 0;
        }
        return Data.prestigePoint;
    }

    /// <summary>
    /// Same keys the Hashtable constructor reads.
    /// </summary>
    public Hashtable ToHashtable ()
    {
        return new Hashtable {
            {"eL", evolveLevel.ToString ()},
            {"daL", damageLevel.ToString ()},
            {"coL", reloadLevel.ToString ()}
        };
    }
    
    /// <summary>
    /// Clamps reload and damage into 0 to Count-1 of the cooldown and damage tables for the current
    /// evolve level, then clamps the evolve level to the evolve requirement count. For example, a
    /// 3-entry damage table turns damageLevel 5 into 2.
    /// </summary>
    private void CheckValues ()
    {
        if (Data != null) {
            if (
                Data.GetCooldownUpgradeValues (evolveLevel) != null && Data.GetCooldownUpgradeValues (evolveLevel).Count > 0
            ) {
                if ( 
                    reloadLevel >= Data.GetCooldownUpgradeValues (evolveLevel).Count
                ) {
                    reloadLevel = System.Math.Max (Data.GetCooldownUpgradeValues (evolveLevel).Count - 1, 0);
                }
                if (reloadLevel < 0) {
                    reloadLevel = 0;
                }
            }

            if (
                Data.GetDamageUpgradeValues (evolveLevel) != null && Data.GetDamageUpgradeValues (evolveLevel).Count > 0
            ) {
                if (
                    damageLevel >= Data.GetDamageUpgradeValues (evolveLevel).Count
                ) {
                    damageLevel = System.Math.Max (Data.GetDamageUpgradeValues (evolveLevel).Count - 1, 0);
                }
                if (damageLevel < 0) {
                    damageLevel = 0;
                }
            }

            if ( 
                Data.evolveRequirement != null && Data.evolveRequirement.Count > 0
            ) {
                if (
                    this.evolveLevel >= Data.evolveRequirement.Count
                ) {
                    this.evolveLevel = System.Math.Max (Data.evolveRequirement.Count - 1, 0);
                }
                if (this.evolveLevel < 0) {
                    this.evolveLevel = 0;
                }
            }
        }
    }


    /// <summary>
    /// Gets the stock DWeapon.
    /// </summary>
    /// <returns>The stock.</returns>
    /// <param name="partID">Part I.</param>
    public static DWeapon GetStock (int partID)
    {
        // Levels 0 and an empty socket dictionary, clamped like any other weapon.
        return new DWeapon (partID, 0, 0, 0, new Dictionary<int, DSocketable> ());
    }

    #region Socket modifier methods
    
    /// <summary>
    /// Sets socketable item into the specified slot index.
    /// </summary>
    /// <param name="slot">Slot.</param>
    /// <param name="socket">Socket.</param>
    public void SetSocket (int slot, DSocketable socket)
    {
        if (_modifiers == null) {
            _modifiers = new Dictionary<int, DSocketable>();
        }
    
        // Same slot rule as DVehicle.SetSocket; here the rebuilt string feeds AttackPoint.
        if (Data != null && Data.socketSlotCount > slot) {
            if (!_modifiers.ContainsKey(slot)) {
                _modifiers.Add(slot, socket);
            } else {
                _modifiers[slot] = socket;
            }
            RefreshItemsString();
        }
    }

    /// <summary>
    /// Get the socket modifier at the specified slot index
    /// </summary>
    /// <param name="slot">Slot.</param>
    public DSocketable GetModifier (int slot)
    {
        if (_modifiers != null && _modifiers.ContainsKey (slot)) {
            return _modifiers [slot];
        }
        return null;
    }

    /// <summary>
    /// Gets the aggregate parameters from all socket items
    /// </summary>
    /// <returns>The modifier parameters.</returns>
    public VehicleParameters GetModifierParameters ()
    {
        VehicleParameters p = new VehicleParameters ();
        foreach (DSocketable s in modifiers.Values) {
            p.Set (s);
        }
        return p;
    }

    /// <summary>
    /// Get the numeric value of a DItem in all socket modifiers
    /// </summary>
    /// <returns>The modifier item value.</returns>
    /// <param name="itemID">Item I.</param>
    public float GetModifierItemValue (eItemID itemID, bool isMultiplier)
    {
        // Starts at 1 when multiplying and 0 when adding; only user items count.
        float returnVal = isMultiplier ? 1 : 0;
        foreach (DSocketable s in modifiers.Values) {
            if (s.ItemID == itemID && s.IsUserItem()) { // only get user item, not stock one
                if (isMultiplier) {
                    returnVal *= s.GetEffectValue ();
                } else {
                    returnVal += s.GetEffectValue ();
                }
            }
        }
        return returnVal;
    }

    #endregion

    /// <summary>
    /// Rebuilt from an empty prefix, so removed sockets drop out of the string.
    /// </summary>
    private void RefreshItemsString ()
    {
        _itemsString = GW_Manager.AppendSocketItemString ("", this.modifiers);
    }
}
