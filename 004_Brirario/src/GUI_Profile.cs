/*
 * Profile screen that shows the user's name, ID, avatar and statistics, cycles the avatar back and
 * forth, renames through the on-screen keyboard and opens age verification. Show fills the labels,
 * records the avatar ID at entry and hides the four debug buttons. Update dispatches taps and
 * rewrites the statistics label every frame. Avatar and name edits are added to the user's bulk
 * data. A rename is saved at once, while an avatar change is saved and reported to analytics in
 * OnDestroy, and only when the ID differs from the one recorded in Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Profile : GUI_Base
{
    public Transform btn_back;

    [Header("Avatar")]
    public GameObject go_avatar;
    public Transform btn_avatar;

    public Transform btn_left;
    public Transform btn_right;
    public Transform avatar_pic_parent;
    public GUI_Avatar p_avatar_pic;
    private GUI_Avatar avatar_pic;
    public TextMesh lbl_avatar_description;

    [Header("User")]
    public TextMesh lbl_name;
    public Transform btn_change_name;
    public Transform btn_select_age;

    public TextMesh lbl_userID;

    [Header("Statistics")]
    public TextMesh lbl_statistics_title;
    public TextMesh lbl_statistics_value;

    [Header("Debug")]
    public Transform btn_reset;
    public Transform btn_completeLevel;

    public Transform btn_magic;
    public Transform btn_timeTravel;
    /// <summary>
    /// Minus thirty minutes, passed to every DEBUG_TimeTravel call made by the time-travel button.
    /// </summary>
    public static readonly TimeSpan DBG_TIME_SHIFT = new TimeSpan(0, -30, 0);
    public TextMesh lbl_completeLevel;

    //helper variables
    private TouchScreenKeyboard tskb;

    /// <summary>
    /// Avatar ID seen when Show ran; -1 means Show has not run, and OnDestroy uses that to skip its
    /// change check.
    /// </summary>
    private int lastAvatarId = -1;

    private string tempUserName = string.Empty;
    private string tempTier = string.Empty;
    private string tempLevelId = string.Empty;

    //init
    public override IEnumerator Show(params System.Object[] values)
    {
        gameObject.SetActive(true);
        OnCloseAction = OnClose;

        InitLabels();

        // Recorded before any edit so OnDestroy can compare against it; OnLeft and OnRight change
        // User.Me.AvatarID but never this field.
        lastAvatarId = User.Me.AvatarID;
        RefreshAvatar();

        tempUserName = User.Me.Name;
        tempTier = string.Empty + (int)User.LastSelectedTier;
        tempLevelId = string.Empty + User.LastSelectedLevelId;

        // The four debug buttons start hidden on every Show.
        btn_reset.gameObject.SetActive(false);
        btn_completeLevel.gameObject.SetActive(false);
        btn_timeTravel.gameObject.SetActive(false);
        btn_magic.gameObject.SetActive(false);

        yield return base.Show(values);

        // The top bar selection is set only after base.Show has finished.
        GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.profile);
    }

    private void OnAgeGate()
    {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_AgeVerification>());
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_back)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btn_left)
            {
                GUI_2D.Instance.StartCoroutine(OnLeft());
            }
            else if (GUI_2D.Instance.tappedObject == btn_right)
            {
                GUI_2D.Instance.StartCoroutine(OnRight());
            }
            else if (GUI_2D.Instance.tappedObject == btn_change_name)
            {
                GUI_2D.Instance.StartCoroutine(OnChangeName());
            }
            else if (GUI_2D.Instance.tappedObject == btn_reset)
            {
                User.Reset();

                //close app
                Application.Quit();
            }
            else if (GUI_2D.Instance.tappedObject == btn_select_age)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

                OnAgeGate();
            }
            else if (GUI_2D.Instance.tappedObject == btn_completeLevel)
            {
                // Debug: grants the reward of the current mission level in the last selected tier
                // and advances that level by one, unless the level is null or is the last one.
                // Example: at level 4 the level-4 reward is added, the stored level becomes 5,
                // tiers go to bulk, data is saved and InitLabels rewrites the complete-level
                // caption.
                GameMode level = MissionSystem.GetLevel(User.LastSelectedTier, User.Me.GetActualmissionLevel(User.LastSelectedTier));

                if (level != null && !level.IsLastLevel())
                {
                    User.Me.Inventory.AddReward(level.GetReward(), 0, 0, User.Me.Inventory.OnAddRewardSuccess, User.Me.Inventory.OnAddRewardFailed, eRewardType.none);
                    User.Me.SetActualMissionLevel(User.LastSelectedTier, User.Me.GetActualmissionLevel(User.LastSelectedTier) + 1, true);

                    User.Me.AddTiersToBulk();
                    User.SaveData();

                    InitLabels();
                }
            }
            else if (GUI_2D.Instance.tappedObject == btn_magic)
            {
                // Debug: sets tier3 level 13 through DEBUG_Game, then builds one reward of four
                // vehicles, five weapons, 500000 coin and 10000 gold and adds it to the inventory
                // in a single AddReward call.
                DEBUG_Game.SetActualLevel(eTier.tier3, 13);

                DReward reward = new DReward();
                reward.AddItem(new DVehicle(0, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
                reward.AddItem(new DVehicle(2, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
                reward.AddItem(new DVehicle(3, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
                reward.AddItem(new DVehicle(4, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);

                reward.AddItem(new DWeapon(2001, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
				reward.AddItem(new DWeapon(2006, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
				reward.AddItem(new DWeapon(2007, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
				reward.AddItem(new DWeapon(2009, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);
				reward.AddItem(new DWeapon(2011, 2, 1, 1, new Dictionary<int, DSocketable>()), 1);

                DItem reward4 = new DItem(eItemID.coin, 0);
                reward.AddItem(reward4, 500000);
                DItem reward5 = new DItem(eItemID.gold, 0);
                reward.AddItem(reward5, 10000);

                User.Me.Inventory.AddReward(reward, 0, 0, User.Me.Inventory.OnAddRewardSuccess, User.Me.Inventory.OnAddRewardFailed, eRewardType.none);
            }
            else if (GUI_2D.Instance.tappedObject == btn_timeTravel)
            {
                //shift time for energies
                if (!User.Energy_Challenge.IsMaxEnergy())
                {
                    // Each of the six energies is shifted only while it is below its maximum,
                    // whereas the user-level shift after them always runs.
                    User.Energy_Challenge.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                }
                if (!User.Energy_Endurance.IsMaxEnergy())
                {
                    User.Energy_Endurance.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                }
                if (!User.Energy_PVP.IsMaxEnergy())
                {
                    User.Energy_PVP.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                }
                if (!User.Energy_Story.IsMaxEnergy())
                {
                    User.Energy_Story.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                }
                if (!User.Energy_Turret.IsMaxEnergy())
                {
                    User.Energy_Turret.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                }
                if (!User.Energy_Guild.IsMaxEnergy())
                {
                    User.Energy_Guild.DEBUG_TimeTravel(DBG_TIME_SHIFT);
                }

                //shift time for premium
                User.DEBUG_TimeTravel(DBG_TIME_SHIFT);
            }
        }

        // This runs every frame, outside the tap check, so the play-time row keeps counting while
        // the screen is open.
        UpdateStats();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Skipped when Show never ran (lastAvatarId is -1) or when the avatar ends where it
        // started, e.g. one step left and then one step right.
        if (lastAvatarId != -1 && User.Me.AvatarID != lastAvatarId)
        {
            Dictionary<string, object> dic;
            dic = new Dictionary<string, object>()
            {
                { "Placement", "ProfileScreen" },
                { "AvatarID", User.Me.AvatarID },
                { "LevelID", User.LastSelectedLevelId },
                { "Tier", (int)User.LastSelectedTier }
            };
            PluginManager.analytics.TrackEvent(eEvent.SelectAvatar, dic, false);

            // The avatar save happens here, once per visit, rather than on every left or right
            // step.
            User.Me.AddAvatarIDToBulk();
            User.SaveData();
        }
    }

    public override void OnReactivate()
    {
        base.OnReactivate();

        // On reactivation the top bar's profile selection is set again, matching what Show set
        // through SetSelectionTopBar.
        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.profile);
        }
    }

    private void InitLabels()
    {
        this.lbl_name.SetText(User.Me.Name);
        this.lbl_userID.SetText(RC4.Localize("PROFILE_info_userid") + ": " + User.ID.ToString());

        // Seven titles joined by newlines, one per row of the value column built in UpdateStats.
        // Neither list ends with a newline, so the rows line up only while both keep the same
        // order and count.
        string stats_title = string.Empty;
        stats_title += Localization.Localize("PROFILE_info_highscore") + "\n";
        stats_title += Localization.Localize("PROFILE_info_mostkills") + "\n";
        stats_title += Localization.Localize("PROFILE_info_totalkills") + "\n";
        stats_title += Localization.Localize("PROFILE_info_bestdistance") + "\n";
        stats_title += Localization.Localize("PROFILE_info_totaldistance") + "\n";
        stats_title += Localization.Localize("PROFILE_info_playtime") + "\n";
        stats_title += Localization.Localize("PROFILE_info_timeonroad") + string.Empty;

        this.lbl_statistics_title.SetText(stats_title);

        if (lbl_completeLevel != null)
        {
            // Caption for the debug complete-level button, e.g. the tier followed by "stage 4" for
            // mission level 4; InitLabels runs again after each completion to update it.
            lbl_completeLevel.SetText("Complete " + User.LastSelectedTier + " stage " + User.Me.GetActualmissionLevel(User.LastSelectedTier));
        }

        UpdateStats();
    }

    private void UpdateStats()
    {
        string stats_value = string.Empty;
        stats_value += Util.FormatCash(User.Me.BestScore, false) + "\n";
        stats_value += Util.FormatCash(User.Me.BestKills, false) + "\n";
        stats_value += Util.FormatCash(User.Me.TotalKills, false) + "\n";
        // Distances are divided by 1000 before formatting, e.g. 2500 becomes 2.5, and " km" is
        // appended.
        stats_value += Util.FormatFloat(User.Me.BestDistance / 1000f) + " km\n";
        stats_value += Util.FormatFloat(User.Me.TotalDistance / 1000f) + " km\n";
        // Play time is the stored total plus the seconds since CGame.lastPlayTime, measured with
        // realtimeSinceStartup so it still advances while Time.timeScale is 0. For example, 3600
        // stored plus 120 elapsed formats 3720 seconds.
        stats_value += (User.Me.PlayTime + (Time.realtimeSinceStartup - CGame.lastPlayTime)).GetFormattedTime3(true) + "\n";
        stats_value += User.Me.IngameTime.GetFormattedTime3(true) + string.Empty;

        this.lbl_statistics_value.SetText(stats_value);
    }

    private void RefreshAvatar()
    {
        // The picture is instantiated once from p_avatar_pic under avatar_pic_parent, at the local
        // origin and scaled 1.5 on x and y; later refreshes reuse it and only call Init.
        if (avatar_pic == null)
        {
            avatar_pic = GameObject.Instantiate<GUI_Avatar>(p_avatar_pic, avatar_pic_parent);

            avatar_pic.transform.localPosition = V3.zero;
            avatar_pic.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
        }

        avatar_pic.Init(User.Me.AvatarID);

        // The description comes from the avatar entry for the same ID the picture was initialised
        // with.
        AvatarDatas avatar = AvatarDatas.GetAvatar(User.Me.AvatarID);
        lbl_avatar_description.SetText(avatar.Description());
    }

    //button delegates
    public IEnumerator OnLeft()
    {
        // Steps to the previous avatar in AvatarDatas order and adds the new ID to bulk, leaving
        // the save to OnDestroy. The top bar's picture is refreshed too, so both show the same
        // avatar.
        User.Me.AvatarID = AvatarDatas.GetPrevAvatar(User.Me.AvatarID).ID;
        User.Me.AddAvatarIDToBulk();

        RefreshAvatar();

        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.RefreshAvatar();
        }

        yield return 0;
    }

    public IEnumerator OnRight()
    {
        // Mirror of OnLeft, stepping to the next avatar instead.
        User.Me.AvatarID = AvatarDatas.GetNextAvatar(User.Me.AvatarID).ID;
        User.Me.AddAvatarIDToBulk();

        RefreshAvatar();

        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.RefreshAvatar();
        }

        yield return 0;
    }

    private IEnumerator OnChangeName()
    {
        // The touch fix stays off while the keyboard is open and is turned back on once it closes,
        // whether or not the edit was cancelled; one frame passes before the keyboard opens.
        InputFixHandler.DisableTouchFix();

        yield return 0;

        tskb = TouchScreenKeyboard.Open(User.Me.Name, TouchScreenKeyboardType.ASCIICapable);

        // Polls once per frame until the keyboard closes.
        while (tskb.active)
        {
            yield return 0;
        }

        InputFixHandler.EnableTouchFix();

        if (!tskb.wasCanceled)
        {
            // Keeps at most the first 16 characters, e.g. an 18-character entry loses its last
            // two.
            string newName = tskb.text.Substring(0, Mathf.Min(16, tskb.text.Length));

            // An entry with fewer than two characters once leading and trailing whitespace is
            // trimmed, such as " a ", keeps the current name. Otherwise the untrimmed cut is
            // stored.
            if (newName.Trim().Length < 2)
            {
                newName = User.Me.Name;
            }

            // Even an unchanged name is written, added to bulk, saved and reported as a UniqueName
            // event.
            User.Me.Name = newName;
            User.Me.AddNameToBulk();
            User.SaveData();

            this.lbl_name.SetText(User.Me.Name);

            if (GUI_2D.Instance.guiTopBar != null)
            {
                GUI_2D.Instance.guiTopBar.RefreshParams();
            }

            Dictionary<string, object> dic;
            dic = new Dictionary<string, object>()
            {
                { "Placement", "ProfileScreen" },
                { "LevelID", User.LastSelectedLevelId },
                { "Tier", User.LastSelectedTier },
            };
            PluginManager.analytics.TrackEvent(eEvent.UniqueName, dic, false);
        }
    }

    private IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            // The latch blocks repeated taps while the cross-fader is shown and the panel closes,
            // in that order.
            inputEnabled = false;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

			yield return GUI_CrossFader.Show();

            yield return GUI_2D.Instance.CloseIE(this);
        }
    }
}
