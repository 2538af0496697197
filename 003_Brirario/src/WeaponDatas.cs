/*
 * Keeps per-weapon balance data in the static list datas, which LoadWeaponDatas rebuilds from a
 * server string with two '|'-separated sections: base weapon rows first, then upgrade rows that
 * refer back to weapons by partID. The upgrade rows fill per-evolve-level damage and cooldown
 * tables (values, times, requirements, prestige points) and two evolve lists. The instance getters
 * read these tables by evolve level and upgrade level, and level 0 carries over the previous
 * evolve level's last entry. The list getters insert a placeholder for any evolve level they lack,
 * which changes what IsEvolveEnabled, GetEvolveLevels and the max-value getters see afterwards.
 * The static lookups scan datas, so they find nothing until a load has run.
 */
using System;
using System.Collections.Generic;
using Brirario.Game;
using System.Linq;


/// <summary>
/// Instances with tables come from LoadWeaponDatas; the parameterless constructor leaves every
/// upgrade table and both evolve lists null, so the table getters return null or 0 and the evolve
/// getters expect the lists the loader creates.
/// </summary>
public class WeaponDatas
{
    // List of items.
    public static List<WeaponDatas>  datas  = new List<WeaponDatas>();

    // Settings.
    public static List<WeaponDatas> sortedWeaponDatas = new List<WeaponDatas>();

    public static int UPGRADE_PER_LEVEL = 5;

    // ITEM DATAS
    public int partID;
    public eWeaponCollection collection;
    /// <summary>
    /// Chosen by the loader from the collection. AmmoData and the ammo overload of GetDatas both
    /// key on it.
    /// </summary>
    public eItemID ammoID;
    /// <summary>
    /// This is only the fallback answer of IsEnabled, used when the weapon is published and has no
    /// live-ops entry.
    /// </summary>
    public bool isEnabled;

    // Current.
    public int magazineSize;

    public float fireRate;

    public float angle;

    public DateTime startTime;

    public int durationHour;

    public bool isOnlyGift;

    public bool isOnlyIAP;

    public int prestigePoint;

    public int socketSlotCount;

    public VehicleParameters stockParameters;

    public DReward Requirement;

    public eTier requiredTier;
    public int requiredLevelId;
    string name;
    string description;

	/// <summary>
	/// The true default applies only to the parameterless constructor; the other constructor always
	/// replaces it with its e argument.
	/// </summary>
	public bool isPublished = true;

    public float timer;
    /// <summary>
    /// The loader passes a fixed 10 for every weapon.
    /// </summary>
    public float beastModePlus;
    /// <summary>
    /// Supplies the low part of GetSortValue, so it orders weapons within one collection group.
    /// </summary>
    public int displayOrder;

    private AmmoDatas _ammoData;
    
    /// <summary>
    /// The loader sets 50 for minigun and rifle and 100 for shotgun; any other collection keeps 0.
    /// </summary>
    public float randomDamage;
    /// <summary>
    /// Comes from a row whose prefix is exactly "D0". It is returned for upgrade level 0 of an
    /// evolve level whose previous evolve level has no table.
    /// </summary>
    private float damageBasicUpgradeValue;
    /// <summary>
    /// Keyed by evolve level, which is the prefix number minus one. Each list keeps a 0 placeholder
    /// at index 0, so upgrade level n sits at index n.
    /// </summary>
    private Dictionary<int, List<float>> damageUpgradeValues;
    /// <summary>
    /// Same keys and indexing as the value table, with a 0 placeholder at index 0. Entries are 0
    /// when timers are switched off for upgrades.
    /// </summary>
    private Dictionary<int, List<float>> damageUpgradeTimes;
    /// <summary>
    /// Index 0 holds an empty DReward placeholder, and each later entry is the cost of the matching
    /// upgrade level.
    /// </summary>
    private Dictionary<int, List<DReward>> damageUpgradeRequirement;
    /// <summary>
    /// Index 0 holds a 0 placeholder, which GetDamageUpgradePrestigePoint never returns for level 0
    /// of the same evolve level.
    /// </summary>
    private Dictionary<int, List<int>> damageUpgradePrestigePoints;

    /// <summary>
    /// Comes from a row whose prefix is exactly "R0" and plays the same role for cooldown that
    /// damageBasicUpgradeValue plays for damage.
    /// </summary>
    private float cooldownBasicUpgradeValue;
    /// <summary>
    /// Filled by "R" rows with the same keying and placeholder rule as the damage tables.
    /// GetEvolveLevels reads only this table's keys.
    /// </summary>
    private Dictionary<int, List<float>> cooldownUpgradeValues;
    private Dictionary<int, List<float>> cooldownUpgradeTimes;
    private Dictionary<int, List<DReward>> cooldownUpgradeRequirement;
    private Dictionary<int, List<int>> cooldownUpgradePrestigePoints;

    /// <summary>
    /// Holds one entry per "E" row for this weapon, in file order and with no placeholder, so the
    /// list index itself is the evolve level.
    /// </summary>
    public List<DReward> evolveRequirement;
    /// <summary>
    /// Grows in step with evolveRequirement, one value per "E" row.
    /// </summary>
    public List<int> evolvePrestigePoints;

