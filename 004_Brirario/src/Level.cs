/*
 * Loads and describes regular campaign levels. LoadLevelBalanceLevel splits a balance text into
 * records kept in balanceStrings and removes earlier Level entries from
 * MissionSystem.MissionLevels, leaving other modes in place. It then appends one new Level for
 * each 41-field record. Levels are numbered from 1 within each tier in record order. Some
 * requirement values left at 0 reuse the value from the previous record of the same tier.
 * GetReward combines the stored balance reward with unlocks found in global vehicle, weapon, mode
 * and feature tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Level : GameMode
{
    /// <summary>
    /// Holds one '#'-split field array per ';' record of the last balance text; rebuilt by
    /// RerfeshBalanceStrings.
    /// </summary>
    public static List<string[]> balanceStrings = new List<string[]>();
    public float startPoint = 0;
    /// <summary>
    /// Passes levelID 0 and offset 0; the loader assigns levelID afterwards.
    /// </summary>
    public Level(eTier tier, TurretModeData turretModeData = null, bool isNight = false, float startPoint = 0, string name = "") : base(tier, 0, 0, 0, null, null, null, null,null, isNight)
    {
        this.LevelMode = eLevelMode.level;
        this.name = name;
        this.turretModeData = turretModeData;
        this.startPoint = startPoint;
    }

    public static void RerfeshBalanceStrings(string balanceString)
    {
        balanceStrings.Clear();
        string[] strings = balanceString.Replace("%", string.Empty).Trim().Split(';');
        foreach (string str in strings)
        {
            // An empty record becomes a one-field array, which the loader skips.
            string[] singleString = str.Trim().Split('#');
            if (singleString != null)
            {
                balanceStrings.Add(singleString);
            }
        }
    }

    private static bool IsGameModeLevel(GameMode gm)
    {
        // Serves as the predicate for RemoveAll, so reloading drops only Level entries.
        return gm is Level;
    }

    /// <summary>
    /// Returns false at the first record that has more than one field but not exactly 41. Levels
    /// added before that record stay registered, and later records are not read. Otherwise it
    /// returns true, even when there are no records.
    /// </summary>
    public static bool LoadLevelBalanceLevel(string balacneString)
    {
        RerfeshBalanceStrings(balacneString);

        MissionSystem.MissionLevels.RemoveAll(IsGameModeLevel);

        if (balanceStrings != null)
        {
            Dictionary<eTier, int> dic_level = new Dictionary<eTier, int>(new eTierComparer());
            float prevMissionParam1 = 0; //value container for levels 2-N
            float prevMissionParam2 = 0;
            float prevMissionParam3 = 0;
            float prevMissionParam4 = 0;
            eTier prevTier = eTier.none;
            foreach (string[] s in balanceStrings)
            {
                string[] values = s;
                if (values != null && values.Length > 1)
                {
                    // The 41 fields are: tier, car ID, 8 level values, 3 × 6 mission fields, 7
                    // requirement values, coin, gold, item, range, chance and prestige points.
                    if (values.Length == 41)
                    {
                        int i = 0;
                        eTier bTier = (eTier)Util.Int_TryParse(values[i++]);
                        int carID = Util.Int_TryParse(values[i++]);
                        // Tier 0 with a car ID gives the pseudo-tier eTier.vehicle + carID, so
                        // each such car gets its own level numbering.
                        if (bTier == 0 && carID != -1)
                        {
                            bTier = eTier.vehicle + carID;
                        }
                        if (!dic_level.ContainsKey(bTier))
                        {
                            dic_level.Add(bTier, 0);
                        }
                        // Counts per tier: three tier1 records become tier1 levels 1, 2 and 3,
                        // even if other tiers appear between them.
                        dic_level[bTier]++;
                        // Carried values reset whenever the tier differs from the previous
                        // record's tier, so interleaved tiers do not carry values over to each
                        // other.
                        if (bTier != prevTier)
                        {
                            prevTier = bTier;
                            prevMissionParam1 = 0;
                            prevMissionParam2 = 0;
                            prevMissionParam3 = 0;
                            prevMissionParam4 = 0;
                        }

                        Level newLevel = new Level(bTier);
                        newLevel.levelID = dic_level[bTier];
                        // The level allows only its own tier, and only the given car when one is
                        // set.
                        newLevel.AvailableCarTier = new List<eTier>() { bTier };
                        newLevel.AvailableCarIDs = new List<int>();
                        if (carID != -1)
                        {
                            newLevel.AvailableCarIDs.Add(carID);
                        }
                        newLevel.scoreMultiplier = Util.Int_TryParse(values[i++]);
                        newLevel.skipPrice = Util.Int_TryParse(values[i++]);
                        newLevel.Energy = Util.Int_TryParse(values[i++]);
                        // Percent fields: 120 becomes 1.2.
                        newLevel.zombieHP = Util.Float_TryParse(values[i++]) / 100f;
                        newLevel.damageMultiplier = Util.Float_TryParse(values[i++]) / 100f;
                        newLevel.roadID = Util.Int_TryParse(values[i++]);
                        newLevel.roadPatternTierID = (eTier)Util.Int_TryParse(values[i++]);
                        newLevel.roadPatternLevelID = Util.Int_TryParse(values[i++]);
                        // Uses the road list registered for roadID, or the default list.
                        newLevel.FixRoadList = MissionSystem.FixRoadLists.ContainsKey(newLevel.roadID) ? MissionSystem.FixRoadLists[newLevel.roadID] : Road.FixRoadList;

                        if (newLevel.missions == null)
                        {
                            newLevel.missions = new List<Mission>();
                        }
                        newLevel.missions.Clear();
                        for (int m = 0; m < 3; m++)
                        {
                            // Each slot always consumes six fields. None slots add no mission, so
                            // the indices of later missions shift down.
                            Mission.eType type = (Mission.eType)Util.Int_TryParse(values[i++]);
                            float paramReach = Util.Float_TryParse(values[i++]);
                            bool isOneMatch = Util.Int_TryParse(values[i++]) == 1;
                            int maxDistance = Util.Int_TryParse(values[i++]);
                            int vehicleID = Util.Int_TryParse(values[i++]);
                            bool isPenalty = Util.Int_TryParse(values[i++]) == 1;
                            if (type != Mission.eType.None)
                            {
                                Mission prepared = new Mission(type, paramReach, isOneMatch, maxDistance, vehicleID, isPenalty);
                                newLevel.missions.Add(prepared);
                            }
                        }
                        if (newLevel.requirements == null)
                        {
                            newLevel.requirements = new List<MissionRequirement>();
                        }
                        newLevel.requirements.Clear();
                        // Collects the indices of shooting missions in the final missions list and
                        // passes them to the ammo and weapon requirements. GetMissionRequirements
                        // then skips those requirements once all of those missions are finished.
                        List<int> shootingMissionIDs = new List<int>();
                        for (int n = 0; n < newLevel.missions.Count; n++)
                        {
                            if (newLevel.missions[n].IsShootingMission())
                            {
                                shootingMissionIDs.Add(n);
                            }
                        }
                        // Fuel, armor, cooldown and vehicle values of 0 reuse the previous
                        // record's value within the tier, so fuel 100, 0, 0, 150 gives 100, 100,
                        // 100, 150. Ammo, damage and weapon values do not carry over. Only
                        // positive values add a requirement.
                        float p = 0;
                        p = Util.Int_TryParse(values[i++]);
                        if (p == 0)
                            p = prevMissionParam1;
                        prevMissionParam1 = p;
                        if (p > 0)
                        {
                            newLevel.requirements.Add(new MissionRequirement(RequirementType.fuel, p));
                        }
                        p = Util.Int_TryParse(values[i++]);
                        if (p == 0)
                            p = prevMissionParam2;
                        prevMissionParam2 = p;
                        if (p > 0)
                        {
                            newLevel.requirements.Add(new MissionRequirement(RequirementType.armor, p));
                        }
                        p = Util.Int_TryParse(values[i++]);
                        if (p > 0)
                        {
                            newLevel.requirements.Add(new MissionRequirement(RequirementType.ammo, p, shootingMissionIDs));
                        }
                        p = Util.Int_TryParse(values[i++]);
                        if (p > 0)
                        {
                            newLevel.requirements.Add(new MissionRequirement(RequirementType.damage, p));
                        }
                        p = Util.Int_TryParse(values[i++]);
                        if (p == 0)
                            p = prevMissionParam3;
                        prevMissionParam3 = p;
                        if (p > 0)
                        {
                            newLevel.requirements.Add(new MissionRequirement(RequirementType.cooldown, p));
                        }

                        p = Util.Int_TryParse(values[i++]);
                        if (p == 0)
                            p = prevMissionParam4;
                        prevMissionParam4 = p;
                        if (p > 0)
                        {
                            newLevel.requirements.Add(new MissionRequirement(RequirementType.vehicle, p));
                        }

                        p = Util.Int_TryParse(values[i++]);
                        if (p > 0)
                        {
                            newLevel.requirements.Add(new MissionRequirement(RequirementType.weapon, p, shootingMissionIDs));
                        }

                        // Orders the requirements vehicle, armor, fuel, weapon, ammo, damage,
                        // cooldown.
                        newLevel.requirements.Sort(
                            (a, b) => { return newLevel.GetRequimentSortValue(a.rType).CompareTo(newLevel.GetRequimentSortValue(b.rType)); });

                        if (newLevel._reward == null)
                        {
                            newLevel._reward = new DReward();
                        }
                        // Adds the coin and gold amounts, then one item with its range and
                        // weighted chance.
                        newLevel._reward.Clear();
                        newLevel._reward.AddItem(new DItem(eItemID.coin), Util.Int_TryParse(values[i++]));
                        newLevel._reward.AddItem(new DItem(eItemID.gold), Util.Int_TryParse(values[i++]));
                        eItemID eiditem = (eItemID)Util.Int_TryParse(values[i++]);
                        int pointsRange = Util.Int_TryParse(values[i++]);
                        int pointsChance = Util.Int_TryParse(values[i++]);

                        newLevel._reward.AddItem(new DItem(eiditem, pointsRange), pointsChance);
                        newLevel.PrestigePoint = Util.Int_TryParse(values[i++]);

                        MissionSystem.MissionLevels.Add(newLevel);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Any type not listed sorts as 0, together with vehicle.
    /// </summary>
    public int GetRequimentSortValue(RequirementType rT)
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

    /// <summary>
    /// Copies the stored reward into a new DReward so that later additions never change _reward. It
    /// then adds a tier unlock, new game modes, vehicles, weapons and feature unlocks tied to this
    /// tier and level.
    /// </summary>
    public override DReward GetReward()
    {
        int localLevelID = this.levelID;
        DReward rew = new DReward();
        if (this._reward != null)
        {
            foreach (var item in this._reward.Items)
            {
                rew.AddItem(item.Key, item.Value);
            }
        }
        eTier unlockTier = User.GetUnlockedTier(this.tier, this.levelID);
        if (unlockTier != eTier.none)
        {
            // A Value of 0 is the not-yet-added test used for every single-entry unlock; the tier
            // item uses the tier number as its amount.
            if (rew.GetItem(eItemID.tier).Value == 0)
            {
                rew.AddItem(new DItem(eItemID.tier, (int)unlockTier), (int)unlockTier);
            }
        }

        //найдем новые регимы. они только открываются при последовательном прохождении игры
        foreach (GameMode gm in MissionSystem.MissionLevels)
        {
            if (gm != null)
            {
                // For each mode kind, only the first available mode whose required tier and level
                // equal this level is added, with its levelID as the amount.
                if (gm.LevelMode == eLevelMode.challenge && gm.RequiredLevel == localLevelID && gm.RequiredTier == this.tier && gm.IsAvailable())
                {
                    if (rew.GetItem(eItemID.gameMode_challenge).Value == 0)
                    {
                        rew.AddItem(new DItem(eItemID.gameMode_challenge, gm.levelID), gm.levelID);
                    }
                }
                if (gm.LevelMode == eLevelMode.endurance && gm.RequiredLevel == localLevelID && gm.RequiredTier == this.tier && gm.IsAvailable())
                {
                    if (rew.GetItem(eItemID.gameMode_endurance).Value == 0)
                    {
                        rew.AddItem(new DItem(eItemID.gameMode_endurance, gm.levelID), gm.levelID);
                    }
                }
                if (gm.LevelMode == eLevelMode.explore && gm.RequiredLevel == localLevelID && gm.RequiredTier == this.tier && gm.IsAvailable())
                {
                    if (rew.GetItem(eItemID.gameMode_explore).Value == 0)
                    {
                        rew.AddItem(new DItem(eItemID.gameMode_explore, gm.levelID), gm.levelID);
                    }
                }
                if (gm.LevelMode == eLevelMode.turret && gm.RequiredLevel == localLevelID && gm.RequiredTier == this.tier && gm.IsAvailable())
                {
                    if (rew.GetItem(eItemID.gameMode_turret).Value == 0)
                    {
                        rew.AddItem(new DItem(eItemID.gameMode_turret, gm.levelID), gm.levelID);
                    }
                }
            }
        }

        //найдем доступные машины
        foreach (VehicleDatas vd in VehicleDatas.datas)
        {
            // Adds every vehicle tied to this level and tier that is enabled at server time and
            // not owned, one of each.
            if (vd.requiredLevelId == localLevelID && vd.tier == tier && vd.IsEnabled(ServerCommunication.Instance.GetServerTime()) && !User.Me.Inventory.HasVehicle(vd.vehicleID))
            {
                rew.AddItem(new DVehicle(vd.vehicleID), 1);
            }
        }

        //найдем доступные пушки
        List<WeaponDatas> sortedWD = WeaponDatas.GetSortedWeaponList();
        foreach (WeaponDatas wd in sortedWD)
        {
            // Works the same way for weapons, in sorted order, and also requires the weapon to be
            // published; each new weapon is built with zero arguments and an empty socket
            // dictionary.
            if (wd.requiredLevelId == localLevelID && wd.requiredTier == tier && !User.Me.Inventory.HasWeapon(wd.partID) && wd.IsEnabled(ServerCommunication.Instance.GetServerTime()) && wd.IsPublished())
            {
                rew.AddItem(new DWeapon(wd.partID, 0, 0, 0, new Dictionary<int, DSocketable>()), 1);
            }
        }

        // Fixed feature unlocks: forge at the tutorial level of tier1, then PvP, guild, bounty and
        // car series at their configured tier and level. PvP and guild are added only when
        // enabled.
        if (tier == eTier.tier1 && levelID == GameDatas.FORGE_TUTORIAL_LEVEL)
        {
            if (rew.GetItem(eItemID.forge).Value == 0)
            {
                rew.AddItem(new DItem(eItemID.forge, 0), 1);
            }
        }

        if (GameDatas.PVP_ENABLED && tier == GameDatas.PVP_UNLOCK_LEVEL.tier && levelID == GameDatas.PVP_UNLOCK_LEVEL.levelID)
        {
            if (rew.GetItem(eItemID.gameMode_pvp).Value == 0)
            {
                rew.AddItem(new DItem(eItemID.gameMode_pvp, 0), 1);
            }
        }

        if (GameDatas.GUILD_ENABLED && GameDatas.GUILD_WAR_ENABLED && tier == GameDatas.GUILD_UNLOCK_LEVEL.tier && levelID == GameDatas.GUILD_UNLOCK_LEVEL.levelID)
        {
            if (rew.GetItem(eItemID.guild).Value == 0)
            {
                rew.AddItem(new DItem(eItemID.guild, 0), 1);
            }
        }

        if (tier == GameDatas.BOUNTY_UNLOCK_LEVEL.tier && levelID == GameDatas.BOUNTY_UNLOCK_LEVEL.levelID)
        {
            if (rew.GetItem(eItemID.bountySystem).Value == 0)
            {
                rew.AddItem(new DItem(eItemID.bountySystem, 0), 1);
            }
        }

        if (tier == GameDatas.CARSERIES_UNLOCK_LEVEL.tier && levelID == GameDatas.CARSERIES_UNLOCK_LEVEL.levelID)
        {
            if (rew.GetItem(eItemID.car_series).Value == 0)
            {
                rew.AddItem(new DItem(eItemID.car_series, 0), 1);
            }
        }


        return rew;
    }

    public override bool IsCompletedBefore()
    {
        // Levels below the user's current level for this tier count as completed: a current level
        // of 5 marks levels 1 to 4.
        return levelID < User.Me.GetActualmissionLevel(tier);
    }
    public override void OnEndGame()
    {
        // Applies the same supply-crate rule as turret mode. A crate run beyond the stored maximum
        // without revives raises the maximum to the distance clamped to 700..3000; otherwise the
        // maximum drops by 500.
        base.OnEndGame();
        if (GameLogic.Instance.HasSupplyCrate())
        {
            if (User.CrateGenerateMaxDistance < GameLogic.Instance.Distance && GameLogic.Instance._reviveCount <= 0)
            {
                User.CrateGenerateMaxDistance = Mathf.Clamp(GameLogic.Instance.Distance, 700f, 3000f);
            }
        }
        else
        {
            User.CrateGenerateMaxDistance -= 500f;
        }
    }
}
