using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The playable levels and their mission progress. MissionLevels holds every story level and
/// game-mode level, read from the balance text the first time it is needed after a new balance
/// arrived. OnEvent feeds a game event to the missions of the level being played (only inside a
/// mission's distance window when checkRange is set; a negative value marks a "don't" mission as
/// broken) and to the quests. A run that finishes every mission of a story level raises the
/// player's mission level and leaves a level-up for the menus to show.
/// </summary>
public static class MissionSystem
{
    /// <summary>
    /// Positions of the level tables among the balance text's "|||" sections (CGame.eBalanceType
    /// level, endurance, challange and turret as the balance lays them out; explore locations and
    /// road lists follow the last table, items).
    /// </summary>
    public const int SECTION_LEVELS = 6;
    public const int SECTION_ENDURANCE = 12;
    public const int SECTION_CHALLENGE = 13;
    public const int SECTION_TURRET = 16;
    public const int SECTION_EXPLORE = 22;
    public const int SECTION_ROADS = 23;

    public class IngameParams
    {
        public float distance;
    }

    public static IngameParams ingameParams = new IngameParams();

    public static bool eventEnabled = true;

    public static bool needToHandleLevelUp = false;
    public static eTier needToHandleLevelUp_Tier = eTier.none;
    public static int needToHandleLevelUp_LevelID = -1;

    private static bool isUserGetRewardButLeveUpNotReset = false;

    /// <summary>
    /// Set once the level-up reward has been shown; the pending level-up is then handled.
    /// </summary>
    public static bool IsUserGetRewardButLeveUpNotReset
    {
        get { return isUserGetRewardButLeveUpNotReset; }
        set
        {
            isUserGetRewardButLeveUpNotReset = value;
            if (value)
            {
                needToHandleLevelUp = false;
            }
        }
    }

    public static Dictionary<int, List<Road.eID>> FixRoadLists = new Dictionary<int, List<Road.eID>>();

    private static List<GameMode> missionLevels = new List<GameMode>();
    private static string loadedBalance = null;

    public static List<GameMode> MissionLevels
    {
        get
        {
            string balance = Balance.Instance.BalanceString;
            if (!string.IsNullOrEmpty(balance) && !ReferenceEquals(balance, loadedBalance))
            {
                loadedBalance = balance;
                LoadBalance(balance);
            }
            return missionLevels;
        }
    }

    /// <summary>
    /// Builds every level from the balance text (sections as in SECTION_*). Rows of each table
    /// are ';' separated, fields '#' separated.
    /// </summary>
    public static void LoadBalance(string balanceString)
    {
        loadedBalance = balanceString;
        missionLevels.Clear();

        string[] sections = balanceString.Split(new string[] { "|||" }, StringSplitOptions.None);

        FixRoadLists.Clear();
        if (sections.Length > SECTION_ROADS)
        {
            // roadID#eID,eID,...
            foreach (string row in sections[SECTION_ROADS].Trim().Split(';'))
            {
                string[] values = row.Trim().Split('#');
                if (values.Length != 2)
                    continue;

                List<Road.eID> roads = new List<Road.eID>();
                foreach (string id in values[1].Split(','))
                {
                    if (id.Trim() != string.Empty)
                        roads.Add((Road.eID)Util.Int_TryParse(id));
                }
                FixRoadLists[Util.Int_TryParse(values[0])] = roads;
            }
        }

        if (sections.Length > SECTION_LEVELS)
        {
            Level.LoadLevelBalanceLevel(sections[SECTION_LEVELS]);
        }
        if (sections.Length > SECTION_TURRET)
        {
            foreach (int id in GetRowIDs(sections[SECTION_TURRET], 27))
            {
                GMTurret gm = new GMTurret(eTier.gm_turret, 40000 + id);
                gm.LoadLevelBalance(sections[SECTION_TURRET]);
                missionLevels.Add(gm);
            }
        }
        if (sections.Length > SECTION_CHALLENGE)
        {
            foreach (int id in GetRowIDs(sections[SECTION_CHALLENGE], 25))
            {
                GMChallenge gm = new GMChallenge(eTier.gm_challenge, GMChallenge.LEVELID_OFFSET + id);
                gm.LoadLevelBalance(sections[SECTION_CHALLENGE]);
                missionLevels.Add(gm);
            }
        }
        if (sections.Length > SECTION_ENDURANCE)
        {
            foreach (int id in GetRowIDs(sections[SECTION_ENDURANCE], 22))
            {
                GMEndurance gm = new GMEndurance(eTier.gm_endurance, GMEndurance.LEVELID_OFFSET + id);
                gm.LoadLevelBalance(sections[SECTION_ENDURANCE]);
                missionLevels.Add(gm);
            }
        }
        if (sections.Length > SECTION_EXPLORE)
        {
            // id#requiredTier#requiredLevel#name#description#mysteryBoxID#time#chance
            foreach (string row in sections[SECTION_EXPLORE].Replace("%", string.Empty).Trim().Split(';'))
            {
                string[] v = row.Trim().Split('#');
                if (v.Length != 8)
                    continue;

                missionLevels.Add(new GMExplore(eTier.gm_explore, Util.Int_TryParse(v[0]), (eTier)Util.Int_TryParse(v[1]), Util.Int_TryParse(v[2]),
                    v[3], v[4], Util.Int_TryParse(v[5]), Util.Float_TryParse(v[6]), Util.Float_TryParse(v[7]), Vector2.zero));
            }
        }
    }

