/*
 * Shows the player's profile tab: name, ID, guild, prestige and VIP values, Facebook or consent
 * state, play statistics and the chosen avatar. Show fills every label, records the avatar ID at
 * that moment and builds the avatar picture. Update then checks GUI_2D's tapped object each frame,
 * runs at most one button handler, refreshes the live play-time value and rebuilds the avatar when
 * the user's avatar ID no longer matches the picture. A name change runs as a chain: the keyboard
 * coroutine stores the candidate in newName, and the name-changer popup's success callback applies
 * it. OnDestroy compares the avatar with the ID captured in Show, and sends analytics and saves
 * only if it changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirario.Game.VehicleManaging;
using BrirarioBackendExtensions;
using ProjectNitro.Scripts;
using UnityEngine;

public class GUI_MyProfile_ProfilePage : GUI_TabPage
{
    /// <summary>
    /// Minus thirty minutes. The time-travel debug button passes this shift to each energy pool
    /// that is not full and to the user.
    /// </summary>
    public static readonly TimeSpan DBG_TIME_SHIFT = new TimeSpan(0, -30, 0);
    public Transform btn_back;
    [Header("Avatar")]
    public GameObject go_avatar;
    public Transform btn_avatar;
    public Transform btn_avatarSelection;
    public Transform btn_left;
    public Transform btn_right;
    public Transform avatar_pic_parent;
    public GUI_Avatar p_avatar_pic;
    /// <summary>
    /// Created once by RefreshAvatar from p_avatar_pic under avatar_pic_parent. It stays null until
    /// Show runs, which is why Update checks it before comparing IDs.
    /// </summary>
    private GUI_Avatar avatar_pic;
    public TextMesh lbl_avatar_description;
    [Header("User")]
    public TextMesh lbl_name;
    public TextMesh lbl_guildName;
    public TextMesh lbl_guildRank;
    public Transform btn_change_name;
    public Transform btn_select_age;
    public TextMesh lbl_userID;
    public TextMesh lbl_prestige;
    public TextMesh lbl_vipLevel;
    public TextMesh lbl_vipLevel2;
    public TextMesh lbl_vipPoints;
    public Transform btn_guildInfo;
    public Transform btn_prestige;
    public Transform btn_vip;

    [Header("Facebook")]
    public GameObject goFacebookLoggedIn;
    public GameObject goFacebookNotLoggedIn;
    public Transform btn_facebook;
    public TextMesh lbl_last_sync_time;
    public Transform btn_optIn;

    [Header("Statistics")]
    public TextMesh[] lbl_stat_titles;
    public TextMesh[] lbl_stat_values;

    [Header("Debug")]
    public Transform btn_reset;
    public Transform btn_completeLevel;
    public Transform btn_magic;
    public Transform btn_timeTravel;
    public TextMesh lbl_completeLevel;
    /// <summary>
    /// Stays -1 until Show runs, and OnDestroy skips the avatar analytics while it is still -1.
    /// </summary>
    private int lastAvatarId = -1;

    /// <summary>
    /// Carries the trimmed candidate name from OnChangeName to OnChangeSuccess, which runs later as
    /// a popup callback.
    /// </summary>
    private string newName = string.Empty;
    private string tempTier = string.Empty;
    private string tempLevelId = string.Empty;
    /// <summary>
    /// Handle to the native keyboard. OnChangeName polls it until it closes, then reads its text
    /// and cancel flag.
    /// </summary>
    private TouchScreenKeyboard tskb;

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        InitLabels();
        // Captured before any avatar change can happen on this visit, so OnDestroy can tell
        // whether the player picked a new avatar.
        lastAvatarId = User.Me.AvatarID;
        RefreshAvatar();
        tempTier = string.Empty + (int)User.LastSelectedTier;
        tempLevelId = string.Empty + User.LastSelectedLevelId;
        yield return base.Show(values);
        // Runs only after the base Show coroutine has finished.
        GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.profile);
    }
    
    private IEnumerator OnGuildInfo()
    {
        // Input is switched off before the first yield, so further taps are ignored while the
        // cross-fade and close are running.
        if (inputEnabled && User.Me.guildData != null)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.CloseIE<GUI_MyProfile>();
            // Started on GUI_2D rather than on this page, because this page's profile screen has
            // just been closed and a coroutine runs on the object that started it.
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_MyGuild>());
        }
    }
    
    private void OnPrestige()
    {        
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        // Moves the parent profile screen to tab index 2. OnVIP uses index 3 in the same way.
        GUI_2D.Instance.Get<GUI_MyProfile>().GetManager.SelectTab(2, false);
    }
    
    private void OnVIP()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        GUI_2D.Instance.Get<GUI_MyProfile>().GetManager.SelectTab(3, false);
    }
    
    private void OnAgeGate()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_AgeVerification>());
    }

    private void OnAvatar()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_AvatarSelection>(true));
    }

    protected override void Update()
    {
        base.Update();
        if (GUI_2D.Instance.tappedObject != null)
        {
            // The else-if chain means a single tap triggers at most one handler per frame.
            // Coroutine handlers are started on GUI_2D.
            if (GUI_2D.Instance.tappedObject == btn_change_name)
            {
                GUI_2D.Instance.StartCoroutine(OnChangeName());
            }
            else if (GUI_2D.Instance.tappedObject == btn_guildInfo)
            {
                GUI_2D.Instance.StartCoroutine(OnGuildInfo());
            }
            else if (GUI_2D.Instance.tappedObject == btn_prestige)
            {
                OnPrestige();
            }
            else if (GUI_2D.Instance.tappedObject == btn_vip)
            {
                OnVIP();
            }
            else if (GUI_2D.Instance.tappedObject == btn_select_age)
            {
                OnAgeGate();
            }
            else if (GUI_2D.Instance.tappedObject == btn_avatarSelection)
            {
                OnAvatar();
            }
            else if (GUI_2D.Instance.tappedObject == btn_facebook)
            {
                OnFacebook();
            }
            else if (GUI_2D.Instance.tappedObject == btn_optIn)
            {
                OnOptIn();
            }
            else if (GUI_2D.Instance.tappedObject == btn_completeLevel)
            {
                // Debug action: looks up the mission the user is currently on in the last selected
                // tier.
                GameMode gm = MissionSystem.GetLevel(User.LastSelectedTier, User.Me.GetActualmissionLevel(User.LastSelectedTier));
                if (gm != null)
                {
                    // On the final level nothing is granted and the counter is not advanced.
                    if (!gm.IsLastLevel())
                    {
                        User.Me.Inventory.AddReward(gm.GetReward(), 0, 0, User.Me.Inventory.OnAddRewardSuccess, User.Me.Inventory.OnAddRewardFailed, eRewardType.none);
                        // Grants that level's reward and advances the counter by one. For example,
                        // at stage 5 it grants stage 5's reward, stores 6, saves, and InitLabels
                        // then shows "stage 6".
                        User.Me.SetActualMissionLevel(User.LastSelectedTier, User.Me.GetActualmissionLevel(User.LastSelectedTier) + 1, true);
                        User.Me.AddTiersToBulk();
                        User.SaveData();
                        InitLabels();
                    }
                }
            }
            else if (GUI_2D.Instance.tappedObject == btn_magic)
            {
                // Debug action: sets the tier3 level to 13, then grants four vehicles, five
                // weapons, 500000 coins and 10000 gold through a single AddReward call.
                DEBUG_Game.SetActualLevel(eTier.tier3, 13);

                DReward rew = new DReward();
                rew.AddItem(new DVehicle(0, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
                rew.AddItem(new DVehicle(2, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
                rew.AddItem(new DVehicle(3, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
                rew.AddItem(new DVehicle(4, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);

                rew.AddItem(new DWeapon(eWeaponID.MACHINEGUN, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
                rew.AddItem(new DWeapon(eWeaponID.MACHINETURBO, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
                rew.AddItem(new DWeapon(eWeaponID.PIERCINGTURBO, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
                rew.AddItem(new DWeapon(eWeaponID.TIMERGUN, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
                rew.AddItem(new DWeapon(eWeaponID.ROCKETLAUNCHER, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);

                DItem coins = new DItem(eItemID.coin);
                rew.AddItem(coins, 500000);
                DItem gold = new DItem(eItemID.gold);
                rew.AddItem(gold, 10000);

                User.Me.Inventory.AddReward(rew, 0, 0, User.Me.Inventory.OnAddRewardSuccess, User.Me.Inventory.OnAddRewardFailed, eRewardType.none);
            }
            else if (GUI_2D.Instance.tappedObject == btn_timeTravel)
            {
                // Only pools below maximum are shifted. The user-wide shift on the last line is
                // applied regardless.
                if (!User.Energy_Challenge.IsMaxEnergy())
                    User.Energy_Challenge.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                if (!User.Energy_Endurance.IsMaxEnergy())
                    User.Energy_Endurance.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                if (!User.Energy_PVP.IsMaxEnergy())
                    User.Energy_PVP.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                if (!User.Energy_Story.IsMaxEnergy())
                    User.Energy_Story.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                if (!User.Energy_Turret.IsMaxEnergy())
                    User.Energy_Turret.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                if (!User.Energy_Guild.IsMaxEnergy())
                    User.Energy_Guild.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                User.DEBUG_TimeTravel(DBG_TIME_SHIFT);
            }
        }
        // Runs every frame because the play-time value includes real time still passing.
        UpdatePlayTime();

        if (avatar_pic != null)
        {
            // Catches avatar changes made on another screen, such as the selection screen opened
            // by OnAvatar, and rebuilds the picture and description.
            if (avatar_pic.avatarID != User.Me.AvatarID)
                RefreshAvatar();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        //SEND ANALYTICS INFO ON AVATAR SELECTION
        if (lastAvatarId != -1)
        {
            // Only a real change is reported. The new ID is then queued for bulk upload and the
            // data saved.
            if (User.Me.AvatarID != lastAvatarId)
            {
                Dictionary<string, object> eventValues = new Dictionary<string, object>()
                {
                    {"Placement", "ProfileScreen"},
                    {"AvatarID", User.Me.AvatarID},
                    {"LevelID", User.LastSelectedLevelId},
                    {"Tier", (int)User.LastSelectedTier}
                };
                
                PluginManager.analytics.TrackEvent(eEvent.SelectAvatar, eventValues);
                User.Me.AddAvatarIDToBulk();
                User.SaveData();
            }
        }
    }

    #region INIT

    /// <summary>
    /// Public, and called again by the complete-level debug button after it advances the stage, so
    /// every label reflects current user data.
    /// </summary>
    public void InitLabels()
    {
        lbl_name.SetText(User.Me.GetFullName());
        lbl_userID.SetText(RC4.Localize("PROFILE_info_userid") + ": " + User.ID);

        // Outside a guild, the labels are blanked and the guild button is hidden. OnGuildInfo also
        // checks guildData before acting.
        if (User.IsInGuild)
        {
            lbl_guildName.SetText(User.Me.GuildName);
            lbl_guildRank.SetText(GuildManager.GetRankName(User.Me.GuildRank));
            btn_guildInfo.gameObject.SetActive(true);
        }
        else
        {
            lbl_guildName.SetText(string.Empty);
            lbl_guildRank.SetText(string.Empty);
            btn_guildInfo.gameObject.SetActive(false);
        }
        lbl_prestige.SetText(Util.FormatCash(User.Me.Inventory.Get(eItemID.prestigePoint)));

        // vip
        lbl_vipLevel.SetText("VIP-" + Util.FormatCash(VIPSystem.Instance.Level));
        // Shows the bare level number, while lbl_vipLevel prefixes it with "VIP-".
        lbl_vipLevel2.SetText(Util.FormatCash(VIPSystem.Instance.Level) + string.Empty);
        lbl_vipPoints.SetText("(" + Util.FormatCash(User.Me.Inventory.Get(eItemID.vipPoint)) + ")");

        // facebook
        lbl_last_sync_time.SetText(string.Empty);

        // Arrays shorter than eight leave every title untouched. UpdateStats and UpdatePlayTime
        // use the same check for the values.
        if (lbl_stat_titles.Length >= 8)
        {
            lbl_stat_titles[0].SetText(Localization.Localize("PROFILE_info_highscore"));
            lbl_stat_titles[1].SetText(Localization.Localize("PROFILE_info_mostkills"));
            lbl_stat_titles[2].SetText(Localization.Localize("PROFILE_info_totalkills"));
            lbl_stat_titles[3].SetText(Localization.Localize("PROFILE_info_mostkills"));
            lbl_stat_titles[4].SetText(Localization.Localize("PROFILE_info_bestdistance"));
            lbl_stat_titles[5].SetText(Localization.Localize("PROFILE_info_totaldistance"));
            lbl_stat_titles[6].SetText(Localization.Localize("PROFILE_info_playtime"));
            lbl_stat_titles[7].SetText(Localization.Localize("PROFILE_info_timeonroad"));
        }

        // Optional label that is only assigned in layouts that have it. It names the stage the
        // complete-level button would finish.
        if (lbl_completeLevel != null)
        {
            lbl_completeLevel.SetText("Complete " + User.LastSelectedTier + " stage " + User.Me.GetActualmissionLevel(User.LastSelectedTier));
        }

        UpdateStats();
        UpdateFacebookStatus();
    }
    
    private void UpdateFacebookStatus()
    {
        // With consent value 1, the Facebook button is shown and a panel matching the login state
        // is shown only when Age is over 13. For example, at age 13 both panels are hidden but the
        // button stays. Without consent, the opt-in button replaces the Facebook button.
        if (User.Me.GDPR_consent == 1)
        {
            bool loggedIn = PluginManager.social.IsLoggedIn(eSocialAdapter.Facebook);
            goFacebookLoggedIn.gameObject.SetActive(loggedIn && User.Me.Age > 13);
            goFacebookNotLoggedIn.gameObject.SetActive(!loggedIn && User.Me.Age > 13);
            btn_optIn.gameObject.SetActive(false);
            btn_facebook.gameObject.SetActive(true);
        }
        else
        {
            goFacebookLoggedIn.gameObject.SetActive(false);
            goFacebookNotLoggedIn.gameObject.SetActive(true);
            btn_facebook.gameObject.SetActive(false);
            btn_optIn.gameObject.SetActive(true);
        }
    }
    #endregion

    private void UpdateStats()
    {
        if (lbl_stat_values.Length >= 8)
        {
            lbl_stat_values[0].SetText(Util.FormatCash(User.Me.BestScore));
            lbl_stat_values[1].SetText(Util.FormatCash(User.Me.BestKills));
            lbl_stat_values[2].SetText(Util.FormatCash(User.Me.TotalKills));
            lbl_stat_values[3].SetText(Util.FormatCash(User.Me.BestKills));
            // Stored distances are divided by 1000 before formatting, so 2500 becomes 2.5 followed
            // by " km".
            lbl_stat_values[4].SetText(Util.FormatFloat(User.Me.BestDistance/1000f) + " km");
            lbl_stat_values[5].SetText(Util.FormatFloat(User.Me.TotalDistance/1000f) + " km");
            // Adds the real seconds elapsed since CGame.lastPlayTime to the stored PlayTime. For
            // example, stored 3600, lastPlayTime 100 and realtime 160 give 3660.
            lbl_stat_values[6].SetText(Util.GetFormattedTime3(User.Me.PlayTime + (Time.realtimeSinceStartup - CGame.lastPlayTime), true));
            lbl_stat_values[7].SetText(Util.GetFormattedTime3(User.Me.IngameTime, true));
        }
    }

    private void UpdatePlayTime()
    {
        if (lbl_stat_values.Length >= 8)
        {
            // Same formula as index 6 in UpdateStats, repeated every frame from Update so the
            // value keeps ticking.
            lbl_stat_values[6].SetText(Util.GetFormattedTime3(User.Me.PlayTime + (Time.realtimeSinceStartup - CGame.lastPlayTime), true));
        }
    }

    #region AVATAR

    private void RefreshAvatar()
    {
        // Built only on the first call and reused afterwards. Its scale is 1.5 on x and y and 1 on
        // z.
        if (avatar_pic == null)
        {
            avatar_pic = Instantiate(p_avatar_pic, avatar_pic_parent);
            avatar_pic.transform.localPosition = V3.zero;
            avatar_pic.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        }

        avatar_pic.Init(User.Me.AvatarID);

        // The description comes from AvatarDatas for the same ID the picture was initialised with.
        var avatar_data = AvatarDatas.GetAvatar(User.Me.AvatarID);            
        lbl_avatar_description.SetText(avatar_data.Description());
    }

    #endregion

    #region USER_NAME

    private IEnumerator OnChangeName()
    {
        // The touch fix is turned off while the native keyboard is up and restored after it
        // closes. The keyboard opens one frame later.
        InputFixHandler.DisableTouchFix();
        yield return 0;
        tskb = TouchScreenKeyboard.Open(User.Me.Name, TouchScreenKeyboardType.ASCIICapable);
        // Waits frame by frame until the keyboard is dismissed.
        while (tskb.active)
        {
            yield return 0;
        }
        InputFixHandler.EnableTouchFix();
        // A cancelled keyboard leaves the name unchanged.
        if (!tskb.wasCanceled)
        {
            // Trims the text and keeps at most 16 characters. For example, "  Speedy Racer
            // Champion " trims to 21 characters and becomes "Speedy Racer Cha".
            newName = tskb.text.Trim().Substring(0, Mathf.Min(16, tskb.text.Trim().Length));

            // A name shorter than two characters falls back to the current name. That makes the
            // next check false, so only the info popup appears.
            if (newName.Length < 2)
            {
                newName = User.Me.Name;
                yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("INFO", "User name is too short.");
            }

            // A different name opens the name-changer popup for the nameChanger item. The name is
            // applied only if its success callback runs.
            if (newName != User.Me.Name)
            {
                dOnIEnumerator onSuccess = OnChangeSuccess;
                dOnIEnumerator onFailure = OnChangeFailed;
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NameChanger_Popup>(new List<eItemID> { eItemID.nameChanger }, onSuccess, onFailure));
            }
        }
    }

    private IEnumerator OnChangeSuccess()
    {
        // The check keeps an empty newName from being written.
        if (newName != string.Empty)
        {
            User.Me.Name = newName;
            User.Me.AddNameToBulk();
            User.SaveData();
            lbl_name.SetText(User.Me.GetFullName());

            if (GUI_2D.Instance.guiTopBar != null)
            {
                // The top bar also shows the name, so it is refreshed when present.
                GUI_2D.Instance.guiTopBar.RefreshParams();
            }

            Dictionary<string, object> eventValues = new Dictionary<string, object>()
            {
                {"Placement", "ProfileScreen"},
                {"LevelID", User.LastSelectedLevelId},
                {"Tier", User.LastSelectedTier}
            };
            
            PluginManager.analytics.TrackEvent(eEvent.UniqueName, eventValues);
        }
        yield return 0;
    }

    private IEnumerator OnChangeFailed()
    {
        // Resets the label from the unchanged stored name.
        lbl_name.SetText(User.Me.GetFullName());
        yield return 0;
    }

    #endregion

    #region FACEBOOK
    private void OnFacebook()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        // Login is attempted only with an internet connection and only if Facebook is not already
        // logged in.
        if (GUI_2D.Instance.CheckInternet(true))
		{
            if (!PluginManager.social.IsLoggedIn(eSocialAdapter.Facebook))
                PluginManager.social.Login(eSocialAdapter.Facebook);
        }
    }

    private void OnOptIn()
    {
        // Shows the GDPR popup with OnOptInAccepted as its accept callback.
        GUI_2D.Instance.StartCoroutine(
            GUI_2D.Instance.ShowIE<GUI_GDPRPopup>(new Action(OnOptInAccepted), null, true)
        );
    }

    private void OnOptInAccepted()
    {
        // After consent is stored and the plugin opts in, UpdateFacebookStatus swaps the opt-in
        // button for the Facebook controls.
        User.SetConsent(1);
        PluginManager.Instance.OptIn();
        UpdateFacebookStatus();
    }
    #endregion
}