    public WeaponDatas()
    {
    }

    /// <summary>
    /// The name and description parameters land in private fields that this class does not read
    /// again.
    /// </summary>
    public WeaponDatas( 
                      int pID, 
                      eWeaponCollection c, 
                      eItemID am, 
                      bool e,
                      DReward req,
                      eTier ret,
                      int re,
                      string n,
                      float t,
                      float bP,
                      float r,
                      string desc
                    )
    {
        partID = pID;
        collection = c;
        ammoID = am;
        // The e parameter sets isPublished, not isEnabled; the loader assigns isEnabled separately
        // after construction.
        isPublished = e;
        Requirement = req;
        requiredTier = ret;
        requiredLevelId = re;
        name = n;
        description = desc;
        timer = t;
        beastModePlus = bP;
        randomDamage = r;
    }
        
    /// <summary>
    /// Looks the ammo data up on first access and caches it. A null result is not cached, so the
    /// lookup is simply repeated on the next access.
    /// </summary>
    public AmmoDatas AmmoData
    {
        get
        {
            if(_ammoData == null)
                _ammoData = ItemDatas.GetDatas<AmmoDatas>(ammoID);

            return _ammoData;
        }
    }
   
    /// <summary>
    /// Gives collection group × 1000 + displayOrder. Shotgun is forced to group 2 and minigun to
    /// group 3, while other collections use their numeric enum value. For example, a shotgun with
    /// displayOrder 7 yields 2007. Groups stay apart only while displayOrder lies between 0 and
    /// 999.
    /// </summary>
    public int GetSortValue()
    {
        int v = (int)collection;
        switch(collection)
        {
        case eWeaponCollection.shotgun:
            v = 2;
            break;
        case eWeaponCollection.minigun:
            v = 3;
            break;
        }

        return v*1000 + displayOrder;
    }

