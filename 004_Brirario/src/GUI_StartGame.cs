/*
 * Pre-match screen for one level, with a mode panel, vehicle and weapon icons, upgrade components,
 * and start and back actions. Show is given a tier and level id, looks up the GameMode, and picks
 * the panel for its mode. It then builds two recommendation components and five upgrade components
 * under upgradeParent and hooks each upgrade's OnUpgraded to RefreshAfterUpgrade. Refresh decides
 * which of these are shown and spaces the shown ones evenly in a row. Update sends taps to
 * OnStart, OnBack or customization, but only while inputEnabled. Hide clears the upgrade
 * callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_StartGame : GUI_Base
{
    /// <summary>
    /// Compared by reference with GUI_2D.Instance.tappedObject in Update; the same holds for
    /// btn_back and btn_customization.
    /// </summary>
    public Transform btn_start;

    [Header("Back")]
    public Transform btn_back;

    public Transform btn_customization;
    /// <summary>
    /// Shown while customization is still locked. It uses the same unlock test as
    /// btn_customization_badge and the tap handler in Update.
    /// </summary>
    public GameObject btn_customization_lock;
    public GameObject btn_customization_badge;

    [Header("Panels")]
    public GameObject go_panel_parent;
    public TextMesh lbl_recommendation_warning;

    [Header("Upgrades")]
    public GameObject goPanelLeft;

    public Transform upgradeParent;
    [Header("Recommendation Component")]
    public GUI_Recommendation_Component pRecommendationComponent;
    /// <summary>
    /// Both are copies of pRecommendationComponent made in Show. Refresh shows each one only when
    /// the level asks for a vehicle or weapon the user has not selected.
    /// </summary>
    GUI_Recommendation_Component vehicleRecommendationComponent;
    GUI_Recommendation_Component weaponRecommendationComponent;

    [Header("Upgrade help")]
    public GameObject go_upgrade_help;
    public TextMesh txt_upgrade_help;
    public Transform tr_upgrade_help_arrow;

    [Header("Game modes")]
    public GameObject goMission;
    public GameObject goEndurance;
    public GameObject goChallenge;
    public GameObject goTurret;

    [Header("Missions")]
    public Transform tr_missions_parent;
    [Header("Endurance")]
    public TextMesh txt_endurance_task;
    public TextMesh txt_endurance_gameover;
    [Header("Challenge")]
    public TextMesh txt_challenge_task;
    public TextMesh txt_challenge_special;

    [Header("Car Icons")]
    public GameObject car_musclecar;
    public GameObject car_mustang;
    public GameObject car_hotrod;
    public GameObject car_camaro;
    public GameObject car_pickup;

    [Header("Weapon Icons")]
    public GameObject weapon_rifle_1;
    public GameObject weapon_rifle_2;
    public GameObject weapon_rifle_3;
    public GameObject weapon_shotgun_1;
    public GameObject weapon_shotgun_2;
    public GameObject weapon_shotgun_3;
    public GameObject weapon_minigun_1;
    public GameObject weapon_minigun_2;
    public GameObject weapon_minigun_3;

    /// <summary>
    /// All five are null until Show runs. Refresh, ResetHighlights and Hide check for null first so
    /// that they are harmless before that.
    /// </summary>
    GUI_Upgrade_Component upgrFuel;
    GUI_Upgrade_Component upgrArmor;
    GUI_Upgrade_Component upgrReload;
    GUI_Upgrade_Component upgrDamage;
    GUI_Upgrade_Component upgrAmmo;

    eTier _tier;
    int _gmId;
    /// <summary>
    /// Looked up from _tier and _gmId in Show. Refresh reads its requirements and LevelMode.
    /// OnStart reads GameLogic.Instance.gameMode instead.
    /// </summary>
    GameMode _gm;

    public GameMode GetGameMode ()
    {
        return _gm;
    }

    /// <summary>
    /// Expects values[0] to be an eTier and values[1] an int. The unboxing casts throw if the types
    /// differ, and fewer than two entries throws on indexing.
    /// </summary>
    public override IEnumerator Show (params object[] values)
    {
        gameObject.SetActive(true);
        go_upgrade_help.SetActive(false);

        // Taps stay ignored for the whole setup. The flag is cleared again after base.Show and is
        // only turned on once the leaderboard and ad steps have run.
        inputEnabled = false;

        // Routes a close request to OnBack, so it takes the same path as the back button.
        OnCloseAction = OnBack;

        _tier = (eTier)values[0];
        _gmId = (int)values[1];
        _gm = MissionSystem.GetLevel(_tier, _gmId);

        // All four mode panels are hidden first, so at most the one picked below stays on.
        goMission.SetActive(false);
        goEndurance.SetActive(false);
        goChallenge.SetActive(false);
        goTurret.SetActive(false);

        // A level shows the mission panel, a turret level the turret panel.
        if(_gm.LevelMode == eLevelMode.level || _gm.IsTurretMode)
        {
            // In this branch a turret level shows only goTurret. Every other case here, including
            // a plain level, shows goMission.
            goTurret.SetActive(_gm.LevelMode == eLevelMode.turret);
            goMission.SetActive(_gm.LevelMode != eLevelMode.turret);
        }
        else if(_gm.LevelMode == eLevelMode.challenge)
        {
            goChallenge.SetActive(true);
            // The cast assumes a challenge-mode level is a GMChallenge. When GetActualTask returns
            // null, both texts keep whatever they held before.
            GMChallenge c = (GMChallenge)_gm;
            GMChallenge.Task task = c.GetActualTask();

            if (task != null)
            {   
                txt_challenge_task.SetText(task.Description);
                txt_challenge_special.SetText(task.SpecialText);
            }
        }
        else if(_gm.LevelMode == eLevelMode.endurance)
        {
            goEndurance.SetActive(true);
            // The cast assumes an endurance-mode level is a GMEndurance.
            GMEndurance e = (GMEndurance)_gm;

            txt_endurance_task.SetText(e.Task_Text);
            txt_endurance_gameover.SetText(e.Task_GameOverText);
        }

        // The lock stays up while the user's level in the unlock tier is below the unlock level
        // id. The badge below needs the opposite, so both are never shown at once.
        btn_customization_lock.SetActive(User.ActualMissionLevel[GameDatas.CUSTOMIZATION_UNLOCKLEVEL.tier] < GameDatas.CUSTOMIZATION_UNLOCKLEVEL.levelID);
        btn_customization_badge.SetActive(User.GetAvailablePlacementCount(CGame.Instance.GetVehicle()) > 0 && User.ActualMissionLevel[GameDatas.CUSTOMIZATION_UNLOCKLEVEL.tier] >= GameDatas.CUSTOMIZATION_UNLOCKLEVEL.levelID);

        // Each icon is compared with its own vehicle id. A matching selection shows exactly one
        // icon, and any other value shows none.
        car_musclecar.SetActive(User.SelectedVehicle == (int)eVehicle.musclecar);
        car_mustang.SetActive(User.SelectedVehicle == (int)eVehicle.mustang);
        car_hotrod.SetActive(User.SelectedVehicle == (int)eVehicle.hotrod);
        car_camaro.SetActive(User.SelectedVehicle == (int)eVehicle.camaro);
        car_pickup.SetActive(User.SelectedVehicle == (int)eVehicle.pickup);

        // Parented under upgradeParent at its local origin and left hidden. Refresh decides later
        // whether it is shown and where it sits.
        vehicleRecommendationComponent = Instantiate(pRecommendationComponent);
        vehicleRecommendationComponent.transform.parent = upgradeParent;
        vehicleRecommendationComponent.transform.localPosition = Vector3.zero;
        vehicleRecommendationComponent.gameObject.SetActive(false);

        weaponRecommendationComponent = Instantiate(pRecommendationComponent);
        weaponRecommendationComponent.transform.parent = upgradeParent;
        weaponRecommendationComponent.transform.localPosition = Vector3.zero;
        weaponRecommendationComponent.gameObject.SetActive(false);

        // Each upgrade type gets its own component under upgradeParent. Refresh places them later,
        // together with the recommendation components.
        upgrFuel = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.car_fuel, upgradeParent);
        upgrArmor = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.car_armor, upgradeParent);
        upgrReload = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.weapon_reload, upgradeParent);
        upgrDamage = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.weapon_damage, upgradeParent);
        upgrAmmo = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.ammo, upgradeParent);

        // After any upgrade, RefreshAfterUpgrade rebuilds the layout. Hide sets these back to
        // null.
        upgrFuel.OnUpgraded = RefreshAfterUpgrade;
        upgrArmor.OnUpgraded = RefreshAfterUpgrade;
        upgrReload.OnUpgraded = RefreshAfterUpgrade;
        upgrDamage.OnUpgraded = RefreshAfterUpgrade;
        upgrAmmo.OnUpgraded = RefreshAfterUpgrade;

        // highlight_buttons comes from the base class. Each upgrade adds three highlight objects,
        // its two general buttons and its speed-up button, for fifteen in all.
        highlight_buttons.Add(upgrFuel.generalDatas.gui_button_highlight);
        highlight_buttons.Add(upgrFuel.general2Datas.gui_button_highlight);
        highlight_buttons.Add(upgrFuel.timerDatas.gui_btn_highlight_speedup);

        highlight_buttons.Add(upgrArmor.generalDatas.gui_button_highlight);
        highlight_buttons.Add(upgrArmor.general2Datas.gui_button_highlight);
        highlight_buttons.Add(upgrArmor.timerDatas.gui_btn_highlight_speedup);

        highlight_buttons.Add(upgrReload.generalDatas.gui_button_highlight);
        highlight_buttons.Add(upgrReload.general2Datas.gui_button_highlight);
        highlight_buttons.Add(upgrReload.timerDatas.gui_btn_highlight_speedup);

        highlight_buttons.Add(upgrDamage.generalDatas.gui_button_highlight);
        highlight_buttons.Add(upgrDamage.general2Datas.gui_button_highlight);
        highlight_buttons.Add(upgrDamage.timerDatas.gui_btn_highlight_speedup);

        highlight_buttons.Add(upgrAmmo.generalDatas.gui_button_highlight);
        highlight_buttons.Add(upgrAmmo.general2Datas.gui_button_highlight);
        highlight_buttons.Add(upgrAmmo.timerDatas.gui_btn_highlight_speedup);

        // Show does not call Refresh itself. Layout and visibility are set by Refresh, which runs
        // from OnReactivate and after upgrades.
        SetLeftPanelVisible(true);

        // The base show runs on GUI_2D's coroutine host, and this coroutine waits until it
        // finishes.
        yield return GUI_2D.Instance.StartCoroutine(base.Show(values));

        inputEnabled = false;

        PluginManager.social.LoadLeaderboards();

        // The interstitial check runs only when CheckOffer returns false.
        if (!SpecialOfferManager.Instance.CheckOffer())
        {
            // The interval moves from the level-1 cooldown to the level-30 cooldown as PlayCount
            // goes from 0 to 150, and stays there after that. For example, PlayCount 75 gives t =
            // 0.5, which is the midpoint of the two constants.
            float c = Mathf.Lerp(GameDatas.ADS_SESSION_COOLDOWN_LVL_1, GameDatas.ADS_SESSION_COOLDOWN_LVL_30, Mathf.Clamp01(User.PlayCount/150f));

            int cd = Mathf.RoundToInt(c);

            // Shows an ad once every cd plays, offset by two. With cd = 5, plays 3, 8 and 13
            // match, because (3+2) % 5 == 0.
            if ((User.PlayCount+2) % cd == 0)
            {
                PluginManager.ads.ShowVideoInterstitial();
            }
        }

        inputEnabled = true;
    }

    /// <summary>
    /// Each time the screen becomes active again, Refresh rebuilds the upgrade row.
    /// </summary>
    public override void OnReactivate ()
    {
        base.OnReactivate ();
        Refresh();
    }

    /// <summary>
    /// Stored in PlayerPrefs as 1 or 0. A missing key reads as false.
    /// </summary>
    public static bool IsTutCarShowed
    {
        get { return PlayerPrefs.GetInt("IsTut1S", 0) == 1; }
        set { PlayerPrefs.SetInt("IsTut1S", value ? 1 : 0); }
    }

    public static bool IsTutWeaponShowed
    {
        get { return PlayerPrefs.GetInt("IsTut2S", 0) == 1; }
        set { PlayerPrefs.SetInt("IsTut2S", value ? 1 : 0); }
    }

    /// <summary>
    /// Sorts each component into a shown list or a hidden list, then lays out the shown ones. A
    /// pending level-up sends the player back to the garage.
    /// </summary>
    public void Refresh ()
    {        
        List<GameObject> availableGo = new List<GameObject>();
        List<GameObject> notAvailableGo = new List<GameObject>();

        // Skips the requirement and upgrade logic until Show has created the components.
        if(upgrFuel != null)
        {
            // When the level requires a different vehicle, the vehicle recommendation takes the
            // place of the fuel and armor upgrades. Otherwise those upgrades are refreshed and
            // shown.
            MissionRequirement vehicleRequirement = _gm.GetMissionRequirements().Find(r => r.rType == RequirementType.vehicle);
            
            // The requirement's param holds the vehicle id as a number, so it is cast to int
            // before it is compared with the selection.
            if(vehicleRequirement != null && User.SelectedVehicle != (int)vehicleRequirement.param)
            {
                vehicleRecommendationComponent.Init(VehicleDatas.GetVehicleDatas((int)vehicleRequirement.param), null);
                
                availableGo.Add(vehicleRecommendationComponent.gameObject);

                notAvailableGo.Add(upgrFuel.gameObject);
                notAvailableGo.Add(upgrArmor.gameObject);
            }
            else
            {
                upgrFuel.Refresh();
                upgrArmor.Refresh();

                notAvailableGo.Add(vehicleRecommendationComponent.gameObject);
                
                availableGo.Add(upgrFuel.gameObject);
                availableGo.Add(upgrArmor.gameObject);
            }

            MissionRequirement weaponRequirement = _gm.GetMissionRequirements().Find(r => r.rType == RequirementType.weapon);
            // The requirement's param holds a weapon id; the selection is compared by its collection.
            WeaponDatas requiredWeapon = weaponRequirement != null ? WeaponDatas.GetDatas((int)weaponRequirement.param) : null;

            // With no weapon collection selected, the three weapon upgrades are hidden and the
            // weapon recommendation is added to neither list.
            if (User.SelectedWeaponCollection != eWeaponCollection.None)
            {
                // A required weapon counts as matched when the user's selected collection is the
                // same, whatever the exact weapon.
                if (requiredWeapon != null && User.SelectedWeaponCollection != requiredWeapon.collection)
                {
                    weaponRecommendationComponent.Init(null, WeaponCollection.GetActualWeaponData(requiredWeapon.collection));
                    
                    availableGo.Add(weaponRecommendationComponent.gameObject);

                    notAvailableGo.Add(upgrDamage.gameObject);
                    notAvailableGo.Add(upgrReload.gameObject);
                    notAvailableGo.Add(upgrAmmo.gameObject);
                }
                else
                {
                    upgrDamage.Refresh();
                    upgrReload.Refresh();
                    upgrAmmo.Refresh();
                    
                    notAvailableGo.Add(weaponRecommendationComponent.gameObject);
                    
                    availableGo.Add(upgrDamage.gameObject);
                    availableGo.Add(upgrReload.gameObject);
                    availableGo.Add(upgrAmmo.gameObject);
                }
            }
            else
            {
                notAvailableGo.Add(upgrDamage.gameObject);
                notAvailableGo.Add(upgrReload.gameObject);
                notAvailableGo.Add(upgrAmmo.gameObject);
            }

            // && binds tighter than ||, so the warning shows on a vehicle or weapon mismatch, or
            // when any upgrade reports a recommendation.
            lbl_recommendation_warning.gameObject.SetActive((vehicleRequirement != null && User.SelectedVehicle != (int)vehicleRequirement.param || requiredWeapon != null && User.SelectedWeaponCollection != requiredWeapon.collection )
                                                            || (upgrFuel.HasRecommendation() || upgrArmor.HasRecommendation() || upgrDamage.HasRecommendation() || upgrReload.HasRecommendation() || upgrAmmo.HasRecommendation()));
        }

        if(_gm != null)
        {
            // Challenge, endurance and turret levels never show the warning, whatever was decided
            // above.
            if(_gm.LevelMode == eLevelMode.challenge || _gm.LevelMode == eLevelMode.endurance || _gm.LevelMode == eLevelMode.turret)
            {
                lbl_recommendation_warning.gameObject.SetActive(false);
            }
        }

        // Spaces n items 200 units apart around x = 0, scaled by the aspect factor. For example, n
        // = 3 gives (-2·100 + i·200), which is -200, 0 and 200. n = 1 gives 0.
        float divider = (float) availableGo.Count;
        float offset = 200.0f;

        for(int i = 0; i < availableGo.Count; i++)
        {
            availableGo[i].SetActive(true);
            availableGo[i].transform.parent = upgradeParent;
            availableGo[i].transform.localPosition = new Vector3(((-divider + 1f) * (offset / 2f) + (i * offset)) * CGame.GetWidthAspectScale(), 0.0f, -0.5f);
        }

        for(int i = 0; i < notAvailableGo.Count; i++)
        {
            notAvailableGo[i].SetActive(false);
        }

        // Only ammo is passed here. RefreshHighLight does nothing unless GameLogic has a game mode
        // with requirements.
        RefreshHighLight(RequirementType.ammo);

        // With a level-up pending, the screen closes, the game logic is destroyed and the garage
        // level loads behind the loading screen.
        if(MissionSystem.needToHandleLevelUp)
        {
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_StartGame>());
            CGame.Instance.DestroyGamelogic();

            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Loading>());
            CGame.SetLevel(eLevel.Garage);
        }

        SetLeftPanelVisible(true);

        // Recomputed because an upgrade may change how many placements are available.
        btn_customization_badge.SetActive(User.GetAvailablePlacementCount(CGame.Instance.GetVehicle()) > 0 && User.ActualMissionLevel[GameDatas.CUSTOMIZATION_UNLOCKLEVEL.tier] >= GameDatas.CUSTOMIZATION_UNLOCKLEVEL.levelID);
    }

    /// <summary>
    /// Clears the highlight on each upgrade component that exists.
    /// </summary>
    public void ResetHighlights()
    {
        if(upgrFuel != null)
        {
            upgrFuel.UpdateHighight(false);
        }
        if(upgrArmor != null)
        {
            upgrArmor.UpdateHighight(false);
        }
        if(upgrDamage != null)
        {
            upgrDamage.UpdateHighight(false);
        }
        if(upgrReload != null)
        {
            upgrReload.UpdateHighight(false);
        }
        if(upgrAmmo != null)
        {
            upgrAmmo.UpdateHighight(false);
        }
    }

    /// <summary>
    /// Each requirement type turns on the highlight of one component: cooldown maps to the reload
    /// upgrade and damage to the damage upgrade. Other types change nothing, and nothing is ever
    /// turned off here.
    /// </summary>
    public void RefreshHighLight (RequirementType type)
    {
        if(GameLogic.Instance == null || GameLogic.Instance.gameMode == null || GameLogic.Instance.gameMode.requirements == null) {
            return;
        }

        switch(type) {
            case RequirementType.fuel: upgrFuel.UpdateHighight(true); break;
            case RequirementType.armor: upgrArmor.UpdateHighight(true); break;
            case RequirementType.damage: upgrDamage.UpdateHighight(true); break;
            case RequirementType.cooldown: upgrReload.UpdateHighight(true); break;
            case RequirementType.ammo: upgrAmmo.UpdateHighight(true); break;
        }
    }

    /// <summary>
    /// Rebuilds the layout, lets any running GameLogic pick up the upgraded vehicle, and hides the
    /// upgrade help.
    /// </summary>
    public void RefreshAfterUpgrade ()
    {
        Refresh();

        if(GameLogic.Instance != null)
        {
            GameLogic.Instance.RefreshVehicle();
        }

        go_upgrade_help.SetActive(false);
    }

    protected override void Update ()
    {
        base.Update ();
        
        // Taps are handled only while inputEnabled. Show keeps that false until its setup is done.
        if(GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if(GUI_2D.Instance.tappedObject == btn_start)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_TimerTicket_Use_01);
                GUI_2D.Instance.StartCoroutine(OnStart());
            }
            else if(GUI_2D.Instance.tappedObject == btn_back)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnBack());
            }
            else if(GUI_2D.Instance.tappedObject == btn_customization)
            {
                // A tap on the locked button does nothing and plays no sound.
                if(User.ActualMissionLevel[GameDatas.CUSTOMIZATION_UNLOCKLEVEL.tier] >= GameDatas.CUSTOMIZATION_UNLOCKLEVEL.levelID) {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnCustomize());
                }
            }
        }
    }

    /// <summary>
    /// The upgrade callbacks are cleared before the base hide, so a later upgrade no longer calls
    /// Refresh on this hidden screen.
    /// </summary>
    public override IEnumerator Hide ()
    {
        if(upgrFuel != null)
        {
            upgrFuel.OnUpgraded = null;
        }
        if(upgrArmor != null)
        {
            upgrArmor.OnUpgraded = null;
        }
        if(upgrReload != null)
        {
            upgrReload.OnUpgraded = null;
        }
        if(upgrDamage != null)
        {
            upgrDamage.OnUpgraded = null;
        }
        if(upgrAmmo != null)
        {
            upgrAmmo.OnUpgraded = null;
        }

        yield return GUI_2D.Instance.StartCoroutine(base.Hide());
    }

    public void SetLeftPanelVisible(bool v)
    {
        goPanelLeft.SetActive(v);
    }
    /// <summary>
    /// Leaves at once while a timer completion is pending. For challenge and endurance levels it
    /// needs and spends one ticket, then starts the mission on GameLogic's current game mode.
    /// </summary>
    public IEnumerator OnStart()
    {
        if(inputEnabled)
        {
            if(User.completeTimerCount != 0) {
                yield break;
            }

            if(GUI_2D.Instance.NeedToCheckConnection()) {
                yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
            }

            // Reads the game mode from GameLogic, not from the _gm looked up in Show.
            GameMode gm = GameLogic.Instance.gameMode;
            if(gm.LevelMode == eLevelMode.challenge)
            {
                // With a ticket, the play is tracked, one is added to each of the three challenge
                // achievements, and the ticket is spent and saved. Without one, the not-enough
                // popup shows and the mission does not start.
                if(User.Params[eItemID.challengeTicket] > 0)
                {
                    Dictionary<string, object> evData = new Dictionary<string, object>();
                    evData.Add("Vehicle", User.SelectedVehicle.ToString());
                    evData.Add("Tier", ((int)User.LastSelectedTier).ToString());
                    evData.Add("UserLevel", User.LastSelectedLevelId.ToString());

                    PluginManager.analytics.TrackEvent(eEvent.PlayChallenge, evData);

                    AchievementSystem.IncreaseValue(eAchievement.Challenge_Level1, 1f);
                    AchievementSystem.IncreaseValue(eAchievement.Challenge_Level2, 1f);
                    AchievementSystem.IncreaseValue(eAchievement.Challenge_Level3, 1f);
                    
                    User.Params[eItemID.challengeTicket]--;
                    User.OnParamChanged();
                    User.SaveData();
                }
                else
                {
                    yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup>(eItemID.challengeTicket, 1));
                    yield break;
                }
            }
            else if(gm.LevelMode == eLevelMode.endurance)
            {
                if(User.Params[eItemID.enduranceTicket] > 0)
                {
                    Dictionary<string, object> evData = new Dictionary<string, object>();
                    evData.Add("Vehicle", User.SelectedVehicle.ToString());
                    evData.Add("Tier", ((int)User.LastSelectedTier).ToString());
                    evData.Add("UserLevel", User.LastSelectedLevelId.ToString());

                    PluginManager.analytics.TrackEvent(eEvent.PlayEndurance, evData);

                    AchievementSystem.IncreaseValue(eAchievement.Endurance_Level1, 1f);
                    AchievementSystem.IncreaseValue(eAchievement.Endurance_Level2, 1f);
                    AchievementSystem.IncreaseValue(eAchievement.Endurance_Level3, 1f);
                    
                    User.Params[eItemID.enduranceTicket]--;
                    User.OnParamChanged();
                    User.SaveData();

                    // Stores the player's rank from before the match as a 0-based index, so rank 1
                    // becomes 0. It stays -1 when there are no ranks or the player is not in them.
                    GUI_Results_Endurance.myRankIdxBeforeMatch = -1;
                    List<RankData> ranks = EnduranceManager.Instance.GetRanks(gm.levelID);

                    if(ranks != null)
                    {
                        for(int i = 0; i < ranks.Count; i++)
                        {
                            if(ranks[i].isMe) {
                                GUI_Results_Endurance.myRankIdxBeforeMatch = ranks[i].rank-1;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup>(eItemID.enduranceTicket, 1));
                    yield break;
                }
            }

            // Only this path hides the top bar and starts the mission. The early exits above leave
            // the screen as it is.
            GUI_2D.Instance.HideTopBar();

            yield return GUI_2D.Instance.StartCoroutine(GameLogic.Instance.StartMission());
            GUI_2D.Instance.HideBackgrounds (false);

            // Three seconds after the start, every mode except turret shows the controls tutorial.
            if (GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret)
            {
                Util.CallWithDelay(3f, () => 
                {
                    User.ActualTutorialId = MenuTutorial.eID.controls;
                    MenuTutorial.Show(MenuTutorial.eID.controls, 0);
                });
            }
        }
    }

    /// <summary>
    /// Ignored while input is disabled. Otherwise it cancels the match and closes the screen before
    /// destroying the game logic and loading the garage.
    /// </summary>
    public IEnumerator OnBack()
    {
        if(inputEnabled)
        {
            MissionSystem.OnMatchCanceled();

            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseStartGame());
            CGame.Instance.DestroyGamelogic();

            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Loading>());
            CGame.SetLevel(eLevel.Garage);
        }
    }
}
