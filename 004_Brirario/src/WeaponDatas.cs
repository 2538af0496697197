/*
 * Holds the weapon definitions of the game and the static registry `datas` that all lookups read.
 * `LoadWeaponDatas` rebuilds that registry from a balance string in two passes: first one
 * `WeaponDatas` per weapon row, then the upgrade rows, which are attached to the weapon already
 * loaded with the same part id. The instance getters then read per-evolve-level tables of damage
 * and cooldown upgrades: their values, times, costs and prestige points. The static helpers find
 * weapons by part id, ammo or collection, and give a sorted copy of the registry. Every lookup
 * returns null or an empty list until a load has run.
 */
using System;
using System.Collections.Generic;

public class WeaponDatas
{
    public static int UPGRADE_PER_LEVEL = 5;

    public int partID;
    public eWeaponCollection collection;
    public eItemID ammoID;
    public bool isPublished = true;
    public bool isEnabled;

    public int magazineSize;
    public float fireRate;
    public float angle;

    public System.DateTime startTime;
    public int durationHour;

    public bool isOnlyGift;
    public bool isOnlyIAP;
    public int prestigePoint;
    public int socketSlotCount;

    public VehicleParameters stockParameters;
    public DReward Requirement;
    public eTier requiredTier;
    public int requiredLevelId;

    private string name;
    private string description;

    public float timer;
    public float beastModePlus;

    public int displayOrder;
    public float randomDamage;

    private float damageBasicUpgradeValue;
    /// <summary>
    /// Keyed by evolve level, starting at 0. Each list begins with a placeholder at index 0, so the
    /// nth upgrade row read for that level sits at index n. The cooldown tables below follow the
    /// same layout.
    /// </summary>
    private Dictionary<int, List<float>> damageUpgradeValues;
    private Dictionary<int, List<float>> damageUpgradeTimes;
    private Dictionary<int, List<DReward>> damageUpgradeRequirement;
    private Dictionary<int, List<int>> damageUpgradePrestigePoints;

    private float cooldownBasicUpgradeValue;
    private Dictionary<int, List<float>> cooldownUpgradeValues;
    private Dictionary<int, List<float>> cooldownUpgradeTimes;
    private Dictionary<int, List<DReward>> cooldownUpgradeRequirement;
    private Dictionary<int, List<int>> cooldownUpgradePrestigePoints;

    public List<DReward> evolveRequirement;
    public List<int> evolvePrestigePoints;

    public static List<WeaponDatas> datas = new List<WeaponDatas>();
    public static List<WeaponDatas> sortedWeaponDatas = new List<WeaponDatas>();

    private AmmoDatas _ammoData;

    public WeaponDatas()
    {

    }

    public WeaponDatas(int pID, eWeaponCollection c, eItemID am, bool e, DReward req, eTier ret, int re, string n, float t, float bP, float r, string desc)
    {
        this.partID = pID;
        this.collection = c;
        this.ammoID = am;
        this.isPublished = e;
        this.Requirement = req;
        this.requiredTier = ret;
        this.requiredLevelId = re;
        this.name = n;
        this.description = desc;
        this.timer = t;
        this.beastModePlus = bP;
        this.randomDamage = r;
    }    

    //-----------------------------
    public List<float> GetDamageUpgradeValues(int evolveLevel)
    {
        // Returns null only when no load has created the tables. An unknown level gives a fresh
        // list that is not stored, so this lookup never adds keys that `IsEvolveEnabled` or
        // `GetEvolveLevels` would then see.
        if (damageUpgradeValues != null)
        {
            if (!damageUpgradeValues.ContainsKey(evolveLevel))
            {
                // An unknown evolve level gives a single-placeholder list; the table is not changed.
                return new List<float> { 0 };
            }
            return damageUpgradeValues[evolveLevel];
        }
        return null;
    }

    /// <summary>
    /// Level 0 means the start of an evolve level. It gives the last value reached at the previous
    /// level, or the basic value for the first level. For example, evolve 1 with level 0 returns
    /// the last entry of the level-0 list, while evolve 0 with level 0 finds no key -1 and returns
    /// `damageBasicUpgradeValue`.
    /// </summary>
    public float GetDamageUpgradeValue(int evolveLevel, int level)
    {
        if (damageUpgradeValues != null)
        {
            // This check lets level 0 through even for an unknown evolve level, because level 0
            // never reads `damageUpgradeValues[evolveLevel]`.
            if (!damageUpgradeValues.ContainsKey(evolveLevel) && level != 0)
            {
                return 0;
            }
            if (level == 0)
            {
                if (damageUpgradeValues.ContainsKey(evolveLevel - 1))
                {
                    return damageUpgradeValues[evolveLevel - 1][damageUpgradeValues[evolveLevel - 1].Count - 1];
                }
                else
                {
                    return damageBasicUpgradeValue;
                }
            }
            else
            {
                // A level past the end of the list falls through to 0. With a list of {0, 5, 9},
                // level 2 gives 9 and level 3 gives 0.
                if (damageUpgradeValues[evolveLevel].Count > level)
                {
                    return damageUpgradeValues[evolveLevel][level];
                }
            }
        }
        return 0f;
    }

