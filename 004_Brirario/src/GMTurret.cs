/*
 * Implements the turret game mode on top of GameMode. The constructor sets the mode flags and
 * limits weapons to the turret rifle collection. LoadLevelBalance then fills the name,
 * requirements, missions, availability and three per-slot rewards from a balance text. Missions of
 * type None are dropped while loading, so missionSlots records which of the three balance slots
 * each kept mission came from. GetReward, GetPrestigePointReward and GetSkullCount walk the kept
 * missions, test IsMissionFinished, and use SlotOf to pick the matching slot entry.
 */
using System.Collections.Generic;

public class GMTurret : GameMode
{
    public float startPoint = 0;
    /// <summary>
    /// Holds one DReward per balance slot (0 to 2), rebuilt by LoadLevelBalance. It is indexed
    /// through SlotOf, never directly by mission index.
    /// </summary>
    public List<DReward> rewards = new List<DReward>();
    /// <summary>
    /// Set to false in the constructor, so a turret level stays unavailable until a matching
    /// balance record sets its availability field to 1.
    /// </summary>
    private bool isAvailable = true;
    public List<int> prestigePoints = new List<int>();
    /// <summary>
    /// Holds, for each kept mission, the balance slot it was read from. For example, if slot 0 is
    /// None and slots 1 and 2 hold missions, missions has two entries and missionSlots is [1, 2].
    /// </summary>
    private List<int> missionSlots = new List<int>();
    public int displayOrder = 0;
    public int cashPerZombie = 0;
    /// <summary>
    /// Passes 40000 as the level-ID offset, with no score multiplier, reward, missions, vehicle or
    /// requirements; missions and rewards come from LoadLevelBalance instead.
    /// </summary>
    public GMTurret(eTier tier, int levelID, List<Road.eID> fixRoadList = null, TurretModeData turretModeData = null, bool isNight = false, float startPoint = 0, string name = "") : base(tier, levelID, 40000, 0, null, null, fixRoadList, null, null, isNight)
    {
        this.LevelMode = eLevelMode.turret;
        this.name = name;
        this.turretModeData = turretModeData;
        this.startPoint = startPoint;
        //________PRESET HERE
        this.isAvailable = false;
        this.FuelEnabled = false;
        this.IsBeastModeEnabled = false;
        // Replaces the base list, which holds every collection except rifle_turret, with a list
        // holding only rifle_turret.
        this.AvailableWeaponCollection = new List<eWeaponCollection>();
        foreach (eWeaponCollection collection in System.Enum.GetValues(typeof(eWeaponCollection)))
        {
            if(collection ==eWeaponCollection.rifle_turret)
            {
                AvailableWeaponCollection.Add(collection);
            }
        }
        //________PRESET HERE END

    }