    private static List<int> GetRowIDs(string section, int fieldCount)
    {
        List<int> ids = new List<int>();
        foreach (string row in section.Replace("%", string.Empty).Trim().Split(';'))
        {
            string[] values = row.Trim().Split('#');
            if (values.Length == fieldCount && values[0].Trim() != string.Empty)
            {
                ids.Add(Util.Int_TryParse(values[0]));
            }
        }
        return ids;
    }

    public static GameMode GetLevel(eTier tier, int levelID)
    {
        if (tier == eTier.gm_pvp)
            return PvPManager.gameMode;
        if (tier == eTier.gm_guild)
            return GuildManager.gameMode;

        foreach (GameMode gm in MissionLevels)
        {
            if (gm.tier == tier && gm.levelID == levelID)
                return gm;
        }
        return null;
    }

    public static List<T> GetLevels<T>() where T : GameMode
    {
        List<T> list = new List<T>();
        foreach (GameMode gm in MissionLevels)
        {
            if (gm is T)
                list.Add((T)gm);
        }
        return list;
    }

    public static int GetLevelCountInTier(eTier tier)
    {
        int count = 0;
        foreach (GameMode gm in MissionLevels)
        {
            if (gm is Level && gm.tier == tier)
                count++;
        }
        return count;
    }

    public static bool IsGameModeEnabled(eLevelMode mode)
    {
        return GetFirstUnlockedGameMode(mode) != null;
    }

    public static GameMode GetFirstUnlockedGameMode(eLevelMode mode)
    {
        return GetFirstUnlockedGameMode(new List<eLevelMode>() { mode });
    }

    /// <summary>
    /// The first level, in table order, of one of the modes that is unlocked and available.
    /// </summary>
    public static GameMode GetFirstUnlockedGameMode(List<eLevelMode> modes)
    {
        foreach (GameMode gm in MissionLevels)
        {
            if (modes.Contains(gm.LevelMode) && gm.IsAvailable() && gm.IsUnlocked())
                return gm;
        }
        return null;
    }

    /// <summary>
    /// The level before gm in the same mode and tier.
    /// </summary>
    public static GameMode GetPreviousGameMode(GameMode gm)
    {
        GameMode previous = null;
        foreach (GameMode m in MissionLevels)
        {
            if (m == gm)
                return previous;
            if (m.LevelMode == gm.LevelMode && m.tier == gm.tier)
                previous = m;
        }
        return null;
    }