    /// <summary>
    /// Worked example: with table {0:[0,5,8], 1:[0,12]} and a basic value of 3, the call (0,0)
    /// gives 3, (0,2) gives 8, (1,0) carries over 8, (1,1) gives 12, and both (1,2) and (2,1) give
    /// 0.
    /// </summary>
    public float GetDamageUpgradeValue(int evolveLevel, int level)
    {
        if(damageUpgradeValues != null)
        {
            // An unknown evolve level has no table, so only its level 0 carry-over value exists.
            if(!damageUpgradeValues.ContainsKey(evolveLevel) && level != 0)
            {
                return 0;
            }

            // Level 0 means the weapon has just entered this evolve level, so it keeps the last
            // value reached at the previous one. At the first evolve level there is no previous
            // table, so the basic value is used instead.
            if(level == 0)
            {
                if(damageUpgradeValues.ContainsKey(evolveLevel - 1))
                {
                    return damageUpgradeValues[evolveLevel-1][damageUpgradeValues[evolveLevel-1].Count - 1];
                }
                else
                {
                    return damageBasicUpgradeValue; 
                }
            }
            else
            {
                // An upgrade level past the end of the list falls through and returns 0.
                if(damageUpgradeValues[evolveLevel].Count > level)
                {
                    return damageUpgradeValues[evolveLevel][level];   
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the last entry of whichever list the dictionary enumeration yields last, or 0 when
    /// there is no table or it is empty.
    /// </summary>
    public float GetMaxDamageUpgradeValue()
    {
        if(damageUpgradeValues != null)
        {
            // -1 marks "no key seen"; a table whose last enumerated key really is -1 is therefore
            // also reported as 0.
            int key = -1;
            foreach(KeyValuePair<int, List<float>> kp in damageUpgradeValues)
            {
                key = kp.Key;
            }

            if(key != -1)
            {
                return damageUpgradeValues[key][damageUpgradeValues[key].Count - 1];
            }
        }

        return 0;
    }    


    /// <summary>
    /// Returns the stored list itself, so any edit a caller makes changes the table. A missing
    /// evolve level is first added as [0], which makes IsEvolveEnabled true for the level below it.
    /// The result is null only when the table was never created.
    /// </summary>
    public List<float> GetDamageUpgradeValues(int evolveLevel)
    {
        if(damageUpgradeValues != null)
        {
            if(!damageUpgradeValues.ContainsKey(evolveLevel))
            {
                damageUpgradeValues.Add(evolveLevel, new List<float>{0f});
            }

            return damageUpgradeValues[evolveLevel];   
        }

        return null;
    }

    /// <summary>
    /// Follows the same lazy-insert rule as GetDamageUpgradeValues. The returned list is the stored
    /// one, with index 0 as a placeholder.
    /// </summary>
    public List<float> GetDamageUpgradeTimes(int evolveLevel)
    {
        if(damageUpgradeTimes != null)
        {
            if(!damageUpgradeTimes.ContainsKey(evolveLevel))
            {
                damageUpgradeTimes.Add(evolveLevel, new List<float>{0f});
            }

            return damageUpgradeTimes[evolveLevel];   
        }

        return null;
    }
    
    /// <summary>
    /// Missing evolve levels are added with a single empty DReward, matching the placeholder the
    /// loader seeds.
    /// </summary>
    public List<DReward> GetDamageUpgradeRequirement(int evolveLevel)
    {
        if(damageUpgradeRequirement != null)
        {
            if(!damageUpgradeRequirement.ContainsKey(evolveLevel))
            {
                damageUpgradeRequirement.Add(evolveLevel, new List<DReward>{new DReward()});
            }

            return damageUpgradeRequirement[evolveLevel];   
        }

        return null;
    }

    /// <summary>
    /// Missing evolve levels are added as [0], so afterwards the key exists for every later lookup.
    /// </summary>
    public List<int> GetDamageUpgradePrestigePoints(int evolveLevel)
    {
        if(damageUpgradePrestigePoints != null)
        {            
            if(!damageUpgradePrestigePoints.ContainsKey(evolveLevel))
            {
                damageUpgradePrestigePoints.Add(evolveLevel, new List<int>{0});
            }

            return damageUpgradePrestigePoints[evolveLevel];   
        }

        return null;
    }

    /// <summary>
    /// This uses the carry-over rule of GetDamageUpgradeValue, but with 0 in place of a basic
    /// value. It also inserts [0] for an unknown evolve level before reading, so an unknown level
    /// with level &gt; 0 returns 0 rather than failing.
    /// </summary>
    public int GetDamageUpgradePrestigePoint(int evolveLevel, int level)
    {
        if(damageUpgradePrestigePoints != null)
        {
            if(!damageUpgradePrestigePoints.ContainsKey(evolveLevel))
            {
                damageUpgradePrestigePoints.Add(evolveLevel, new List<int>{0});
            }

            if(level == 0)
            {
                if(damageUpgradePrestigePoints.ContainsKey(evolveLevel - 1))
                {
                    return damageUpgradePrestigePoints[evolveLevel-1][damageUpgradePrestigePoints[evolveLevel-1].Count - 1];  
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                if(damageUpgradePrestigePoints[evolveLevel].Count > level)
                {
                    return damageUpgradePrestigePoints[evolveLevel][level];   
                }
            }
        }

        return 0;        
    }

    /// <summary>
    /// Mirrors GetDamageUpgradeValue on the cooldown tables. Level 0 carries over the previous
    /// evolve level's last cooldown value, or cooldownBasicUpgradeValue at the first evolve level,
    /// and out-of-range levels give 0.
    /// </summary>
    public float GetCooldownUpgradeValue(int evolveLevel, int level)
    {
        if(cooldownUpgradeValues != null)
        {
            if(!cooldownUpgradeValues.ContainsKey(evolveLevel) && level != 0)
            {
                return 0;
            }

            if(level == 0)
            {
                if(cooldownUpgradeValues.ContainsKey(evolveLevel - 1))
                {
                    return cooldownUpgradeValues[evolveLevel-1][cooldownUpgradeValues[evolveLevel-1].Count - 1];
                }
                else
                {
                    return cooldownBasicUpgradeValue; 
                }
            }
            else
            {
                if(cooldownUpgradeValues[evolveLevel].Count > level)
                {
                    return cooldownUpgradeValues[evolveLevel][level];   
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Mirrors GetMaxDamageUpgradeValue over the cooldown table, including the -1 sentinel.
    /// </summary>
    public float GetMaxCooldownUpgradeValue()
    {
        if(cooldownUpgradeValues != null)
        {
            int key = -1;
            foreach(KeyValuePair<int, List<float>> kp in cooldownUpgradeValues)
            {
                key = kp.Key;
            }

            if(key != -1)
            {
                return cooldownUpgradeValues[key][cooldownUpgradeValues[key].Count - 1];
            }
        }

        return 0;
    }

    /// <summary>
    /// Inserts [0] for a missing evolve level and returns the stored list. The inserted key then
    /// becomes visible to GetEvolveLevels.
    /// </summary>
    public List<float> GetCooldownUpgradeValues(int evolveLevel)
    {
        if(cooldownUpgradeValues != null)
        {
            if(!cooldownUpgradeValues.ContainsKey(evolveLevel))
            {
                cooldownUpgradeValues.Add(evolveLevel, new List<float>{0f});
            }

            return cooldownUpgradeValues[evolveLevel];   
        }

        return null;
    }

    /// <summary>
    /// Uses the same lazy insert as the other list getters; the entries are 0 when upgrade timers
    /// are off.
    /// </summary>
    public List<float> GetCooldownUpgradeTimes(int evolveLevel)
    {
        if(cooldownUpgradeTimes != null)
        {
            if(!cooldownUpgradeTimes.ContainsKey(evolveLevel))
            {
                cooldownUpgradeTimes.Add(evolveLevel, new List<float>{0f});
            }

            return cooldownUpgradeTimes[evolveLevel];   
        }

        return null;
    }
    
    /// <summary>
    /// A missing evolve level is seeded with one empty DReward before the list is returned.
    /// </summary>
    public List<DReward> GetCooldownUpgradeRequirement(int evolveLevel)
    {
        if(cooldownUpgradeRequirement != null)
        {
            if(!cooldownUpgradeRequirement.ContainsKey(evolveLevel))
            {
                cooldownUpgradeRequirement.Add(evolveLevel, new List<DReward>{new DReward()});
            }

            return cooldownUpgradeRequirement[evolveLevel];   
        }

        return null;
    }

    /// <summary>
    /// A missing evolve level is seeded with [0] before the stored list is returned.
    /// </summary>
    public List<int> GetCooldownUpgradePrestigePoints(int evolveLevel)
    {
        if(cooldownUpgradePrestigePoints != null)
        {            
            if(!cooldownUpgradePrestigePoints.ContainsKey(evolveLevel))
            {
                cooldownUpgradePrestigePoints.Add(evolveLevel, new List<int>{0});
            }

            return cooldownUpgradePrestigePoints[evolveLevel];   
        }

        return null;
    }

    /// <summary>
    /// Mirrors GetDamageUpgradePrestigePoint: level 0 carries over the previous evolve level's last
    /// point or gives 0, and unknown levels are inserted as [0] first.
    /// </summary>
    public int GetCooldownUpgradePrestigePoint(int evolveLevel, int level)
    {
        if(cooldownUpgradePrestigePoints != null)
        {
            if(!cooldownUpgradePrestigePoints.ContainsKey(evolveLevel))
            {
                cooldownUpgradePrestigePoints.Add(evolveLevel, new List<int>{0});
            }

            if(level == 0)
            {
                if(cooldownUpgradePrestigePoints.ContainsKey(evolveLevel - 1))
                {
                    return cooldownUpgradePrestigePoints[evolveLevel-1][cooldownUpgradePrestigePoints[evolveLevel-1].Count - 1];  
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                if(cooldownUpgradePrestigePoints[evolveLevel].Count > level)
                {
                    return cooldownUpgradePrestigePoints[evolveLevel][level];   
                }
            }
        }

        return 0;        
    }

    /// <summary>
    /// Indexes the "E" rows directly. For example, with two "E" rows, levels 0 and 1 return their
    /// requirements and level 2 returns null.
    /// </summary>
    public DReward GetEvolveRequirement(int evolveLevel)
    {
        if(evolveRequirement.Count > evolveLevel)
        {
            return evolveRequirement[evolveLevel];
        }      

        return null;
    }

    /// <summary>
    /// Any evolve level beyond the loaded "E" rows yields 0.
    /// </summary>
    public int GetEvolvePrestigePoint(int evolveLevel)
    {
        if(evolvePrestigePoints.Count > evolveLevel)
        {
            return evolvePrestigePoints[evolveLevel];
        }      

        return 0;
    }

    public bool IsTurret()
    {
        return collection == eWeaponCollection.rifle_turret;
    }

    /// <summary>
    /// Returns the last key in the cooldown table's key order, not a count. Keys {0,1,2} give 2,
    /// and an empty or missing table gives 0.
    /// </summary>
    public int GetEvolveLevels()
    {
        if(cooldownUpgradeValues != null)
        {
            List<int> keys = new List<int>(cooldownUpgradeValues.Keys);
            if(keys.Count > 0)
                return keys[keys.Count - 1];
            else 
                return 0;
        }

        return 0;
    }

    /// <summary>
    /// True when the damage table already defines the next evolve level. With keys {0,1}, level 0
    /// gives true and level 1 gives false.
    /// </summary>
    public bool IsEvolveEnabled(int evolveLevel)
    {
        return damageUpgradeValues != null && damageUpgradeValues.ContainsKey(evolveLevel+1);
    }

	public bool IsPublished()
	{
		return isPublished;
	}

    /// <summary>
    /// An unpublished weapon is always off. When a live-ops entry exists for this partID, its
    /// schedule at serverTimeNow decides and overrides isEnabled. Only when no such entry exists
    /// does isEnabled apply.
    /// </summary>
    public bool IsEnabled(DateTime serverTimeNow)
    {
        if(!isPublished)
        {
            return false;
        }

        LiveOpsDatas liveOpsData = LiveOpsDatas.Get(LiveOpsDatas.eType.weapon, partID);
        if(liveOpsData != null)
        {
            return LiveOpsDatas.IsActiveNow(liveOpsData, serverTimeNow);
        }

        return isEnabled;
    }

    // Get sorted weapon datas by weapon collection. Second sort is prices
    public static List<WeaponDatas> GetSortedWeaponList()
    {
        // Copy list.
        List<WeaponDatas> dt = new List<WeaponDatas>();
        // The copy is shallow: it shares the same WeaponDatas objects.
        foreach(WeaponDatas d in datas)
            dt.Add(d);

        // Sorting.
        dt.Sort(
            delegate(WeaponDatas w1, WeaponDatas w2) 
            {
                // Ranks are rifle 1, shotgun 2, minigun 3 and turret 4; any other collection gets
                // 99 and sorts last.
                int coll1 = 99;
                switch(w1.collection)
                {
                    case eWeaponCollection.rifle:
                    coll1 = 1;
                    break;
                    case eWeaponCollection.shotgun:
                    coll1 = 2;
                    break;
                    case eWeaponCollection.minigun:
                    coll1 = 3;
                    break;
                    case eWeaponCollection.rifle_turret:
                    coll1 = 4;
                    break;
                }

                int coll2 = 99;
                switch(w2.collection)
                {
                    case eWeaponCollection.rifle:
                    coll2 = 1;
                    break;
                    case eWeaponCollection.shotgun:
                    coll2 = 2;
                    break;
                    case eWeaponCollection.minigun:
                    coll2 = 3;
                    break;
                    case eWeaponCollection.rifle_turret:
                    coll2 = 4;
                    break;
                }

                // Prices in bronze-token units, with silver worth 10 and gold worth 100; coin cost
                // is ignored here. Requirement must be non-null, which the loader always ensures.
                int price1 = 
                    w1.Requirement.GetItemAmount(eItemID.token_weapon_bronze) + 
                        10 * w1.Requirement.GetItemAmount(eItemID.token_weapon_silver) +
                        100 * w1.Requirement.GetItemAmount(eItemID.token_weapon_gold);

                int price2 = 
                    w2.Requirement.GetItemAmount(eItemID.token_weapon_bronze) + 
                        10 * w2.Requirement.GetItemAmount(eItemID.token_weapon_silver) +
                        100 * w2.Requirement.GetItemAmount(eItemID.token_weapon_gold);

                // Rank dominates price as long as a price stays below 100000. For example, a
                // shotgun costing 3 silver and 1 gold gives 200000 + 30 + 100 = 200130.
                int v1 = coll1 * 100000 + price1;
                int v2 = coll2 * 100000 + price2;

                return v1.CompareTo(v2);
            } 
        );

        return dt;
   }

    /// <summary>
    /// Returns false only when the string does not split into exactly two sections. Rows with the
    /// wrong field count are skipped silently, and the result is still true.
    /// </summary>
    public static bool LoadWeaponDatas(string balanceString)
    {
        // The list is reset before the format check, so even a rejected string leaves datas empty.
        datas = new List<WeaponDatas>();

        // Section 0 holds the base weapon rows and section 1 the upgrade rows; rows are separated
        // by ';' and fields by '#'.
        string[] parts = balanceString.Trim().Split('|');
        if(parts != null && parts.Length == 2)
        {
            // Read Weapon Normal Balance
            string[] items = parts[0].Trim().Split(';');
            if(items != null)
            {
                foreach(string item in items)
                {
                    // Each row's fields are read strictly by position through the counter c, so
                    // the order of reads below must match the column order.
                    string[] d = item.Trim().Split('#');      
                    if(d != null)
                    {           
                        int c = 0;                        

                        // Only rows with exactly 25 fields and a non-empty first field are used.
                        // The columns are: partID, collection, tier, level, cash, bronze, silver,
                        // gold, timer, prestige, sockets, magazine, fire rate, angle, three
                        // ability id/value pairs, display order, then the gift, IAP, published and
                        // enabled flags.
                        if(d.Length == 25 && d[c].Trim() != "")
                        {
                            int partID = Util_Server.Int_TryParse(d[c++]);
                            eWeaponCollection collection = (eWeaponCollection)Util_Server.Int_TryParse(d[c++]);  
                            eTier requiredTier = (eTier)Util_Server.Int_TryParse(d[c++]);
                            int requiredLevelId = Util_Server.Int_TryParse(d[c++]);  
                            DReward requirement = new DReward();                            
                            int priceCash = Util_Server.Int_TryParse(d[c++]);
                            // The coin price is recorded only when the flag is on and the price is
                            // positive; otherwise the column is read and dropped.
                            if(GameDatas.USE_CASH_FOR_WEAPON_BUY && priceCash > 0)
                            {
                                requirement.SetItemAmount(new DItem(eItemID.coin), priceCash);  
                            }

                            int priceBronze = Util_Server.Int_TryParse(d[c++]);  
                            int priceSilver = Util_Server.Int_TryParse(d[c++]);  
                            int priceGold = Util_Server.Int_TryParse(d[c++]);

                            // Only positive token amounts are recorded, so a row with all prices
                            // at 0 produces an empty requirement.
                            if(priceBronze > 0)
                            {
                                requirement.SetItemAmount(new DItem(eItemID.token_weapon_bronze), priceBronze);  
                            }
                            if(priceSilver > 0)
                            {
                                requirement.SetItemAmount(new DItem(eItemID.token_weapon_silver), priceSilver);  
                            }
                            if(priceGold > 0)
                            {
                                requirement.SetItemAmount(new DItem(eItemID.token_weapon_gold), priceGold);  
                            }

                            int timer = Util_Server.Int_TryParse(d[c++]);  
                            // When buy timers are disabled the parsed timer is zeroed, but the
                            // column is still consumed to keep c aligned.
                            if(!GameDatas.USE_TIMER_FOR_WEAPON_BUY)
                                timer = 0;

                            int prestigePoint = Util_Server.Int_TryParse(d[c++]);  
                            int socketSlotCount = Util_Server.Int_TryParse(d[c++]);  
                            int magazineSize = Util_Server.Int_TryParse(d[c++]);
                            float fireRate = Util_Server.Float_TryParse(d[c++]);
                            float angle = Util_Server.Float_TryParse(d[c++]);

                            // The three ability id/value pairs are each added to the stock
                            // abilities with amount 1, including pairs whose id or value is 0.
                            VehicleParameters stockParameters = new VehicleParameters();
                            stockParameters.abilities = new DReward();
                            eItemID abilityID0 = (eItemID)Util_Server.Int_TryParse(d[c++]);
                            int abilityValue0 = Util_Server.Int_TryParse(d[c++]);
                            stockParameters.abilities.AddItem(new DItem(abilityID0, abilityValue0), 1);
                            eItemID abilityID1 = (eItemID)Util_Server.Int_TryParse(d[c++]);
                            int abilityValue1 = Util_Server.Int_TryParse(d[c++]);
                            stockParameters.abilities.AddItem(new DItem(abilityID1, abilityValue1), 1);
                            eItemID abilityID2 = (eItemID)Util_Server.Int_TryParse(d[c++]);
                            int abilityValue2 = Util_Server.Int_TryParse(d[c++]);
                            stockParameters.abilities.AddItem(new DItem(abilityID2, abilityValue2), 1);
                            int displayOrder = Util_Server.Int_TryParse(d[c++]);   
                            // Each flag column counts as true only when it parses to exactly 1.
                            bool isOnlyGift = Util_Server.Int_TryParse(d[c++]) == 1;
                            bool isOnlyIAP = Util_Server.Int_TryParse(d[c++]) == 1;
                            bool isPublished = Util_Server.Int_TryParse(d[c++]) == 1;
							bool isEnabled = Util_Server.Int_TryParse(d[c++]) == 1;
							
                            // The name and description are built from partID rather than read from
                            // the row; for example, partID 12 gives "WEAPON_12_name".
                            string name = "WEAPON_" + partID +"_name";
                            string description = "WEAPON_" + partID +"_desc";                            

                            float randomDamage = 0;
                            // These defaults remain for collections the switch does not list, such
                            // as the turret, which therefore shares ammo_minigun with the minigun.
                            eItemID ammoId = eItemID.ammo_minigun;
                            switch(collection)
                            {
                                case eWeaponCollection.minigun:
                                    randomDamage = 50f;
                                    ammoId = eItemID.ammo_minigun;
                                    break;
                                case eWeaponCollection.rifle:
                                    randomDamage = 50f;
                                    ammoId = eItemID.ammo_rifle;
                                    break;
                                case eWeaponCollection.shotgun:
                                    randomDamage = 100f;
                                    ammoId = eItemID.ammo_shotgun;
                                    break;
                            }
                             // The fixed 10f here fills beastModePlus.
                             WeaponDatas weapon = new WeaponDatas(
                                                                   partID, 
                                                                   collection, 
                                                                   ammoId,
                                                                   isPublished,
                                                                   requirement,                                                                   
                                                                   requiredTier,
                                                                   requiredLevelId,
                                                                   name,
                                                                   timer,
                                                                   10f,
                                                                   randomDamage,
                                                                   description
                                                                 );

                            weapon.prestigePoint = prestigePoint;
                            weapon.socketSlotCount = socketSlotCount;
                            weapon.magazineSize = magazineSize;
                            weapon.fireRate = fireRate;
                            weapon.angle = angle;
                            weapon.stockParameters = stockParameters;

                            weapon.displayOrder = displayOrder;
                            weapon.isOnlyGift = isOnlyGift;
                            weapon.isOnlyIAP = isOnlyIAP;

							weapon.isEnabled = isEnabled;

                            // Empty upgrade tables are created so that section 1 rows for this
                            // weapon can be appended to them.
                            weapon.damageUpgradeValues = new Dictionary<int, List<float>>();
                            weapon.damageUpgradePrestigePoints = new Dictionary<int, List<int>>();
                            weapon.damageUpgradeRequirement = new Dictionary<int, List<DReward>>();
                            weapon.damageUpgradeTimes = new Dictionary<int, List<float>>();
                            weapon.cooldownUpgradeValues = new Dictionary<int, List<float>>();
                            weapon.cooldownUpgradeRequirement = new Dictionary<int, List<DReward>>();
                            weapon.cooldownUpgradePrestigePoints = new Dictionary<int, List<int>>();
                            weapon.cooldownUpgradeTimes = new Dictionary<int, List<float>>();

                            weapon.evolveRequirement = new List<DReward>();
                            weapon.evolvePrestigePoints = new List<int>();

                            datas.Add(weapon);
                        }
                    }
                }
            }  

            // Read Weapon Upgrade Balance
            items = parts[1].Trim().Split(';');
            if(items != null)
            {
                // Every "D" or "R" row overwrites this value from its own prefix, so it never
                // carries over between rows; "E" rows do not use it.
                int currentEvolveLevel = 0;

                foreach(string item in items)
                {
                    string[] d = item.Trim().Split('#');      
                    if(d != null)
                    {           
                        int c = 0;
                        // Upgrade rows need exactly 9 fields: partID, prefix, cash, bronze,
                        // silver, gold, value, time and prestige points.
                        if(d.Length == 9 && d[c].Trim() != "")
                        {
                            int partID = Util_Server.Int_TryParse(d[c++]);
                            WeaponDatas weapon = null;
                            // Takes the first weapon loaded from section 0 whose partID matches,
                            // so section 0 must contain that weapon for the row to apply.
                            foreach(WeaponDatas w in datas)
                            {
                                if(w.partID == partID)
                                {
                                    weapon = w;
                                    break;
                                }
                            }
                            // The prefix branches are tested in order: the exact matches "D0" and
                            // "R0" first, then any prefix containing "E", then "D", then "R".
                            // Because the later tests use Contains, their order decides which
                            // branch takes a mixed prefix.
                            string prefix = d[c++];
                            if(prefix == "D0")
                            {
                                // The four price columns are skipped, so the basic value is read
                                // from the value column.
                                c++;
                                c++;
                                c++;
                                c++;
                                // This value is parsed as an integer even though it is stored in a
                                // float field.
                                weapon.damageBasicUpgradeValue = Util_Server.Int_TryParse(d[c++]);
                            }
                            else if(prefix == "R0")
                            {
                                c++;
                                c++;
                                c++;
                                c++;
                                weapon.cooldownBasicUpgradeValue = Util_Server.Int_TryParse(d[c++]);
                            }  
                            else if(prefix.Contains("E"))
                            {
                                // An "E" row adds one evolve step, priced in the same token types
                                // that buy weapons rather than in upgrade tokens.
                                DReward requirement = new DReward();

                                int priceCash = Util_Server.Int_TryParse(d[c++]);
                                if(GameDatas.USE_CASH_FOR_WEAPON_UPGRADE && priceCash > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.coin), priceCash);
                                }

                                int priceBronze = Util_Server.Int_TryParse(d[c++]);  
                                int priceSilver = Util_Server.Int_TryParse(d[c++]);  
                                int priceGold = Util_Server.Int_TryParse(d[c++]);

                                if(priceBronze > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.token_weapon_bronze), priceBronze);  
                                }
                                if(priceSilver > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.token_weapon_silver), priceSilver);  
                                }
                                if(priceGold > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.token_weapon_gold), priceGold);  
                                }

                                weapon.evolveRequirement.Add(requirement);

                                // The value and time columns are skipped, and prestige points come
                                // from the last column.
                                c++;
                                c++;
                                weapon.evolvePrestigePoints.Add(Util_Server.Int_TryParse(d[c++]));
                            }
                            else if(prefix.Contains("D"))
                            {
                                // The number after the letter, up to the first '_', minus one
                                // gives the evolve level. For example, "D2_1" becomes "D2", then
                                // "2", so level 1.
                                currentEvolveLevel = Util_Server.Int_TryParse(prefix.Split('_')[0].Remove(0, 1))-1;
                                DReward requirement = new DReward();

                                int priceCash = Util_Server.Int_TryParse(d[c++]);
                                if(GameDatas.USE_CASH_FOR_WEAPON_UPGRADE && priceCash > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.coin), priceCash);  
                                }

                                int priceBronze = Util_Server.Int_TryParse(d[c++]);  
                                int priceSilver = Util_Server.Int_TryParse(d[c++]);  
                                int priceGold = Util_Server.Int_TryParse(d[c++]);

                                if(priceBronze > 0)
                                {
                                    // Upgrade rows charge upgrade tokens, a separate set of token
                                    // items from those used for buying.
                                    requirement.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_bronze), priceBronze);  
                                }
                                if(priceSilver > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_silver), priceSilver);  
                                }
                                if(priceGold > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_gold), priceGold);  
                                }
                                // The first row for an evolve level seeds each list with a
                                // placeholder at index 0, so that the n-th row for that level
                                // lands at index n.
                                if(!weapon.damageUpgradeRequirement.ContainsKey(currentEvolveLevel))
                                {
                                    weapon.damageUpgradeRequirement.Add(currentEvolveLevel, new List<DReward>{new DReward()});
                                }

                                weapon.damageUpgradeRequirement[currentEvolveLevel].Add(requirement);
                                if(!weapon.damageUpgradeValues.ContainsKey(currentEvolveLevel))
                                {
                                    weapon.damageUpgradeValues.Add(currentEvolveLevel, new List<float>{0f});
                                }

                                weapon.damageUpgradeValues[currentEvolveLevel].Add(Util_Server.Float_TryParse(d[c++]));
                                if(!weapon.damageUpgradeTimes.ContainsKey(currentEvolveLevel))
                                {
                                    weapon.damageUpgradeTimes.Add(currentEvolveLevel, new List<float>{0f});
                                }
                                // The time column is consumed in both branches so that the
                                // prestige read that follows stays on the right column.
                                if(GameDatas.USE_TIMER_FOR_WEAPON_UPGRADE)
                                    weapon.damageUpgradeTimes[currentEvolveLevel].Add(Util_Server.Float_TryParse(d[c++]));
                                else
                                {
                                    weapon.damageUpgradeTimes[currentEvolveLevel].Add(0f);
                                    c++;
                                }

                                if(!weapon.damageUpgradePrestigePoints.ContainsKey(currentEvolveLevel))
                                {
                                    weapon.damageUpgradePrestigePoints.Add(currentEvolveLevel, new List<int>{0});
                                }

                                weapon.damageUpgradePrestigePoints[currentEvolveLevel].Add(Util_Server.Int_TryParse(d[c++]));
                            }
                            else if(prefix.Contains("R"))
                            {
                                // This uses the same level derivation as "D" rows; for example,
                                // "R3_2" gives evolve level 2.
                                currentEvolveLevel = Util_Server.Int_TryParse(prefix.Split('_')[0].Remove(0, 1))-1;
                                DReward requirement = new DReward();

                                int priceCash = Util_Server.Int_TryParse(d[c++]);
                                if(GameDatas.USE_CASH_FOR_WEAPON_UPGRADE && priceCash > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.coin), priceCash);  
                                }

                                int priceBronze = Util_Server.Int_TryParse(d[c++]);  
                                int priceSilver = Util_Server.Int_TryParse(d[c++]);  
                                int priceGold = Util_Server.Int_TryParse(d[c++]);

                                if(priceBronze > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_bronze), priceBronze);  
                                }
                                if(priceSilver > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_silver), priceSilver);  
                                }
                                if(priceGold > 0)
                                {
                                    requirement.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_gold), priceGold);  
                                }
                                // Cooldown lists get the same index-0 placeholders as the damage
                                // lists.
                                if(!weapon.cooldownUpgradeRequirement.ContainsKey(currentEvolveLevel))
                                {
                                    weapon.cooldownUpgradeRequirement.Add(currentEvolveLevel, new List<DReward>{new DReward()});
                                }
                                weapon.cooldownUpgradeRequirement[currentEvolveLevel].Add(requirement);
                                if(!weapon.cooldownUpgradeValues.ContainsKey(currentEvolveLevel))
                                {
                                    weapon.cooldownUpgradeValues.Add(currentEvolveLevel, new List<float>{0f});
                                }
                                weapon.cooldownUpgradeValues[currentEvolveLevel].Add(Util_Server.Float_TryParse(d[c++]));
                                if(!weapon.cooldownUpgradeTimes.ContainsKey(currentEvolveLevel))
                                {
                                    weapon.cooldownUpgradeTimes.Add(currentEvolveLevel, new List<float>{0f});
                                }

                                // As with damage rows, the time column is skipped when upgrade
                                // timers are off, and a 0 is stored in its place.
                                if(GameDatas.USE_TIMER_FOR_WEAPON_UPGRADE)
                                    weapon.cooldownUpgradeTimes[currentEvolveLevel].Add(Util_Server.Float_TryParse(d[c++]));
                                else
                                {
                                    weapon.cooldownUpgradeTimes[currentEvolveLevel].Add(0f);
                                    c++;
                                }
                                if(!weapon.cooldownUpgradePrestigePoints.ContainsKey(currentEvolveLevel))
                                {
                                    weapon.cooldownUpgradePrestigePoints.Add(currentEvolveLevel, new List<int>{0});
                                }
                                weapon.cooldownUpgradePrestigePoints[currentEvolveLevel].Add(Util_Server.Int_TryParse(d[c++]));
                            }                            
                        }
                    }
                }                  
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the first weapon with this partID, or null when none has been loaded.
    /// </summary>
    public static WeaponDatas GetDatas(int partID)
    {
        for(int i=0; i<datas.Count; i++)
        {
            if(datas[i].partID == partID)
                return datas[i];
        }

        return null;
    }

    /// <summary>
    /// Returns the first weapon using this ammo. Because the turret and the minigun both default to
    /// ammo_minigun, whichever comes first in datas is returned.
    /// </summary>
    public static WeaponDatas GetDatas(eItemID ammoID)
    {
        for(int i=0; i<datas.Count; i++)
        {
            if(datas[i].ammoID == ammoID)
                return datas[i];
        }

        return null;
    }

    /// <summary>
    /// Returns a new list in datas order, which is empty when nothing matches.
    /// </summary>
    public static List<WeaponDatas> GetDatasByCollection(eWeaponCollection collection)
    {
        List<WeaponDatas> collectionDatas = new List<WeaponDatas>();

        for(int i=0; i<datas.Count; i++)
        {
            if(datas[i].collection == collection)
            {
                collectionDatas.Add(datas[i]);
            }
        }

        return collectionDatas;
    }

    /// <summary>
    /// Every collection other than shotgun and minigun, the turret included, is named "rifle".
    /// </summary>
    public static string GetCollectionName(eWeaponCollection collection)
    {
        switch(collection)
        {
        case eWeaponCollection.shotgun:
            return "shotgun";
        case eWeaponCollection.minigun:
            return "minigun";
        default:
            return "rifle";
        }
    }

}
