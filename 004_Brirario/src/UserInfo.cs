/*
 * Holds one player's profile, progress counters, selected loadout, running timers, tutorial state,
 * purchase flags and per-tournament PVP records, and moves that state between the game and the
 * server. Server records come in as a Hashtable through FromHashtable, and the short local record
 * comes in through LoadFromString. Outgoing changes collect in two pending-change tables: the
 * AddXToBulk methods each serialize one slice of state under a fixed short key, and a later write
 * to the same key replaces the earlier one. UpdateUserInfo and LoginToFacebook flatten both tables
 * into delimited strings, send them and empty the tables. Loadout setters, timer, tutorial and PVP
 * mutators queue their own slice, so callers usually change a value and later trigger a single
 * update request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UserInfo
{

    /// <summary>
    /// Scratch slot written by GetPVPSaveData with the entry it last looked up or created. The
    /// per-tournament records themselves live in PvpSaveDatas.
    /// </summary>
    private PVPSaveData _pvpSaveData;
    //PUBLIC DATAS
    public int ID;
    public int AvatarID;
    public int TokensReceived;
    public int TokensSent;
    public int CashTransferred;
    public int BestScore;
    public float BestDistance;
    public int BestKills;
    public int BestCombo;
    public int TotalKills;
    public float TotalDistance;
    public float PlayTime;
    public float IngameTime;
    public int PlayCount;
    public int PlayCountInTurret;
    /// <summary>
    /// Written by the SelectedWeapon setter only when the inventory holds the new weapon.
    /// CheckWeapon returns to it when the current selection is no longer owned.
    /// </summary>
    public int _lastValideWeapon;
    public int _selectedWeapon;
    /// <summary>
    /// A non-null value is what HasRight, GetItemAmount and the battle-card refresh in
    /// CheckAttackerVehicleAndWeapon test for guild membership. Guild items are counted from its
    /// inventory, not from the player's own.
    /// </summary>
    public Guild guildData;
    public int GuildID;
    public string GuildTag;
    public string GuildName;
    /// <summary>
    /// Parsed as a long from the "glo" key, so a logo value outside int range still fits.
    /// </summary>
    public long GuildLogo;
    public string FBID=string.Empty;
    public string Name=string.Empty;
    /// <summary>
    /// -1 is the value used when no age is known. Reset sets it, and LoadFromString falls back to
    /// it when the "AE" key is missing.
    /// </summary>
    public int Age=-1;
	/// <summary>
	/// The HasIAP_ flags travel as one integer under "iaps". AddIAPToBulk packs them and
	/// FromHashtable unpacks them, one bit per flag, from value 1 for HasIAP_Any up to 512 for
	/// HasIAP_UnlimitedGuildEnergy.
	/// </summary>
	public bool HasIAP_Any;
    public bool HasIAP_DoubleCoins;
    public bool HasIAP_NoAds;
    public bool HasIAP_HalfPriceCars;
    public bool HasIAP_UnlimitedStoryEnergy;
    public bool HasIAP_UnlimitedTurretEnergy;
    public bool HasIAP_UnlimitedChallengeEnergy;
    public bool HasIAP_UnlimitedEnduranceEnergy;
    public bool HasIAP_UnlimitedPVPEnergy;
    public bool HasIAP_UnlimitedGuildEnergy;
	
    public int ActualDailyBonusDay;
    public bool IsActualBonusClaimed;
    /// <summary>
    /// Stored in DateTime ticks. Reset seeds it from DailyBonus.GetNow, and FromHashtable falls
    /// back to 0 when "LDBS" is missing from the daily record.
    /// </summary>
    public long LastDailyBonusSavedTimeTicks;
    public eControl Control;
	/// <summary>
	/// When the "noti" option is absent, both Reset and FromHashtable use
	/// NotificationSettings.DefaultValue.
	/// </summary>
	public int NotificationFlag;
    public UserInventory Inventory ;
    public bool FacebookLike = false;
    /// <summary>
    /// Only the value 1 turns on UsePersonalData. Every other value, including the default 0, reads
    /// as no consent.
    /// </summary>
    public int GDPR_consent;
    public bool Online;

    /// <summary>
    /// Backing fields for the loadout, where -1 marks an empty slot. The selected vehicle starts at
    /// ID 2, the same fallback that Reset, FromHashtable and the login handler use. SelectedVehicle
    /// has no setter, so this field changes only through SetSelectedVehicle, Reset and
    /// FromHashtable.
    /// </summary>
    private int _selectedVehicle = 2;
    private int _attackingVehicle = -1;
    private int _attackingWeapon = -1;
    private int _defensiveVehicle = -1;
    private int _defensiveWeapon = -1;
    private int _centralDefensiveVehicle = -1;
    private int _centralDefensiveWeapon = -1;

    /// <summary>
    /// Last owned vehicle chosen for each tier. SetSelectedVehicle writes it and the "llv" key
    /// restores it. CheckVehicle and GetBestVehicleForTier read it to pick a fallback car. Both
    /// enum-keyed dictionaries are built with eTierComparer.
    /// </summary>
    public Dictionary<eTier, int> LastValidSelectedVehicle = new Dictionary<eTier, int>(new eTierComparer());
    /// <summary>
    /// Current mission level per tier. GetActualmissionLevel reads a missing tier as level 1, and
    /// level N means every level below N is completed.
    /// </summary>
    public Dictionary<eTier, int> ActualMissionLevel = new Dictionary<eTier, int>(new eTierComparer());
    /// <summary>
    /// Running timers. AddTimer and FromHashtable both refuse a second entry of the same
    /// eTimerType, and AddTimer re-sorts the list by type after each insert.
    /// </summary>
    public List<TimerSaveData> TimerSaveDatas = new List<TimerSaveData>();
    /// <summary>
    /// Keyed by tournament ID. Entries are created on first lookup by GetPVPSaveData, replaced by
    /// SetPVPSaveData and rebuilt from "psd" by FromHashtable.
    /// </summary>
    private Dictionary<int, PVPSaveData> PvpSaveDatas = new Dictionary<int, PVPSaveData>();
    /// <summary>
    /// One flag per forge slot, in the same order as the forge, forge2 and forge3 timer types
    /// checked in GetForgeFreeSlot. Only the first slot starts open.
    /// </summary>
    public bool[] IsForgeEnabled = new bool[] { true, false, false };
    /// <summary>
    /// Raw arrays decoded from the "ques" and "ach" JSON. FromHashtable assigns them before calling
    /// QuestSystem.Load and AchievementSystem.Load, and the bulk writers encode them back
    /// unchanged.
    /// </summary>
    public ArrayList Quests = new ArrayList();
    public ArrayList Achievements = new ArrayList();
    public List<MenuTutorial.eID> CompletedTutorials = new List<MenuTutorial.eID>();
    /// <summary>
    /// Defaults to 0.5 here, in Reset and when the "tsnsy" option is missing.
    /// </summary>
    public float TiltSensitivity = 0.5f;
    /// <summary>
    /// -1 means no war recorded. It is stored under "lwid" inside the "gwar" record.
    /// </summary>
    public int LastWarID = -1;

    /// <summary>
    /// Leaves Inventory null, so Inventory-dependent members such as Reset, Vehicle,
    /// IsGuildUnlocked and CheckWeapon need an inventory assigned first.
    /// </summary>
    public UserInfo()
    {
    }

    /// <summary>
    /// Starts a user with an empty inventory and all other fields at their declared defaults.
    /// </summary>
    public UserInfo(int id)
    {
        ID = id;
        Inventory = new UserInventory();
    }

    /// <summary>
    /// Builds a user from a server record. FromHashtable creates the inventory when needed, but
    /// only for a non-null table, so passing null leaves Inventory null.
    /// </summary>
    public UserInfo(Hashtable ht)
    {
        FromHashtable(ht);
    }

    public bool IsIntroShowed
    {
        get
        {
            // Reads true if LoadFromString saw a positive mission level, or if the local
            // PlayerPrefs flag has been set on this device.
            return isIntroShowed || PlayerPrefs.GetInt("iish", 0) != 0;
        }
        set
        {
            // Any assignment stores 1, so the flag can be marked as shown but never cleared
            // through this property.
            PlayerPrefs.SetInt("iish", 1);
        }
    }

    /// <summary>
    /// Only LoadFromString sets this, from the "missionLevel" key.
    /// </summary>
    private bool isIntroShowed=false;
    /// <summary>
    /// Pending loadout choices. CheckAttackerVehicleAndWeapon copies the two attacking Temp IDs
    /// into the real slots, and only when the player owns them.
    /// </summary>
    public int TempAttackingVehicleID = -1;
    public int TempAttackingWeaponID = -1;
    public int TempDefensiveVehicleID = -1;
    public int TempDefensiveWeaponID = -1;
    public int TempCentralDefensiveVehicleID = -1;
    public int TempCentralDefensiveWeaponID = -1;
    /// <summary>
    /// Rank 2 is the rank HasRight grants nothing to. FromHashtable overwrites the value from
    /// "rank".
    /// </summary>
    public int GuildRank = 2;
    /// <summary>
    /// Saved under "lgid" by both SaveMyInfo and AddLastGuildIDToBulk. Reset sets it to 0, not -1.
    /// </summary>
    public int LastGuildID=-1;

    /// <summary>
    /// Each vehicle slot setter compares before storing. It queues the whole vehicle selection (all
    /// slots plus the per-tier history) only on a real change, so reassigning the same ID sends
    /// nothing.
    /// </summary>
    public int DefensiveVehicleID
    {
        set
        {
            bool changed = _defensiveVehicle != value;
            _defensiveVehicle = value;
            if (changed)
                AddSelectedVehicleToBulk();
        }
        get
        {
            return _defensiveVehicle;
        }
    }

    /// <summary>
    /// Weapon slot setters follow the same change check but queue the weapon selection slice, which
    /// holds the selected, defensive, central defensive and attacking weapon IDs.
    /// </summary>
    public int DefensiveWeaponID
    {
        set
        {
            bool changed = _defensiveWeapon != value;
            _defensiveWeapon = value;
            if (changed)
                AddSelectedWeaponToBulk();
        }
        get
        {
            return _defensiveWeapon;
        }
    }

    public int AttackingVehicleID
    {
        set
        {
            bool changed = _attackingVehicle != value;
            _attackingVehicle = value;
            if(changed)
                AddSelectedVehicleToBulk();
        }
        get
        {
            return _attackingVehicle;
        }
    }

    public int AttackingWeaponID
    {
        set
        {
            bool changed = _attackingWeapon != value;
            _attackingWeapon = value;
            if (changed)
                AddSelectedWeaponToBulk();
        }
        get
        {
            return _attackingWeapon;
        }
    }

    public int CentralDefensiveVehicleID   
    {
        set
        {
            bool changed = _centralDefensiveVehicle != value;
            _centralDefensiveVehicle = value;
            if (changed)
                AddSelectedVehicleToBulk();
        }
        get
        {
            return _centralDefensiveVehicle;
        }
    }

    public int CentralDefensiveWeaponID
    {
        set
        {
            bool changed = _centralDefensiveWeapon != value;
            _centralDefensiveWeapon = value;
            if (changed)
                AddSelectedWeaponToBulk();
        }
        get
        {
            return _centralDefensiveWeapon;
        }
    }

    /// <summary>
    /// Unlike the slot setters, this one counts a change only when the old value was nonzero. As a
    /// result, the first assignment after construction or after Reset, while the field is 0, is not
    /// queued.
    /// </summary>
    public int SelectedWeapon 
    {
        set
        {
            // Example: old 0 and new 2001 give false, so nothing is queued. Old 2001 and new 2011
            // give true. Old 2001 and new 2001 give false.
            bool changed = (_selectedWeapon != value && _selectedWeapon != 0);

            _selectedWeapon = value;
            // The last valid weapon is updated only for owned weapons, so selecting an unowned one
            // keeps the previous fallback for CheckWeapon.
            if (Inventory != null && Inventory.HasWeapon(value))
            {
                _lastValideWeapon = value;
            }

            if (changed)
                AddSelectedWeaponToBulk();
        }
        get{return _selectedWeapon;}
    }

    /// <summary>
    /// Inserts or overwrites the level for the tier. By default it then re-queues every tier;
    /// FromHashtable passes false while loading many tiers so it can queue them once at the end.
    /// </summary>
    public void SetActualMissionLevel(eTier tier,int levelID,bool addToBulk=true)
    {
        if (this.ActualMissionLevel.ContainsKey(tier))
        {
            this.ActualMissionLevel[tier] = levelID;
        }
        else
        {
            this.ActualMissionLevel.Add(tier, levelID);
        }
        // AddTiersToBulk serializes all tiers and the mission parameters of each tier's current
        // level, not just the tier that changed.
        if (addToBulk)
            this.AddTiersToBulk();
    }

    /// <summary>
    /// Example: a tier with no entry returns 1, the same starting level that Reset writes for each
    /// tier type.
    /// </summary>
    public int GetActualmissionLevel(eTier tier)
    {
        return this.ActualMissionLevel.ContainsKey(tier) ? this.ActualMissionLevel[tier] : 1;
    }

    /// <summary>
    /// Consent counts only for the exact value 1; see the GDPR_consent field.
    /// </summary>
    public bool UsePersonalData {
        get {
            return GDPR_consent == 1;
        }
    }
    // GET PLAYER NAME WITH GUILD TAG
    public string GetFullName() {
        // Example: tag "ABC" and name "Player" give "[ABC] Player". A null or empty tag returns
        // the bare name.
        if (!string.IsNullOrEmpty(this.GuildTag))
        {
            return "[" + this.GuildTag + "] " + this.Name;
        }
        else {
            return this.Name;
        }
    }

    //UTIL METHODS
    public virtual DVehicle Vehicle
    {
        set { 
            //Skip
        }
        // Resolved through the inventory from the selected vehicle ID on every read, so it follows
        // SetSelectedVehicle. Assignments to this property are discarded.
        get
        {
            return Inventory.GetVehicle(this.SelectedVehicle);
        }
    }

    public virtual DWeapon Weapon
    {
        set
        {
            //Skip
        }
        get
        {
            // Looked up from SelectedWeapon on each read, so it is null when that ID has no save
            // data in the inventory.
            return Inventory.GetWeaponSaveData(this.SelectedWeapon);
        }
    }

    public virtual List<DPart> Parts
    {
        set
        {
            //Skip
        }
        get
        {
            // Returns the parts the inventory holds for the currently selected vehicle ID.
            return Inventory.GetParts(this.SelectedVehicle);
        }
    }

    public int VehicleEvolveLevel
    {
        get
        {
            // Both evolve levels read 0 when nothing is resolved for the selection, instead of
            // failing.
            return this.Vehicle != null ? this.Vehicle.evolveLevel : 0;
        }
    }

    public int WeaponEvolveLevel
    {
        get
        {
            return this.Weapon != null ? this.Weapon.evolveLevel : 0;
        }
    }

    public float AttackPoints
    {
        get
        {
            // Attack comes from the weapon and defense from the vehicle. Either reads 0 when its
            // item is missing; GetBattlePoints truncates these floats to int outside guild wars.
            return this.Weapon != null ? this.Weapon.AttackPoint : 0;
        }
    }

    public float DefensePoints
    {
        get
        {
            return this.Vehicle != null ? this.Vehicle.DefensePoint : 0 ;
        }
    }

    public bool IsForgeUnlocked()
    {
        // Strictly greater: the forge opens only once the player's tier1 level is past
        // FORGE_TUTORIAL_LEVEL, that is, once that level is completed.
        return GetActualmissionLevel(eTier.tier1) > GameDatas.FORGE_TUTORIAL_LEVEL;
    }

    public bool IsPVPUnlocked()
    {
        // Besides the mission requirement, the global PVP_ENABLED switch must be on.
        return this.GetActualmissionLevel(GameDatas.PVP_UNLOCK_LEVEL.tier) > GameDatas.PVP_UNLOCK_LEVEL.levelID && GameDatas.PVP_ENABLED;
    }

    public bool IsGuildUnlocked()
    {
        // Either enough prestige points or current guild membership unlocks guilds. Members keep
        // access even when their prestige is below GUILD_UNLOCK_MINPRESTIGE.
        return Inventory.Get(eItemID.prestigePoint) >= GameDatas.GUILD_UNLOCK_MINPRESTIGE || User.IsInGuild;
    }
    
    public bool IsCarSeriesUnlocked()
    {
        return this.GetActualmissionLevel(GameDatas.CARSERIES_UNLOCK_LEVEL.tier) > GameDatas.CARSERIES_UNLOCK_LEVEL.levelID;
    }

    public bool IsBountyUnlocked()
    {
        return this.GetActualmissionLevel(GameDatas.BOUNTY_UNLOCK_LEVEL.tier) > GameDatas.BOUNTY_UNLOCK_LEVEL.levelID;
    }

    public bool IsFeatureUnlocked(sUnlockTier ut)
    {
        // Generic form of the unlock checks above. Example: with levelID 10 in a tier, current
        // level 11 (level 10 done) gives true, and current level 10 gives false.
        return this.GetActualmissionLevel(ut.tier) > ut.levelID;
    }

    #region HP and AP
    /// <summary>
    /// Returns attacker then defender stats for a building fight. Either player may be null; a
    /// missing side contributes neutral values instead of throwing.
    /// </summary>
    static public HPAndAPData[] GetBattlePoints(int buildingID, UserInfo attacker, UserInfo defender, bool isOpponentIncognito)
    {
        // While a guild war is active, the calculation is delegated to GW_Manager with each side's
        // full vehicle, weapon, ability, socket and guild item data plus war progress.
        if (GuildWarManager.Instance.actualGuildWar_WarInfo != null)
        {
            GuildWar_GuildInfo attackerGuildInfo = attacker != null ? GuildWarManager.Instance.GetActualGuildInfo(attacker.GuildID) : null;
            GuildWar_GuildInfo defenderGuildInfo = defender != null ? GuildWarManager.Instance.GetActualGuildInfo(defender.GuildID) : null;
            // A side counts as holding the central building when its guild ID matches the
            // building's current guild ID.
            bool isAttackerInCentalBuilding = (attacker != null ? GuildWarManager.Instance.GetCentralBuildingGuildID() == attacker.GuildID : false);
            // An incognito opponent never counts as central, and all of its vehicle and weapon
            // data below is hidden behind -1, 0 or null. Its guild items are still passed.
            bool isDefenderInCentalBuilding = (defender != null ? !isOpponentIncognito && GuildWarManager.Instance.GetCentralBuildingGuildID() == defender.GuildID : false);
            // War progress is passed to the calculation so results can scale with how far the war
            // has gone.
            float warPercent = GuildWarManager.Instance.GetWarProgress();
            // Argument layout, once per side: vehicle ID, evolve, fuel and armor levels; weapon
            // part ID, evolve, damage and reload levels; central flag; stock ability strings for
            // vehicle and weapon; socket modifier strings for both; the guild item string; two
            // null slots. War progress and the Balance instance follow.
            return GW_Manager.GetBattleHpAndAP(
                (attacker != null ? attacker.Vehicle : null) != null ? attacker.Vehicle.VehicleID : -1,
                (attacker != null ? attacker.Vehicle : null) != null ? attacker.Vehicle.evolveLevel : 0,
                (attacker != null ? attacker.Vehicle : null) != null ? attacker.Vehicle.fuelLevel : 0,
                (attacker != null ? attacker.Vehicle : null) != null ? attacker.Vehicle.armorLevel : 0,
                (attacker != null ? attacker.Weapon : null) != null ? attacker.Weapon.PartID : -1,
                (attacker != null ? attacker.Weapon : null) != null ? attacker.Weapon.evolveLevel : 0,
                (attacker != null ? attacker.Weapon : null) != null ? attacker.Weapon.damageLevel : 0,
                (attacker != null ? attacker.Weapon : null) != null ? attacker.Weapon.reloadLevel : 0,
                isAttackerInCentalBuilding,
                attacker != null && attacker.Vehicle != null ? GW_Manager.AppendItemString(string.Empty, attacker.Vehicle.Data.stockParameters.abilities.Items) : null,
                attacker != null && attacker.Weapon != null ? GW_Manager.AppendItemString(string.Empty, attacker.Weapon.Data.stockParameters.abilities.Items) : null,
                attacker != null && attacker.Vehicle != null ? GW_Manager.AppendSocketItemString(string.Empty, attacker.Vehicle.modifiers) : null,
                attacker != null && attacker.Weapon != null ? GW_Manager.AppendSocketItemString(string.Empty, attacker.Weapon.modifiers) : null,
                attackerGuildInfo != null && attackerGuildInfo.Items != null ? GW_Manager.AppendItemString(string.Empty, attackerGuildInfo.Items.Items) : null,
                null,
                null,


                defender != null && defender.Vehicle != null && !isOpponentIncognito ? defender.Vehicle.VehicleID : -1,
                defender != null && defender.Vehicle != null && !isOpponentIncognito ? defender.Vehicle.evolveLevel : 0,
                defender != null && defender.Vehicle != null && !isOpponentIncognito ? defender.Vehicle.fuelLevel : 0,
                defender != null && defender.Vehicle != null && !isOpponentIncognito ? defender.Vehicle.armorLevel : 0,
                defender != null && defender.Weapon != null && !isOpponentIncognito ? defender.Weapon.PartID : -1,
                defender != null && defender.Weapon != null && !isOpponentIncognito ? defender.Weapon.evolveLevel : 0,
                defender != null && defender.Weapon != null && !isOpponentIncognito ? defender.Weapon.damageLevel : 0,
                defender != null && defender.Weapon != null && !isOpponentIncognito ? defender.Weapon.reloadLevel : 0,
                isDefenderInCentalBuilding,
                defender != null && defender.Vehicle != null && !isOpponentIncognito ? GW_Manager.AppendItemString(string.Empty, defender.Vehicle.Data.stockParameters.abilities.Items) : null,
                defender != null && defender.Weapon != null && !isOpponentIncognito ? GW_Manager.AppendItemString(string.Empty, defender.Weapon.Data.stockParameters.abilities.Items) : null,
                defender != null && defender.Vehicle != null && !isOpponentIncognito ? GW_Manager.AppendSocketItemString(string.Empty, defender.Vehicle.modifiers) : null,
                defender != null && defender.Weapon != null && !isOpponentIncognito ? GW_Manager.AppendSocketItemString(string.Empty, defender.Weapon.modifiers) : null,
                defenderGuildInfo != null && defenderGuildInfo.Items != null ? GW_Manager.AppendItemString(string.Empty, defenderGuildInfo.Items.Items) : null,
                null,
                null,
                warPercent,
                Balance.Instance
            );
        } // if (GuildWarManager.Instance.actualGuildWar_WarInfo != null)
        else
        {
            // Outside a war, HP is the vehicle defense and AP the weapon attack, cast to int.
            // Example: 153.7 defense becomes 153 HP. A null side gets 0 and 0.
            return new HPAndAPData[]{ new HPAndAPData
                {
                    HP = attacker != null ? (int)attacker.DefensePoints : 0,
                    AP = attacker != null ? (int)attacker.AttackPoints : 0
                },
                new HPAndAPData
                {
                    HP = defender != null ? (int)defender.DefensePoints : 0,
                    AP = defender != null ? (int)defender.AttackPoints : 0
                }
            };
        }
    }
    #endregion

    /// <summary>
    /// Reads the short local record. An empty string returns early and leaves every field
    /// untouched. Otherwise, unlike FromHashtable, each missing key resets its field to a default.
    /// </summary>
    public void LoadFromString(string s_data)
    {
        if (s_data == string.Empty)
            return;

        // User.ToHashTable turns the string into key/value pairs. The keys read here are the ones
        // SaveMyInfo writes, plus "missionLevel".
        Hashtable ht = User.ToHashTable(s_data);
        FBID = ht["FBID"] != null ? ht["FBID"].ToString() : string.Empty;
        Name = ht["Name"] != null ? ht["Name"].ToString() : string.Empty;
        // Numbers are stored as strings and parsed with Util.Int_TryParse. A missing age falls
        // back to -1, while a missing avatar or last guild falls back to 0.
        Age = ht["AE"] != null ? Util.Int_TryParse(ht["AE"].ToString()) : -1;
        AvatarID = ht["SAV"] != null ? Util.Int_TryParse(ht["SAV"].ToString()) : 0;
        LastGuildID = ht["lgid"] != null ? Util.Int_TryParse(ht["lgid"].ToString()) : 0;
        // Any positive stored mission level marks the intro as already shown.
        isIntroShowed = ht["missionLevel"]!=null?Util.Int_TryParse(ht["missionLevel"].ToString()) > 0 : false;
    }
    
    /// <summary>
    /// Writes FBID, name, age, avatar and last guild ID as strings under the short keys that
    /// LoadFromString reads back.
    /// </summary>
    public Hashtable SaveMyInfo()
    {
        Hashtable ht = new Hashtable();
        ht["FBID"] = FBID;
        ht["Name"] = Name;
        ht["AE"] = Age.ToString();
        ht["SAV"] = AvatarID.ToString();
        ht["lgid"] = LastGuildID.ToString();
        return ht;
    }

    /// <summary>
    /// Restores a fresh-player state in place. The loadout fields go through their property
    /// setters, so any slot that actually changes queues its selection slice. The final
    /// Inventory.Reset needs Inventory to be non-null.
    /// </summary>
    public void Reset()
    {
        FBID = string.Empty;
        Name = "Player";
        Age = -1;
        AvatarID = 0;
        BestScore = 0;
        BestDistance = 0;
        BestKills = 0;
        BestCombo = 0;
        TotalDistance = 0;
        TotalKills = 0;
        PlayTime = 0;
        IngameTime = 0;
        PlayCount = 0;
        PlayCountInTurret = 0;
        LastGuildID = 0;
        // The selected vehicle is written to the backing field directly, so this line alone does
        // not queue a vehicle update.
        _selectedVehicle = 2;
        DefensiveVehicleID = -1;
        AttackingVehicleID = -1;
        CentralDefensiveVehicleID = -1;
        LastValidSelectedVehicle.Clear();
        // Seeds a 0 entry for every tier from tier1 up to but not including guild, so lookups by
        // tier find a key before any car is chosen.
        for (eTier i = eTier.tier1; i < eTier.guild; i++)
        {
            LastValidSelectedVehicle[i] = 0;
        }
        SelectedWeapon = 0;
        DefensiveWeaponID = -1;
        AttackingWeaponID = -1;
        CentralDefensiveWeaponID = -1;
        // The timer list and mission level dictionary are replaced with new objects rather than
        // cleared, so outside references to the old ones keep their contents.
        TimerSaveDatas = new List<TimerSaveData>();
        ActualMissionLevel = new Dictionary<eTier, int>(new eTierComparer());
        // Every tier listed in User.tierTypes restarts at level 1.
        foreach (eTier tierType in User.tierTypes)
            ActualMissionLevel.Add(tierType, 1);
        HasIAP_Any = false;
        HasIAP_DoubleCoins = false;
        HasIAP_UnlimitedStoryEnergy = false;
        HasIAP_UnlimitedTurretEnergy = false;
        HasIAP_UnlimitedChallengeEnergy = false;
        HasIAP_UnlimitedEnduranceEnergy = false;
        HasIAP_UnlimitedPVPEnergy = false;
        HasIAP_NoAds = false;
        HasIAP_HalfPriceCars = false;
        PvpSaveDatas.Clear();
        IsForgeEnabled = new bool[] { true, false, false };
        CompletedTutorials = new List<MenuTutorial.eID>();
        ActualDailyBonusDay = 0;
        IsActualBonusClaimed = false;
        // The daily bonus clock restarts from the current bonus time rather than from zero.
        LastDailyBonusSavedTimeTicks = DailyBonus.GetNow().Ticks;
        TiltSensitivity = 0.5f;
        Control = eControl.touch;
		NotificationFlag = Brirario.Game.NotificationManaging.NotificationSettings.DefaultValue;
        LastWarID = -1;
        // Owned items, vehicles and weapons are reset by the inventory itself.
        this.Inventory.Reset();
    }

    /// <summary>
    /// Returns how many of an item the player can use: guild items come from the guild's inventory,
    /// others from the player's own. Both a null item and a guild item without a guild return 0.
    /// </summary>
    public int GetItemAmount(DItem item)
    {
        if (item != null)
        {
            if (item.IsGuildItem())
            {
                if (this.guildData != null)
                    return this.guildData.Inventory.Get(item);
            }
            else
                return this.Inventory.Get(item);
        }

        return 0;
    }

    /// <summary>
    /// Maps accumulated VIP points to a level through VIPSystem. Without an inventory the result is
    /// level 1.
    /// </summary>
    virtual public int GetVipLevel() { 
        if (this.Inventory != null) {
            return VIPSystem.GetVIPLevelInfoByPoint(this.Inventory.Get(eItemID.vipPoint)).level;
        }
        return 1;
    }

    /// <summary>
    /// Personal items are always allowed. Guild items need the item-modifying guild right, which
    /// HasRight denies outside a guild.
    /// </summary>
    public bool HasRightToModifyItem(DItem item)
    {
        if (item != null && item.IsGuildItem())
        {
            return HasRight(eGuildRights.itemModifying);
        }

        return true;
    }

    /// <summary>
    /// Uses the same item-modifying right as HasRightToModifyItem for guild items; personal items
    /// are always allowed.
    /// </summary>
    public bool HasRightToSellItem(DItem item)
    {
        if (item != null && item.IsGuildItem())
        {
            return HasRight(eGuildRights.itemModifying);
        }

        return true;
    }

    /// <summary>
    /// A tier is open once its unlock level is completed, or as soon as the player owns any vehicle
    /// in it, even before reaching that level.
    /// </summary>
    public bool IsTierAvalilable(eTier tier)
    {
        sUnlockTier uT = User.GetUnlockTier(tier);
        return (this.GetActualmissionLevel(uT.tier) > uT.levelID) || this.Inventory.HasVehicleInTier(tier);
    }

    /// <summary>
    /// Counts completed mission levels since a weapon's required level. Example: requirement level
    /// 3 in tier T with T at current level 6 gives (6-1)-3 = 2, and a later open tier at level 4
    /// adds 3, for 5. Tiers before T add nothing.
    /// </summary>
    public int GetCompletedLevelCount(WeaponDatas wd)
    {
        if (wd != null)
        {
            sUnlockTier uT = new sUnlockTier { tier = wd.requiredTier, levelID = wd.requiredLevelId };

            int levelCount = 0;
            // Walks every tier from none up to but not including guild, skipping tiers that are
            // not yet available.
            for (eTier tier = eTier.none; tier < eTier.guild; tier++)
            {
                if (IsTierAvalilable(tier))
                {
                    // Tiers after the required one count all completed levels, which is the
                    // current level minus 1.
                    if (tier > uT.tier)
                    {
                        levelCount += Mathf.Max(0, GetActualmissionLevel(tier) - 1);
                    }
                    else if (tier == uT.tier)
                    {
                        // In the required tier, the required level is subtracted. Example: current
                        // level 2 against requirement 3 gives 1 - 3 = -2.
                        levelCount += Mathf.Max(0, GetActualmissionLevel(tier) - 1) - uT.levelID;
                    }
                }
            }
            return levelCount;
        }
        return 0;
    }

    /// <summary>
    /// Example: at current level 5, levels 1 to 4 are completed and level 5 is not.
    /// </summary>
    public bool IsLevelCompleted(eTier tier, int levelId)
    {
        return levelId < GetActualmissionLevel(tier);
    }

    /// <summary>
    /// A part is enabled when owned, by IsOwned(true), or available, by IsAvailable. A null part is
    /// never enabled.
    /// </summary>
    public bool IsPartEnabled(Part p)
    {
        if (p != null)
        {
            return p.IsOwned(true) || p.IsAvailable();
        }

        return false;
    }

    /// <summary>
    /// Adds a timer unless one of the same type is already running. Timed entries play a start
    /// sound and mark user data for saving; the list is kept sorted by type and queued for upload.
    /// </summary>
    public void AddTimer(TimerSaveData tsd,bool needSound = true)
    {
        // The duplicate check is by type only, so a second timer of a running type is dropped even
        // if its id differs.
        if (GetTimerSaveData(tsd.type) != null)
            return;

        // The start sound is delayed 0.2 seconds and skipped for zero-length timers or when
        // needSound is false.
        if (tsd.maxTime > 0 && needSound)
        {
            Util.CallWithDelay(0.2f, delegate { SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Timer_Start_01); });
        }
        
        TimerSaveDatas.Add(tsd);
        // Sorting by type keeps the list order independent of insertion order, so the serialized
        // "tim" array comes out in type order.
        TimerSaveDatas.Sort(delegate(TimerSaveData t1, TimerSaveData t2)
        {
            return t1.type.CompareTo(t2.type);
        });
        AddTimersToBulk();

        // Only timers with a positive maxTime request a user data save; zero-length ones are
        // queued but not saved on their own.
        if (tsd.maxTime > 0)
        {
            CGame.needToSaveUserData = true;
        }
    }

    /// <summary>
    /// Removes the running timer of that type, if any, and re-queues the timer list.
    /// </summary>
    public void RemoveTimer(eTimerType timerType)
    {
        TimerSaveData tsd = GetTimerSaveData(timerType);
        if (tsd != null)
        {
            if (TimerSaveDatas.Contains(tsd))
                TimerSaveDatas.Remove(tsd);
        }
        // The timer slice is queued even when no timer of that type was found.
        AddTimersToBulk();
    }

    /// <summary>
    /// Returns the first running timer among the types grouped under the category in
    /// TimerManager.timerCategories, in that list's order. It returns null when none is running.
    /// </summary>
    public TimerSaveData GetTimerSaveDataByCategory(eTimerType type)
    {
        TimerSaveData tsd = null;
        foreach (eTimerType timerType in TimerManager.timerCategories[type])
        {
            if (tsd == null)
            {
                tsd = GetTimerSaveData(timerType);
            }
        }
        return tsd;
    }

    /// <summary>
    /// Returns the first entry of the given type, skipping null entries, or null when none matches.
    /// </summary>
    public TimerSaveData GetTimerSaveData(eTimerType type)
    {
        foreach (TimerSaveData tsd in TimerSaveDatas)
        {
            if (tsd != null && tsd.type == type)
            {
                return tsd;
            }
        }
        return null;
    }

    /// <summary>
    /// Shortens a running timer matched by both type and id by moving its end earlier. It returns
    /// true when the timer is now finished and false when it still runs or was not found.
    /// </summary>
    public bool SpeedUpTimer(TimerSaveData tsd, int sec)
    {
        if (this.TimerSaveDatas != null)
        {
            for (int i = 0; i < this.TimerSaveDatas.Count; i++)
            {
                TimerSaveData data = this.TimerSaveDatas[i];
                // Matching on id as well as type means a timer object with the same type but a
                // different id is not changed.
                if (data != null && data.type == tsd.type && data.id == tsd.id)
                {
                    Debug.Log("FOUND TIMER - " + data.type + " " + data.EndDate);
                    // EndDate and the tick copy endTime are updated together so both stay equal.
                    // Example: a timer ending 8 minutes from now, sped up by 600 seconds, now
                    // ended 2 minutes ago; sped up by 300 seconds, it ends in 3 minutes.
                    data.EndDate = data.EndDate.AddSeconds(-sec);
                    data.endTime = data.EndDate.Ticks;
                    this.TimerSaveDatas[i] = data;
                    Debug.Log("SPEED UP TIMER - " + data.type + " " + data.EndDate);
                    this.AddTimersToBulk();
                    // Refreshes the main menu's attention markers when that screen exists, since a
                    // finished timer can change them.
                    if (GUI_2D.Instance.Get<GUI_MainMenu>() != null)
                    {
                        GUI_2D.Instance.Get<GUI_MainMenu>().RefreshAttentions();
                    }
                    CGame.needToSaveUserData = true;
                    // Compared against local DateTime.Now, not server time.
                    return data.EndDate <= System.DateTime.Now;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the index of the first forge slot that is enabled and has no running timer, or -1
    /// when every slot is busy or locked.
    /// </summary>
    public int GetForgeFreeSlot()
    {
        TimerSaveData forgeTSD = null;

        List<eTimerType> forgeTimerTypesCheck = new List<eTimerType>(){eTimerType.forge,eTimerType.forge2,eTimerType.forge3};

        int i = 0;
        foreach (eTimerType ft in forgeTimerTypesCheck)
        {
            forgeTSD = GetTimerSaveData(ft);
            // Example: forge running, forge2 free and slot 1 enabled gives 1. With the default
            // flags (only slot 0 enabled) and forge running, the result is -1.
            if (forgeTSD == null && IsForgeEnabled[i])
            {
                return i;
            }
            i++;
        }
        return -1;
    }

    /// <summary>
    /// Returns 1 when the selected vehicle can afford its next armor or fuel upgrade, depending on
    /// param, and 0 otherwise. Unowned vehicles, a missing garage or missing data give 0.
    /// </summary>
    public int GetUpgradeNotificationCount(eVehicleParameters param)
    {
        // With no garage logic instance present, no notifications are counted.
        if (GarageLogic.Instance == null)
            return 0;

        DVehicle vehicle = this.Vehicle;
        if (vehicle == null || vehicle.Data == null)
            return 0;

        int count = 0;
    
        if (Inventory.HasVehicle(vehicle.VehicleID))
        {
            if (param == eVehicleParameters.armor)
            {
                List<DReward> rewards = vehicle.Data.GetArmorUpgradeRequirement(vehicle.evolveLevel);
                List<float> values = vehicle.Data.GetArmorUpgradeValues(vehicle.evolveLevel);
                // The next level needs a cost at the current index and an upgrade value one past
                // it. Example: armorLevel 2 with 5 costs and 4 values passes (5 > 2, 3 > 2) and
                // then checks rewards[2]. At armorLevel 3, 3 > 3 fails.
                if (rewards != null && values != null && rewards.Count > (vehicle.armorLevel) && values.Count - 1 > vehicle.armorLevel && Inventory.HasEnoughResources(rewards[(vehicle.armorLevel)]))
                    count++;
            }
            if (param == eVehicleParameters.fuel)
            {
                List<DReward> rewards = vehicle.Data.GetFuelUpgradeRequirement(vehicle.evolveLevel);
                List<float> values = vehicle.Data.GetFuelUpgradeValues(vehicle.evolveLevel);
                // Fuel uses the same rule with its own cost and value lists.
                if (rewards != null && values != null && rewards.Count > (vehicle.fuelLevel) && values.Count - 1 > vehicle.fuelLevel && Inventory.HasEnoughResources(rewards[(vehicle.fuelLevel)]))
                    count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Reports ownership for the purchase kinds handled in the switch. Double cash counts when a
    /// double_cash timer with the matching id runs or the permanent double coins flag is set. Any
    /// other eIAP value returns false.
    /// </summary>
    public bool HasIAP(eIAP iapID)
    {
        bool hasIt = false;
        switch (iapID)
        {
            case eIAP.doubleCash_timer_1:
                hasIt = GetTimerSaveData(eTimerType.double_cash) != null && GetTimerSaveData(eTimerType.double_cash).id == 0;
                hasIt = hasIt || HasIAP_DoubleCoins;
                break;
            case eIAP.doubleCash_timer_2:
                hasIt = GetTimerSaveData(eTimerType.double_cash) != null && GetTimerSaveData(eTimerType.double_cash).id == 1;
                hasIt = hasIt || HasIAP_DoubleCoins;
                break;
            case eIAP.permanent_pack:
                // The permanent pack counts as owned only when both double coins and no ads are
                // set.
                hasIt = HasIAP_DoubleCoins && HasIAP_NoAds;
                break;
            case eIAP.noAds:
                hasIt = HasIAP_NoAds;
                break;
        }
        return hasIt;
    }

    /// <summary>
    /// Returns the PVP record for a tournament, creating and caching an empty one on first request,
    /// so the result is non-null for any ID.
    /// </summary>
    public PVPSaveData GetPVPSaveData(int pvpID)
    {
        if(PvpSaveDatas.ContainsKey(pvpID))
        {
            _pvpSaveData = PvpSaveDatas[pvpID];
        }
        else
        {
            _pvpSaveData = new PVPSaveData(pvpID);
            PvpSaveDatas.Add(pvpID, _pvpSaveData);
        }

        if (_pvpSaveData != null)
        {
            // If either rank is still 0, both are filled from the tournament's first range, index
            // 0. When no tournament data or range exists, they stay 0.
            if (_pvpSaveData.MaxRank == 0 || _pvpSaveData.MaxSubRank == 0)
            {
                PVPTournamentData ptd = PvPManager.GetTournamentData(pvpID);
                if (ptd != null)
                {
                    PVPTournamentRange playerRange = ptd.GetTournamentRange(0);
                    if (playerRange != null)
                    {
                        _pvpSaveData.MaxRank = playerRange.Rank;
                        _pvpSaveData.MaxSubRank = playerRange.SubRank;
                    }
                }
            }
        }

        return _pvpSaveData;
    }

    /// <summary>
    /// Inserts or replaces the record and then re-queues every PVP record, not just this one.
    /// </summary>
    public void SetPVPSaveData(int pvpID,PVPSaveData psd)
    {
        if(PvpSaveDatas.ContainsKey(pvpID))
        {
            PvpSaveDatas[pvpID] = psd;
        }
        else
            PvpSaveDatas.Add(pvpID, psd);
        AddPVPToBulk();
    }

    /// <summary>
    /// Guild permission check. Without a guild nothing is allowed; rank 2 and any rank other than 0
    /// or 1 get nothing. Ranks 0 and 1 test the right's bits against their own fixed mask.
    /// </summary>
    public bool HasRight(eGuildRights right)
    {
        if (guildData == null)
            return false;

        bool result = false;
        // Every bit set in rank 1's mask is also set in rank 0's mask, so rank 1 never holds a
        // right that rank 0 lacks.
        switch (GuildRank)
        {
            case 0:
                // A right passes if any of its bits overlap the mask.
                result = ((2047 & (int)right) != 0);
                break;
            case 1:
                result = ((1537 & (int)right) != 0);
                break;
            case 2:
                // Rank 2 is the default GuildRank, so a user with no "rank" in their record has no
                // guild rights.
                result = false;
                break;
        }
        return result;
    }

    /// <summary>
    /// Settles the guild war attacking loadout. It first adopts the pending Temp choices if owned,
    /// then replaces any attacking vehicle or weapon that is missing, unavailable in the guild
    /// mode, unowned, or shared with a defensive slot, and finally notifies listeners.
    /// </summary>
    public void CheckAttackerVehicleAndWeapon(bool forceCardInfo=false)
    {
        bool refreshCardInfo = false;
        bool isMyPlayerInCentralBuilding = GuildWarManager.Instance.IsMyPlayerInCentralBuilding();

        // A pending choice is adopted only if it differs and is owned; an unowned pending ID
        // leaves the current attacker in place.
        if (AttackingVehicleID != TempAttackingVehicleID && Inventory.HasVehicle(TempAttackingVehicleID))
        {
            AttackingVehicleID = TempAttackingVehicleID;
            refreshCardInfo = true;
        }
        if(AttackingWeaponID != TempAttackingWeaponID && Inventory.HasWeapon(TempAttackingWeaponID))
        {
            AttackingWeaponID = TempAttackingWeaponID;
            refreshCardInfo = true;
        }

        VehicleDatas vd = VehicleDatas.GetVehicleDatas(AttackingVehicleID);
        // The attacker is replaced when its data is missing, the guild mode rejects it, it equals
        // the defensive vehicle, it equals the central defensive vehicle while the player holds
        // the central building, or the player no longer owns it.
        if (vd==null || 
            (GuildManager.gameMode!=null && !GuildManager.gameMode.IsVehicleAvailable(vd)) ||
            (AttackingVehicleID == DefensiveVehicleID || 
             (isMyPlayerInCentralBuilding && AttackingVehicleID == CentralDefensiveVehicleID) ||
             !Inventory.HasVehicle(AttackingVehicleID)))
        {
            // The replacement must not be the defensive vehicle, nor the central defender while
            // the player holds the central building, so one vehicle never fills two slots.
            List<int> except = new List<int>() { DefensiveVehicleID};
            if(isMyPlayerInCentralBuilding)
                except.Add(CentralDefensiveVehicleID);

            // Without a guild game mode, no replacement is picked and the slot keeps its current
            // ID.
            if (GuildManager.gameMode != null)
            {
                AttackingVehicleID = GuildManager.gameMode.GetFirstAvailableCar(except);
                refreshCardInfo = true;
            }
        }

        WeaponDatas wd = WeaponDatas.GetDatas(AttackingWeaponID);
        if (wd == null ||
            (GuildManager.gameMode != null && !GuildManager.gameMode.IsWeaponAvailable(wd)) ||
            (AttackingWeaponID == DefensiveWeaponID ||
             (isMyPlayerInCentralBuilding && AttackingWeaponID == CentralDefensiveWeaponID) ||
             !Inventory.HasWeapon(AttackingWeaponID)))
        {
            List<int> except = new List<int>() { DefensiveWeaponID };
            if (isMyPlayerInCentralBuilding)
                except.Add(CentralDefensiveWeaponID);

            if (GuildManager.gameMode != null)
            {
                AttackingWeaponID = GuildManager.gameMode.GetFirstAvailableWeapon(except);
                refreshCardInfo = true;
            }
        }

        // Listeners hear about changed battle cards only for guild members. forceCardInfo sends
        // the event even when nothing changed.
        if (refreshCardInfo || forceCardInfo)
        {
            if (guildData != null)
            {
                if (GuildWarManager.Instance.OnMyBattleCardChangeSuccess != null)
                {
                    GuildWarManager.Instance.OnMyBattleCardChangeSuccess();
                }
            }
        }
    }

    public bool IsVehicleEnabled(int vehicleId)
    {
        VehicleDatas vd = VehicleDatas.GetVehicleDatas(vehicleId);
        return IsVehicleEnabled(vd);
    }

    /// <summary>
    /// Unpublished vehicles are never enabled, even if owned. Published ones are enabled when
    /// active at the current server time or when the player owns them.
    /// </summary>
    public bool IsVehicleEnabled(VehicleDatas vd)
    {
        if (vd != null)
        {
            // The publish check comes first, so ownership cannot override an unpublished vehicle.
            if (!vd.IsPublished())
                return false;

            // Uses server time, so the local clock does not decide availability.
            return vd.IsEnabled(ServerCommunication.Instance.GetServerTime()) || Inventory.HasVehicle(vd.vehicleID);
        }
        return false;
    }

    /// <summary>
    /// Requires the vehicle's tier to be open and, unless requiredLevelId is 0, that level in the
    /// tier to be completed.
    /// </summary>
    public bool IsVehicleUnlocked(VehicleDatas vd)
    {
        return IsTierAvalilable(vd.tier) && (vd.requiredLevelId == 0 || IsLevelCompleted(vd.tier, vd.requiredLevelId));
    }

    /// <summary>
    /// Coroutine that switches the selected car. It records the car as the tier's last valid choice
    /// if owned, loads it into the garage and game scene, adjusts the garage camera, and queues the
    /// selection. As an iterator, nothing happens until it is run, for example through
    /// StartCoroutine.
    /// </summary>
    public IEnumerator SetSelectedVehicle(int value)
    {
        this._selectedVehicle = value;
        // Unowned vehicles are still selected, but they are not remembered as a tier fallback.
        if (Inventory.HasVehicle(value))
        {
            VehicleDatas vd = VehicleDatas.GetVehicleDatas(value);
            LastValidSelectedVehicle[vd.tier]=value;
        }
        if (GarageLogic.Instance != null)
        {
            // The garage load is waited on before the in-game vehicle is set up, so the two steps
            // run in order.
            yield return GarageLogic.Instance.IE_LoadVehicle(_selectedVehicle);
        }
        if (GameLogic.Instance != null)
        {
            // Game-side vehicle initialization is also awaited before RefreshVehicle runs.
            yield return GameLogic.Instance.InitVehicle();
            GameLogic.Instance.RefreshVehicle();
        }
        // The garage camera sits on the main camera's parent. Its target distance is taken from
        // the newly loaded vehicle.
        if (CGame.Instance.MainCamera != null && CGame.Instance.MainCamera.transform.parent != null)
        {
            GarageCamera gc = CGame.Instance.MainCamera.transform.parent.gameObject.GetComponent<GarageCamera>();
            if (gc != null) {
                gc.target_CamDistance = CGame.Instance.GetVehicle().cameraDistanceInGarage;
            }
        }
        // Queued unconditionally, so the per-tier history written above is sent even when the ID
        // is unchanged.
        AddSelectedVehicleToBulk();
    }

    public int SelectedVehicle
    {
        get
        {
            return _selectedVehicle;
        }
    }

    /// <summary>
    /// Coroutine that fits the selected vehicle to a game mode. When the mode lists specific cars,
    /// an owned current car is reselected. Turret mode falls back to the last tier1 choice when the
    /// car is unowned. Other modes fall back per available tier. Hot sale tiers then force their
    /// own vehicle.
    /// </summary>
    public IEnumerator CheckVehicle(GameMode gm)
    {
        VehicleDatas vd = VehicleDatas.GetVehicleDatas(SelectedVehicle);
        if (vd != null)
        {
            List<int> availableCarIDs = gm.GetAvailableCarIDs();
            if (availableCarIDs != null && availableCarIDs.Count > 0)
            {
                // The car is reselected when it differs from the mode's first listed car but is
                // owned; this reruns the load path for the same ID.
                if (vd.vehicleID != availableCarIDs[0] && Inventory.HasVehicle(vd.vehicleID))
                {
                    yield return SetSelectedVehicle(vd.vehicleID);
                }
            }
            else
            {
                // In turret mode, an unowned selection is replaced by the last valid tier1
                // vehicle.
                if (gm.LevelMode == eLevelMode.turret)
                {
                    if (!Inventory.HasVehicle(vd.vehicleID))
                        yield return SetSelectedVehicle(LastValidSelectedVehicle[eTier.tier1]);
                }
                else
                {
                    // Tiers are checked in the order the mode returns them. Each owned fallback
                    // found can reselect again, so the last matching tier wins.
                    List<eTier> tiers = gm.GetAvailableTiers();
                    foreach (eTier tier in tiers)
                    {
                        if (LastValidSelectedVehicle.ContainsKey(tier))
                        {
                            // If the current car's tier is allowed, it is swapped only when
                            // unowned. Otherwise any owned fallback in an allowed tier replaces
                            // it.
                            if (tiers.Contains(vd.tier))
                            {
                                if (!Inventory.HasVehicle(SelectedVehicle))
                                    if (Inventory.HasVehicle(LastValidSelectedVehicle[tier]))
                                        yield return SetSelectedVehicle(LastValidSelectedVehicle[tier]);
                            }
                            else if (Inventory.HasVehicle(LastValidSelectedVehicle[tier]))
                            {
                                yield return SetSelectedVehicle(LastValidSelectedVehicle[tier]);
                            }
                        }
                    }
                }
            }
        }
        // Hot sale tiers encode a vehicle ID as their offset from eTier.hotsale.
        if (gm != null && gm.tier >= eTier.hotsale)
        {
            // Example: a mode whose tier is five steps after hotsale selects vehicle ID 5.
            int hotsaleID = gm.tier - eTier.hotsale;
            if (SelectedVehicle != hotsaleID)
            {
                yield return SetSelectedVehicle(hotsaleID);
            }
        }
    }

    /// <summary>
    /// Picks a car for the given tiers that is not in expect. The first listed tier whose
    /// remembered choice is enabled, owned and allowed wins. Otherwise it takes the owned enabled
    /// car with the highest displayOrder, falling back to vehicle 2's data.
    /// </summary>
    public int GetBestVehicleForTier(List<eTier> tiers, List<int> expect)
    {
        if (tiers != null)
        {
            foreach (eTier tier in tiers)
            {
                // Remembered choices win in tier list order before any displayOrder comparison.
                if (LastValidSelectedVehicle.ContainsKey(tier) && IsVehicleEnabled(LastValidSelectedVehicle[tier]) && Inventory.HasVehicle(LastValidSelectedVehicle[tier]))
                {
                    if (expect == null || !expect.Contains(LastValidSelectedVehicle[tier]))
                        return LastValidSelectedVehicle[tier];
                }
            }
        }
        // The second pass scans all vehicle data for owned, enabled cars in the tiers and not in
        // expect.
        List<VehicleDatas> availableVehicles = new List<VehicleDatas>();
        if (VehicleDatas.datas != null)
        {
            foreach (VehicleDatas vd in VehicleDatas.datas)
            {
                if (vd != null && tiers.Contains(vd.tier) && IsVehicleEnabled(vd))
                {
                    if (expect == null || !expect.Contains(vd.vehicleID))
                    {
                        if(Inventory.HasVehicle(vd.vehicleID))
                            availableVehicles.Add(vd);
                    }
                }
            }
        }
		// Used only when no candidate was found; the method reads its vehicleID.
		VehicleDatas chVd = VehicleDatas.GetVehicleDatas(2);
		// Keeps the highest displayOrder, and on ties the earliest in data order. Example:
		// candidates with orders 3, 7 and 7 pick the first of the 7s.
		if(availableVehicles.Count>0){
			chVd = availableVehicles[0];
	        foreach (VehicleDatas vd in availableVehicles)
	        {
	            if (Inventory.HasVehicle(vd.vehicleID))
	            {
	                if (chVd.displayOrder < vd.displayOrder)
	                {
	                    chVd = vd;
	                }
	            }
	        }
		}
			
        return chVd.vehicleID;
    }

    /// <summary>
    /// Same selection as for vehicles but by weapon collection and without a remembered-choice
    /// pass. The fallback is weapon 2001's data.
    /// </summary>
    public int GetBestWeaponForCollection(List<eWeaponCollection> collections, List<int> expect)
    {
        List<WeaponDatas> availableWeapons = new List<WeaponDatas>();
        if (WeaponDatas.datas != null)
        {
            foreach (WeaponDatas wd in WeaponDatas.datas)
            {
                if (wd != null && collections.Contains(wd.collection) && IsWeaponEnabled(wd))
                {
                    if (expect == null || !expect.Contains(wd.partID))
                    {
                        if (Inventory.HasWeapon(wd.partID))
                            availableWeapons.Add(wd);
                    }
                }
            }
        }
		// Used only when no owned, enabled, non-excluded weapon exists in the collections.
		WeaponDatas chVd = WeaponDatas.GetDatas(2001);
		if(availableWeapons.Count > 0){
			chVd = availableWeapons[0];
	        foreach (WeaponDatas wd in availableWeapons)
	        {
	            if (Inventory.HasWeapon(wd.partID))
	            {
	                if (chVd.displayOrder < wd.displayOrder)
	                {
	                    chVd = wd;
	                }
	            }
	        }
		}
        return chVd.partID;
    }

    /// <summary>
    /// Lists enabled cars in the given tiers in the order GetSortedVehicleDatas returns. onlyMines
    /// true keeps only owned cars; false also includes enabled unowned ones.
    /// </summary>
    public List<VehicleDatas> GetAvailableCarsForTier(List<eTier> tiers, bool onlyMines = true)
    {
        List<VehicleDatas> availableVehicles = new List<VehicleDatas>();
        List<VehicleDatas> vehicles = VehicleDatas.GetSortedVehicleDatas();
        if (vehicles != null)
        {
            foreach (VehicleDatas vd in vehicles)
            {
                if (vd != null && IsVehicleEnabled(vd) && tiers.Contains(vd.tier))
                {
                    // IsVehicleEnabled already admits owned cars, so with onlyMines false the list
                    // is enabled cars whether owned or not.
                    if(!onlyMines || Inventory.HasVehicle(vd.vehicleID))
                        availableVehicles.Add(vd);
                }
            }
        }
        return availableVehicles;
    }

    /// <summary>
    /// Weapon counterpart filtered by collection, in GetSortedWeaponList order, with the same
    /// onlyMines rule.
    /// </summary>
    public List<WeaponDatas> GetAvailableWeaponsForClass(List<eWeaponCollection> tiers, bool onlyMines = true)
    {
        List<WeaponDatas> availableWeapons = new List<WeaponDatas>();
        List<WeaponDatas> weapos = WeaponDatas.GetSortedWeaponList();
        if (weapos != null)
        {
            foreach (WeaponDatas vd in weapos)
            {
                if (vd != null && IsWeaponEnabled(vd) && tiers.Contains(vd.collection))
                {
                    if (!onlyMines || Inventory.HasWeapon(vd.partID))
                        availableWeapons.Add(vd);
                }
            }
        }
        return availableWeapons;
    }

    /// <summary>
    /// -1 marks "not read yet", so the first get loads the stored tutorial ID from PlayerPrefs
    /// once.
    /// </summary>
    private MenuTutorial.eID actualTutorialId=(MenuTutorial.eID)(-1);
    public MenuTutorial.eID ActualTutorialId {
        get
        {
            if (actualTutorialId == (MenuTutorial.eID)(-1))
            {
                // When nothing is stored, the default is tutorial 0.
                actualTutorialId = (MenuTutorial.eID)PlayerPrefs.GetInt("ACTT",0);
            }
            return actualTutorialId;
        }
        set
        {
            // Assignments of completed or disabled tutorials are ignored, so the current tutorial
            // can only move to one still to be done. Accepted values are also stored in
            // PlayerPrefs.
            if (!IsCompletedTutorial(value) && !MenuTutorial.IsDisabledTutorial(value))
            {
                PlayerPrefs.SetInt("ACTT", (int)value);
                actualTutorialId = value;
            }
        }
    }
    
    /// <summary>
    /// Marks the current tutorial done. It returns false when that tutorial is already completed or
    /// is not the current one, and on success clears the current tutorial, resets the step index,
    /// queues the list and requests a save.
    /// </summary>
    public bool CompleteTutorial(MenuTutorial.eID id)
    {
        // Completing a tutorial other than the current one is refused; ForceCompleteTutorial skips
        // this check.
        if (IsCompletedTutorial(id) || ActualTutorialId != id)
            return false;
        CompletedTutorials.Add(id);
        // Goes through the setter, so this takes effect only if none is neither completed nor
        // disabled.
        ActualTutorialId = MenuTutorial.eID.none;
        MenuTutorial.ActualTutorialIdx = 0;

        AddTutorialsToBulk();
        CGame.needToSaveUserData = true;
        return true;
    }

    /// <summary>
    /// Adds the tutorial to the completed list whatever is current, leaving ActualTutorialId and
    /// the step index unchanged.
    /// </summary>
    public void ForceCompleteTutorial(MenuTutorial.eID id) { 
        if (IsCompletedTutorial(id))
            return;
        CompletedTutorials.Add(id);
        AddTutorialsToBulk();
        CGame.needToSaveUserData = true;
    }

    /// <summary>
    /// Linear search; a duplicate entry still counts once.
    /// </summary>
    public bool IsCompletedTutorial(MenuTutorial.eID id)
    {
        for (int i = 0; i < CompletedTutorials.Count; i++)
        {
            if (CompletedTutorials[i]==id)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Removes the first matching entry only, and queues the list only when something was removed.
    /// </summary>
    public void RemoveTutorial(MenuTutorial.eID id)
    {
        if (CompletedTutorials.Contains(id))
        {
            CompletedTutorials.Remove(id);
            AddTutorialsToBulk();
        }
    }

    /// <summary>
    /// Removes the most recently added entry, since completions are appended at the end.
    /// </summary>
    public void RemoveLastTutorial()
    {
        if (CompletedTutorials.Count > 0)
        {
            CompletedTutorials.RemoveAt(CompletedTutorials.Count - 1);
            AddTutorialsToBulk();
        }
    }

    /// <summary>
    /// Same rule as IsVehicleEnabled: unpublished weapons are never enabled, and published ones
    /// need to be active at server time or owned.
    /// </summary>
    public bool IsWeaponEnabled(WeaponDatas wd)
    {
        if (wd != null)
        {
            if (!wd.IsPublished())
                return false;

            return wd.IsEnabled(ServerCommunication.Instance.GetServerTime()) || Inventory.HasWeapon(wd.partID);
        }
        return false;
    }

    /// <summary>
    /// Requires the weapon's required tier to be open and, unless requiredLevelId is 0, that level
    /// to be completed.
    /// </summary>
    public bool IsWeaponUnlocked(WeaponDatas wd)
    {
        return IsTierAvalilable(wd.requiredTier) && (wd.requiredLevelId == 0 || IsLevelCompleted(wd.requiredTier, wd.requiredLevelId));
    }

    /// <summary>
    /// Replaces an unowned selection by the last valid weapon, then by 2001, then by 0. Each
    /// assignment goes through the SelectedWeapon setter and may queue the weapon slice.
    /// </summary>
    public void CheckWeapon()
    {
        if (!Inventory.HasWeapon(SelectedWeapon))
        {
            if (Inventory.HasWeapon(_lastValideWeapon))
                SelectedWeapon = _lastValideWeapon;
            else if(Inventory.HasWeapon(2001))
                SelectedWeapon = 2001;
            else
                SelectedWeapon = 0;
        }
    }

    /// <summary>
    /// Validates the selection, then forces weapon 2011 when a turret start screen or a weapon
    /// popup for a turret mode is open. Elsewhere 2011 is swapped back to 2001, and the result is
    /// passed to SetupWeapon.
    /// </summary>
    public void CheckWeaponAndChange()
    {
        CheckWeapon();
        // Checking for the open screen decides the mode here, not the level data.
        if (GUI_2D.Instance.Get<GUI_StartGame_Turret>() != null)
        {
            if (SelectedWeapon != 2011)
                SelectedWeapon = 2011;
        }
        else if (GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>() != null && GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>().gameMode != null && GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>().gameMode.LevelMode == eLevelMode.turret)
        {
            if (SelectedWeapon != 2011)
                SelectedWeapon = 2011;
        }
        else if (SelectedWeapon == 2011)
        {
            // Outside those turret contexts, weapon 2011 is replaced by 2001 even if the player
            // owns other weapons.
            SelectedWeapon = 2001;
        }
        // The game object is set up for whatever SelectedWeapon ended as, including 0.
        CGame.Instance.SetupWeapon(SelectedWeapon);
    }

    /// <summary>
    /// Grants weapon 2011 once its unlock requirements are met. Players who already own it, or when
    /// its data is missing, are left as they are.
    /// </summary>
    public void CheckTurretWeapon()
    {
        if (Inventory.HasWeapon(2011))
            return;
        WeaponDatas wd = WeaponDatas.GetDatas(2011);
        if (wd != null)
        {
            if (IsWeaponUnlocked(wd))
                Inventory.AddWeapon(wd.partID);
        }
    }

    /// <summary>
    /// Merges a server record into this object. Most keys overwrite their field only when present,
    /// but the loadout keys (sve, avid, dvid, cdvid, swe, awid, dwid, cdwid) are always assigned,
    /// with defaults when missing. Nested sections arrive as JSON strings decoded with MiniJSON.
    /// </summary>
    public void FromHashtable(Hashtable ht)
    {
        if (ht != null)
        {
            // Numeric fields go through Util.Int_TryParse or Long_TryParse on the value's string
            // form.
            if (ht["id"] != null)
            {
                ID = Util.Int_TryParse(ht["id"].ToString());
            }
            if (ht["FBID"] != null)
            {
                FBID = ht["FBID"].ToString();
            }
            if (ht["n"] != null)
            {
                Name = ht["n"].ToString();
            }
            if (ht["ag"] != null)
            {
                Age = Util.Int_TryParse(ht["ag"].ToString());
            }
            if (ht["av"] != null)
            {
                AvatarID = Util.Int_TryParse(ht["av"].ToString());
            }
            if (ht["consent"] != null)
            {
                GDPR_consent = Util.Int_TryParse(ht["consent"].ToString());
            }
            if (ht["rt"] != null)
            {
                TokensReceived = Util.Int_TryParse(ht["rt"].ToString());
            }
            if (ht["st"] != null)
            {
                TokensSent = Util.Int_TryParse(ht["st"].ToString());
            }
            if (ht["ct"] != null)
            {
                CashTransferred = Util.Int_TryParse(ht["ct"].ToString());
            }
            if (ht["s1"] != null)
            {
                BestScore = Util.Int_TryParse(ht["s1"].ToString());
            }
            if (ht["s2"] != null)
            {
                // Distances and times are parsed as whole numbers into float fields. The bulk
                // writers cast them to int, so fractions do not survive a round trip.
                BestDistance = Util.Int_TryParse(ht["s2"].ToString());
            }
            if (ht["s3"] != null)
            {
                BestKills = Util.Int_TryParse(ht["s3"].ToString());
            }
            if (ht["s4"] != null)
            {
                BestCombo = Util.Int_TryParse(ht["s4"].ToString());
            }
            if (ht["s5"] != null)
            {
                TotalDistance = Util.Int_TryParse(ht["s5"].ToString());
            }
            if (ht["s6"] != null)
            {
                TotalKills = Util.Int_TryParse(ht["s6"].ToString());
            }
            if (ht["s7"] != null)
            {
                PlayTime = Util.Int_TryParse(ht["s7"].ToString());
            }
            if (ht["s8"] != null)
            {
                IngameTime = Util.Int_TryParse(ht["s8"].ToString());
            }
            if (ht["s9"] != null)
            {
                PlayCount = Util.Int_TryParse(ht["s9"].ToString());
            }
            if (ht["s10"] != null)
            {
                PlayCountInTurret = Util.Int_TryParse(ht["s10"].ToString());
            }
            if (ht["gid"] != null)
            {
                GuildID = Util.Int_TryParse(ht["gid"].ToString());
            }
            if (ht["gna"] != null)
            {
                GuildName = ht["gna"].ToString();
            }
            if (ht["gta"] != null)
            {
                GuildTag = ht["gta"].ToString();
            }
            if (ht["glo"] != null)
            {
                GuildLogo = Util.Long_TryParse(ht["glo"].ToString());
            }
            if (ht["rank"] != null)
            {
                GuildRank = Util.Int_TryParse(ht["rank"].ToString());
            }
            if (ht["lgid"] != null)
            {
                LastGuildID = Util.Int_TryParse(ht["lgid"].ToString());
            }
            if (ht["o"] != null)
            {
                // A value that does not parse as a boolean leaves Online false, as bool.TryParse
                // sets its out value to false on failure.
                bool.TryParse(ht["o"].ToString(), out Online);
            }
            if (ht["lo"] != null)
            {
                // Parsed with the invariant culture, so the format does not depend on the device
                // locale. On failure lastOnline becomes DateTime.MinValue.
                DateTime.TryParse(ht["lo"].ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out lastOnline);
            }

            // Created here so the inventory and modifier steps below have a target when the object
            // came from a constructor that left Inventory null.
            if (Inventory == null)
                Inventory = new UserInventory();

            if (ht["inv"] != null)
            {
                //Inventory Part
                Inventory.FromHashtable(ht["inv"] as ArrayList);
            }

            // Modifiers come nested as mf.modifiers and are applied only when both levels are
            // present.
            if (ht["mf"] != null)
            {//modifiers
                Hashtable htMod = (ht["mf"] as Hashtable);
                if (htMod != null && htMod["modifiers"] != null)
                {
                    ArrayList modifiers = (htMod["modifiers"] as ArrayList);
                    if (modifiers != null)
                    {
                        Inventory.SetModifiers(modifiers);
                    }
                }
            }

            if (ht["tiers"] != null)
            {
                // The "tiers" JSON holds "ml<index>" levels and "mP0<index>" to "mP2<index>"
                // mission parameters, for example {"ml1":"4","mP01":"2.5"}.
                Hashtable htTier = MiniJSON.JsonDecode(ht["tiers"].ToString()) as Hashtable;

                this.ActualMissionLevel.Clear();
                // Tier indexes 0 to 499 are probed. Each level found is stored without queuing,
                // and the parameters go to that level's GameMode. In the example, tier 1 gets
                // level 4 and missionParams[0] of level 4 becomes 2.5, while the missing
                // parameters become 0.
                for (int i = 0; i < 500; i++)
                {
                    if (htTier["ml" + i] != null)
                    {
                        this.SetActualMissionLevel((eTier)i, htTier["ml" + i] != null ? Util.Int_TryParse(htTier["ml" + i].ToString()) : 1, false);
                        GameMode gm = MissionSystem.GetLevel((eTier)i, this.GetActualmissionLevel((eTier)i));
                        if (gm != null)
                        {
                            gm.missionParams[0] = htTier["mP0" + i] != null ? Util.Float_TryParse(htTier["mP0" + i].ToString()) : 0;
                            gm.missionParams[1] = htTier["mP1" + i] != null ? Util.Float_TryParse(htTier["mP1" + i].ToString()) : 0;
                            gm.missionParams[2] = htTier["mP2" + i] != null ? Util.Float_TryParse(htTier["mP2" + i].ToString()) : 0;
                            // The negative mission checks on the loaded level are reset to false.
                            gm.checkedNegativeMissions[0] = false;
                            gm.checkedNegativeMissions[1] = false;
                            gm.checkedNegativeMissions[2] = false;
                        }
                    }
                }
                // All tiers are queued once after loading, since the loop used addToBulk false.
                this.AddTiersToBulk();
            }

            if (ht["tim"] != null)
            {
                // The "tim" JSON is an array of timer records. The list is cleared only when it
                // decodes to an array.
                ArrayList htTimer = MiniJSON.JsonDecode(ht["tim"].ToString()) as ArrayList;
                if (htTimer != null)
                {
                    TimerSaveDatas.Clear();
                    foreach (object htObj in htTimer)
                    {
                        if (htObj != null)
                        {
                            TimerSaveData tsd = new TimerSaveData();
                            tsd.FromHashTable((Hashtable)htObj);
                            // The first record of each type wins and later duplicates are dropped,
                            // matching AddTimer's one-per-type rule.
                            if (GetTimerSaveData(tsd.type) == null)
                            {
                                TimerSaveDatas.Add(tsd);
                            }
                        }
                    }
                }
            }

            if (ht["iaps"] != null)
            {
                // Example: iaps 6 sets DoubleCoins (2) and NoAds (4) and clears every other flag.
                // AddIAPToBulk writes the same 6 back.
                int iAps = Util.Int_TryParse(ht["iaps"].ToString());
                HasIAP_Any = (iAps & 1) == 1;
                HasIAP_DoubleCoins = (iAps & 2) == 2;
                HasIAP_NoAds = (iAps & 4) == 4;
                HasIAP_HalfPriceCars = (iAps & 8) == 8;
                HasIAP_UnlimitedStoryEnergy = (iAps & 16) == 16;
                HasIAP_UnlimitedTurretEnergy = (iAps & 32) == 32;
                HasIAP_UnlimitedChallengeEnergy = (iAps & 64) == 64;
                HasIAP_UnlimitedEnduranceEnergy = (iAps & 128) == 128;
                HasIAP_UnlimitedPVPEnergy = (iAps & 256) == 256;
                HasIAP_UnlimitedGuildEnergy = (iAps & 512) == 512;
            }
            if (ht["psd"] != null)
            {
                this.PvpSaveDatas.Clear();
                ArrayList htPVP = MiniJSON.JsonDecode(ht["psd"].ToString()) as ArrayList;
                if (htPVP != null)
                {
                    foreach (object tourneyObj in htPVP)
                    {
                        Hashtable def = (tourneyObj as Hashtable);
                        // Each entry carries its tournament under "ID" and the record under "D". A
                        // missing or zero ID skips the entry.
                        int pvpID = def["ID"] != null ? Util.Int_TryParse(def["ID"].ToString()) : 0;
                        if (pvpID != 0)
                        {
                            // The first entry for a tournament wins; later ones with the same ID
                            // are skipped.
                            if (this.PvpSaveDatas.ContainsKey(pvpID))
                                continue;

                            if (def["D"] != null)
                            {
                                PVPSaveData psd = new PVPSaveData(def["D"] as Hashtable);
                                this.PvpSaveDatas.Add(pvpID, psd);
                            }
                        }
                    }
                }
            }

            if (ht["forg"] != null)
            {
                Hashtable htFE = MiniJSON.JsonDecode(ht["forg"].ToString()) as Hashtable;
                for (int i = 0; i < this.IsForgeEnabled.Length; i++)
                {
                    // A missing slot flag defaults to enabled only for slot 0. Example:
                    // {"IFE1":"1"} gives true, true, false.
                    IsForgeEnabled[i] = htFE["IFE" + i] != null ? Util.Int_TryParse(htFE["IFE" + i].ToString()) == 1 : i < 1;
                }
            }

            if (ht["ach"] != null)
            {
                ArrayList htAch = MiniJSON.JsonDecode(ht["ach"].ToString()) as ArrayList;
                // The arrays are assigned before the systems reload, because each Load call reads
                // them.
                Achievements = htAch;
                AchievementSystem.Load();
            }

            if (ht["ques"] != null)
            {
                ArrayList htQues = MiniJSON.JsonDecode(ht["ques"].ToString()) as ArrayList;
                Quests = htQues;
                QuestSystem.Load();
            }

            if (ht["tut"] != null)
            {
                // The completed list is cleared even if the JSON then fails to decode to an array.
                CompletedTutorials.Clear();
                ArrayList htTut = MiniJSON.JsonDecode(ht["tut"].ToString()) as ArrayList;
                if (htTut != null)
                {
                    foreach (object tutObj in htTut)
                    {
                        if (tutObj != null)
                        {
                            CompletedTutorials.Add((MenuTutorial.eID)Util.Int_TryParse(tutObj.ToString()));
                        }
                    }
                }
            }

            if (ht["dail"] != null)
            {
                Hashtable htDaily = MiniJSON.JsonDecode(ht["dail"].ToString()) as Hashtable;
                // Daily bonus defaults are day 0, not claimed and tick 0 for missing entries.
                ActualDailyBonusDay = htDaily["ADBD"] != null ? Util.Int_TryParse(htDaily["ADBD"].ToString()) : 0;
                IsActualBonusClaimed = htDaily["IABC"] != null ? Util.Int_TryParse(htDaily["IABC"].ToString()) == 1 : false;
                LastDailyBonusSavedTimeTicks = htDaily["LDBS"] != null ? Util.Long_TryParse(htDaily["LDBS"].ToString()) : 0;
            }

            if (ht["opt"] != null)
            {
                Hashtable htOpt = MiniJSON.JsonDecode(ht["opt"].ToString()) as Hashtable;
                // A missing control entry casts 0 to eControl.
                Control = (eControl)(htOpt["Ctr"] != null ? Util.Int_TryParse(htOpt["Ctr"].ToString()) : 0);
                TiltSensitivity = htOpt["tsnsy"] != null ? Util.Float_TryParse(htOpt["tsnsy"].ToString()) : 0.5f;
				NotificationFlag = htOpt["noti"] != null ? Util.Int_TryParse(htOpt["noti"].ToString()) : Brirario.Game.NotificationManaging.NotificationSettings.DefaultValue;
            }

            if (ht["fbl"] != null)
            {
                Hashtable htOpt = MiniJSON.JsonDecode(ht["fbl"].ToString()) as Hashtable;
                // Only a stored 1 sets the like flag. Any other value or a missing entry reads as
                // false.
                FacebookLike = (htOpt["FBL"] != null ? Util.Int_TryParse(htOpt["FBL"].ToString()) == 1 ? 1 : 0 : 0) != 0;
            }

            if (ht["gwar"] != null)
            {
                Hashtable htOpt = MiniJSON.JsonDecode(ht["gwar"].ToString()) as Hashtable;
                LastWarID = htOpt["lwid"] != null ? Util.Int_TryParse(htOpt["lwid"].ToString()) : -1;
            }

            // Written to the backing field, so loading the selected vehicle does not queue an
            // update. A missing key restores vehicle 2.
            _selectedVehicle = ht["sve"] != null ? Util.Int_TryParse(ht["sve"].ToString()) : 2;

            // These go through the slot setters, so differing values queue the vehicle selection
            // slice during loading.
            AttackingVehicleID = ht["avid"] != null ? Util.Int_TryParse(ht["avid"].ToString()) : -1;
            DefensiveVehicleID = ht["dvid"] != null ? Util.Int_TryParse(ht["dvid"].ToString()) : -1;
            CentralDefensiveVehicleID = ht["cdvid"] != null ? Util.Int_TryParse(ht["cdvid"].ToString()) : -1;

            if (ht["llv"] != null)
            {
                // The per-tier history is reset to 0 for tier1 up to but not including guild
                // before stored entries are applied.
                LastValidSelectedVehicle.Clear();
                for (eTier i = eTier.tier1; i < eTier.guild; i++)
                {
                    LastValidSelectedVehicle[i] = 0;
                }
                ArrayList htSelectedVehicles = MiniJSON.JsonDecode(ht["llv"].ToString()) as ArrayList;
                if (htSelectedVehicles != null)
                {
                    foreach (object obj in htSelectedVehicles)
                    {
                        Hashtable sV = (obj as Hashtable);
                        // Each entry is {"T": tier, "V": vehicle}. A missing tier parses as 0.
                        eTier sVTier = (eTier)(sV["T"] != null ? Util.Int_TryParse(sV["T"].ToString()) : 0);
                        int sVValue = sV["V"] != null ? Util.Int_TryParse(sV["V"].ToString()) : 0;
                        // Entries whose tier is none are ignored.
                        if(sVTier!=eTier.none)
                            LastValidSelectedVehicle[sVTier] = sVValue;
                    }
                }
            }

            // Set after the inventory is loaded, so the setter's ownership check records the
            // correct last valid weapon. A missing key selects 2001.
            SelectedWeapon = ht["swe"] != null ? Util.Int_TryParse(ht["swe"].ToString()) : 2001;
            AttackingWeaponID = ht["awid"] != null ? Util.Int_TryParse(ht["awid"].ToString()) : -1;
            DefensiveWeaponID = ht["dwid"] != null ? Util.Int_TryParse(ht["dwid"].ToString()) : -1;
            CentralDefensiveWeaponID = ht["cdwid"] != null ? Util.Int_TryParse(ht["cdwid"].ToString()) : -1;

            if (ht["spec"] != null)
            {
                // Special offer state is global, so it is applied only for the logged-in user's
                // own record.
                if (ID == User.ID)
                {
                    Hashtable htSpecialOffer = MiniJSON.JsonDecode(ht["spec"].ToString()) as Hashtable;
                    SpecialOfferDatas.CurrentSpecialOfferID = htSpecialOffer["soID"] != null ? Util.Int_TryParse(htSpecialOffer["soID"].ToString()) : 1;
                    SpecialOfferDatas.SpecialOfferStartTimeTicks = htSpecialOffer["sost"] != null ? Util.Long_TryParse(htSpecialOffer["sost"].ToString()) : DateTime.Now.Ticks;
                    SpecialOfferDatas.InitCurrentSpecialOfferAvailability();
                }
            }
        }//if(ht != null
    }

    /// <summary>
    /// Pending changes waiting for the next request: bulkUserData holds "key,value" profile fields,
    /// and bulkUserOtherData holds "key#value" sections, most of them JSON. Each key appears once,
    /// holding the latest value.
    /// </summary>
    private Hashtable bulkUserData = new Hashtable();
    private Hashtable bulkUserOtherData = new Hashtable();
    /// <summary>
    /// These profile writers each queue one field as a string under the same short key
    /// FromHashtable reads.
    /// </summary>
    public void AddFBIDToBulk()
    {
        AddToUserDataBulk("FBID", FBID);
    }

    public void AddNameToBulk()
    {
        AddToUserDataBulk("n", Name);
    }

    public void AddAgeToBulk()
    {
        AddToUserDataBulk("ag", "" + Age);
    }

    public void AddAvatarIDToBulk()
    {
        AddToUserDataBulk("av", "" + AvatarID);
    }

    public void AddBestScoreToBulk()
    {
        AddToUserDataBulk("s1", "" + BestScore);
    }

    public void AddBestDistaceToBulk()
    {
        // Float stats are truncated to int before queuing, for example 1234.9 becomes "1234".
        AddToUserDataBulk("s2", "" + (int)BestDistance);
    }

    public void AddBestKillsToBulk()
    {
        AddToUserDataBulk("s3", "" + BestKills);
    }

    public void AddBestComboToBulk()
    {
        AddToUserDataBulk("s4", "" + BestCombo);
    }

    public void AddTotalDistanceToBulk()
    {
        AddToUserDataBulk("s5", "" + (int)TotalDistance);
    }

    public void AddTotalKillsToBulk()
    {
        AddToUserDataBulk("s6", "" + TotalKills);
    }

    public void AddPlayTimeToBulk()
    {
        AddToUserDataBulk("s7", "" + (int)PlayTime);
    }

    public void AddIngameTimeToBulk()
    {
        AddToUserDataBulk("s8", "" + (int)IngameTime);
    }

    public void AddPlayCountToBulk()
    {
        AddToUserDataBulk("s9", "" + PlayCount);
    }

    public void AddPlayCountInTurretToBulk()
    {
        AddToUserDataBulk("s10", "" + PlayCountInTurret);
    }

    public void AddLastGuildIDToBulk()
    {
        AddToUserDataBulk("lgid", "" + LastGuildID);
    }

    public void AddTiersToBulk()
    {
        // Builds the same "ml<index>" and "mP0<index>" to "mP2<index>" layout that FromHashtable
        // parses. Parameters are written only for tiers whose current level resolves to a
        // GameMode.
        Hashtable tHT = new Hashtable();
        foreach (eTier tier in this.ActualMissionLevel.Keys)
        {
            // Keys use the tier's numeric value, so enum order must stay stable for saved data to
            // map back.
            tHT.Add("ml" + ((int)tier), this.GetActualmissionLevel(tier).ToString());
            GameMode gm = MissionSystem.GetLevel(tier, this.GetActualmissionLevel(tier));
            if(gm != null)
            {
              tHT.Add("mP0" + ((int)tier), gm.missionParams[0].ToString());
              tHT.Add("mP1" + ((int)tier), gm.missionParams[1].ToString());
              tHT.Add("mP2" + ((int)tier), gm.missionParams[2].ToString());
            }
        }
        AddToUserOtherDataBulk("tiers", MiniJSON.JsonEncode(tHT));
    }

    public void AddTimersToBulk()
    {
        // Serializes every non-null timer through its own ToHashTable into a JSON array.
        ArrayList tHT = new ArrayList();
        foreach (TimerSaveData tsd in TimerSaveDatas)
        {
            if (tsd != null)
            {
                tHT.Add(tsd.ToHashTable());
            }
        }
        AddToUserOtherDataBulk("tim", MiniJSON.JsonEncode(tHT));
    }

    public void AddIAPToBulk()
    {
        // Packs the purchase flags into one integer, bit 0 for HasIAP_Any up to bit 9 for
        // HasIAP_UnlimitedGuildEnergy, matching the masks FromHashtable tests.
        int iapInts = 0;
        if (HasIAP_Any)
        {
            iapInts |= (1 << 0);
        }
        if (HasIAP_DoubleCoins)
        {
            iapInts |= (1 << 1);
        }
        if (HasIAP_NoAds)
        {
            iapInts |= (1 << 2);
        }
        if (HasIAP_HalfPriceCars)
        {
            iapInts |= (1 << 3);
        }
        if (HasIAP_UnlimitedStoryEnergy)
        {
            iapInts |= (1 << 4);
        }
        if (HasIAP_UnlimitedTurretEnergy)
        {
            iapInts |= (1 << 5);
        }
        if (HasIAP_UnlimitedChallengeEnergy)
        {
            iapInts |= (1 << 6);
        }
        if (HasIAP_UnlimitedEnduranceEnergy)
        {
            iapInts |= (1 << 7);
        }
        if (HasIAP_UnlimitedPVPEnergy)
        {
            iapInts |= (1 << 8);
        }
        if (HasIAP_UnlimitedGuildEnergy)
        {
            iapInts |= (1 << 9);
        }
        AddToUserOtherDataBulk("iaps", "" + iapInts);
    }

    public void AddPVPToBulk()
    {
        // Writes every PVP record as {"ID": tournament, "D": record} in a JSON array, the shape
        // the "psd" loader expects.
        ArrayList pvpsEntry = new ArrayList();
        if (this.PvpSaveDatas != null)
        {
            foreach (KeyValuePair<int, PVPSaveData> pvpEntry in PvpSaveDatas)
            {
                Hashtable pvpEntryHash = new Hashtable();
                pvpEntryHash["ID"] = pvpEntry.Key.ToString();
                pvpEntryHash["D"] = pvpEntry.Value.ToHashtable();
                pvpsEntry.Add(pvpEntryHash);
            }
        }

        AddToUserOtherDataBulk("psd", MiniJSON.JsonEncode(pvpsEntry));
    }

    public void AddForgeToBulk()
    {
        // Writes one "IFE<index>" flag per forge slot as "1" or "0".
        Hashtable fHT = new Hashtable();
        for (int i = 0; i < this.IsForgeEnabled.Length; i++)
        {
            fHT.Add("IFE" + i, this.IsForgeEnabled[i] ? "1" : "0");
        }
        AddToUserOtherDataBulk("forg", MiniJSON.JsonEncode(fHT));
    }

    public void AddAchievementsToBulk()
    {
        // Queued only when the shared change flag is set, and the flag is cleared here, so
        // unchanged achievements are not resent.
        if (this.Achievements != null && hasAchievementsChange) {
            hasAchievementsChange = false;
            AddToUserOtherDataBulk("ach", MiniJSON.JsonEncode(Achievements));
        }
    }

    /// <summary>
    /// Static, so the change flags are shared by every UserInfo instance, not tracked per user.
    /// </summary>
    static public bool hasAchievementsChange = false;

    public void AddQuestsToBulk()
    {
        if (this.Quests != null && hasQuestChange)
        {
            hasQuestChange = false;
            AddToUserOtherDataBulk("ques", MiniJSON.JsonEncode(Quests));
        }
    }
    static public bool hasQuestChange = false;

    public void AddTutorialsToBulk()
    {
        // Tutorial IDs are sent as their numeric strings.
        ArrayList tutHT = new ArrayList();
        if (this.CompletedTutorials != null)
        {
            foreach (MenuTutorial.eID tutId in this.CompletedTutorials)
            {
                tutHT.Add(((int)tutId).ToString());
            }
        }
        AddToUserOtherDataBulk("tut", MiniJSON.JsonEncode(tutHT));
    }

    public void AddDailyBonusToBulk()
    {
        // Writes day, claimed flag as "1" or "0", and save ticks under the keys the "dail" loader
        // reads.
        Hashtable trHT = new Hashtable();
        trHT.Add("ADBD", this.ActualDailyBonusDay.ToString());
        trHT.Add("IABC", this.IsActualBonusClaimed ? "1" : "0");
        trHT.Add("LDBS", this.LastDailyBonusSavedTimeTicks.ToString());
        AddToUserOtherDataBulk("dail", MiniJSON.JsonEncode(trHT));
    }

    public void AddOptionsToBulk()
    {
        Hashtable optHT = new Hashtable();
        // Control mode, tilt sensitivity and notification flags go together under "opt".
        optHT.Add("Ctr", ((int)Control).ToString());
        optHT.Add("tsnsy", TiltSensitivity.ToString());
		optHT.Add("noti",NotificationFlag.ToString());
        AddToUserOtherDataBulk("opt", MiniJSON.JsonEncode(optHT));
    }

    public void AddFacebookLikeToBulk()
    {
        Hashtable flgHT = new Hashtable();
        flgHT.Add("FBL", (this.FacebookLike ? 1 : 0).ToString());
        AddToUserOtherDataBulk("fbl", MiniJSON.JsonEncode(flgHT));
    }

    public void AddGuildWarDataToBulk()
    {
        Hashtable gwHT = new Hashtable();
        gwHT.Add("lwid", this.LastWarID.ToString());
        AddToUserOtherDataBulk("gwar", MiniJSON.JsonEncode(gwHT));
    }

    public void AddSelectedWeaponToBulk()
    {
        // All four weapon slots are queued together, so changing one resends the full weapon
        // loadout.
        AddToUserOtherDataBulk("swe", this.SelectedWeapon.ToString());
        AddToUserOtherDataBulk("dwid", this.DefensiveWeaponID.ToString());
        AddToUserOtherDataBulk("cdwid", this.CentralDefensiveWeaponID.ToString());
        AddToUserOtherDataBulk("awid", this.AttackingWeaponID.ToString());
    }

    public void AddSelectedVehicleToBulk()
    {
        // The per-tier history becomes an array of {"T","V"} pairs, the shape the "llv" loader
        // reads.
        ArrayList sVHt = new ArrayList();
        if (this.LastValidSelectedVehicle != null)
        {
            foreach (KeyValuePair<eTier, int> pairs in LastValidSelectedVehicle)
            {
                Hashtable sVEntryHash = new Hashtable();
                sVEntryHash["T"] = ((int)pairs.Key).ToString();
                sVEntryHash["V"] = pairs.Value.ToString();
                sVHt.Add(sVEntryHash);
            }
        }
        // All vehicle slots are sent together with the history under separate keys.
        AddToUserOtherDataBulk("sve", this.SelectedVehicle.ToString());
        AddToUserOtherDataBulk("dvid", this.DefensiveVehicleID.ToString());
        AddToUserOtherDataBulk("cdvid", this.CentralDefensiveVehicleID.ToString());
        AddToUserOtherDataBulk("avid", this.AttackingVehicleID.ToString());
        AddToUserOtherDataBulk("llv", MiniJSON.JsonEncode(sVHt));
    }

    public void AddSpecialOfferToBulk()
    {
        // Special offer data is queued only for the logged-in user's own object.
        if (User.ID == this.ID)
        {
            Hashtable trHT = new Hashtable();
            trHT.Add("soID", SpecialOfferDatas.CurrentSpecialOfferID.ToString());
            trHT.Add("sost", SpecialOfferDatas.SpecialOfferStartTimeTicks.ToString());
            AddToUserOtherDataBulk("spec", MiniJSON.JsonEncode(trHT));
        }
    }

    /// <summary>
    /// Insert or overwrite, so queuing the same key twice before a send keeps only the latest
    /// value.
    /// </summary>
    private void AddToUserDataBulk(string key, string value)
    {
        if (bulkUserData.ContainsKey(key))
        {
            bulkUserData[key] = value;
        }
        else {
            bulkUserData.Add(key, value);
        }
    }

    /// <summary>
    /// Same overwrite rule for the section table.
    /// </summary>
    private void AddToUserOtherDataBulk(string key, string value)
    {
        if (bulkUserOtherData.ContainsKey(key))
        {
            bulkUserOtherData[key] = value;
        }
        else
        {
            bulkUserOtherData.Add(key, value);
        }
    }
    
    /// <summary>
    /// Clears pending profile fields and queues every one of them, for a full resend rather than a
    /// delta.
    /// </summary>
    public void CollectAllParamToBulk()
    {
        this.bulkUserData.Clear();
        this.AddFBIDToBulk();
        this.AddNameToBulk();
        this.AddAgeToBulk();
        this.AddAvatarIDToBulk();
        this.AddLastGuildIDToBulk();
        this.AddBestScoreToBulk();
        this.AddBestDistaceToBulk();
        this.AddBestKillsToBulk();
        this.AddBestComboToBulk();
        this.AddTotalDistanceToBulk();
        this.AddTotalKillsToBulk();
        this.AddPlayTimeToBulk();
        this.AddIngameTimeToBulk();
        this.AddPlayCountToBulk();
        this.AddPlayCountInTurretToBulk();
    }
    
    /// <summary>
    /// Clears pending sections and queues every section. The shared achievement and quest change
    /// flags are set first so those two sections are included too.
    /// </summary>
    public void CollectAllParamToOtherBulk() {
        this.bulkUserOtherData.Clear();
        // Without these flags, AddAchievementsToBulk and AddQuestsToBulk would skip unchanged
        // data.
        hasAchievementsChange = true;
        hasQuestChange = true;
        this.AddTiersToBulk();
        this.AddTimersToBulk();
        this.AddIAPToBulk();
        this.AddPVPToBulk();
        this.AddForgeToBulk();
        this.AddAchievementsToBulk();
        this.AddQuestsToBulk();
        this.AddSelectedVehicleToBulk();
        this.AddSelectedWeaponToBulk();
        this.AddTutorialsToBulk();
        this.AddDailyBonusToBulk();
        this.AddOptionsToBulk();
        this.AddSpecialOfferToBulk();
        this.AddGuildWarDataToBulk();
        this.AddFacebookLikeToBulk();
    }

    /// <summary>
    /// Sends a full snapshot of profile and sections through a normal update request with this
    /// object's handlers.
    /// </summary>
    public void SendMyOldFullInfo()
    {
        CollectAllParamToBulk();
        CollectAllParamToOtherBulk();
        UpdateUserInfo(OnUpdateUserInfoSuccess, OnUpdateUserInfoFailed);
    }

    /// <summary>
    /// True from the start of a Facebook login request until its success or failure handler runs.
    /// </summary>
    private bool isWaitingForUpdateUserSaveData = false;
    public bool IsWaitingForUpdateUserSaveData {
        get {
            return isWaitingForUpdateUserSaveData;
        }
    }

    /// <summary>
    /// Failure handler passed by SendMyOldFullInfo; it takes no action.
    /// </summary>
    public void OnUpdateUserInfoFailed(string obj)
    {

    }

    /// <summary>
    /// This overload has the object[]-to-coroutine shape that SendMyOldFullInfo passes as the
    /// success callback; it yields once and does nothing else.
    /// </summary>
    public IEnumerator OnUpdateUserInfoSuccess(object[] values)
    {
        yield return null;
    }

    /// <summary>
    /// Runs after the server accepts the Facebook login. It stores the Facebook ID and access
    /// token, sets analytics user IDs, grants starting prestige if needed, validates the vehicle,
    /// reloads dependent systems, and clears the sync waiting state and popup.
    /// </summary>
    private void OnLoginToFacebookSuccess(ResponseMsg msg) {
        if (PluginManager.social.IsLoggedIn(eSocialAdapter.Facebook) && PluginManager.social.GetID(eSocialAdapter.Facebook) != null && User.IsloggedIn)
        {
            FBID = PluginManager.social.GetID(eSocialAdapter.Facebook);
            AddFBIDToBulk();
            CGame.needToSaveUserData = true;
        }

        // A "tkn" value in the response replaces the shared server access token.
        if (msg.data != null)
        {
            Hashtable ht = msg.data as Hashtable;
            if (ht != null)
            {
                if (ht["tkn"] != null)
                {
                    ServerCommunication.accessToken = ht["tkn"].ToString();
                }
            }
        }

		// Both analytics plugins are keyed by the game user ID, not the Facebook ID.
		Prime31.FlurryAnalytics.setUserID(User.ID.ToString());
        AppsFlyer.setCustomerUserID(User.ID.ToString());
        // Players with zero prestige receive the generated initial amount.
        if (Inventory.Get(eItemID.prestigePoint) == 0)
        {
            User.AddPrestigePoint(User.GenerateInitialPrestige(), eRewardType.GenerateInitialPrestige);
        }

        // A selected vehicle that is no longer enabled is replaced by vehicle 2 through a
        // coroutine on the GUI object.
        VehicleDatas vd = VehicleDatas.GetVehicleDatas(SelectedVehicle);
        if (vd != null && !IsVehicleEnabled(vd))
        {
            GUI_2D.Instance.StartCoroutine(SetSelectedVehicle(2));
        }

        // Tournament top-player refresh times are reset so the new account's data is fetched
        // again.
        if (PvPManager.tournaments != null)
        {
            for (int i = 0; i < PvPManager.tournaments.Count; i++)
            {
                PvPManager.tournaments[i].ResetTopPlayersTime();
            }
        }

        // VIP level, energy, PVP position, quests, achievements and daily bonus are all
        // reinitialised from the merged account state.
        VIPSystem.Instance.UpdateLevel();
        User.InitEnergySystem();
        PvPManager.ResetLastPositionTime();
        QuestSystem.LoadQuests(null);
        AchievementSystem.Load();

        DailyBonus.CheckActualBonus();

        GuildWarEventManager.Instance.GuildWarEvent_GetAllEventInfo();
        MessageSystem.Instance.MessageSystem_GetMessages(100);

        // Marks the user's guild as not loaded, so guild data is fetched fresh.
        GuildManager.IsUsersGuildInited = false;

        // The waiting flag and sync popup are cleared on both success and failure before the
        // connection check is restarted.
        this.isWaitingForUpdateUserSaveData = false;
        GUI_2D.Instance.CloseImmediate<GUI_SyncInProgress>();
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());

        // An open profile screen is closed and reopened so it rebuilds from the new account data.
        if (GUI_2D.Instance.Get<GUI_MyProfile>() != null)
        {
            GUI_2D.Instance.CloseImmediate<GUI_MyProfile>();
            GUI_2D.Instance.Show<GUI_MyProfile>();
        }
        // Pending hot sale timers are completed, and the user selection wait is released before
        // guild data is requested.
        HotSaleManager.Instance.CompleteTimer();
        User.WaitForUserSelection = false;
        // Guild data is requested only when guilds are unlocked for the current user.
        if (User.Me.IsGuildUnlocked()) { 
            GuildManager.GetUsersGuild(true, false, false, true, false, null);
        }
    }

    /// <summary>
    /// DateTime.MinValue means no last-online time was read from the server.
    /// </summary>
    public System.DateTime lastOnline = System.DateTime.MinValue;

    /// <summary>
    /// Clears the same waiting flag and popup as the success path, and restarts the connection
    /// check.
    /// </summary>
    private void OnLoginToFacebookFailed(string message)
    {
        this.isWaitingForUpdateUserSaveData = false;
        GUI_2D.Instance.CloseImmediate<GUI_SyncInProgress>();
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
    }

    /// <summary>
    /// Requests another user's info at the given depth. The response goes through
    /// OnGetUserInfoSuccess, which builds the UserInfo and hands it to onSuccess.
    /// </summary>
    public static void GetUserInfo(int userID, eUserInfoDepth depth, ResponseMsg.dOnSuccess onSuccess, System.Action<string> onFailed, params object[] retParams)
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", "" + (int)CommandLine.COMMAND_ID.CMD_GET_USER_INFO);
        ServerCommunication.Instance.AddParams("uid", "" + userID);
        ServerCommunication.Instance.AddParams("type", "" + (int)depth);
        // The caller's onSuccess and retParams travel with the request and come back on the
        // response message.
        ServerCommunication.Instance.StartGameRequest(OnGetUserInfoSuccess, onFailed, onSuccess, retParams);
    }

    /// <summary>
    /// Builds a UserInfo from the response data. It calls onSuccess as a coroutine with the user
    /// inserted first, or calls onFailed with an empty string when the response has no data.
    /// </summary>
    public static void OnGetUserInfoSuccess(ResponseMsg msg)
    {
        if (msg.data != null)
        {
            Hashtable ht = msg.data as Hashtable;
            // Data that is not a Hashtable becomes null here, and the constructor then leaves
            // Inventory null.
            UserInfo actualUser = new UserInfo(ht);

            if (msg.onSuccess != null)
            {
                // Example: retParams [x] become [user, x], so callbacks read the new user at index
                // 0.
                List<object> tempList = new List<object>(msg.retParams);
                tempList.Insert(0, actualUser);
                msg.retParams = tempList.ToArray();

                GUI_2D.Instance.StartCoroutine(msg.onSuccess(msg.retParams));
            }
        }
        else
        {
            // A missing payload is reported as a failure with an empty message.
            if (msg.onFailed != null)
                msg.onFailed(string.Empty);
        }
    }

    /// <summary>
    /// Merges the local progress into the Facebook-linked account. It does nothing unless the
    /// social plugin is logged in with an ID and the game user is logged in. It then builds a full
    /// snapshot plus inventory strings, sends it with the old user ID and shows the sync popup when
    /// appropriate.
    /// </summary>
    public void LoginToFacebook(int oldUserId)
    {
        if (PluginManager.social.IsLoggedIn(eSocialAdapter.Facebook) && PluginManager.social.GetID(eSocialAdapter.Facebook) != null && User.IsloggedIn)
        {
            FBID = PluginManager.social.GetID(eSocialAdapter.Facebook);

            // A full snapshot is taken, so the request carries all state, not just recent changes.
            CollectAllParamToBulk();
            CollectAllParamToOtherBulk();

            string userData = string.Empty;
            // Profile fields become "key,value" pairs joined by ";", in Hashtable enumeration
            // order. Sections use "#" instead, for example "iaps#6;forg#{...}".
            foreach (object key in bulkUserData.Keys)
            {
                if (key != null && bulkUserData[key] != null)
                {
                    if (userData != string.Empty)
                        userData += ";";
                    userData += key + "," + (string)bulkUserData[key];
                }
            }
            bulkUserData.Clear();

            string otherUserData = string.Empty;
            foreach (object key in bulkUserOtherData.Keys)
            {
                if (key != null && bulkUserOtherData[key] != null)
                {
                    if (otherUserData != string.Empty)
                        otherUserData += ";";
                    otherUserData += key + "#" + (string)bulkUserOtherData[key];
                }
            }
            bulkUserOtherData.Clear();
            // Full item and part strings from the inventory are sent alongside the profile and
            // section data.
            string itemsToSync = Inventory.GetFullInventoryItemsString();
            string partsToSync = Inventory.GetFullInventoryPartsString();
            ServerCommunication.Instance.ClearParams();
            ServerCommunication.Instance.AddParams("cmd", "" + (int)CommandLine.COMMAND_ID.CMD_LOGIN_TO_FACEBOOK);
            ServerCommunication.Instance.AddParams("ouid", oldUserId.ToString());
            ServerCommunication.Instance.AddParams("userData", userData);
            ServerCommunication.Instance.AddParams("otherData", otherUserData);
            ServerCommunication.Instance.AddParams("items", "" + itemsToSync);
            ServerCommunication.Instance.AddParams("parts", "" + partsToSync);
            ServerCommunication.Instance.AddParams("FBID", "" + FBID);
            // The local FBID is cleared once it is in the request parameters. The success handler
            // sets it again from the social plugin.
            FBID = string.Empty;
            GUI_2D.Instance.CloseImmediate<GUI_SyncInProgress>();
            // The sync popup opens only outside running gameplay (state at most running) and when
            // none is already shown.
            if (GUI_2D.Instance.Get<GUI_ServerConnection>() == null || GUI_2D.Instance.Get<GUI_FBLoggedIn>() != null)//never show popup if this is the only way to retry.
            {
                if (GameLogic.Instance == null || GameLogic.Instance.State <= eGameState.running)
                {
                    if (GUI_2D.Instance.Get<GUI_SyncInProgress>() == null)
                        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_SyncInProgress>());
                }
            }
            // Set before the request starts, so callers can see the sync is pending at once.
            this.isWaitingForUpdateUserSaveData = true;
            ServerCommunication.Instance.StartGameRequest(OnLoginToFacebookSuccess, OnLoginToFacebookFailed, null);
        }
    }

    /// <summary>
    /// Sends all pending changes in one update request and empties both tables. With nothing
    /// pending, it returns without a request.
    /// </summary>
    public void UpdateUserInfo(ResponseMsg.dOnSuccess onSuccess, System.Action<string> onFailed, params object[] retParams)
    {
        // The empty check runs before the Google Play Services ID is added, so that ID alone never
        // triggers a request.
        if (bulkUserData.Count == 0 && bulkUserOtherData.Count == 0)
            return;

        // Adds the Google Play Services ID from the social plugin to every outgoing update.
        AddToUserDataBulk("gpgsid", PluginManager.social.GetID(eSocialAdapter.GooglePlayServices));
        string userData = string.Empty;
        // Same "key,value;key,value" and "key#value" encoding as LoginToFacebook. Entries with a
        // null value are skipped.
        foreach (object key in bulkUserData.Keys)
        {
            if (key != null && bulkUserData[key] != null)
            {
                if (userData != string.Empty)
                    userData += ";";
                userData += key + "," + (string)bulkUserData[key];
            }
        }
        bulkUserData.Clear();

        string otherUserData = string.Empty;
        foreach (object key in bulkUserOtherData.Keys)
        {
            if (key != null && bulkUserOtherData[key] != null)
            {
                if (otherUserData != string.Empty)
                    otherUserData += ";";
                otherUserData += key + "#" + (string)bulkUserOtherData[key];
            }
        }
        bulkUserOtherData.Clear();
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", "" + (int)CommandLine.COMMAND_ID.CMD_UPDATE_USER);
        ServerCommunication.Instance.AddParams("userData", userData);
        ServerCommunication.Instance.AddParams("otherData", otherUserData);
        ServerCommunication.Instance.StartGameRequest(OnUpdateUserInfoSuccess, onFailed,onSuccess,retParams);
    }

    /// <summary>
    /// Applies a server-side name from an update response. It acts only for a valid message with a
    /// real user and logged-in ID, and reports a failure when that message has no data.
    /// </summary>
    public void OnUpdateUserInfoSuccess(ResponseMsg msg)
    {
        // Responses for user -1, or while User.ID is -1, are ignored entirely, including the
        // failure callback.
        if (msg != null && msg.userID != -1 && User.ID != -1)
        {
            if (msg.data != null)
            {
                Hashtable ht = msg.data as Hashtable;
                if (ht.ContainsKey("name") && ht["name"] != null)
                {
                    Name = ht["name"].ToString();
                    // A save is requested only when this object is the logged-in user. The profile
                    // page labels refresh either way.
                    if (User.ID == ID)
                        CGame.needToSaveUserData = true;
                    GUI_MyProfile_ProfilePage guiMP = GUI_2D.Instance.Get<GUI_MyProfile_ProfilePage>();
                    if (guiMP != null)
                    {
                        guiMP.InitLabels();
                    }
                }
            }
            else
            {
                if (msg.onFailed != null)
                    msg.onFailed(string.Empty);
            }
        }
    }
}
