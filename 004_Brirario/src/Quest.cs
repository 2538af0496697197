/*
 * Tracks one quest as a counter measured against an integer target. Game events reach it through
 * OnEvent, which moves the counter only for the matching mission type. On the first step that
 * reaches the target, OnEvent fires the completion callback and analytics, and raises follow-on
 * CompleteQuest and CompleteEveryOtherDailyQuest events through QuestSystem. Claim then marks the
 * quest claimed, saves, and asks the inventory to grant the reward, with OnAddRewardSuccess
 * refreshing the UI afterwards. Any change to progress or claim state sets the static
 * UserInfo.hasQuestChange flag. ToHastable and FromHashtable save and restore that state,
 * OnGoThere opens the screen for the mission type, and GetName and GetDescription build display
 * text.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using UnityEngine.Events;

/// <summary>
/// The virtual members (OnEvent, IsActive, IsInTime, ToHastable) are the points a subclass can
/// change. The rest of the completion, claim and save flow is fixed here.
/// </summary>
public class Quest
{
    /// <summary>
    /// Category of the quest, fixed at construction. Its name, via ToString, is sent as "QuestType"
    /// in every analytics payload this class builds.
    /// </summary>
    public enum eType
    {
        none,
        tutorial,
        daily,
        limited,
    }
    /// <summary>
    /// Key written to and checked in the saved hashtable. FromHashtable ignores any entry whose
    /// "id" differs from this value.
    /// </summary>
    public readonly int ID;
    public readonly eType Type;
    /// <summary>
    /// Selects which Mission.eType events count toward this quest. It also picks the branch in
    /// OnGoThere, GetName and GetDescription.
    /// </summary>
    protected Mission.eType _mission;
    /// <summary>
    /// Target amount. It is an int but is compared against the float counter, so IsCompleted means
    /// currentValue &gt;= _param after int-to-float conversion.
    /// </summary>
    protected int _param;
    protected DReward _reward;
    /// <summary>
    /// Passed as its own argument to Inventory.AddReward in Claim, beside the reward itself.
    /// </summary>
    protected int _prestigePoint;
    /// <summary>
    /// Running progress. Added to or overwritten by OnEvent, zeroed by Reset, and restored from the
    /// "c" key by FromHashtable.
    /// </summary>
    protected float currentValue;
    /// <summary>
    /// Set only by Claim, cleared by Reset, and loaded from the "ic" key. IsActive in the base
    /// class is simply its negation.
    /// </summary>
    protected bool _isClaimed;
    /// <summary>
    /// Set by Reset so that the next FromHashtable call with this ID keeps the zeroed values
    /// instead of loading saved ones. That call clears the flag, so exactly one load is skipped.
    /// </summary>
    public bool isResetedQuest;
    public static bool isGoThereInProgress = false;
    /// <summary>
    /// Stores the arguments as given. The counter starts at 0 and the claimed and reset flags start
    /// false by field defaults.
    /// </summary>
    public Quest(int _ID, eType _type, Mission.eType _mission, int _param, DReward reward, int prestigePoint) {
        ID = _ID;
        Type = _type;
        this._mission = _mission;
        this._param = _param;
        this._reward = reward;
      this._prestigePoint = prestigePoint;
    }
    public DReward Reward {
        get {
            return _reward;
        }
    }
    public int PrestigePoint {
        get {
            return _prestigePoint;
        }
    }
    /// <summary>
    /// Target as a float. GetDescription formats this value for display.
    /// </summary>
    public float Param {
        get {
            return (float)_param;
        }
    }
    public Mission.eType MissionType {
        get {
            return _mission;
        }
    }
    public float CurrentValue {
        get {
            return currentValue;
        }
    }
    /// <summary>
    /// Ratio of counter to target, not clamped. Target 10 with counter 3 gives 0.3. The last
    /// additive event can overshoot: 8 + 5 = 13 gives 1.3. With a target of 0 the float division
    /// gives NaN (0/0) or infinity rather than throwing.
    /// </summary>
    public float Progress {
        get {
            return currentValue / _param;
        }
    }
    /// <summary>
    /// Puts the counter exactly at the target, which passes IsCompleted because the test is &lt;=.
    /// Only the change flag is set. The completion callback, analytics and cascade events in
    /// OnEvent are not run.
    /// </summary>
    public void DEBUG_COMPLETE() {
        currentValue = _param;
        UserInfo.hasQuestChange = true;
    }
    /// <summary>
    /// Updates progress for one event. If additive, value is added to the counter; otherwise it
    /// replaces the counter. Example: target 10, counter 7, additive event of 5 gives 12, which
    /// completes the quest and runs the completion block below in the same call.
    /// </summary>
    public virtual void OnEvent(Mission.eType _mission, float value, bool additive = true) {
        // Two gates apply. Events of another mission type are ignored, and so is every event once
        // the quest is complete. This is why the completion block runs only on the transition from
        // incomplete to complete, until Reset zeroes the counter.
        if (!IsCompleted() && this._mission == _mission) {
            if (additive) {
                this.currentValue += value;
            } else {
                // An absolute update can also lower the counter. A value of 4 after 7 leaves the
                // quest at 4.
                this.currentValue = value;
            }
            // Static flag shared by all quests, set on every accepted event even when it does not
            // complete the quest.
            UserInfo.hasQuestChange = true;
            // Checked after the update, so it is the event that crosses the target that triggers
            // the block.
            if (this.IsCompleted()) {
                // Static delegate on QuestSystem, invoked only when something has subscribed.
                if (QuestSystem.OnQuestCompleted != null) {
                    QuestSystem.OnQuestCompleted(this);
                }
                // Same four keys as the Claim and GoThere payloads. The tier is cast to int before
                // ToString, so a numeric string is sent rather than the enum name.
                Dictionary<string, object> dic = new Dictionary<string, object>() { { "Quest", _mission.ToString() }, { "QuestType", Type.ToString() }, { "TierID", ((int)User.LastSelectedTier).ToString() }, { "LevelID", User.LastSelectedLevelId.ToString() } };
                if (PluginManager.analytics != null) {
                    PluginManager.analytics.TrackEvent(eEvent.CompleteQuest, dic, false);
                }
                // Finishing any quest counts as one CompleteQuest event. The guard means finishing
                // a CompleteQuest quest does not itself raise another CompleteQuest event from
                // here.
                if (_mission != Mission.eType.CompleteQuest) {
                    QuestSystem.OnEvent(Mission.eType.CompleteQuest, 1f, true);
                }
                // After a non-meta quest completes, this checks whether every daily quest other
                // than the meta type is now complete. If so, it raises a single
                // CompleteEveryOtherDailyQuest event. An empty daily list leaves flag true, so the
                // event is still raised.
                if (_mission != Mission.eType.CompleteEveryOtherDailyQuest) {
                    List<Quest> list = QuestSystem.GetDailyQuests();
                    bool flag = true;
                    foreach (Quest quest in list) {
                        // Meta quests are skipped so they never block themselves. Example: dailies
                        // A done, B done, C not done leaves flag false. Once C completes, its own
                        // OnEvent call finds all three done and raises the event.
                        if (quest._mission != Mission.eType.CompleteEveryOtherDailyQuest && !quest.IsCompleted()) {
                            flag = false;
                            break;
                        }
                    }
                    if (flag) {
                        QuestSystem.OnEvent(Mission.eType.CompleteEveryOtherDailyQuest, 1f, true);
                    }
                }
                // The main menu is refreshed only if GUI_2D currently returns one.
                // RefreshStartGame is called unconditionally.
                if (GUI_2D.Instance.Get<GUI_MainMenu>() != null) {
                    GUI_2D.Instance.Get<GUI_MainMenu>().RefreshAttentions();
                }
                GUI_2D.Instance.RefreshStartGame();
            }
        }
    }
    /// <summary>
    /// Target reached when the counter is at or above it. A target of 0 or less is complete from
    /// the start, so OnEvent then ignores every event for it.
    /// </summary>
    public bool IsCompleted() {
        return _param <= this.currentValue;
    }
    public bool IsClaimed() {
        return this._isClaimed;
    }
    /// <summary>
    /// Coroutine that claims the reward. The quest is marked claimed, active quests are recomputed,
    /// the change flag is set, and both quest and user saves are requested, all before the reward
    /// request. Only after the validating screen has been shown is AddReward called.
    /// </summary>
    public IEnumerator Claim() {
        // A quest that has not reached its target ends the coroutine with no effect.
        if (!this.IsCompleted()) {
            yield break;
        }
        Dictionary<string, object> a_data = new Dictionary<string, object>() { { "Quest", this._mission.ToString() }, { "QuestType", this.Type.ToString() }, { "TierID", ((int)User.LastSelectedTier).ToString() }, { "LevelID", User.LastSelectedLevelId.ToString() } };
        PluginManager.analytics.TrackEvent(eEvent.ClaimQuest, a_data, false);
        // Claimed is set before SetActiveQuests, so the active-set recomputation already sees this
        // quest as claimed (IsActive false).
        this._isClaimed = true;
        QuestSystem.SetActiveQuests();
        UserInfo.hasQuestChange = true;
        QuestSystem.Save();
        CGame.needToSaveUserData = true;
        // The reward is passed through the inventory's ReplaceOwnedItemsWithTokenRequirement
        // before being granted. Its result, not _reward itself, is what AddReward receives.
        DReward finalReward = User.Me.Inventory.ReplaceOwnedItemsWithTokenRequirement(_reward, true);
        // Waits for ShowIE of GUI_Validating to finish before sending the reward request.
        yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
        // Arguments are the adjusted reward, 0, the quest's prestige points, OnAddRewardSuccess as
        // the success callback, the inventory's OnAddRewardFailed for failure, reward type Quest,
        // and no extra parameters.
        User.Me.Inventory.AddReward(finalReward, 0, PrestigePoint, new ResponseMsg.dOnSuccess(OnAddRewardSuccess), new Action<string>(User.Me.Inventory.OnAddRewardFailed), eRewardType.Quest, new object[0]);
    }
    /// <summary>
    /// Success callback for the reward request. It first runs and waits for the inventory's own
    /// success handling with the same parameters, then updates quests. After that it refreshes the
    /// quests panel, main menu and top bar badges, each only if present, and finally the start-game
    /// state.
    /// </summary>
    private IEnumerator OnAddRewardSuccess(params object[] p) {
        yield return User.Me.Inventory.OnAddRewardSuccess(p);
        User.UpdateQuests();
        if (GUI_2D.Instance.Get<GUI_Quests>() != null) {
            GUI_2D.Instance.Get<GUI_Quests>().Refresh();
        }
        if (GUI_2D.Instance.Get<GUI_MainMenu>() != null) {
            GUI_2D.Instance.Get<GUI_MainMenu>().RefreshAttentions();
        }
        if (GUI_2D.Instance.guiTopBar != null) {
            GUI_2D.Instance.guiTopBar.RefreshBadges();
        }
        GUI_2D.Instance.RefreshStartGame();
    }
    /// <summary>
    /// Base rule: a quest is active until claimed. Subclasses may add conditions.
    /// </summary>
    public virtual bool IsActive() {
        return !this.IsClaimed();
    }
    /// <summary>
    /// Base quests are always within their time window. Subclasses can override to restrict it.
    /// </summary>
    public virtual bool IsInTime() {
        return true;
    }
    /// <summary>
    /// Clears the claim and zeroes progress. It raises the change flag only when the counter was
    /// nonzero, so resetting an untouched quest does not by itself mark a change. It also arms
    /// isResetedQuest for the next load.
    /// </summary>
    public void Reset() {
        if (this.currentValue != 0f) {
            UserInfo.hasQuestChange = true;
        }
        this._isClaimed = false;
        this.currentValue = 0f;
        this.isResetedQuest = true;
    }
    /// <summary>
    /// Serializes the saved state as three strings: "id" for ID, "ic" for the claimed flag and "c"
    /// for the counter. Type, target and reward are not stored, so they must come from the
    /// constructor when loading.
    /// </summary>
    public virtual Hashtable ToHastable() {
        Hashtable q = new Hashtable();
        q["id"] = this.ID.ToString();
        q["ic"] = this._isClaimed.ToString();
        // float.ToString here and float.Parse in FromHashtable both use the current culture, so
        // the pair reads back what it wrote under the same culture setting.
        q["c"] = this.currentValue.ToString();
        return q;
    }
    /// <summary>
    /// Restores claim and counter from a hashtable in the ToHastable layout. The "id" entry must
    /// parse as an int, or int.Parse throws. Entries for another ID are ignored.
    /// </summary>
    public void FromHashtable(Hashtable ht) {
        int id = int.Parse(ht["id"].ToString());
        if (id != this.ID) {
            return;
        }
        // Right after Reset, the saved values are discarded once so the reset state stands, and
        // the flag is consumed.
        if (this.isResetedQuest) {
            this.isResetedQuest = false;
            return;
        }
        // Loaded values do not go through OnEvent, so a loaded counter at or above the target
        // fires no completion callback, analytics or cascade events.
        this._isClaimed = bool.Parse(ht["ic"].ToString());
        this.currentValue = float.Parse(ht["c"].ToString());
    }
    /// <summary>
    /// Coroutine that navigates to the screen where the quest's mission can be progressed. It
    /// closes the quests panel and waits for that, then tracks GoToQuest, then opens a screen
    /// chosen by mission type. Locked modes get an info popup instead.
    /// </summary>
    public IEnumerator OnGoThere() {
        yield return GUI_2D.Instance.CloseIE<GUI_Quests>();
        Dictionary<string, object> a_data = new Dictionary<string, object>() { { "Quest", this._mission.ToString() }, { "QuestType", this.Type.ToString() }, { "TierID", ((int)User.LastSelectedTier).ToString() }, { "LevelID", User.LastSelectedLevelId.ToString() } };
        PluginManager.analytics.TrackEvent(eEvent.GoToQuest, a_data, false);
        Mission.eType mission = _mission;
        switch (mission) {
            case Mission.eType.OpenMysteryBox:
            case Mission.eType.OpenMysteryBoxForGold:
            case Mission.eType.SpendGold:
                // Mystery box and gold-spending missions open the store on its chests tab with no
                // item filter.
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, null);
                break;
            case Mission.eType.BuyIAP:
            case Mission.eType.GetCoins:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.coins, null);
                break;
            case Mission.eType.GetGold:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.golds, null);
                break;
            case Mission.eType.BuyPart:
            case Mission.eType.BuyCar:
            case Mission.eType.SpendTokenBronze:
            case Mission.eType.SpendTokenSilver:
            case Mission.eType.SpendTokenGold:
            case Mission.eType.SpendTokenVehicleBronze:
            case Mission.eType.SpendTokenVehicleSilver:
            case Mission.eType.SpendTokenVehicleGold:
            case Mission.eType.SpendTokenVehicleUpgradeBronze:
            case Mission.eType.SpendTokenVehicleUpgradeSilver:
            case Mission.eType.SpendTokenVehicleUpgradeGold:
            case Mission.eType.SpendTokenVehiclePartBronze:
            case Mission.eType.SpendTokenVehiclePartSilver:
            case Mission.eType.SpendTokenVehiclePartGold:
                // Vehicle purchase and vehicle token spending clear GUI_Garage.isFirstVisit before
                // opening the garage. UpgradeCar below opens the garage without touching it.
                GUI_Garage.isFirstVisit = false;
                yield return GUI_2D.Instance.OnGarage();
                break;
            case Mission.eType.UpgradeCar:
                yield return GUI_2D.Instance.OnGarage();
                break;
            case Mission.eType.Scavage:
                // Each game-mode branch checks MissionSystem.IsGameModeEnabled first. If the mode
                // is enabled it shows the cross-fader and then the mode screen; otherwise it shows
                // a locked popup with a mode-specific message key.
                if (MissionSystem.IsGameModeEnabled(eLevelMode.explore)) {
                    yield return GUI_CrossFader.Show();
                    yield return GUI_2D.Instance.ShowExplore(null);
                } else {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.Localize("QUEST_locked"), RC4.Localize("QUEST_scavenge_locked"));
                }
                break;
            case Mission.eType.BuyWeaponRifle:
            case Mission.eType.BuyWeaponMinigun:
            case Mission.eType.BuyWeaponShotgun:
            case Mission.eType.SpendTokenWeaponBronze:
            case Mission.eType.SpendTokenWeaponSilver:
            case Mission.eType.SpendTokenWeaponGold:
            case Mission.eType.SpendTokenWeaponUpgradeBronze:
            case Mission.eType.SpendTokenWeaponUpgradeSilver:
            case Mission.eType.SpendTokenWeaponUpgradeGold:
            case Mission.eType.SpendCoins:
            case Mission.eType.UpgradeWeapon:
            case Mission.eType.GetAmmo:
                // General weapon missions open the weapons screen without changing the selected
                // weapon.
                GUI_Weapons.isFirstVisit = false;
                yield return GUI_2D.Instance.OnWeapons();
                break;
            case Mission.eType.EvolveRifle:
            case Mission.eType.GetAmmoForRifle:
                GUI_Weapons.isFirstVisit = false;
                // Collection-specific missions select the first weapon data in that collection, so
                // the weapons screen opens on it. Index [0] throws if the collection has no
                // entries.
                User.Me.SelectedWeapon = WeaponDatas.GetDatasByCollection(eWeaponCollection.rifle)[0].partID;
                yield return GUI_2D.Instance.OnWeapons();
                break;
            case Mission.eType.EvolveMinigun:
            case Mission.eType.GetAmmoForMinigun:
                GUI_Weapons.isFirstVisit = false;
                User.Me.SelectedWeapon = WeaponDatas.GetDatasByCollection(eWeaponCollection.minigun)[0].partID;
                yield return GUI_2D.Instance.OnWeapons();
                break;
            case Mission.eType.EvolveShotgun:
            case Mission.eType.GetAmmoForShotgun:
                GUI_Weapons.isFirstVisit = false;
                User.Me.SelectedWeapon = WeaponDatas.GetDatasByCollection(eWeaponCollection.shotgun)[0].partID;
                yield return GUI_2D.Instance.OnWeapons();
                break;
            case Mission.eType.CompleteChallenge:
                if (MissionSystem.IsGameModeEnabled(eLevelMode.challenge)) {
                    yield return GUI_CrossFader.Show();
                    // The events screen is opened with argument 1.
                    yield return GUI_2D.Instance.ShowIE<GUI_Events>(1);
                } else {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.Localize("QUEST_locked"), RC4.Localize("QUEST_challenge_locked"));
                }
                break;
            case Mission.eType.CompleteStoryLevelTier1:
                // Tier 1 opens without an availability check. Tiers 2 to 4 below first check
                // User.Me.IsTierAvalilable for that tier.
                yield return GUI_2D.Instance.ShowIE<GUI_Story_Tier>(eTier.tier1);
                break;
            case Mission.eType.CompleteStoryLevelTier2:
                if (User.Me.IsTierAvalilable(eTier.tier2)) {
                    yield return GUI_2D.Instance.ShowIE<GUI_Story_Tier>(eTier.tier2);
                } else {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.Localize("QUEST_locked"), RC4.Localize("QUEST_tier2_locked"));
                }
                break;
            case Mission.eType.CompleteStoryLevelTier3:
                if (User.Me.IsTierAvalilable(eTier.tier3)) {
                    yield return GUI_2D.Instance.ShowIE<GUI_Story_Tier>(eTier.tier3);
                } else {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.Localize("QUEST_locked"), RC4.Localize("QUEST_tier3_locked"));
                }
                break;
            case Mission.eType.CompleteStoryLevelTier4:
                if (User.Me.IsTierAvalilable(eTier.tier4)) {
                    yield return GUI_2D.Instance.ShowIE<GUI_Story_Tier>(eTier.tier4);
                } else {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.Localize("QUEST_locked"), RC4.Localize("QUEST_tier4_locked"));
                }
                break;
            case Mission.eType.CompleteStoryLevelCount:
            case Mission.eType.CompleteStoryMission:
                // Level-count and story-mission quests open the story screen with no tier
                // argument.
                yield return GUI_2D.Instance.ShowIE<GUI_Story>();
                break;
            case Mission.eType.EnduranceTop10:
            case Mission.eType.EnduranceTop5:
            case Mission.eType.EnduranceTop3:
                if (MissionSystem.IsGameModeEnabled(eLevelMode.endurance)) {
                    yield return GUI_CrossFader.Show();
                    yield return GUI_2D.Instance.ShowIE<GUI_Endurance>();
                } else {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.Localize("QUEST_locked"), RC4.Localize("QUEST_daily_showdown_locked"));
                }
                break;
            case Mission.eType.ForgeToken:
            case Mission.eType.ForgeSilverToken:
            case Mission.eType.ForgeGoldToken:
                // Forge missions open the inventory screen once the forge is unlocked.
                if (User.Me.IsForgeUnlocked()) {
                    yield return GUI_2D.Instance.OnInventory();
                } else {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.Localize("QUEST_locked"), RC4.Localize("QUEST_forge_locked"));
                }
                break;
            case Mission.eType.GetTokenBronze:
                // Tier-wide token missions open the chests tab filtered to the five token items of
                // that tier: vehicle, vehicle parts, vehicle upgrade, weapon and weapon upgrade.
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID>
                {
                    eItemID.token_vehicle_bronze,
                    eItemID.token_vehicle_parts_bronze,
                    eItemID.token_vehicle_upgrade_bronze,
                    eItemID.token_weapon_bronze,
                    eItemID.token_weapon_upgrade_bronze
                });
                break;
            case Mission.eType.GetTokenSilver:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID>
                {
                    eItemID.token_vehicle_silver,
                    eItemID.token_vehicle_parts_silver,
                    eItemID.token_vehicle_upgrade_silver,
                    eItemID.token_weapon_silver,
                    eItemID.token_weapon_upgrade_silver
                });
                break;
            case Mission.eType.GetTokenGold:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID>
                {
                    eItemID.token_vehicle_gold,
                    eItemID.token_vehicle_parts_gold,
                    eItemID.token_vehicle_upgrade_gold,
                    eItemID.token_weapon_gold,
                    eItemID.token_weapon_upgrade_gold
                });
                break;
            case Mission.eType.GetTokenVehicleBronze:
                // Single-kind token missions pass a one-item list, so the store is filtered to
                // exactly the matching token.
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_vehicle_bronze });
                break;
            case Mission.eType.GetTokenVehicleSilver:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_vehicle_silver });
                break;
            case Mission.eType.GetTokenVehicleGold:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_vehicle_gold });
                break;
            case Mission.eType.GetTokenVehicleUpgradeBronze:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_vehicle_upgrade_bronze });
                break;
            case Mission.eType.GetTokenVehicleUpgradeSilver:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_vehicle_upgrade_silver });
                break;
            case Mission.eType.GetTokenVehicleUpgradeGold:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_vehicle_upgrade_gold });
                break;
            case Mission.eType.GetTokenVehiclePartBronze:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_vehicle_parts_bronze });
                break;
            case Mission.eType.GetTokenVehiclePartSilver:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_vehicle_parts_silver });
                break;
            case Mission.eType.GetTokenVehiclePartGold:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_vehicle_parts_gold });
                break;
            case Mission.eType.GetTokenWeaponBronze:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_weapon_bronze });
                break;
            case Mission.eType.GetTokenWeaponSilver:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_weapon_silver });
                break;
            case Mission.eType.GetTokenWeaponGold:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_weapon_gold });
                break;
            case Mission.eType.GetTokenWeaponUpgradeBronze:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_weapon_upgrade_bronze });
                break;
            case Mission.eType.GetTokenWeaponUpgradeSilver:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_weapon_upgrade_silver });
                break;
            case Mission.eType.GetTokenWeaponUpgradeGold:
                yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { eItemID.token_weapon_upgrade_gold });
                break;
            case Mission.eType.PlayTurret:
                // Turret is gated on its game mode but opens directly, with no cross-fader.
                if (MissionSystem.IsGameModeEnabled(eLevelMode.turret)) {
                    yield return GUI_2D.Instance.OnTurret();
                } else {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.Localize("QUEST_locked"), RC4.Localize("QUEST_turret_locked"));
                }
                break;
            case Mission.eType.WinChallenge:
            case Mission.eType.WinChallenge2Stars:
            case Mission.eType.WinChallenge3Stars:
                // All three WinChallenge variants open the challenge screen without a mode check,
                // unlike CompleteChallenge above.
                yield return GUI_2D.Instance.OnChallenge();
                break;
            case Mission.eType.BountyCollect:
                yield return GUI_2D.Instance.OnBounty();
                break;
            case Mission.eType.StayLeftSideForXSeconds:
            case Mission.eType.StayRightSideForXSeconds:
                // The side-stay missions send the player to the story screen.
                yield return GUI_2D.Instance.OnStory();
                break;
            case Mission.eType.PlayXPVP:
            case Mission.eType.WinXPVP:
            case Mission.eType.RankUpX:
            case Mission.eType.ReachSilver:
            case Mission.eType.ReachGold:
            case Mission.eType.ReachDiamond:
                // All PVP missions share one unlock check. The locked popup here uses literal
                // title and body text instead of message keys.
                if (User.Me.IsPVPUnlocked()) {
                    yield return GUI_2D.Instance.OnPVP();
                } else {
                    yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("LOCKED", " PVP arena is locked.");
                }
                break;
            case Mission.eType.GW_DonateXCash:
                // If the guild is locked, the locked popup runs as a coroutine started on GUI_2D.
                // If it is unlocked but the user's guild data is not yet initialized, neither
                // branch runs and nothing opens.
                if (!User.Me.IsGuildUnlocked()) {
                    yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Guild_LockedPopup>());
                } else if (GuildManager.IsUsersGuildInited) {
                    // OnGuild receives 2 when the user is in a guild and -1 otherwise.
                    yield return GUI_2D.Instance.OnGuild(User.IsInGuild ? 2 : (-1));
                }
                break;
            case Mission.eType.GW_MemberGuildXDays:
                if (!User.Me.IsGuildUnlocked()) {
                    yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Guild_LockedPopup>());
                } else if (GuildManager.IsUsersGuildInited) {
                    // Guild-membership quests always open the guild screen with -1, whether or not
                    // the user is in a guild.
                    yield return GUI_2D.Instance.OnGuild(-1);
                }
                break;
            case Mission.eType.GW_GetXWarPoint:
            case Mission.eType.GW_PlayXBattles:
                // Guild war missions open the war map with no unlock or initialization check.
                yield return GUI_2D.Instance.OnGuildWarMap();
                break;
            // Any other mission type, such as the in-run Distance or KillZombies kinds, gets only
            // the panel close and the analytics event.
            default:
                break;
        }
    }
    /// <summary>
    /// Short title for the mission type. Quest-style types use RC4.Localize with QUEST_SHORT_ keys,
    /// and in-run types use Localization.Localize with MISSION_SHORT_ keys. Types with no case
    /// return the literal "N/A".
    /// </summary>
    public string GetName() {
        switch (_mission) {
            case Mission.eType.Distance: return RC4.Localize("QUEST_SHORT_distance");
            case Mission.eType.Score: return RC4.Localize("QUEST_SHORT_score");
            case Mission.eType.Combo: return RC4.Localize("QUEST_SHORT_combo");
            // All six fixed-threshold combo types share one title. The threshold number appears
            // only in GetDescription.
            case Mission.eType.Combo15:
            case Mission.eType.Combo20:
            case Mission.eType.Combo30:
            case Mission.eType.Combo40:
            case Mission.eType.Combo50:
            case Mission.eType.Combo60: return RC4.Localize("QUEST_SHORT_combo_x_times");
            case Mission.eType.Play: return RC4.Localize("QUEST_SHORT_play");
            case Mission.eType.Die_OutOfFuel: return RC4.Localize("QUEST_SHORT_die_fuel");
            case Mission.eType.Die_OutOfArmor: return RC4.Localize("QUEST_SHORT_die_armor");
            case Mission.eType.ConsumeFuel: return RC4.Localize("QUEST_SHORT_consume_fuel");
            // LoseArmor has no title key and returns an empty string.
            case Mission.eType.LoseArmor: return string.Empty;
            case Mission.eType.Revive: return RC4.Localize("QUEST_SHORT_revive");
            case Mission.eType.BeastModeXTimes:
            case Mission.eType.BeastModeTime: return RC4.Localize("QUEST_SHORT_beast_mode_time");
            case Mission.eType.Jump: return RC4.Localize("QUEST_SHORT_jump");
            // From here the in-run kill, hit, avoid, shoot, pickup and restriction types take
            // their titles from Localization.Localize with MISSION_SHORT_ keys.
            case Mission.eType.KillZombies: return Localization.Localize("MISSION_SHORT_kill");
            case Mission.eType.KillAllZombies: return Localization.Localize("MISSION_SHORT_kill_all");
            case Mission.eType.KillZombiesInBeast: return Localization.Localize("MISSION_SHORT_kill_in_beast");
            case Mission.eType.KillZombiesAfterDie: return Localization.Localize("MISSION_SHORT_kill_after_die");
            case Mission.eType.KillZombiesWithExplosives: return Localization.Localize("MISSION_SHORT_explode_zombies");
            case Mission.eType.HitZombies: return Localization.Localize("MISSION_SHORT_hit_zombies");
            case Mission.eType.ScrapeOffZombies: return Localization.Localize("MISSION_SHORT_scrape");
            case Mission.eType.SawZombies: return Localization.Localize("MISSION_SHORT_saw");
            case Mission.eType.AvoidFatZombies: return Localization.Localize("MISSION_SHORT_avoid_crushers");
            case Mission.eType.AvoidStrikers: return Localization.Localize("MISSION_SHORT_avoid_strikers");
            case Mission.eType.AvoidAllFatZombies: return Localization.Localize("MISSION_SHORT_avoid_all_crushers");
            case Mission.eType.AvoidAllStrikers: return Localization.Localize("MISSION_SHORT_avoid_all_strikers");
            case Mission.eType.HitFatZombiesInBeastMode: return Localization.Localize("MISSION_SHORT_hit_crushers_in_beast");
            case Mission.eType.KillAllFatZombies: return Localization.Localize("MISSION_SHORT_kill_all_crushers");
            case Mission.eType.KillAllStrikers: return Localization.Localize("MISSION_SHORT_kill_all_strikers");
            case Mission.eType.HitStrikersInBeastMode: return Localization.Localize("MISSION_SHORT_hit_strikers_in_beast");
            case Mission.eType.KillAllGrabbers: return Localization.Localize("MISSION_SHORT_kill_all_grabbers");
            case Mission.eType.HitJumpers: return Localization.Localize("MISSION_SHORT_hit_grabbers");
            case Mission.eType.HitJumpersInBeastMode: return Localization.Localize("MISSION_SHORT_hit_grabbers_in_beast");
            case Mission.eType.KillMarkedZombies:
            case Mission.eType.KillSomeMarkedZombies: return Localization.Localize("MISSION_SHORT_kill_marked");
            case Mission.eType.HeadShot: return Localization.Localize("MISSION_SHORT_headshot");
            // UseWeapon and ShootXExplosives use RC4 QUEST_SHORT_ keys, even though they sit among
            // the MISSION_SHORT_ cases.
            case Mission.eType.UseWeapon: return RC4.Localize("QUEST_SHORT_use_weapon");
            case Mission.eType.ShootXExplosives: return RC4.Localize("QUEST_SHORT_shoot_explosives");
            case Mission.eType.ShootXStriker: return Localization.Localize("MISSION_SHORT_shoot_strikers");
            case Mission.eType.ShootXFatZombies: return Localization.Localize("MISSION_SHORT_shoot_crushers");
            case Mission.eType.ShootXZombies: return Localization.Localize("MISSION_SHORT_shoot_zombies");
            case Mission.eType.ShootXJumpers: return Localization.Localize("MISSION_SHORT_shoot_grabbers");
            case Mission.eType.ShootXBarriers: return Localization.Localize("MISSION_SHORT_shoot_barriers");
            case Mission.eType.BlowUpAllBarrels: return Localization.Localize("MISSION_SHORT_blow_up_barrels");
            case Mission.eType.HitObject: return Localization.Localize("MISSION_SHORT_hit_object");
            case Mission.eType.PickupSpecialObject: return Localization.Localize("MISSION_SHORT_pickup_special");
            case Mission.eType.PickupPowerUpXTimes: return Localization.Localize("MISSION_SHORT_pickup_powerup");
            case Mission.eType.PickupArmorsXTimes: return Localization.Localize("MISSION_SHORT_pickup_armors");
            case Mission.eType.PickupWeaponXTimes: return Localization.Localize("MISSION_SHORT_pickup_weapon");
            case Mission.eType.PickupFuelXTimes: return Localization.Localize("MISSION_SHORT_pickup_fuel");
            case Mission.eType.PickupBeastModeXTimes: return Localization.Localize("MISSION_SHORT_pickup_beast");
            case Mission.eType.PickupCoinsXTimes: return Localization.Localize("MISSION_SHORT_pickup_coins");
            case Mission.eType.HitBarrelsInBeastMode: return Localization.Localize("MISSION_SHORT_hit_barrels_in_beast");
            case Mission.eType.DestroyMarkedBarrels:
            case Mission.eType.DestroySomeMarkedBarrels: return Localization.Localize("MISSION_SHORT_destroy_marked_barrels");
            case Mission.eType.DestroyMarkedBarriers: return Localization.Localize("MISSION_SHORT_destroy_marked_barriers");
            case Mission.eType.DontUseWeapon: return Localization.Localize("MISSION_SHORT_dont_use_weapon");
            case Mission.eType.DontLoseArmor: return Localization.Localize("MISSION_SHORT_dont_lose_armor");
            case Mission.eType.DontHitZombie: return Localization.Localize("MISSION_SHORT_dont_hit_zombies");
            case Mission.eType.StayLeftSideForXSeconds: return Localization.Localize("MISSION_SHORT_stay_left");
            case Mission.eType.StayRightSideForXSeconds: return Localization.Localize("MISSION_SHORT_stay_right");
            case Mission.eType.DontHaveBiggerComboThanX: return Localization.Localize("MISSION_SHORT_dont_have_bigger_combo");
            case Mission.eType.DontKillMoreZombiesThan: return Localization.Localize("MISSION_SHORT_dont_kill_more");
            case Mission.eType.DontKillZombiesLeftSide: return Localization.Localize("MISSION_SHORT_dont_kill_left");
            case Mission.eType.DontKillZombiesRightSide: return Localization.Localize("MISSION_SHORT_dont_kill_right");
            case Mission.eType.KillXzombiesLeftSide: return Localization.Localize("MISSION_SHORT_kill_on_left");
            case Mission.eType.KillXzombiesRightSide: return Localization.Localize("MISSION_SHORT_kill_on_right");
            case Mission.eType.HaveXArmor: return RC4.Localize("QUEST_SHORT_have_x_armor");
            case Mission.eType.BuyPart: return RC4.Localize("QUEST_SHORT_buy_part");
            case Mission.eType.Scavage: return RC4.Localize("QUEST_SHORT_scavenge");
            case Mission.eType.BuyWeaponMinigun: return RC4.Localize("QUEST_SHORT_buy_minigun");
            case Mission.eType.BuyWeaponRifle: return RC4.Localize("QUEST_SHORT_buy_rifle");
            case Mission.eType.BuyWeaponShotgun: return RC4.Localize("QUEST_SHORT_buy_shotgun");
            case Mission.eType.CompleteChallenge: return RC4.Localize("QUEST_SHORT_complete_challenge");
            case Mission.eType.CompleteQuest: return RC4.Localize("QUEST_SHORT_complete_quest");
            case Mission.eType.CompleteStoryLevelTier1:
            case Mission.eType.CompleteStoryLevelTier2:
            case Mission.eType.CompleteStoryLevelTier3:
            // The four story tiers share one title; the tier number is added only in the
            // description.
            case Mission.eType.CompleteStoryLevelTier4: return RC4.Localize("QUEST_SHORT_complete_story_tier");
            case Mission.eType.CompleteStoryLevelCount: return RC4.Localize("QUEST_SHORT_complete_story_level");
            case Mission.eType.CompleteStoryMission: return RC4.Localize("QUEST_SHORT_complete_story_mission");
            case Mission.eType.EnduranceTop10:
            case Mission.eType.EnduranceTop5:
            case Mission.eType.EnduranceTop3: return RC4.Localize("QUEST_SHORT_endurance_top");
            case Mission.eType.EvolveRifle:
            case Mission.eType.EvolveMinigun:
            case Mission.eType.EvolveShotgun: return RC4.Localize("QUEST_SHORT_evolve_weapon");
            case Mission.eType.ForgeToken:
            case Mission.eType.ForgeSilverToken:
            case Mission.eType.ForgeGoldToken: return RC4.Localize("QUEST_SHORT_forge");
            case Mission.eType.GetTokenBronze:
            case Mission.eType.GetTokenSilver:
            case Mission.eType.GetTokenGold:
            case Mission.eType.GetTokenVehicleBronze:
            case Mission.eType.GetTokenVehicleSilver:
            case Mission.eType.GetTokenVehicleGold:
            case Mission.eType.GetTokenVehicleUpgradeBronze:
            case Mission.eType.GetTokenVehicleUpgradeSilver:
            case Mission.eType.GetTokenVehicleUpgradeGold:
            case Mission.eType.GetTokenVehiclePartBronze:
            case Mission.eType.GetTokenVehiclePartSilver:
            case Mission.eType.GetTokenVehiclePartGold:
            case Mission.eType.GetTokenWeaponBronze:
            case Mission.eType.GetTokenWeaponSilver:
            case Mission.eType.GetTokenWeaponGold:
            case Mission.eType.GetTokenWeaponUpgradeBronze:
            case Mission.eType.GetTokenWeaponUpgradeSilver:
            // Every token-gathering type, tier-wide or single-kind, shares one title. The specific
            // token shows only in GetDescription.
            case Mission.eType.GetTokenWeaponUpgradeGold: return RC4.Localize("QUEST_SHORT_get_tokens");
            case Mission.eType.SpendTokenBronze:
            case Mission.eType.SpendTokenSilver:
            case Mission.eType.SpendTokenGold:
            case Mission.eType.SpendTokenVehicleBronze:
            case Mission.eType.SpendTokenVehicleSilver:
            case Mission.eType.SpendTokenVehicleGold:
            case Mission.eType.SpendTokenVehicleUpgradeBronze:
            case Mission.eType.SpendTokenVehicleUpgradeSilver:
            case Mission.eType.SpendTokenVehicleUpgradeGold:
            case Mission.eType.SpendTokenVehiclePartBronze:
            case Mission.eType.SpendTokenVehiclePartSilver:
            case Mission.eType.SpendTokenVehiclePartGold:
            case Mission.eType.SpendTokenWeaponBronze:
            case Mission.eType.SpendTokenWeaponSilver:
            case Mission.eType.SpendTokenWeaponGold:
            case Mission.eType.SpendTokenWeaponUpgradeBronze:
            case Mission.eType.SpendTokenWeaponUpgradeSilver:
            // Likewise, every token-spending type shares a single title.
            case Mission.eType.SpendTokenWeaponUpgradeGold: return RC4.Localize("QUEST_SHORT_use_tokens");
            case Mission.eType.SpendCoins: return RC4.Localize("QUEST_SHORT_spend_coins");
            case Mission.eType.GetCoins: return RC4.Localize("QUEST_SHORT_get_coins");
            case Mission.eType.SpendGold: return RC4.Localize("QUEST_SHORT_spend_gold");
            case Mission.eType.GetGold: return RC4.Localize("QUEST_SHORT_get_gold");
            case Mission.eType.UpgradeCar: return RC4.Localize("QUEST_SHORT_upgrade_car");
            case Mission.eType.UpgradeWeapon: return RC4.Localize("QUEST_SHORT_upgrade_weapon");
            case Mission.eType.CompleteEveryOtherDailyQuest: return RC4.Localize("QUEST_SHORT_complete_daily_quests");
            case Mission.eType.OpenMysteryBox: return RC4.Localize("QUEST_SHORT_open_mysterybox");
            case Mission.eType.OpenMysteryBoxForGold: return RC4.Localize("QUEST_SHORT_buy_mysterybox");
            case Mission.eType.BuyIAP: return RC4.Localize("QUEST_SHORT_buy_iap");
            case Mission.eType.GetAmmo:
            case Mission.eType.GetAmmoForRifle:
            case Mission.eType.GetAmmoForShotgun:
            case Mission.eType.GetAmmoForMinigun: return RC4.Localize("QUEST_SHORT_get_ammo");
            case Mission.eType.PlayTurret: return RC4.Localize("QUEST_SHORT_play_turret");
            case Mission.eType.WinChallenge:
            case Mission.eType.WinChallenge2Stars:
            case Mission.eType.WinChallenge3Stars: return RC4.Localize("QUEST_SHORT_win_challenge_x_stars");
            case Mission.eType.BountyCollect: return RC4.Localize("QUEST_SHORT_bounty_collect");
            case Mission.eType.BuyCar: return RC4.Localize("QUEST_SHORT_buy_car");
            case Mission.eType.PlayXPVP: return RC4.Localize("QUEST_SHORT_play_x_pvp");
            case Mission.eType.RankUpX: return RC4.Localize("QUEST_SHORT_rank_up");
            case Mission.eType.ReachDiamond: return RC4.Localize("QUEST_SHORT_reach_diamond");
            case Mission.eType.ReachGold: return RC4.Localize("QUEST_SHORT_reach_gold");
            case Mission.eType.ReachSilver: return RC4.Localize("QUEST_SHORT_reach_silver");
            case Mission.eType.WinXPVP: return RC4.Localize("QUEST_SHORT_win_x_pvp");
            case Mission.eType.CollectAllItems: return Localization.Localize("MISSION_SHORT_collect_all_items");
            case Mission.eType.GW_PlayXBattles: return RC4.Localize("QUEST_SHORT_play_x_battles");
            case Mission.eType.GW_MemberGuildXDays: return RC4.Localize("QUEST_SHORT_member_guild_x_days");
            case Mission.eType.GW_GetXWarPoint: return RC4.Localize("QUEST_SHORT_get_x_warpoints");
            case Mission.eType.GW_DonateXCash: return RC4.Localize("QUEST_SHORT_donate_cash");
            default: return "N/A";
        }
    }
    /// <summary>
    /// Long description with the target inserted where the key takes arguments. Two renderings of
    /// the target are prepared: text from Util.FormatFloat and text2 from Util.FormatCash on the
    /// int value, both passed through Util.Colorize with 2. Distance, score, coin, gold and
    /// token-spend quests use text2; count-style quests use text.
    /// </summary>
    public string GetDescription() {
        string text = Util.Colorize(Util.FormatFloat(Param), 2);
        // The cast back to int is exact because Param comes from the int _param.
        string text2 = Util.Colorize(Util.FormatCash((int)Param, true), 2);
        switch (_mission) {
            case Mission.eType.Distance: return RC4.LocalizeFormatted("QUEST_DESC_distance", text2);
            case Mission.eType.Score: return RC4.LocalizeFormatted("QUEST_DESC_score", text2);
            // The plain Combo type has no description key and returns the literal "N/A".
            case Mission.eType.Combo: return "N/A";
            // Combo threshold quests pass the threshold as the first argument and the target as
            // the second. Combo20 with target 3 formats the key with 20 and the colored 3.
            case Mission.eType.Combo15: return RC4.LocalizeFormatted("QUEST_DESC_combo_x_times", 15, text);
            case Mission.eType.Combo20: return RC4.LocalizeFormatted("QUEST_DESC_combo_x_times", 20, text);
            case Mission.eType.Combo30: return RC4.LocalizeFormatted("QUEST_DESC_combo_x_times", 30, text);
            case Mission.eType.Combo40: return RC4.LocalizeFormatted("QUEST_DESC_combo_x_times", 40, text);
            case Mission.eType.Combo50: return RC4.LocalizeFormatted("QUEST_DESC_combo_x_times", 50, text);
            case Mission.eType.Combo60: return RC4.LocalizeFormatted("QUEST_DESC_combo_x_times", 60, text);
            case Mission.eType.Play: return RC4.Localize("QUEST_DESC_play");
            case Mission.eType.Die_OutOfFuel: return RC4.LocalizeFormatted("QUEST_DESC_die_fuel", text);
            case Mission.eType.Die_OutOfArmor: return RC4.LocalizeFormatted("QUEST_DESC_die_armor", text);
            case Mission.eType.ConsumeFuel: return RC4.LocalizeFormatted("QUEST_DESC_consume_fuel", text);
            case Mission.eType.LoseArmor: return RC4.Localize("QUEST_DESC_lose_armor");
            case Mission.eType.Revive: return RC4.LocalizeFormatted("QUEST_DESC_revive", text);
            case Mission.eType.BeastModeXTimes: return RC4.LocalizeFormatted("QUEST_DESC_beastmode_x_times", text);
            case Mission.eType.BeastModeTime: return RC4.LocalizeFormatted("QUEST_DESC_beastmode_time", text);
            case Mission.eType.Jump: return RC4.Localize("QUEST_DESC_jump");
            // Most in-run types reuse their MISSION_SHORT_ title key, so the description matches
            // the title and the target is not inserted.
            case Mission.eType.KillZombies: return Localization.Localize("MISSION_SHORT_kill");
            case Mission.eType.KillAllZombies: return Localization.Localize("MISSION_SHORT_kill_all");
            case Mission.eType.KillZombiesInBeast: return Localization.Localize("MISSION_SHORT_kill_in_beast");
            case Mission.eType.KillZombiesAfterDie: return Localization.Localize("MISSION_SHORT_kill_after_die");
            case Mission.eType.KillZombiesWithExplosives: return Localization.Localize("MISSION_SHORT_explode_zombies");
            case Mission.eType.HitZombies: return Localization.Localize("MISSION_SHORT_hit_zombies");
            case Mission.eType.ScrapeOffZombies: return Localization.Localize("MISSION_SHORT_scrape");
            case Mission.eType.SawZombies: return Localization.Localize("MISSION_SHORT_saw");
            case Mission.eType.AvoidFatZombies: return Localization.Localize("MISSION_SHORT_avoid_crushers");
            // AvoidStrikers is an exception among the in-run types: it uses a QUEST_DESC_ key with
            // the target count.
            case Mission.eType.AvoidStrikers: return RC4.LocalizeFormatted("QUEST_DESC_avoid_strikers", text);
            case Mission.eType.AvoidAllFatZombies: return Localization.Localize("MISSION_SHORT_avoid_all_crushers");
            case Mission.eType.AvoidAllStrikers: return Localization.Localize("MISSION_SHORT_avoid_all_strikers");
            case Mission.eType.HitFatZombiesInBeastMode: return Localization.Localize("MISSION_SHORT_hit_crushers_in_beast");
            case Mission.eType.KillAllFatZombies: return Localization.Localize("MISSION_SHORT_kill_all_crushers");
            case Mission.eType.KillAllStrikers: return Localization.Localize("MISSION_SHORT_kill_all_strikers");
            case Mission.eType.HitStrikersInBeastMode: return Localization.Localize("MISSION_SHORT_hit_strikers_in_beast");
            case Mission.eType.KillAllGrabbers: return Localization.Localize("MISSION_SHORT_kill_all_grabbers");
            case Mission.eType.HitJumpers: return Localization.Localize("MISSION_SHORT_hit_grabbers");
            case Mission.eType.HitJumpersInBeastMode: return Localization.Localize("MISSION_SHORT_hit_grabbers_in_beast");
            case Mission.eType.KillMarkedZombies:
            case Mission.eType.KillSomeMarkedZombies: return Localization.Localize("MISSION_SHORT_kill_marked");
            case Mission.eType.HeadShot: return RC4.LocalizeFormatted("QUEST_DESC_headshot", text);
            case Mission.eType.UseWeapon: return RC4.LocalizeFormatted("QUEST_DESC_use_weapon", text);
            case Mission.eType.ShootXExplosives: return RC4.LocalizeFormatted("QUEST_DESC_shoot_explosives", text);
            case Mission.eType.ShootXStriker: return Localization.Localize("MISSION_SHORT_shoot_strikers");
            case Mission.eType.ShootXFatZombies: return Localization.Localize("MISSION_SHORT_shoot_crushers");
            case Mission.eType.ShootXZombies: return Localization.Localize("MISSION_SHORT_shoot_zombies");
            case Mission.eType.ShootXJumpers: return Localization.Localize("MISSION_SHORT_shoot_grabbers");
            case Mission.eType.ShootXBarriers: return Localization.Localize("MISSION_SHORT_shoot_barriers");
            case Mission.eType.BlowUpAllBarrels: return Localization.Localize("MISSION_SHORT_blow_up_barrels");
            case Mission.eType.HitObject: return Localization.Localize("MISSION_SHORT_hit_object");
            case Mission.eType.PickupSpecialObject: return Localization.Localize("MISSION_SHORT_pickup_special");
            case Mission.eType.PickupPowerUpXTimes: return Localization.Localize("MISSION_SHORT_pickup_powerup");
            case Mission.eType.PickupArmorsXTimes: return Localization.Localize("MISSION_SHORT_pickup_armors");
            case Mission.eType.PickupWeaponXTimes: return Localization.Localize("MISSION_SHORT_pickup_weapon");
            case Mission.eType.PickupFuelXTimes: return Localization.Localize("MISSION_SHORT_pickup_fuel");
            case Mission.eType.PickupBeastModeXTimes: return Localization.Localize("MISSION_SHORT_pickup_beast");
            case Mission.eType.PickupCoinsXTimes: return Localization.Localize("MISSION_SHORT_pickup_coins");
            case Mission.eType.HitBarrelsInBeastMode: return Localization.Localize("MISSION_SHORT_hit_barrels_in_beast");
            case Mission.eType.DestroyMarkedBarrels:
            case Mission.eType.DestroySomeMarkedBarrels: return Localization.Localize("MISSION_SHORT_destroy_marked_barrels");
            case Mission.eType.DestroyMarkedBarriers: return Localization.Localize("MISSION_SHORT_destroy_marked_barriers");
            case Mission.eType.DontUseWeapon: return Localization.Localize("MISSION_SHORT_dont_use_weapon");
            case Mission.eType.DontLoseArmor: return Localization.Localize("MISSION_SHORT_dont_lose_armor");
            case Mission.eType.DontHitZombie: return Localization.Localize("MISSION_SHORT_dont_hit_zombies");
            case Mission.eType.StayLeftSideForXSeconds: return Localization.Localize("MISSION_SHORT_stay_left");
            case Mission.eType.StayRightSideForXSeconds: return Localization.Localize("MISSION_SHORT_stay_right");
            case Mission.eType.DontHaveBiggerComboThanX: return Localization.Localize("MISSION_SHORT_dont_have_bigger_combo");
            case Mission.eType.DontKillMoreZombiesThan: return Localization.Localize("MISSION_SHORT_dont_kill_more");
            case Mission.eType.DontKillZombiesLeftSide: return Localization.Localize("MISSION_SHORT_dont_kill_left");
            case Mission.eType.DontKillZombiesRightSide: return Localization.Localize("MISSION_SHORT_dont_kill_right");
            case Mission.eType.KillXzombiesLeftSide: return Localization.Localize("MISSION_SHORT_kill_on_left");
            case Mission.eType.KillXzombiesRightSide: return Localization.Localize("MISSION_SHORT_kill_on_right");
            case Mission.eType.HaveXArmor: return RC4.LocalizeFormatted("QUEST_DESC_have_x_armor", text);
            case Mission.eType.BuyPart: return RC4.Localize("QUEST_DESC_buy_part");
            case Mission.eType.Scavage: return RC4.Localize("QUEST_DESC_scavenge");
            // Weapon purchase descriptions insert the name of the first weapon data in the
            // collection. Like OnGoThere, this indexes [0] and throws on an empty collection.
            case Mission.eType.BuyWeaponMinigun: return RC4.LocalizeFormatted("QUEST_DESC_buy_weapon", WeaponDatas.GetDatasByCollection(eWeaponCollection.minigun)[0].Name());
            case Mission.eType.BuyWeaponRifle: return RC4.LocalizeFormatted("QUEST_DESC_buy_weapon", WeaponDatas.GetDatasByCollection(eWeaponCollection.rifle)[0].Name());
            case Mission.eType.BuyWeaponShotgun: return RC4.LocalizeFormatted("QUEST_DESC_buy_weapon", WeaponDatas.GetDatasByCollection(eWeaponCollection.shotgun)[0].Name());
            case Mission.eType.CompleteChallenge: return RC4.Localize("QUEST_DESC_complete_challenge");
            case Mission.eType.CompleteQuest: return RC4.LocalizeFormatted("QUEST_DESC_complete_quest", text);
            // Story tier quests pass the tier number as a literal first argument and the level
            // target second.
            case Mission.eType.CompleteStoryLevelTier1: return RC4.LocalizeFormatted("QUEST_DESC_complete_story_level", 1, text);
            case Mission.eType.CompleteStoryLevelTier2: return RC4.LocalizeFormatted("QUEST_DESC_complete_story_level", 2, text);
            case Mission.eType.CompleteStoryLevelTier3: return RC4.LocalizeFormatted("QUEST_DESC_complete_story_level", 3, text);
            case Mission.eType.CompleteStoryLevelTier4: return RC4.LocalizeFormatted("QUEST_DESC_complete_story_level", 4, text);
            case Mission.eType.CompleteStoryLevelCount: return RC4.LocalizeFormatted("QUEST_DESC_complete_x_story_level", text);
            case Mission.eType.CompleteStoryMission: return RC4.LocalizeFormatted("QUEST_DESC_complete_story_mission", text);
            // Endurance quests pass only the fixed rank (10, 3 or 5) and ignore the target.
            case Mission.eType.EnduranceTop10: return RC4.LocalizeFormatted("QUEST_DESC_endurance_top", 10);
            case Mission.eType.EnduranceTop3: return RC4.LocalizeFormatted("QUEST_DESC_endurance_top", 3);
            case Mission.eType.EnduranceTop5: return RC4.LocalizeFormatted("QUEST_DESC_endurance_top", 5);
            // Evolve descriptions color the weapon name with the same Util.Colorize level used for
            // the target.
            case Mission.eType.EvolveMinigun: return RC4.LocalizeFormatted("QUEST_DESC_evolve_weapon", Util.Colorize(WeaponDatas.GetDatasByCollection(eWeaponCollection.minigun)[0].Name(), 2));
            case Mission.eType.EvolveRifle: return RC4.LocalizeFormatted("QUEST_DESC_evolve_weapon", Util.Colorize(WeaponDatas.GetDatasByCollection(eWeaponCollection.rifle)[0].Name(), 2));
            case Mission.eType.EvolveShotgun: return RC4.LocalizeFormatted("QUEST_DESC_evolve_weapon", Util.Colorize(WeaponDatas.GetDatasByCollection(eWeaponCollection.shotgun)[0].Name(), 2));
            case Mission.eType.ForgeGoldToken: return RC4.LocalizeFormatted("QUEST_DESC_forge_x_gold_tokens", text);
            case Mission.eType.ForgeSilverToken: return RC4.LocalizeFormatted("QUEST_DESC_forge_x_silver_tokens", text);
            case Mission.eType.ForgeToken: return RC4.LocalizeFormatted("QUEST_DESC_forge_x_tokens", text);
            case Mission.eType.GetTokenBronze: return RC4.LocalizeFormatted("QUEST_DESC_get_x_bronze_tokens", text);
            case Mission.eType.GetTokenSilver: return RC4.LocalizeFormatted("QUEST_DESC_get_x_silver_tokens", text);
            case Mission.eType.GetTokenGold: return RC4.LocalizeFormatted("QUEST_DESC_get_x_gold_tokens", text);
            // Single-kind token quests pass the target and the token's display name, read from a
            // new DItem built for that item ID.
            case Mission.eType.GetTokenVehiclePartBronze: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_vehicle_parts_bronze).Name);
            case Mission.eType.GetTokenVehicleBronze: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_vehicle_bronze).Name);
            case Mission.eType.GetTokenVehicleUpgradeBronze: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_vehicle_upgrade_bronze).Name);
            case Mission.eType.GetTokenWeaponBronze: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_weapon_bronze).Name);
            case Mission.eType.GetTokenWeaponUpgradeBronze: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_weapon_upgrade_bronze).Name);
            case Mission.eType.GetTokenVehiclePartSilver: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_vehicle_parts_silver).Name);
            case Mission.eType.GetTokenVehicleSilver: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_vehicle_silver).Name);
            case Mission.eType.GetTokenVehicleUpgradeSilver: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_vehicle_upgrade_silver).Name);
            case Mission.eType.GetTokenWeaponSilver: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_weapon_silver).Name);
            case Mission.eType.GetTokenWeaponUpgradeSilver: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_weapon_upgrade_silver).Name);
            case Mission.eType.GetTokenVehiclePartGold: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_vehicle_parts_gold).Name);
            case Mission.eType.GetTokenVehicleGold: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_vehicle_gold).Name);
            case Mission.eType.GetTokenVehicleUpgradeGold: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_vehicle_upgrade_gold).Name);
            case Mission.eType.GetTokenWeaponGold: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_weapon_gold).Name);
            case Mission.eType.GetTokenWeaponUpgradeGold: return RC4.LocalizeFormatted("QUEST_DESC_get_x_tokens", text, new DItem(eItemID.token_weapon_upgrade_gold).Name);
            case Mission.eType.SpendCoins: return RC4.LocalizeFormatted("QUEST_DESC_spend_coins", text2);
            case Mission.eType.SpendGold: return RC4.LocalizeFormatted("QUEST_DESC_spend_golds", text2);
            case Mission.eType.UpgradeCar: return RC4.Localize("QUEST_DESC_upgrade_car");
            case Mission.eType.UpgradeWeapon: return RC4.Localize("QUEST_DESC_upgrade_weapon");
            case Mission.eType.CompleteEveryOtherDailyQuest: return RC4.Localize("QUEST_DESC_complete_daily_quests");
            case Mission.eType.OpenMysteryBox: return RC4.LocalizeFormatted("QUEST_DESC_open_mysterybox", text);
            case Mission.eType.OpenMysteryBoxForGold: return RC4.LocalizeFormatted("QUEST_DESC_open_mysterybox_for_gold", text2);
            case Mission.eType.BuyIAP: return RC4.Localize("QUEST_DESC_buy_iap");
            case Mission.eType.GetAmmo: return RC4.LocalizeFormatted("QUEST_DESC_get_ammo", text);
            // Ammo-for-weapon quests pass the target and the collection's display name from
            // WeaponDatas.GetCollectionName.
            case Mission.eType.GetAmmoForRifle: return RC4.LocalizeFormatted("QUEST_DESC_get_x_ammo", text, WeaponDatas.GetCollectionName(eWeaponCollection.rifle));
            case Mission.eType.GetAmmoForShotgun: return RC4.LocalizeFormatted("QUEST_DESC_get_x_ammo", text, WeaponDatas.GetCollectionName(eWeaponCollection.shotgun));
            case Mission.eType.GetAmmoForMinigun: return RC4.LocalizeFormatted("QUEST_DESC_get_x_ammo", text, WeaponDatas.GetCollectionName(eWeaponCollection.minigun));
            case Mission.eType.GetGold: return RC4.LocalizeFormatted("QUEST_DESC_get_golds", text2);
            case Mission.eType.GetCoins: return RC4.LocalizeFormatted("QUEST_DESC_get_coins", text2);
            // Token spending uses the cash rendering text2, unlike token gathering above, which
            // uses text.
            case Mission.eType.SpendTokenBronze: return RC4.LocalizeFormatted("QUEST_DESC_spend_bronze_tokens", text2);
            case Mission.eType.SpendTokenSilver: return RC4.LocalizeFormatted("QUEST_DESC_spend_silver_tokens", text2);
            case Mission.eType.SpendTokenGold: return RC4.LocalizeFormatted("QUEST_DESC_spend_gold_tokens", text2);
            case Mission.eType.SpendTokenVehicleBronze: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_vehicle_bronze).Name);
            case Mission.eType.SpendTokenVehicleSilver: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_vehicle_silver).Name);
            case Mission.eType.SpendTokenVehicleGold: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_vehicle_gold).Name);
            case Mission.eType.SpendTokenVehicleUpgradeBronze: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_vehicle_upgrade_bronze).Name);
            case Mission.eType.SpendTokenVehicleUpgradeSilver: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_vehicle_upgrade_silver).Name);
            case Mission.eType.SpendTokenVehicleUpgradeGold: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_vehicle_upgrade_gold).Name);
            case Mission.eType.SpendTokenVehiclePartBronze: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_vehicle_parts_bronze).Name);
            case Mission.eType.SpendTokenVehiclePartSilver: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_vehicle_parts_silver).Name);
            case Mission.eType.SpendTokenVehiclePartGold: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_vehicle_parts_gold).Name);
            case Mission.eType.SpendTokenWeaponBronze: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_weapon_bronze).Name);
            case Mission.eType.SpendTokenWeaponSilver: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_weapon_silver).Name);
            case Mission.eType.SpendTokenWeaponGold: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_weapon_gold).Name);
            case Mission.eType.SpendTokenWeaponUpgradeBronze: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_weapon_upgrade_bronze).Name);
            case Mission.eType.SpendTokenWeaponUpgradeSilver: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_weapon_upgrade_silver).Name);
            case Mission.eType.SpendTokenWeaponUpgradeGold: return RC4.LocalizeFormatted("QUEST_DESC_spend_x_tokens", text2, new DItem(eItemID.token_weapon_upgrade_gold).Name);
            case Mission.eType.PlayTurret: return RC4.Localize("QUEST_DESC_play_turret");
            case Mission.eType.WinChallenge: return RC4.Localize("QUEST_DESC_win_challenge");
            case Mission.eType.WinChallenge2Stars: return RC4.Localize("QUEST_DESC_win_challenge_2_stars");
            case Mission.eType.WinChallenge3Stars: return RC4.Localize("QUEST_DESC_win_challenge_3_stars");
            case Mission.eType.BuyCar: return RC4.LocalizeFormatted("QUEST_DESC_buy_car", text);
            case Mission.eType.BountyCollect: return RC4.LocalizeFormatted("QUEST_DESC_bounty_collect", text);
            case Mission.eType.PlayXPVP: return RC4.LocalizeFormatted("QUEST_DESC_play_x_pvp", text);
            case Mission.eType.RankUpX: return RC4.LocalizeFormatted("QUEST_DESC_rank_up", text);
            // Reaching a PVP rank is a single milestone, so these keys take no target argument.
            case Mission.eType.ReachSilver: return RC4.Localize("QUEST_DESC_reach_silver");
            case Mission.eType.ReachGold: return RC4.Localize("QUEST_DESC_reach_gold");
            case Mission.eType.ReachDiamond: return RC4.Localize("QUEST_DESC_reach_diamond");
            case Mission.eType.WinXPVP: return RC4.LocalizeFormatted("QUEST_DESC_win_x_pvp", text);
            // CollectAllItems reuses its MISSION_SHORT_ title key here as well.
            case Mission.eType.CollectAllItems: return Localization.Localize("MISSION_SHORT_collect_all_items");
            case Mission.eType.GW_PlayXBattles: return RC4.LocalizeFormatted("QUEST_DESC_play_x_battles", text);
            case Mission.eType.GW_MemberGuildXDays: return RC4.LocalizeFormatted("QUEST_DESC_member_guild_x_days", text);
            case Mission.eType.GW_GetXWarPoint: return RC4.LocalizeFormatted("QUEST_DESC_get_x_warpoints", text);
            case Mission.eType.GW_DonateXCash: return RC4.LocalizeFormatted("QUEST_DESC_donate_cash", text);
            // Mission types with no case, such as BuyIAP's title-only peers not listed here,
            // return the literal "N/A".
            default: return "N/A";
        }
    }
}