    public static List<GMExplore> GetAllExploreLevelByReward(List<eItemID> items)
    {
        List<GMExplore> list = new List<GMExplore>();
        foreach (GMExplore gm in GetLevels<GMExplore>())
        {
            DMysteryBox box = MysteryBoxDatas.GetMysteryBoxData(gm.RewardMysteryID);
            if (box == null)
                continue;
            foreach (eItemID id in items)
            {
                if (box.GetItemChance(id) > 0)
                {
                    list.Add(gm);
                    break;
                }
            }
        }
        return list;
    }

    public static List<GMChallenge> GetAllChallengeLevelByReward(List<eItemID> items)
    {
        List<GMChallenge> list = new List<GMChallenge>();
        foreach (GMChallenge gm in GetLevels<GMChallenge>())
        {
            foreach (DReward r in gm.GetRewards())
            {
                if (r != null && r.HasItems(items))
                {
                    list.Add(gm);
                    break;
                }
            }
        }
        return list;
    }

    public static List<GMTurret> GetAllTurretLevelByReward(List<eItemID> items)
    {
        List<GMTurret> list = new List<GMTurret>();
        foreach (GMTurret gm in GetLevels<GMTurret>())
        {
            foreach (DReward r in gm.GetRewards())
            {
                if (r != null && r.HasItems(items))
                {
                    list.Add(gm);
                    break;
                }
            }
        }
        return list;
    }

