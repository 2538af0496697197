/*
 * Describes one playable level or mode: its IDs and balance values, missions, requirements,
 * reward, prestige, and limits on usable vehicles and weapons. Per-run mission progress lives in
 * three-slot arrays (missionParams, missionParamsBeforeMatch, checkedNegativeMissions). These are
 * set from outside the class and read by the finished, failed and progress queries. For vehicles
 * and weapons, a non-empty explicit ID list takes precedence over the tier or collection list, and
 * an empty tier or collection list is filled with all values. Subclasses override virtual hooks
 * such as LoadLevelBalance, GetReward and OnEndGame, and OnStart and OnEndGame bracket a run.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMode
{
    public int levelID;
    [HideInInspector]
    public int LEVELID_GAMEMODE_OFFSET;
    public float zombieHP;
    public float damageMultiplier;
    public int roadID = 0;
    public eTier roadPatternTierID;
    public int roadPatternLevelID;
    public int scoreMultiplier;
    public eTier RequiredTier;
    public int RequiredLevel = 0;
    public List<Mission> missions;
    public List<Road.eID> FixRoadList;
    public MissionVehicle MissionVehicle;
    protected DReward _reward;
    public List<MissionRequirement> requirements;
    protected string name = string.Empty;
    protected string description = string.Empty;
    protected string failedText = string.Empty;
    public bool FuelEnabled = true;
    public bool IsLayZombieEnabled = true;
    public bool IsBeastModeEnabled = true;
    public bool IsWeaponEnabled = true;
    public bool IsZombieHPEnabled = true;

    public bool IsInverseControl = false;
    public eLevelMode LevelMode = eLevelMode.level;
    public bool IsNight = false;
    public eNewFeatureOnLevel newFeature = eNewFeatureOnLevel.none;
    public bool IsTurretMode { get { return LevelMode == eLevelMode.turret; } }
    public int Energy = 1;
    public int PrestigePoint = 1;
    public int skipPrice = 1;
    protected bool isEnded = false;
    protected bool isJustCompleted = false;
    public TurretModeData turretModeData;
    protected List<eTier> AvailableCarTier = new List<eTier>() { eTier.tier1 };
    protected List<int> AvailableCarIDs = new List<int>();
    protected List<eWeaponCollection> AvailableWeaponCollection = new List<eWeaponCollection>() { eWeaponCollection.rifle };
    protected List<int> AvailableWeaponIDs = new List<int>();
    public int skullCount = 0;
    public float ScoreBeforeStart;
    /// <summary>
    /// Read by IsMissionFinishedBeforeMatch in the same way that IsMissionFinished reads
    /// missionParams.
    /// </summary>
    public float[] missionParamsBeforeMatch = new float[3];
    /// <summary>
    /// Holds the current progress per mission index. All three arrays here have length 3, so
    /// mission indices must stay within 0..2.
    /// </summary>
    public float[] missionParams = new float[3];
    /// <summary>
    /// IsMissionFailed treats a flagged, unfinished mission as failed, with an exception for
    /// DontLoseArmor.
    /// </summary>
    public bool[] checkedNegativeMissions = new bool[3];

    /// <summary>
    /// Copies the requirements list, but the requirement objects themselves are shared. Falls back
    /// to Road.FixRoadList when no road list is given, allows only cars of the given tier, and
    /// allows every weapon collection except rifle_turret.
    /// </summary>
    public GameMode(eTier tier, int levelID, int levelIDGameModeOffset, int scoreMul, DReward reward, List<Mission> missions, List<Road.eID> fixRoadList = null, MissionVehicle vehicle = null, List<MissionRequirement> requirements = null,bool isNight = false)
    {
        this.tier = tier;
        this.missions = missions;
        this.scoreMultiplier = scoreMul;
        this._reward = reward;
        this.FixRoadList = fixRoadList != null ? fixRoadList : Road.FixRoadList;
        this.MissionVehicle = vehicle;
        this.levelID = levelID;
        this.LEVELID_GAMEMODE_OFFSET = levelIDGameModeOffset;
        this.requirements = requirements != null ? new List<MissionRequirement>(requirements) : null;
        this.name = string.Empty;
        this.description = string.Empty;
        this.failedText = string.Empty;
        this.FuelEnabled = true;
        this.IsNight = isNight;
        this.AvailableCarTier = new List<eTier>() { tier };
        this.AvailableWeaponCollection = new List<eWeaponCollection>();
        foreach (eWeaponCollection collection in System.Enum.GetValues(typeof(eWeaponCollection)))
        {
            if(collection != eWeaponCollection.rifle_turret)
            {
                AvailableWeaponCollection.Add(collection);
            }
        }
    }

    public string Name
    {
        get
        {
            // Falls back to the raw name when localization yields an empty string; Description and
            // FailedText have no such fallback.
            string localized = Localization.Localize(name);
            return localized != string.Empty ? localized : name;
        }
    }
    public string Description
    {
        get
        {
            return Localization.Localize(description);
        }
    }
    public string FailedText
    {
        get
        {
            return Localization.Localize(failedText);
        }
    }
    public bool IsMissionFinished(int idx)
    {
        // Needs positive progress at or above the target: a target of 500 with progress 520 counts
        // as finished, while progress 0 never counts, even when the target is 0. missionParams is
        // indexed first, so idx must be below 3.
        return missionParams[idx] > 0 && missions != null && missions.Count > idx && missions[idx].paramReach <= missionParams[idx];
    }
    public bool IsMissionFailed(int idx)
    {
        bool failed = false;
        // A flagged, unfinished mission fails. The exception is a DontLoseArmor mission with a
        // target above 1, which fails only while the distance has not passed its maxDistance.
        if (!IsMissionFinished(idx) && checkedNegativeMissions[idx])
        {
            if(missions[idx].type == Mission.eType.DontLoseArmor && missions[idx].paramReach > 1f)
            {
                if(MissionSystem.ingameParams.distance > missions[idx].maxDistance)
                {
                    failed = false;
                }
                else
                {
                    failed = true;
                }
            }
            else
            {
                failed = true;
            }
        }
        // Separately, an unfinished one-match mission with a positive maxDistance fails once the
        // distance passes it (maxDistance 1000 at distance 1200). This check sets failed even
        // where the DontLoseArmor exception left it false.
        if (!IsMissionFinished(idx) && missions[idx].maxDistance > 0 && MissionSystem.ingameParams.distance > missions[idx].maxDistance && missions[idx].isOneMatch)
        {
            failed = true;
        }
        return failed;
    }
    public bool IsMissionFinishedBeforeMatch(int level, int idx)
    {
        // Applies the same test as IsMissionFinished, but to missionParamsBeforeMatch; missions
        // must not be null here.
        return missionParamsBeforeMatch[idx] > 0 && missions.Count > idx && missions[idx].paramReach <= missionParamsBeforeMatch[idx];
    }
    public bool IsLastLevel()
    {
        // Treats a first mission of type NoMoreMissions as the last level; missions must hold at
        // least one entry.
        return missions[0].type == Mission.eType.NoMoreMissions;
    }
    public bool IsSkippableMission(int idx)
    {
        return missions[idx].type != Mission.eType.NoMoreMissions;
    }
    public float GetMissionProgress(int idx)
    {
        if (missionParams[idx] > 0 && missions.Count > idx && missions[idx].paramReach > 0)
        {
            // Returns progress divided by target, clamped to 0..1: 250 of 500 gives 0.5, and 600
            // of 500 gives 1.
            return Mathf.Clamp01(missionParams[idx] / missions[idx].paramReach);
        }
        return 0;
    }
    public Mission GetMission(Mission.eType type)
    {
        if (this.missions != null)
        {
            foreach (Mission m in this.missions)
            {
                if (m.type == type)
                {
                    return m;
                }
            }
        }
        return null;
    }
    public float GetProgress()
    {
        // Averages the per-mission progress, so 0.5 and 1 give 0.75; with no missions the result
        // stays 1.
        float result = 1;
        if (missions != null && missions.Count > 0)
        {
            result = 0;
            for (int i = 0; i < missions.Count; i++)
            {
                result += GetMissionProgress(i);
            }
            result = result / missions.Count;
        }
        return result;
    }
    public virtual float GetCashMultiplier()
    {
        return 1;
    }
    public virtual DReward GetReward()
    {
        return _reward;
    }
    public virtual void OnStart()
    {
        // Resets the per-run state and keeps the screen from sleeping during play; OnEndGame
        // restores the system setting.
        isEnded = false;
        isJustCompleted = false;
        skullCount = 0;
        ScoreBeforeStart = 0;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    public virtual bool IsAvailable()
    {
        return true;
    }
    public virtual void OnEndGame()
    {
        Weather.Instance.DeInit();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }
    public virtual void OnEvent(Mission.eType eventType, float param, bool isAddition)
    {
    }
    public virtual void OnDistanceTaken(float distance)
    {
    }
    public virtual bool LoadLevelBalance(string balanceString)
    {
        return true;
    }
    public virtual void RefreshActualLevel()
    {
    }
    public virtual bool IsCompletedBefore()
    {
        return false;
    }
    public virtual string GetTexturePath()
    {
        return string.Empty;
    }
    public virtual int GetPrestigePointReward()
    {
        return PrestigePoint;
    }
    public virtual void OnZombieKilled(int count)
    {

    }
    public virtual void OnBarrelsHit(int count)
    {

    }
    public virtual void OnBarrelsExplode(int count)
    {

    }
    public virtual void OnBarrelsDestroy(int count)
    {

    }
    public virtual void OnZombieShoot(int count)
    {
    }
    public virtual void OnCombo(int count)
    {
    }
    public virtual bool IsWeaponAvailable(WeaponDatas wd)
    {
        // A non-empty weapon-ID list decides on its own; otherwise the weapon's collection must
        // appear in the collection list.
        if(wd == null)
        {
            return false;
        }
        List<int> ids = GetAvailableWeaponIDs();
        if (ids != null && ids.Count > 0)
        {
            return ids.Contains(wd.partID);
        }
        return GetAvailableWeaponCollection().Contains(wd.collection);
    }
    public int GetFirstAvailableWeapon(List<int> expect = null)
    {
        // Returns the first allowed ID not in expect. When there are no IDs, or all of them are
        // excluded, it asks the user for the best weapon across the allowed collections.
        List<int> ids = GetAvailableWeaponIDs();
        if (ids != null && ids.Count > 0)
        {
            foreach (int singleId in ids)
            {
                if (expect == null || !expect.Contains(singleId))
                {
                    return singleId;
                }
            }
        }
        List<eWeaponCollection> collections = GetAvailableWeaponCollection();
        return User.Me.GetBestWeaponForCollection(collections, expect);
    }
    public List<eWeaponCollection> GetAvailableCollections()
    {
        List<int> ids = GetAvailableWeaponIDs();
        if (ids != null && ids.Count > 0)
        {
            // With explicit IDs, only the collection of the first ID's weapon is reported,
            // provided its data exists.
            WeaponDatas wd = WeaponDatas.GetDatas(ids[0]);
            if(wd != null)
            {
                return new List<eWeaponCollection>() { wd.collection };
            }
        }
        return GetAvailableWeaponCollection();
    }
    public virtual void SetAvailableWeaponCollection(eWeaponCollection collection)
    {
        // Values of zero or below leave the current list unchanged.
        if (collection > 0)
        {
            AvailableWeaponCollection = new List<eWeaponCollection>() { collection };
        }
    }
    public virtual List<eWeaponCollection> GetAvailableWeaponCollection()
    {
        // Repairs a null or empty list by filling it with every collection, rifle_turret included,
        // so an empty list means no limit. The stored list itself is returned and changed.
        if (AvailableWeaponCollection == null)
        {
            AvailableWeaponCollection = new List<eWeaponCollection>();
        }
        if (AvailableWeaponCollection.Count == 0)
        {
            foreach (eWeaponCollection collection in System.Enum.GetValues(typeof(eWeaponCollection)))
            {
                AvailableWeaponCollection.Add(collection);
            }
        }
        return AvailableWeaponCollection;
    }
    public virtual void SetAvailableWeaponIDs(int weaponID)
    {
        // Replaces any earlier IDs; this single ID then overrides the collection list in
        // IsWeaponAvailable.
        AvailableWeaponIDs = new List<int>() { weaponID };
    }
    public virtual List<int> GetAvailableWeaponIDs()
    {
        return AvailableWeaponIDs;
    }

    public virtual bool IsVehicleAvailable(VehicleDatas vd)
    {
        if (vd == null)
        {
            return false;
        }
        // Mirrors the weapon check: a non-empty car-ID list decides on its own; otherwise the
        // vehicle's tier must be allowed.
        List<int> ids = GetAvailableCarIDs();
        if (ids != null && ids.Count > 0)
        {
            return ids.Contains(vd.vehicleID);
        }
        return GetAvailableCarTier().Contains(vd.tier);
    }
    public int GetFirstAvailableCar(List<int> expect = null)
    {
        // Returns the first car ID not in expect, or else the user's best vehicle across the
        // allowed tiers.
        List<int> ids = GetAvailableCarIDs();
        if (ids != null && ids.Count > 0)
        {
            foreach (int singleId in ids)
            {
                if (expect == null || !expect.Contains(singleId))
                {
                    return singleId;
                }
            }
        }
        List<eTier> tiers = GetAvailableCarTier();
        return User.Me.GetBestVehicleForTier(tiers, expect);
    }
    public List<eTier> GetAvailableTiers()
    {
        List<int> ids = GetAvailableCarIDs();
        if (ids != null && ids.Count > 0)
        {
            VehicleDatas vd = VehicleDatas.GetVehicleDatas(ids[0]);
            if(vd != null)
            {
                return new List<eTier>() { vd.tier };
            }
        }
        return GetAvailableCarTier();
    }
    public virtual void SetAvailableCarTier(eTier tier)
    {
        if (tier > 0)
        {
            AvailableCarTier = new List<eTier>() { tier };
        }
    }
    public virtual List<eTier> GetAvailableCarTier()
    {
        if(AvailableCarTier == null)
        {
            AvailableCarTier = new List<eTier>();
        }
        // An empty tier list is filled with tier1 to tier4.
        if (AvailableCarTier.Count == 0)
        {
            AvailableCarTier.AddRange(new List<eTier>() { eTier.tier1, eTier.tier2, eTier.tier3, eTier.tier4 });
        }
        return AvailableCarTier;
    }
    public virtual void SetAvailableCarIDs(int vehicleId)
    {
        AvailableCarIDs = new List<int>() { vehicleId };
    }
    public virtual List<int> GetAvailableCarIDs()
    {
        return AvailableCarIDs;
    }
    public virtual void AddSkull(eItemID itemID, int count)
    {
        // Adds count whatever the item ID is.
        skullCount += count;
    }
    public bool IsJustCompleted
    {
        get { return isJustCompleted; }
        set
        {
            isJustCompleted = value;
        }
    }
    public float BestScore
    {
        // Stored per levelID under the key "gm_bs_" + levelID, with a default of 0; the setter
        // saves PlayerPrefs at once.
        get { return PlayerPrefs.GetFloat("gm_bs_" + this.levelID, 0); }
        set { PlayerPrefs.SetFloat("gm_bs_" + this.levelID, value); PlayerPrefs.Save(); }
    }

    /// <summary>
    /// Проверяет можно ли всспользовать данный режим игры. Те возможно не хватает нужного прогресса
    /// </summary>
    public bool IsUnlocked()
    {
        // RequiredLevel must be strictly below the level GetActualmissionLevel returns for
        // RequiredTier; RequiredLevel 5 needs 6.
        return User.Me.IsTierAvalilable(tier) &&
                RequiredLevel < User.Me.GetActualmissionLevel(RequiredTier);
    }
    
    /// <summary>
    /// The constructor overwrites this default and also uses it as the only allowed car tier.
    /// </summary>
    public eTier tier = eTier.tier1;
    public List<MissionRequirement> GetMissionRequirements()
    {
        // Builds a new list that holds the same requirement objects, so Reset and Set change the
        // shared instances.
        List<MissionRequirement> reqs = new List<MissionRequirement>();
        if (requirements != null)
        {
            foreach (MissionRequirement r in requirements)
            {
                reqs.Add(r);
            }
            foreach (MissionRequirement r in reqs)
            {
                // Every requirement is reset. Set is called only when some of its listed missions
                // are unfinished and this is not the last level. Even so, every requirement stays
                // in the returned list.
                r.Reset();
                if (r.missionIDs != null && r.missionIDs.Count > 0)
                {

                    // Counts down once per listed mission that is finished; negative IDs never
                    // count. missionIDs [0, 2] with both missions finished reaches 0.
                    int missionCount = r.missionIDs.Count;
                    foreach (int id in r.missionIDs)
                    {
                        if (id >= 0 && IsMissionFinished(id))
                        {
                            missionCount--;
                        }
                    }
                    if (missionCount == 0)
                        continue; //Это требование уже выполнено
                }
                if (IsLastLevel())
                    continue; //последний уровень не показывать требовалки
                if (!r.Set(this))
                    continue; //Не надо показывать достигнутые требования 
            }

        }
        return reqs;
    }
}