    public float GetMaxDamageUpgradeValue()
    {
        if (damageUpgradeValues != null)
        {
            // The key is the one the dictionary enumerates last, and the result is the last value
            // of that key's list. -1 marks an empty table.
            int key = -1;
            foreach (KeyValuePair<int, List<float>> entry in damageUpgradeValues)
            {
                key = entry.Key;
            }
            if(key != -1)
            {
                return damageUpgradeValues[key][damageUpgradeValues[key].Count - 1];
            }
        }
        return 0f;
    }

    /// <summary>
    /// Unlike the value getters, this one stores a placeholder list for an unknown level and
    /// returns that list. The requirement and prestige getters below do the same, so a call can
    /// grow these tables.
    /// </summary>
    public List<float> GetDamageUpgradeTimes(int evolveLevel)
    {
        if (damageUpgradeTimes != null)
        {
            if (!damageUpgradeTimes.ContainsKey(evolveLevel))
            {
                damageUpgradeTimes.Add(evolveLevel, new List<float> { 0 });
            }
            return damageUpgradeTimes[evolveLevel];
        }
        return null;
    }

    public List<DReward> GetDamageUpgradeRequirement(int evolveLevel)
    {
        if (damageUpgradeRequirement != null)
        {
            if (!damageUpgradeRequirement.ContainsKey(evolveLevel))
            {
                damageUpgradeRequirement.Add(evolveLevel, new List<DReward> { new DReward() });
            }
            return damageUpgradeRequirement[evolveLevel];
        }
        return null;
    }

    public List<int> GetDamageUpgradePrestigePoints(int evolveLevel)
    {
        if (damageUpgradePrestigePoints != null)
        {
            if (!damageUpgradePrestigePoints.ContainsKey(evolveLevel))
            {
                damageUpgradePrestigePoints.Add(evolveLevel, new List<int> { 0 });
            }
            return damageUpgradePrestigePoints[evolveLevel];
        }
        return null;
    }