    /// <summary>
    /// The level being played, or the one selected to play next.
    /// </summary>
    public static GameMode GetActualGameMode()
    {
        if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null)
            return GameLogic.Instance.gameMode;
        return GetLevel(User.LastSelectedTier, User.LastSelectedLevelId);
    }

    public static void OnEvent(Mission.eType type, float param = 1f, bool isAddition = true, bool checkRange = true)
    {
        GameMode gm = GetActualGameMode();
        if (gm != null && gm.missions != null)
        {
            for (int i = 0; i < gm.missions.Count && i < gm.missionParams.Length; i++)
            {
                Mission m = gm.missions[i];
                if (m.type != type)
                    continue;
                if (checkRange && (!m.IsStarted() || (m.maxDistance > 0 && m.IsEnded())))
                    continue;
                if (m.inBeastMode && (GameLogic.Instance == null || GameLogic.Instance.vehicle == null || !GameLogic.Instance.vehicle.vehiclePhysics.IsInBeastMode))
                    continue;

                if (param < 0)
                {
                    gm.checkedNegativeMissions[i] = true;
                }
                else if (isAddition)
                {
                    gm.missionParams[i] += param;
                }
                else
                {
                    // A value that carries over runs keeps its best.
                    gm.missionParams[i] = m.isOneMatch ? param : Mathf.Max(gm.missionParams[i], param);
                }
            }
            gm.OnEvent(type, param, isAddition);
        }

        if (param > 0)
        {
            QuestSystem.OnEvent(type, param, isAddition);
        }
    }

    public static void OnEvent(Mission.eType type, int param, bool isAddition = true, bool checkRange = true)
    {
        OnEvent(type, (float)param, isAddition, checkRange);
    }

    /// <summary>
    /// Whether the level being played has a mission of this type whose distance window reaches
    /// the span from..to (-1 leaves that end open).
    /// </summary>
    public static bool HasMissionType(Mission.eType type, float from, float to)
    {
        GameMode gm = GetActualGameMode();
        if (gm == null || gm.missions == null)
            return false;

        foreach (Mission m in gm.missions)
        {
            if (m.type != type)
                continue;
            if (from >= 0 && m.maxDistance > 0 && from > m.maxDistance)
                continue;
            if (to >= 0 && to < m.minDistance)
                continue;
            return true;
        }
        return false;
    }

    public static string ToStringParamProgress(int idx)
    {
        GameMode gm = GetActualGameMode();
        if (gm == null || gm.missions == null || idx >= gm.missions.Count)
            return string.Empty;

        Mission m = gm.missions[idx];
        return m.ToStringParam(Mathf.Min(gm.missionParams[idx], m.paramReach)) + "/" + m.ToStringParam(m.paramReach);
    }

    /// <summary>
    /// Before a run: the progress so far is kept to fall back on, and the one-match missions
    /// start over.
    /// </summary>
    public static void OnResetLastMatchData()
    {
        ingameParams = new IngameParams();

        GameMode gm = GetActualGameMode();
        if (gm == null)
            return;

        for (int i = 0; i < gm.missionParams.Length; i++)
        {
            bool oneMatch = gm.missions != null && i < gm.missions.Count && gm.missions[i].isOneMatch;
            if (oneMatch && !gm.IsMissionFinished(i))
            {
                gm.missionParams[i] = 0;
            }
            gm.checkedNegativeMissions[i] = false;
            gm.missionParamsBeforeMatch[i] = gm.missionParams[i];
        }
    }

    /// <summary>
    /// A run given up does not count.
    /// </summary>
    public static void OnMatchCanceled()
    {
        GameMode gm = GetActualGameMode();
        if (gm == null)
            return;

        for (int i = 0; i < gm.missionParams.Length; i++)
        {
            gm.missionParams[i] = gm.missionParamsBeforeMatch[i];
            gm.checkedNegativeMissions[i] = false;
        }
    }

    /// <summary>
    /// At the end of a run of a story level: a failed "don't" mission loses the run's progress;
    /// when every mission is finished the player's mission level goes up and a level-up is left
    /// pending. Returns whether the level was completed.
    /// </summary>
    public static bool OnLevelEnded(GameMode gm)
    {
        if (gm == null || gm.missions == null || gm.missions.Count == 0 || gm.IsLastLevel())
            return false;

        bool completed = true;
        for (int i = 0; i < gm.missions.Count && i < gm.missionParams.Length; i++)
        {
            if (gm.IsMissionFailed(i))
            {
                gm.missionParams[i] = gm.missionParamsBeforeMatch[i];
            }
            if (!gm.IsMissionFinished(i))
            {
                completed = false;
            }
        }

        if (completed && gm.LevelMode == eLevelMode.level && User.Me.GetActualmissionLevel(gm.tier) <= gm.levelID)
        {
            User.Me.SetActualMissionLevel(gm.tier, gm.levelID + 1, true);
            gm.IsJustCompleted = true;
            needToHandleLevelUp = true;
            isUserGetRewardButLeveUpNotReset = false;
            needToHandleLevelUp_Tier = gm.tier;
            needToHandleLevelUp_LevelID = gm.levelID;
            PlayerPrefs.SetInt("LastPlayedLevel", gm.levelID);
            PlayerPrefs.SetInt("LastPlayedTier", (int)gm.tier);
        }
        return completed;
    }

    /// <summary>
    /// Back in the garage after a run: a level-up with no reward to show is done with.
    /// </summary>
    public static void OnMatchFinished()
    {
        if (!needToHandleLevelUp)
            return;

        GameMode gm = GetLevel(needToHandleLevelUp_Tier, needToHandleLevelUp_LevelID);
        if (gm == null || gm.GetReward() == null)
        {
            needToHandleLevelUp = false;
        }
    }

    /// <summary>
    /// Completes mission idx of the level being played for the level's skipPrice in gold; false
    /// when the player is short of it (the skip screen then offers gold).
    /// </summary>
    public static bool SkipMission(int idx)
    {
        GameMode gm = GetActualGameMode();
        if (gm == null || gm.missions == null || idx < 0 || idx >= gm.missions.Count || !gm.IsSkippableMission(idx))
            return false;
        if (User.Me.Inventory.Get(eItemID.gold) < gm.skipPrice)
            return false;
        User.Me.Inventory.ConsumeItem(new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.gold), gm.skipPrice } }), null, null, "SkipMission", gm.skipPrice);

        gm.missionParams[idx] = Mathf.Max(gm.missions[idx].paramReach, 1);
        gm.checkedNegativeMissions[idx] = false;
        return true;
    }
}
