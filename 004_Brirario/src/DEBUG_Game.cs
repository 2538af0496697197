/*
 * Keeps debug switches set in the Unity inspector on one scene object and exposes them through
 * static properties. Awake stores the instance in a static slot, and each getter reads from that
 * slot or returns a neutral default (false, -1, eTier.none or an empty list) when it is empty.
 * SetActualLevel moves the player's mission progress to a chosen tier and level: it raises the
 * earlier tiers, sets the target tier, resets the later tiers and flags user data for saving.
 */
using System.Collections.Generic;
using UnityEngine;

public class DEBUG_Game : MonoBehaviour
{
    /// <summary>
    /// Whichever instance ran Awake last is stored here, and nothing here clears it. Under Unity's
    /// object equality a destroyed instance compares equal to null, so the getters then fall back
    /// to their defaults.
    /// </summary>
    static DEBUG_Game Instance;

    public eTier actualTier;
    /// <summary>
    /// -1 matches the fallback that ActualLevelId returns when there is no instance.
    /// </summary>
    public int actualLevelId = -1;

    public List<Road.eID> testRoads = new List<Road.eID>();

    public bool forceShowMissionDialogs;
    public bool forceShowAllMission;
    public bool disableRoadObjects;
    public bool alwaysShowRevive;
    public bool skipStoryCinematicAndTexts;
    public bool forceMorePowerups;

    /// <summary>
    /// This is the only switch that has a static setter as well as a getter.
    /// </summary>
    public int dtutorialIdx = -1;

    public bool infiniteArmor;
    public bool infiniteFuel;
    public bool infiniteAmmo;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// An instance that exists but is inactive counts as disabled. The other static getters do not
    /// check this, so they still report the field values of an inactive instance.
    /// </summary>
    public static bool IsDebugEnabled()
    {
        if (Instance == null) return false;
        return Instance.gameObject.activeInHierarchy;
    }

    public static eTier ActualTier    {
        get { return (Instance != null) ? Instance.actualTier : eTier.none; }
    }

    public static int ActualLevelId    {
        get { return (Instance != null) ? Instance.actualLevelId : -1; }
    }

    public static List<Road.eID> TestRoads    {
        // Without an instance, each call builds a new empty list, so anything added to it is lost.
        // With an instance, the live inspector list is returned.
        get { return (Instance != null) ? Instance.testRoads : new List<Road.eID>(); }
    }

    public static bool ForceShowMissionDialogs    {
        get { return (Instance != null) ? Instance.forceShowMissionDialogs : false; }
    }

    public static bool ForceShowAllMission    {
        get { return (Instance != null) ? Instance.forceShowAllMission : false; }
    }

    public static bool DisableRoadObjects    {
        get { return (Instance != null) ? Instance.disableRoadObjects : false; }
    }

    public static bool AlwaysShowRevive    {
        get { return (Instance != null) ? Instance.alwaysShowRevive : false; }
    }

    public static bool SkipStoryCinematicAndTexts    {
        get { return (Instance != null) ? Instance.skipStoryCinematicAndTexts : false; }
    }

    public static bool ForceMorePowerups    {
        get { return (Instance != null) ? Instance.forceMorePowerups : false; }
    }
    public static int DTutorialIdx
    {
        get { return (Instance != null) ? Instance.dtutorialIdx : -1; }
        // The value is dropped without any error when no instance is registered.
        set { if (Instance != null) Instance.dtutorialIdx = value; }
    }

    public static bool InfiniteArmor
    {
        get { return (Instance != null) ? Instance.infiniteArmor : false; }
    }

    public static bool InfiniteFuel
    {
        get { return (Instance != null) ? Instance.infiniteFuel : false; }
    }

    public static bool InfiniteAmmo
    {
        get { return (Instance != null) ? Instance.infiniteAmmo : false; }
    }

    /// <summary>
    /// Returns false and changes no user state when the tier is outside [tier1, tierBeast) or
    /// MissionSystem has no level for the pair.
    /// </summary>
    public static bool SetActualLevel(eTier tier, int levelId)
    {
        if ((tier >= eTier.tier1) && (tier < eTier.tierBeast))
        {

            GameMode level = MissionSystem.GetLevel(tier, levelId);
            if (level != null)
            {
                // For each tier up to and including the target, progress is raised to one past the
                // unlock record's levelID, and never lowered. For example, an unlock levelID of 9
                // lifts a current level of 4 to 10 and leaves 12 as it is.
                for (eTier t = eTier.tier1; t <= tier; t++)
                {
                    sUnlockTier unlock = User.GetUnlockTier(t);
                    if (User.Me.GetActualmissionLevel(unlock.tier) < unlock.levelID + 1)
                    {
                        User.Me.SetActualMissionLevel(unlock.tier, unlock.levelID + 1);
                    }
                }
                // This runs after the loop, so the target tier ends at exactly levelId, even when
                // the loop had raised it higher.
                User.Me.SetActualMissionLevel(tier, levelId);
                User.LastSelectedTier = tier;
                User.LastSelectedLevelId = levelId;

                // Every tier above the target, up to but not including tierBeast, is reset to
                // level 1.
                for (eTier t = tier + 1; t < eTier.tierBeast; t++)
                    User.Me.SetActualMissionLevel(t, 1);

                // Clears the first three mission parameters of the chosen level. The level's
                // missionParams must hold at least three entries.
                level.missionParams[0] = 0;
                level.missionParams[1] = 0;
                level.missionParams[2] = 0;

                // The changes are only marked for saving here; something else must act on this
                // flag to persist them.
                CGame.needToSaveUserData = true;
                User.Me.AddTiersToBulk();
                return true;
            }
        }
        return false;
    }

}