    /// <summary>
    /// The same level-0 rule as `GetDamageUpgradeValue`: level 0 gives the last prestige entry of
    /// the previous evolve level, or 0 when there is none. A level past the end gives 0. A
    /// placeholder is added for an unknown evolve level before reading.
    /// </summary>
    public int GetDamageUpgradePrestigePoint(int evolveLevel, int level)
    {
        if (damageUpgradePrestigePoints != null)
        {
            if (!damageUpgradePrestigePoints.ContainsKey(evolveLevel))
            {
                damageUpgradePrestigePoints.Add(evolveLevel, new List<int> { 0 });
            }
            if (level == 0)
            {
                if (damageUpgradePrestigePoints.ContainsKey(evolveLevel - 1))
                {
                    return damageUpgradePrestigePoints[evolveLevel - 1][damageUpgradePrestigePoints[evolveLevel - 1].Count - 1];
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                if (damageUpgradePrestigePoints[evolveLevel].Count > level)
                {
                    return damageUpgradePrestigePoints[evolveLevel][level];
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Cooldown mirror of `GetDamageUpgradeValues`: an unknown level gives an unstored single-zero
    /// list.
    /// </summary>
    public List<float> GetCooldownUpgradeValues(int evolveLevel)
    {
        if (cooldownUpgradeValues != null)
        {
            if (!cooldownUpgradeValues.ContainsKey(evolveLevel))
            {
                return new List<float> { 0 };
            }
            return cooldownUpgradeValues[evolveLevel];
        }
        return null;
    }

    /// <summary>
    /// Same lookup rules as `GetDamageUpgradeValue`, with `cooldownBasicUpgradeValue` as the start
    /// value for evolve level 0.
    /// </summary>
    public float GetCooldownUpgradeValue(int evolveLevel, int level)
    {
        if (cooldownUpgradeValues != null)
        {
            if (!cooldownUpgradeValues.ContainsKey(evolveLevel) && level != 0)
            {
                return 0;
            }
            if (level == 0)
            {
                if (cooldownUpgradeValues.ContainsKey(evolveLevel - 1))
                {
                    return cooldownUpgradeValues[evolveLevel - 1][cooldownUpgradeValues[evolveLevel - 1].Count - 1];
                }
                else
                {
                    return cooldownBasicUpgradeValue;
                }
            }
            else
            {
                if (cooldownUpgradeValues[evolveLevel].Count > level)
                {
                    return cooldownUpgradeValues[evolveLevel][level];
                }
            }
        }
        return 0f;
    }

    /// <summary>
    /// Same walk as `GetMaxDamageUpgradeValue`: the last entry of the key enumerated last.
    /// </summary>
    public float GetMaxCooldownUpgradeValue()
    {
        if (cooldownUpgradeValues != null)
        {
            int key = -1;
            foreach (KeyValuePair<int, List<float>> entry in cooldownUpgradeValues)
            {
                key = entry.Key;
            }
            if(key != -1)
            {
                return cooldownUpgradeValues[key][cooldownUpgradeValues[key].Count - 1];
            }
        }
        return 0f;
    }

    public List<float> GetCooldownUpgradeTimes(int evolveLevel)
    {
        if (cooldownUpgradeTimes != null)
        {
            if (!cooldownUpgradeTimes.ContainsKey(evolveLevel))
            {
                cooldownUpgradeTimes.Add(evolveLevel, new List<float> { 0 });
            }
            return cooldownUpgradeTimes[evolveLevel];
        }
        return null;
    }

    public List<DReward> GetCooldownUpgradeRequirement(int evolveLevel)
    {
        if (cooldownUpgradeRequirement != null)
        {
            if (!cooldownUpgradeRequirement.ContainsKey(evolveLevel))
            {
                cooldownUpgradeRequirement.Add(evolveLevel, new List<DReward> { new DReward() });
            }
            return cooldownUpgradeRequirement[evolveLevel];
        }
        return null;
    }

    public List<int> GetCooldownUpgradePrestigePoints(int evolveLevel)
    {
        if (cooldownUpgradePrestigePoints != null)
        {
            if (!cooldownUpgradePrestigePoints.ContainsKey(evolveLevel))
            {
                cooldownUpgradePrestigePoints.Add(evolveLevel, new List<int> { 0 });
            }
            return cooldownUpgradePrestigePoints[evolveLevel];
        }
        return null;
    }

    /// <summary>
    /// Same rules as `GetDamageUpgradePrestigePoint`, read from the cooldown table.
    /// </summary>
    public int GetCooldownUpgradePrestigePoint(int evolveLevel, int level)
    {
        if (cooldownUpgradePrestigePoints != null)
        {
            if (!cooldownUpgradePrestigePoints.ContainsKey(evolveLevel))
            {
                cooldownUpgradePrestigePoints.Add(evolveLevel, new List<int> { 0 });
            }
            if (level == 0)
            {
                if (cooldownUpgradePrestigePoints.ContainsKey(evolveLevel - 1))
                {
                    return cooldownUpgradePrestigePoints[evolveLevel - 1][cooldownUpgradePrestigePoints[evolveLevel - 1].Count - 1];
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                if (cooldownUpgradePrestigePoints[evolveLevel].Count > level)
                {
                    return cooldownUpgradePrestigePoints[evolveLevel][level];
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Indexed by evolve level in the order the evolve rows were read. The first evolve row is
    /// level 0. Past the end, the result is null.
    /// </summary>
    public DReward GetEvolveRequirement(int evolveLevel)
    {
        if (evolveRequirement.Count > evolveLevel)
        {
            return evolveRequirement[evolveLevel];
        }
        return null;
    }

    /// <summary>
    /// Same indexing as `GetEvolveRequirement`. Past the end, the result is 0.
    /// </summary>
    public int GetEvolvePrestigePoint(int evolveLevel)
    {
        if (evolvePrestigePoints.Count > evolveLevel)
        {
            return evolvePrestigePoints[evolveLevel];
        }
        return 0;
    }

    public AmmoDatas AmmoData
    {
        get
        {
            // The first lookup result is cached. A later change to `ammoID` is not reflected. A
            // null result is looked up again on the next read.
            if (_ammoData == null)
            {
                _ammoData = ItemDatas.GetDatas<AmmoDatas>(ammoID);
            }
            return _ammoData;
        }
    }
    
    public int GetSortValue()
    {
        // Starts from the numeric value of the collection, then overrides shotgun to 2 and minigun
        // to 3. For example, a shotgun with `displayOrder` 7 gives 2007. Collections keep their
        // grouping only while `displayOrder` stays below 1000.
        int def = (int)(collection);

        switch (collection)
        {
            case eWeaponCollection.shotgun:
                def = 2;
                break;
            case eWeaponCollection.minigun:
                def = 3;
                break;
        }
        return def * 1000 + displayOrder;
    }

    public bool IsTurret()
    {
        return collection == eWeaponCollection.rifle_turret;
    }

    public int GetEvolveLevels()
    {
        // Reads only the cooldown value table. The result is the key enumerated last, not a count.
        // Keys 0 and 1 give 1, and an empty table gives 0.
        if (cooldownUpgradeValues != null)
        {
            List<int> levels = new List<int>(cooldownUpgradeValues.Keys);
            return levels.Count > 0 ? levels[levels.Count - 1] : 0;
        }
        return 0;
    }

    public bool IsEvolveEnabled(int evolveLevel)
    {
        // True when upgrade values exist for the next evolve level. With rows for levels 0 and 1,
        // `IsEvolveEnabled(0)` is true and `IsEvolveEnabled(1)` is false.
        if (damageUpgradeValues != null)
        {
            return damageUpgradeValues.ContainsKey(evolveLevel + 1);
        }
        return false;
    }

    public bool IsPublished()
    {
        return isPublished;
    }

    public bool IsEnabled(System.DateTime serverTimeNow)
    {
        // An unpublished weapon is never enabled, whatever its live-ops entry says.
        if (!isPublished)
            return false;

        // A live-ops entry for this part id takes precedence: its active check decides, and the
        // loaded `isEnabled` flag is then ignored.
        LiveOpsDatas rapidFire = LiveOpsDatas.Get(LiveOpsDatas.eType.weapon, partID);
        if (rapidFire != null)
            return LiveOpsDatas.IsActiveNow(rapidFire, serverTimeNow);

        return isEnabled;
    }
    
    // Static -----------------------------------
    public static List<WeaponDatas> GetSortedWeaponList()
    {
        // Sorts a copy, so `datas` keeps its load order.
        List<WeaponDatas> sortedList = new List<WeaponDatas>();
        foreach (WeaponDatas w in datas)
        {
            sortedList.Add(w);
        }
        // The order key is collection group times 100000 plus a token price weight. The groups are
        // rifle 1, shotgun 2, minigun 3, rifle_turret 4 and any other 99. The weight is bronze +
        // 10 × silver + 100 × gold. For example, a rifle costing 3 bronze and 1 silver stamps
        // 100013. A weight of 100000 or more would cross into the next group. `List.Sort` is not
        // stable, so equal stamps may come out in any order.
        sortedList.Sort(delegate(WeaponDatas w1, WeaponDatas w2)
            {
                int w1CollectionOrder = 99;
                switch (w1.collection)
                {
                    case eWeaponCollection.rifle:
                        w1CollectionOrder = 1;
                        break;
                    case eWeaponCollection.shotgun:
                        w1CollectionOrder = 2;
                        break;
                    case eWeaponCollection.minigun:
                        w1CollectionOrder = 3;
                        break;
                    case eWeaponCollection.rifle_turret:
                        w1CollectionOrder = 4;
                        break;
                }

                int w2CollectionOrder = 99;
                switch (w2.collection)
                {
                    case eWeaponCollection.rifle:
                        w2CollectionOrder = 1;
                        break;
                    case eWeaponCollection.shotgun:
                        w2CollectionOrder = 2;
                        break;
                    case eWeaponCollection.minigun:
                        w2CollectionOrder = 3;
                        break;
                    case eWeaponCollection.rifle_turret:
                        w2CollectionOrder = 4;
                        break;
                }

                int w1PriceOrder = w1.Requirement.GetItemAmount(eItemID.token_weapon_bronze) + 10 * w1.Requirement.GetItemAmount(eItemID.token_weapon_silver) + 100 * w1.Requirement.GetItemAmount(eItemID.token_weapon_gold);
                int w2PriceOrder = w2.Requirement.GetItemAmount(eItemID.token_weapon_bronze) + 10 * w2.Requirement.GetItemAmount(eItemID.token_weapon_silver) + 100 * w2.Requirement.GetItemAmount(eItemID.token_weapon_gold);

                int w1TierOrder = (int)w1.requiredTier;
                int w2TierOrder = (int)w2.requiredTier;

                int w1LevelOrder = w1.requiredLevelId;
                int w2LevelOrder = w2.requiredLevelId;

                int w1OrderStamp = w1CollectionOrder * 100000 + w1PriceOrder;
                int w2OrderStamp = w2CollectionOrder * 100000 + w2PriceOrder;
                return w1OrderStamp.CompareTo(w2OrderStamp);
            });
        return sortedList;
    }

    public static bool LoadWeaponDatas(string balanceString)
    {
        // The registry is replaced before the format check. A malformed string therefore leaves it
        // empty, and a partly bad one leaves it partly filled; the previous contents are not kept.
        WeaponDatas.datas = new List<WeaponDatas>();

        // The string must split into exactly two sections on '|': weapon rows, then upgrade rows.
        // Rows are separated by ';' and fields by '#'.
        string[] lines = balanceString.Trim().Split(new char[] { '|' });
        if (lines != null && lines.Length == 2)
        {
            string[] elements = lines[0].Trim().Split(new char[] { ';' });
            if (elements != null)
            {
                foreach (string e in elements)
                {
                    string[] kvp = e.Trim().Split(new char[] { '#' });

                    if (kvp != null)
                    {
                        // 25
                        int index = 0;
                        // A weapon row needs exactly 25 fields and a non-blank part id, otherwise
                        // it is skipped without error. The fields are: part id, collection, tier,
                        // required level, coin, bronze, silver, gold, time, prestige, socket
                        // slots, magazine, fire rate, angle, three ability id/count pairs, display
                        // order, gift-only, IAP-only, published, enabled.
                        if (kvp.Length == 25 && kvp[index].Trim() != string.Empty)
                        {
                            int partId = Util_Server.Int_TryParse(kvp[index++]);
                            eWeaponCollection eC = (eWeaponCollection)Util_Server.Int_TryParse(kvp[index++]);
                            eTier eT = (eTier)Util_Server.Int_TryParse(kvp[index++]);
                            int eL = Util_Server.Int_TryParse(kvp[index++]);

                            DReward eD = new DReward();
                            int coinPrice = Util_Server.Int_TryParse(kvp[index++]);
                            // The coin field is always consumed, so the later fields stay aligned,
                            // but it only becomes a cost when cash buying is on.
                            if (GameDatas.USE_CASH_FOR_WEAPON_BUY && coinPrice > 0)
                            {
                                eD.SetItemAmount(new DItem(eItemID.coin), coinPrice);
                            }

                            int bronzePrice = Util_Server.Int_TryParse(kvp[index++]);
                            int silverPrice = Util_Server.Int_TryParse(kvp[index++]);
                            int goldPrice = Util_Server.Int_TryParse(kvp[index++]);

                            if (bronzePrice > 0)
                            {
                                eD.SetItemAmount(new DItem(eItemID.token_weapon_bronze), bronzePrice);
                            }
                            if (silverPrice > 0)
                            {
                                eD.SetItemAmount(new DItem(eItemID.token_weapon_silver), silverPrice);
                            }
                            if (goldPrice > 0)
                            {
                                eD.SetItemAmount(new DItem(eItemID.token_weapon_gold), goldPrice);
                            }
                            
                            int eTime = Util_Server.Int_TryParse(kvp[index++]);
                            // The time field is read either way. When buy timers are off, it is
                            // zeroed.
                            if (!GameDatas.USE_TIMER_FOR_WEAPON_BUY)
                            {
                                eTime = 0;
                            }

                            int ePrestigePoint = Util_Server.Int_TryParse(kvp[index++]);
                            int eSlotCount = Util_Server.Int_TryParse(kvp[index++]);
                            int eM = Util_Server.Int_TryParse(kvp[index++]);
                            float eF = Util_Server.Float_TryParse(kvp[index++]);
                            float eA = Util_Server.Float_TryParse(kvp[index++]);

                            VehicleParameters sP = new VehicleParameters();
                            sP.abilities = new DReward();

                            eItemID sA1 = (eItemID)Util_Server.Int_TryParse(kvp[index++]);
                            int sA1Count = Util_Server.Int_TryParse(kvp[index++]);
                            // Each of the three ability slots is added; an empty slot (id 0) is skipped.
                            if (sA1 > eItemID.coin) sP.abilities.AddItem(new DItem(sA1, sA1Count), 1);
                            
                            eItemID sA2 = (eItemID)Util_Server.Int_TryParse(kvp[index++]);
                            int sA2Count = Util_Server.Int_TryParse(kvp[index++]);
                            if (sA2 > eItemID.coin) sP.abilities.AddItem(new DItem(sA2, sA2Count), 1);

                            eItemID sA3 = (eItemID)Util_Server.Int_TryParse(kvp[index++]);
                            int sA3Count = Util_Server.Int_TryParse(kvp[index++]);
                            if (sA3 > eItemID.coin) sP.abilities.AddItem(new DItem(sA3, sA3Count), 1);

                            int sortOrder = Util_Server.Int_TryParse(kvp[index++]);
                            // These flags are true only for exactly 1. Any other number counts as
                            // false.
                            bool eO1 = Util_Server.Int_TryParse(kvp[index++]) == 1;
                            bool eO2 = Util_Server.Int_TryParse(kvp[index++]) == 1;
                            bool ePB = Util_Server.Int_TryParse(kvp[index++]) == 1;
                            bool isEnabled = Util_Server.Int_TryParse(kvp[index++]) == 1;
                    
                            // Name and description are not read from the data. They are built from
                            // the part id, for example part 2005 gives "WEAPON_2005_name".
                            string name = "WEAPON_"+ partId + "_name";
                            string description = "WEAPON_"+ partId + "_desc";

                            float randomDamage = 0;
                            eItemID ammoID = eItemID.ammo_minigun;
                            // Ammo and random damage come from the collection. A collection not
                            // listed here, such as rifle_turret, keeps `ammo_minigun` and 0.
                            // Because of this, `GetDatas(eItemID)` can match several weapons and
                            // returns the first.
                            switch (eC)
                            {
                                case eWeaponCollection.minigun:
                                    randomDamage = 50;
                                    ammoID = eItemID.ammo_minigun;
                                    break;
                                case eWeaponCollection.rifle:
                                    randomDamage = 50;
                                    ammoID = eItemID.ammo_rifle;
                                    break;
                                case eWeaponCollection.shotgun:
                                    randomDamage = 100;
                                    ammoID = eItemID.ammo_shotgun;
                                    break;
                                case eWeaponCollection.rocket:
                                    ammoID = eItemID.ammo_rocket;
                                    break;
                            }

                            // The published flag feeds `isPublished`, the buy time becomes
                            // `timer`, and `beastModePlus` is always 10 for loaded weapons.
                            WeaponDatas wData = new WeaponDatas(partId, eC, ammoID, ePB, eD, eT, eL, 
                                name, eTime, 10f, randomDamage, description);
                            wData.prestigePoint = ePrestigePoint;
                            wData.socketSlotCount = eSlotCount;
                            wData.magazineSize = eM;
                            wData.fireRate = eF;
                            wData.angle = eA;
                            wData.stockParameters = sP;
                            wData.displayOrder = sortOrder;
                            wData.isOnlyGift = eO1;
                            wData.isOnlyIAP = eO2;
                            wData.isEnabled = isEnabled;

                            //levels
                            wData.damageUpgradeValues = new Dictionary<int, List<float>>();
                            wData.damageUpgradePrestigePoints = new Dictionary<int, List<int>>();
                            wData.damageUpgradeRequirement = new Dictionary<int, List<DReward>>();
                            wData.damageUpgradeTimes = new Dictionary<int, List<float>>();

                            wData.cooldownUpgradeValues = new Dictionary<int, List<float>>();
                            wData.cooldownUpgradeRequirement = new Dictionary<int, List<DReward>>();
                            wData.cooldownUpgradePrestigePoints = new Dictionary<int, List<int>>();
                            wData.cooldownUpgradeTimes = new Dictionary<int, List<float>>();

                            wData.evolveRequirement = new List<DReward>();
                            wData.evolvePrestigePoints = new List<int>();
                            
                            WeaponDatas.datas.Add(wData);
                        }
                    }
                }
            }
            //1_1
            elements = lines[1].Trim().Split(new char[] { ';' });
            if (elements != null)
            {
                // Set in the D and R branches before use. Its value is not relied on between rows.
                int upLevel = 0;
                foreach (string e in elements)
                {
                    string[] kvp = e.Trim().Split(new char[] { '#' });

                    if (kvp != null)
                    {
                        int index = 0;
                        // An upgrade row needs exactly 9 fields: part id, level key, coin, bronze,
                        // silver, gold, value, time and prestige points.
                        if (kvp.Length == 9 && kvp[index].Trim() != string.Empty)
                        {
                            int partId = Util_Server.Int_TryParse(kvp[index++]);
                            WeaponDatas wData = null;
                            // Attaches to the first weapon with this part id.
                            foreach (WeaponDatas w in WeaponDatas.datas)
                            {
                                if (w.partID == partId)
                                {
                                    wData = w;
                                    break;
                                }
                            }
                            string eL = kvp[index++];
                            // The exact "D0" key is tested before `Contains("D")`. Otherwise it
                            // would fall into the D branch and parse to level -1. Skipping fields
                            // 2 to 5 reads the value from field 6 with an integer parse.
                            if (eL == "D0")
                            {
                                index++;
                                index++;
                                index++;
                                index++;
                                wData.damageBasicUpgradeValue = Util_Server.Int_TryParse(kvp[index++]);
                            }
                            else if (eL == "R0")
                            {
                                index++;
                                index++;
                                index++;
                                index++;
                                wData.cooldownBasicUpgradeValue = Util_Server.Int_TryParse(kvp[index++]);
                            }
                            else if (eL.Contains("E"))
                            {
                                DReward eD = new DReward();

                                int coinPrice = Util_Server.Int_TryParse(kvp[index++]);
                                if (GameDatas.USE_CASH_FOR_WEAPON_UPGRADE && coinPrice > 0)
                                {
                                    eD.SetItemAmount(new DItem(eItemID.coin), coinPrice);
                                }

                                int bronzePrice = Util_Server.Int_TryParse(kvp[index++]);
                                int silverPrice = Util_Server.Int_TryParse(kvp[index++]);
                                int goldPrice = Util_Server.Int_TryParse(kvp[index++]);
                                if (bronzePrice > 0)
                                {
                                    eD.SetItemAmount(new DItem(eItemID.token_weapon_bronze), bronzePrice);
                                }
                                if (silverPrice > 0)
                                {
                                    eD.SetItemAmount(new DItem(eItemID.token_weapon_silver), silverPrice);
                                }
                                if (goldPrice > 0)
                                {
                                    eD.SetItemAmount(new DItem(eItemID.token_weapon_gold), goldPrice);
                                }

                                // Evolve costs are appended in row order, which fixes the index
                                // `GetEvolveRequirement` reads.
                                wData.evolveRequirement.Add(eD);

                                // Fields 6 and 7 are not used for evolve rows. The prestige points
                                // are in field 8.
                                index++;
                                index++;

                                wData.evolvePrestigePoints.Add(Util_Server.Int_TryParse(kvp[index++]));
                            }
                            else if (eL.Contains("D"))
                            {
                                // Only the text before '_' counts. Its first character is dropped
                                // and 1 is subtracted. For example, "D2_4" gives evolve level 1.
                                // The part after '_' is ignored, so the order of rows alone sets
                                // each upgrade's position in the list.
                                string[] level = eL.Split(new char[] { '_' });
                                upLevel = Util_Server.Int_TryParse(level[0].Remove(0, 1)) - 1;
                                DReward upDReward = new DReward();

                                int coinPrice = Util_Server.Int_TryParse(kvp[index++]);
                                if (GameDatas.USE_CASH_FOR_WEAPON_UPGRADE && coinPrice > 0)
                                {
                                    upDReward.SetItemAmount(new DItem(eItemID.coin), coinPrice);
                                }

                                int bronzePrice = Util_Server.Int_TryParse(kvp[index++]);
                                int silverPrice = Util_Server.Int_TryParse(kvp[index++]);
                                int goldPrice = Util_Server.Int_TryParse(kvp[index++]);
                                // Upgrades cost the upgrade token items, not the buy tokens used
                                // for the weapon itself.
                                if (bronzePrice > 0)
                                {
                                    upDReward.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_bronze), bronzePrice);
                                }
                                if (silverPrice > 0)
                                {
                                    upDReward.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_silver), silverPrice);
                                }
                                if (goldPrice > 0)
                                {
                                    upDReward.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_gold), goldPrice);
                                }

                                // The first row for a level seeds the placeholder at index 0. This
                                // gives upgrade n index n in all four damage tables.
                                if (!wData.damageUpgradeRequirement.ContainsKey(upLevel))
                                {
                                    wData.damageUpgradeRequirement.Add(upLevel, new List<DReward> { new DReward() });
                                }
                                wData.damageUpgradeRequirement[upLevel].Add(upDReward);

                                if (!wData.damageUpgradeValues.ContainsKey(upLevel))
                                {
                                    wData.damageUpgradeValues.Add(upLevel, new List<float> { 0 });
                                }
                                // The value is read from field 6.
                                wData.damageUpgradeValues[upLevel].Add(Util_Server.Float_TryParse(kvp[index++]));

                                if (!wData.damageUpgradeTimes.ContainsKey(upLevel))
                                {
                                    wData.damageUpgradeTimes.Add(upLevel, new List<float> { 0 });
                                }
                                // Field 7 is consumed even when upgrade timers are off, so the
                                // prestige read below stays on field 8.
                                if (GameDatas.USE_TIMER_FOR_WEAPON_UPGRADE)
                                {
                                    wData.damageUpgradeTimes[upLevel].Add(Util_Server.Float_TryParse(kvp[index++]));
                                }
                                else
                                {
                                    wData.damageUpgradeTimes[upLevel].Add(0);
                                    index++;
                                }

                                if (!wData.damageUpgradePrestigePoints.ContainsKey(upLevel))
                                {
                                    wData.damageUpgradePrestigePoints.Add(upLevel, new List<int> { 0 });
                                }
                                wData.damageUpgradePrestigePoints[upLevel].Add(Util_Server.Int_TryParse(kvp[index++]));
                            }
                            else if (eL.Contains("R"))
                            {
                                // Mirror of the D branch for the cooldown tables. It has the same
                                // key parse and field layout. A key containing both "D" and "R" is
                                // taken by the D branch.
                                string[] level = eL.Split(new char[] { '_' });
                                upLevel = Util_Server.Int_TryParse(level[0].Remove(0, 1)) - 1;
                                DReward upRReward = new DReward();

                                int coinPrice = Util_Server.Int_TryParse(kvp[index++]);
                                if (GameDatas.USE_CASH_FOR_WEAPON_UPGRADE && coinPrice > 0)
                                {
                                    upRReward.SetItemAmount(new DItem(eItemID.coin), coinPrice);
                                }

                                int bronzePrice = Util_Server.Int_TryParse(kvp[index++]);
                                int silverPrice = Util_Server.Int_TryParse(kvp[index++]);
                                int goldPrice = Util_Server.Int_TryParse(kvp[index++]);
                                if (bronzePrice > 0)
                                {
                                    upRReward.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_bronze), bronzePrice);
                                }
                                if (silverPrice > 0)
                                {
                                    upRReward.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_silver), silverPrice);
                                }
                                if (goldPrice > 0)
                                {
                                    upRReward.SetItemAmount(new DItem(eItemID.token_weapon_upgrade_gold), goldPrice);
                                }

                                if (!wData.cooldownUpgradeRequirement.ContainsKey(upLevel))
                                {
                                    wData.cooldownUpgradeRequirement.Add(upLevel, new List<DReward> { new DReward() });
                                }
                                wData.cooldownUpgradeRequirement[upLevel].Add(upRReward);

                                if (!wData.cooldownUpgradeValues.ContainsKey(upLevel))
                                {
                                    wData.cooldownUpgradeValues.Add(upLevel, new List<float> { 0 });
                                }
                                wData.cooldownUpgradeValues[upLevel].Add(Util_Server.Float_TryParse(kvp[index++]));

                                if (!wData.cooldownUpgradeTimes.ContainsKey(upLevel))
                                {
                                    wData.cooldownUpgradeTimes.Add(upLevel, new List<float> { 0 });
                                }
                                if (GameDatas.USE_TIMER_FOR_WEAPON_UPGRADE)
                                {
                                    wData.cooldownUpgradeTimes[upLevel].Add(Util_Server.Float_TryParse(kvp[index++]));
                                }
                                else
                                {
                                    wData.cooldownUpgradeTimes[upLevel].Add(0);
                                    index++;
                                }

                                if (!wData.cooldownUpgradePrestigePoints.ContainsKey(upLevel))
                                {
                                    wData.cooldownUpgradePrestigePoints.Add(upLevel, new List<int> { 0 });
                                }
                                wData.cooldownUpgradePrestigePoints[upLevel].Add(Util_Server.Int_TryParse(kvp[index++]));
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

    public static WeaponDatas GetDatas(int partID)
    {
        // A linear scan that returns the first match in load order, or null when the id is absent
        // or nothing has been loaded.
        for (int i=0; i<WeaponDatas.datas.Count; i++)
        {
            if(WeaponDatas.datas[i].partID == partID)
            {
                return WeaponDatas.datas[i];
            }
        }
        return null;
    }

    // Weapon part types share the weapon part ids (above 2000).
    public static WeaponDatas GetDatas(ePartType partType)
    {
        return GetDatas((int)partType);
    }

    /// <summary>
    /// Returns the first weapon whose ammo matches. Several weapons can share an ammo item.
    /// </summary>
    public static WeaponDatas GetDatas(eItemID ammoID)
    {
        for (int i = 0; i < WeaponDatas.datas.Count; i++)
        {
            if (WeaponDatas.datas[i].ammoID == ammoID)
            {
                return WeaponDatas.datas[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a new list in load order, which is empty when nothing matches.
    /// </summary>
    public static List<WeaponDatas> GetDatasByCollection(eWeaponCollection collection)
    {
        List<WeaponDatas> wList = new List<WeaponDatas>();
        for (int i = 0; i < WeaponDatas.datas.Count; i++)
        {
            if (WeaponDatas.datas[i].collection == collection)
            {
                wList.Add(WeaponDatas.datas[i]);
            }
        }
        return wList;
    }

    public static string GetCollectionName(eWeaponCollection collection)
    {
        // Any collection without its own case, including rifle_turret and rocket, is named
        // "rifle".
        switch (collection)
        {
            case eWeaponCollection.rifle:
                return "rifle";
            case eWeaponCollection.shotgun:
                return "shotgun";
            case eWeaponCollection.minigun:
                return "minigun";
        }
        return "rifle";
    }

}
