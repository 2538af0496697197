/*
 * Builds a guild-war participant on top of UserInfo from a server Hashtable of short keys. It
 * decodes delimiter-packed strings into the inventory, vehicle, vehicle parts, vehicle socket
 * mods, weapon and weapon socket mods. The constructor order matters, because parts and mods are
 * read only after the vehicle or weapon they attach to has been created. Later server updates go
 * through UpdatePlayerInfo, where -1 means unchanged, and through UpdatePlayerInfoItems; the
 * overridden properties expose the decoded equipment to UserInfo consumers.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.Remoting.Contexts;
using System.Collections.Generic;

public class GuildWar_PlayerInfo : UserInfo
{
    public int WarID;
    public int BuildingID;
    public int Energy;
    public long WarPoints;
    public bool Incognito;
    public int VIPPoints;

    public DVehicle _vehicle;
    public DWeapon _weapon;
    public List<DPart> _parts = new List<DPart>();

    public StartParams startParams;

    public System.DateTime LastAttackTime = System.DateTime.MinValue;

    public GuildWar_PlayerInfo()
    {

    }

    public GuildWar_PlayerInfo(Hashtable ht)
    {
        if (ht != null)
        {
            WarID = ht["warid"] != null ? Util.Int_TryParse(ht["warid"].ToString()) : 0;
            ID = ht["uid"] != null ? Util.Int_TryParse(ht["uid"].ToString()) : 0;     
            GuildID = ht["gid"] != null ? Util.Int_TryParse(ht["gid"].ToString()) : 0;
            BuildingID = ht["bid"] != null ? Util.Int_TryParse(ht["bid"].ToString()) : 0;
            Energy = ht["en"] != null ? Util.Int_TryParse(ht["en"].ToString()) : 0;
            WarPoints = ht["wp"] != null ? Util.Long_TryParse(ht["wp"].ToString()) : 0;
            // A missing "ic" key counts as 1, so the player is incognito by default.
            Incognito = (ht["ic"] != null ? Util.Int_TryParse(ht["ic"].ToString()) : 1) == 1;
            Name = ht["name"] != null ? ht["name"].ToString() : string.Empty;

            // A missing or empty "lat" gives MinValue; other text goes through DateTime.Parse with
            // the invariant culture.
            LastAttackTime = ht["lat"] != null && !string.IsNullOrEmpty(ht["lat"].ToString()) ? System.DateTime.Parse(ht["lat"].ToString(), System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.MinValue;

            VIPPoints = ht["vip"] != null ? Util.Int_TryParse(ht["vip"].ToString()) : 0;

            // Missing defensive IDs become -1 rather than 0.
            DefensiveVehicleID = ht["vid"] != null ? Util.Int_TryParse(ht["vid"].ToString()) : -1;
            DefensiveWeaponID = ht["wid"] != null ? Util.Int_TryParse(ht["wid"].ToString()) : -1;

            // The inventory is always replaced, even when no "it" key follows.
            Inventory = new UserInventory();

            if (ht["it"] != null)
            {
                string itemStr = ht["it"].ToString();

                UpdatePlayerInfoItems(itemStr);
            }

            if (ht["vd"] != null)
            {
                string vehicleData = ht["vd"].ToString();
                // "vd" needs at least four '#'-separated integers, passed in order to the DVehicle
                // constructor with an empty socket dictionary; shorter data leaves _vehicle null.
                string[] f = vehicleData.Split('#');  
                if (f != null && f.Length > 3)
                {
                    _vehicle = new DVehicle(Util.Int_TryParse(f[0]), Util.Int_TryParse(f[1]), Util.Int_TryParse(f[2]), Util.Int_TryParse(f[3]), new Dictionary<int, DSocketable>());
                }
            }
            else if (ID != User.Me.ID || BuildingID != 0)
            {
                Debug.LogError("Nincs VehicleData!!!! UserID: " + ID + " - Name: " + Name, null);
            }

            // Runs only after the vehicle exists: "vp" is a '#'-separated list of part IDs; zero,
            // negative and unparsed values are skipped, and each part is tied to the vehicle's
            // VehicleID.
            if (ht["vp"] != null && !string.IsNullOrEmpty(ht["vp"].ToString()) && this.Vehicle != null)
            {
                string partsData = ht["vp"].ToString();
                _parts = new List<DPart>();
                string[] df = partsData.Split('#');
                if (df != null && df.Length > 0)
                {
                    for (int i = 0; i < df.Length; i++)
                    {
                        if (df[i] != null)
                        {
                            int addVal = Util.Int_TryParse(df[i]);
                            if (addVal > 0)
                                Parts.Add(new DPart(this.Vehicle.VehicleID, addVal, true, true));
                        }
                    }
                }
            }

            if (ht["vm"] != null && this.Vehicle != null)
            {
                string vehicleModData = ht["vm"].ToString();
                // Each ';'-separated mod is "itemID#value#socket", e.g. "12#3#1" puts
                // DSocketable(12, 3) into socket 1; mods with fewer than three fields are ignored.
                string[] mods = vehicleModData.Split(';');
                foreach (string s in mods)
                { 
                    string[] mod = s.Split('#');
                    if (mod != null && mod.Length > 2)
                    {                      
                        this.Vehicle.SetSocket(Util.Int_TryParse(mod[2]), new DSocketable((eItemID)Util.Int_TryParse(mod[0]), Util.Int_TryParse(mod[1])));
                    }
                }
            }

            if (ht["wd"] != null)
            {
                string weaponData = ht["wd"].ToString();
                string[] f = weaponData.Split('#');
                if (f != null && f.Length > 3)
                {
                    _weapon = new DWeapon(Util.Int_TryParse(f[0]), Util.Int_TryParse(f[1]), Util.Int_TryParse(f[2]), Util.Int_TryParse(f[3]), new Dictionary<int, DSocketable>());
                }
            }

            // Weapon mods use the same "itemID#value#socket" format as vehicle mods and need the
            // weapon built from "wd" above.
            if (ht["wm"] != null && this.Weapon != null)
            {
                string weaponModData = ht["wm"].ToString();
                string[] mods = weaponModData.Split(';');
                foreach (string s in mods)
                {
                    string[] mod = s.Split('#');
                    if (mod != null && mod.Length > 2)
                    {
                        this.Weapon.SetSocket(Util.Int_TryParse(mod[2]), new DSocketable((eItemID)Util.Int_TryParse(mod[0]), Util.Int_TryParse(mod[1])));
                    }
                }
            }            
        }
    }

    public override DVehicle Vehicle
    {
        get { return _vehicle; }
        set { _vehicle = value; }
    }

    public override DWeapon Weapon
    {
        get { return _weapon; }
        set { _weapon = value; }
    }

    public override List<DPart> Parts
    {
        get { return _parts; }
        set { _parts = value; }
    }

    /// <summary>
    /// -1 in an argument leaves that field unchanged; only bid, wp, incognito and energy are
    /// applied, and incognito is true only for 1.
    /// </summary>
    public void UpdatePlayerInfo(int bid, long wp, int defVid, int defWid, int incognito, int hp, int attack, int energy)
    {
        if (bid != -1) BuildingID = bid;        
        if (wp != -1) WarPoints = wp;
        if (incognito != -1) Incognito = incognito == 1;
        if (energy != -1) Energy = energy;
    }

    /// <summary>
    /// An empty string keeps the current inventory; otherwise the inventory is rebuilt from
    /// ';'-separated items of at least four ','-separated values, the first three forming the DItem
    /// and the fourth passed separately to AddItem.
    /// </summary>
    public void UpdatePlayerInfoItems(string itemStr)
    {
        if (string.IsNullOrEmpty(itemStr)) return;

        Inventory = new UserInventory();
        string[] items = itemStr.Split(';');
        if (items != null)
        {
            foreach (string i in items)
            {
                string[] item = i.Split(',');
                if (item != null && item.Length > 3)
                    Inventory.Items.AddItem(new DItem((eItemID)Util.Int_TryParse(item[0].ToString()),
                        Util.Int_TryParse(item[1].ToString()), Util.Int_TryParse(item[2].ToString())), Util.Int_TryParse(item[3].ToString()));
            }
        }
    }

    /// <summary>
    /// The local user gets int.MinValue so an ascending sort puts them first, followed by others in
    /// ID order.
    /// </summary>
    public int GetSortValue()
    {
        if (ID == User.Me.ID)
            return int.MinValue;
        else
            return ID;
    }

    public override int GetVipLevel()
    {
        return VIPSystem.GetVIPLevelInfoByPoint(VIPPoints).level;
    }

    public struct StartParams
    {
        public int startHP;
        public int startAP;
        public int dodgeChance;
        public int critChance;
        public int counterChance;
    }
}