    /// <summary>
    /// Applies the ';'-separated record (after '%' is removed) whose first '#' field plus
    /// LEVELID_GAMEMODE_OFFSET equals levelID; record ID 3 matches levelID 40003. Records without
    /// exactly 27 fields, or with an empty first field, are skipped. If several records match, the
    /// last one wins, because each match clears the lists first. Returns true even when nothing
    /// matches.
    /// </summary>
    public override bool LoadLevelBalance(string balanceString)
    {
        string[] strings = balanceString.Replace("%", string.Empty).Trim().Split(';');
        if (strings != null)
        {
            foreach (string str in strings)
            {
                string[] values = str.Trim().Split('#');
                if (values != null)
                {
                    int i = 0;
                    // The 27 fields are: ID, name, required tier, required level, 3 × (mission
                    // type, target), zombie HP, display order, cash per zombie, energy,
                    // availability flag, then 3 × (item, range, chance, prestige points).
                    if (values.Length == 27 && values[i].Trim() != string.Empty)
                    {
                        int mLevelID = Util.Int_TryParse(values[i++]);
                        if (mLevelID + LEVELID_GAMEMODE_OFFSET == levelID)
                        {
                            name = values[i++];
                            RequiredTier = (eTier)Util.Int_TryParse(values[i++]);
                            RequiredLevel = Util.Int_TryParse(values[i++]);

                            if (missions == null)
                            {
                                missions = new List<Mission>();
                            }
                            missions.Clear();
                            missionSlots.Clear();
                            // Both fields of a slot are consumed even when its type is None, so
                            // the later fields keep their positions.
                            for (int m = 0; m < 3; m++)
                            {
                                Mission.eType type = (Mission.eType)Util.Int_TryParse(values[i++]);
                                float paramReach = Util.Float_TryParse(values[i++]);
                                if (type != Mission.eType.None)
                                {
                                    Mission prepared = new Mission(type, paramReach, true, 0, 0, false);
                                    missions.Add(prepared);
                                    missionSlots.Add(m);
                                }
                            }
                            // Stored as a percentage: 150 becomes 1.5.
                            zombieHP = (float)Util.Int_TryParse(values[i++]) / 100f;
                            displayOrder = Util.Int_TryParse(values[i++]);
                            cashPerZombie = Util.Int_TryParse(values[i++]);
                            Energy = Util.Int_TryParse(values[i++]);
                            isAvailable = Util.Int_TryParse(values[i++]) == 1;
                            if (rewards == null)
                            {
                                rewards = new List<DReward>();
                            }
                            rewards.Clear();
                            prestigePoints.Clear();
                            // All three slots are always stored, whatever their mission type, so
                            // every slot number SlotOf returns has an entry.
                            eItemID rType = (eItemID)Util.Int_TryParse(values[i++]);
                            int rRange = Util.Int_TryParse(values[i++]);
                            int rChance = Util.Int_TryParse(values[i++]);
                            int points = Util.Int_TryParse(values[i++]);
                            eItemID rType_2 = (eItemID)Util.Int_TryParse(values[i++]);
                            int rRange_2 = Util.Int_TryParse(values[i++]);
                            int rChance_2 = Util.Int_TryParse(values[i++]);
                            int points_2 = Util.Int_TryParse(values[i++]);
                            eItemID rType_3 = (eItemID)Util.Int_TryParse(values[i++]);
                            int rRange_3 = Util.Int_TryParse(values[i++]);
                            int rChance_3 = Util.Int_TryParse(values[i++]);
                            int points_3 = Util.Int_TryParse(values[i++]);

                            DReward rew = new DReward();
                            rew.AddItem(new DItem(rType, rRange), rChance);
                            DReward rew_2 = new DReward();
                            rew_2.AddItem(new DItem(rType_2, rRange_2), rChance_2);
                            DReward rew_3 = new DReward();
                            rew_3.AddItem(new DItem(rType_3, rRange_3), rChance_3);
                            rewards.Add(rew);
                            rewards.Add(rew_2);
                            rewards.Add(rew_3);

                            prestigePoints.Add(points);
                            prestigePoints.Add(points_2);
                            prestigePoints.Add(points_3);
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
    
    private int GetRequimentSortValue(RequirementType rT)
    {
        switch (rT)
        {
            case RequirementType.vehicle:
                return 0;
            case RequirementType.armor:
                return 1;
            case RequirementType.fuel:
                return 2;
            case RequirementType.weapon:
                return 3;
            case RequirementType.ammo:
                return 4;
            case RequirementType.damage:
                return 5;
            case RequirementType.cooldown:
                return 6;
        }
        return 0;
    }

    public override bool IsAvailable()
    {
        return isAvailable;
    }
    public override string GetTexturePath()
    {
        // Maps levelID back to the balance record number; levelID 40003 yields background 3.
        return "turretCardBackgrounds/Turret_card_background_" + (this.levelID - 40000);
    }
    public override DReward GetReward()
    {
        DReward reward = new DReward();
        // Missions with type None are not added, so each mission index is mapped back to its
        // reward slot.
        for (int i = 0; i < missions.Count; i++)
        {
            if (IsMissionFinished(i))
            {
                reward += rewards[SlotOf(i)];
            }
        }
        // Returns null rather than an empty reward when no finished mission contributed items.
        return reward.Items == null || reward.Items.Count == 0 ? null : reward; ;
    }
    public override int GetPrestigePointReward()
    {
        int points = 0;
        for (int i = 0; i < missions.Count; i++)
        {
            if (this.IsMissionFinished(i))
            {
                points += prestigePoints[SlotOf(i)];
            }
        }
        return points;
    }
    /// <summary>
    /// Counts one skull per finished mission, so unlike the reward methods it needs no slot lookup.
    /// </summary>
    public int GetSkullCount()
    {
        int skullsCount = 0;
        for (int i = 0; i < missions.Count; i++)
        {
            if (this.IsMissionFinished(i))
            {
                skullsCount += 1;
            }
        }
        return skullsCount;
    }
    public int SlotOf(int missionIndex)
    {
        // Falls back to the index itself when missionSlots has no entry for it, for example before
        // any balance record has been applied.
        return missionIndex < missionSlots.Count ? missionSlots[missionIndex] : missionIndex;
    }
    public List<DReward> GetRewards()
    {
        return rewards;
    }
    public override void OnEndGame()
    {
        base.OnEndGame();
        // Runs the base cleanup (weather and screen sleep) first, then destroys the headshot and
        // floating damage indicator pools.
        HeadshotIndicatorPool.instance.DestroySelf();
        FloatingDamageIndicatorPool.instance.DestroySelf();
        // If a supply crate exists and the run went beyond the stored maximum without any revive,
        // the maximum becomes the distance clamped to 700..3000: 1200 stays 1200 and 5000 becomes
        // 3000. Without a crate, or without a GameLogic instance, the maximum drops by 500.
        if (GameLogic.Instance != null && GameLogic.Instance.HasSupplyCrate())
        {
            if (User.CrateGenerateMaxDistance < GameLogic.Instance.Distance && GameLogic.Instance._reviveCount <= 0)
            {
                User.CrateGenerateMaxDistance = UnityEngine.Mathf.Clamp(GameLogic.Instance.Distance, 700f, 3000f);
            }
        }
        else
        {
            User.CrateGenerateMaxDistance -= 500f;
        }
    }

}
