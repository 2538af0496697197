/*
 * Shows and drives the info panel for an exploration level on the map: it lets the player start a
 * timed exploration with a reward chance, watch its countdown, speed it up and collect it. Refresh
 * reads the level (GMExplore), the reward showcase and the saved explore timer, and uses them to
 * fill the labels and pick which one of the startable, started or completed groups is visible.
 * Update turns taps into action coroutines, updates the countdown every frame and calls Refresh
 * again every 60 seconds. The start actions create a TimerSaveData, register it with User.AddTimer
 * and then refresh the panel, so timerSaveData is the state shared by all the speed-up and collect
 * paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Map_InfoPanel_Explore : GUI_Map_InfoPanel_Base
{
    #region Conponents

    [Header("General")]
    public TextMesh     lbl_name;
    public TextMesh     lbl_description;
    public Transform    btn_info;
    public Transform    btn_info_close;
    public GameObject   go_info;

    [Header("Explore")]
    public TextMesh     lbl_loot_chance;
    public TextMesh     lbl_explore_duration;
    
    /// <summary>
    /// Only the first two slots are used, for showcase items 1 and 2; a slot whose showcase is
    /// missing or has no item is hidden.
    /// </summary>
    public ZZSprite[]   mysterySlots;

    public GameObject   go_startable;           // Start Found Item
    public GameObject   go_started;
    public GameObject   go_completed;
    public GameObject   go_diary;

    public Transform    btn_start;              // Start Found Item
    public Transform    btn_start_video;
    public Transform    btn_start_video_free;
    public Transform    btn_speedup_gold;
    public Transform    btn_speedup_video;
    public Transform    btn_speedup_free;
    public TextMesh     lbl_timer_gold_price;
    public TextMesh     lbl_timer_video_time;
    public Transform    btn_collect;
    public TextMesh     lbl_video_extra_chance;

    public Progressbar   pb;
    public MeshRenderer  pb_renderer;
    public TextMesh     lbl_exploring_time;

    public TextMesh     lbl_diary;
    public GUI_ScrollList_Simple scrDiary;

    [Header("Success Chance Help")]
    public Transform    btn_chance;
    public Transform    btn_chance_close;
    public GameObject   go_chance_help;
    public TextMesh     lbl_chance_help_1;
    public TextMesh     lbl_chance_help_2;
    public TextMesh     lbl_chance_help_3;
    public TextMesh     lbl_chance_help_full;

#endregion // Conponents

    #region Members

    private TimerSaveData   timerSaveData;
    private GMExplore       gmExplore;
    /// <summary>
    /// Bonus percentage granted by the video start paths; it is computed in Refresh and read later
    /// by OnStartVideoFree and OnStartVideoEnded, so it reflects the last Refresh.
    /// </summary>
    private int             extraVideoChance;
    /// <summary>
    /// Seconds until the next periodic Refresh; it starts at 0, so the first Update refreshes right
    /// away, and after that it refreshes every 60 seconds.
    /// </summary>
    private float           refreshTime;

#endregion // Members

    #region Init

    /// <summary>
    /// Rebuilds the whole panel for the given level; a null level leaves the panel unchanged, which
    /// also covers the periodic call from Update before any level is set.
    /// </summary>
    public override void Refresh(GameMode _gm)
    {
        if (_gm == null)
            return;

        base.Refresh(_gm);
        gmExplore = (GMExplore)_gm;

        lbl_name.SetText(gm.Name);
        lbl_description.SetText(gm.Description);
        lbl_explore_duration.SetText(Util.GetFormattedTime3(gmExplore.GetExploreTime()));

        // If the mystery box data is not found, the slots keep whatever they showed before.
        DMysteryBox mysteryData = MysteryBoxDatas.GetMysteryBoxData(gmExplore.RewardMysteryID);
        if (mysteryData != null)
        {
            DMysteryItem showCase1 = mysteryData.GetShowCase(1), showCase2 = mysteryData.GetShowCase(2);
            if (mysterySlots.Length > 0)
            {
                if (showCase1 != null && showCase1.Item.ItemID != eItemID.none)
                {
                    mysterySlots[0].gameObject.SetActive(true);
                    mysterySlots[0].Set(ItemDatasClient.GetRewardIcon(showCase1.Item));
                }
                else
                    mysterySlots[0].gameObject.SetActive(false);
            }
            
            if (mysterySlots.Length > 1)
            {
                if (showCase2 != null && showCase2.Item.ItemID != eItemID.none)
                {
                    mysterySlots[1].gameObject.SetActive(true);
                    mysterySlots[1].Set(ItemDatasClient.GetRewardIcon(showCase2.Item));
                }
                else
                    mysterySlots[1].gameObject.SetActive(false);
            }
        }

        // The free video start is offered only during step 1 of the explore tutorial, and it
        // replaces the paid video button there.
        bool freeVideoExplore = (User.ActualTutorialId == MenuTutorial.eID.showGameModeExplore && MenuTutorial.ActualTutorialIdx == 1);
        btn_start_video_free.gameObject.SetActive(freeVideoExplore);
        btn_start_video.gameObject.SetActive(gmExplore.GetChance() < 100 && !freeVideoExplore);
        // The bonus is capped at 25 and at the gap to 100: a chance of 60 gives +25 (85 total),
        // while a chance of 85 gives 15, which reaches 100 and shows "100% Chance".
        extraVideoChance = Mathf.Min(25, 100 - gmExplore.GetChance());
        bool canReceiveExtraVideoChance = (gmExplore.GetChance() + extraVideoChance >= 100);

        if (canReceiveExtraVideoChance)
            lbl_video_extra_chance.SetText("100% Chance");
        else
            lbl_video_extra_chance.SetText(string.Format("+{0}% Chance", extraVideoChance));

        // The timer is looked up by type and this level's id; a null timer means no exploration of
        // this level is running, and a countdown at or below zero means it has finished but has
        // not been collected.
        timerSaveData = User.GetTimerSaveData(eTimerType.explore, gmExplore.levelID);
        bool isCompleted = (timerSaveData != null && timerSaveData.GetRechargeCountdown() <= 0);
        bool isStarted = (timerSaveData != null);
        string total = gmExplore.GetChance() + "%";
        string original = gmExplore.GetBaseChance() + "%";
        // The VIP part is empty when the VIP chance is 0, and that empty string decides below
        // whether the breakdown is shown at all.
        string vip = (gmExplore.GetVIPChance() == 0) ? string.Empty : Util.Colorize(gmExplore.GetVIPChance() + "%", 7);
        if (vip.Length > 0)
            lbl_loot_chance.SetText(total + " (" + original + "+" + vip + ")");
        else
            lbl_loot_chance.SetText(total);

        go_chance_help.SetActive(false);
        lbl_chance_help_1.SetText(original);
        lbl_chance_help_2.SetText(vip);
        lbl_chance_help_3.SetText("0%");
        lbl_chance_help_full.SetText(total);

        // With a running timer the shown total adds the bonus stored in the timer's extraParam;
        // the integer addition happens before the "%" is appended, so a chance of 60 with an
        // extraParam of 25 shows "85%".
        if (timerSaveData != null)
        {
            lbl_diary.SetText(GMExplore.GetDiary(timerSaveData, gmExplore.levelID));
            // The video speed-up time is divided by 60 and truncated, so the label shows whole
            // minutes.
            lbl_timer_video_time.SetText(string.Format(Localization.Localize("TIMER_video_title_2"), (int)(GameDatas.GetVideoSpeedUpTime(timerSaveData.type) / 60)));

            // Extra chance
            total = gmExplore.GetChance() + timerSaveData.extraParam + "%";
            string extra = Util.Colorize(timerSaveData.extraParam + "%", 2);
            if (vip.Length > 0)
                lbl_loot_chance.SetText(total + " (" + original + "+" + vip + "+" + extra + ")");
            else
                lbl_loot_chance.SetText(total + " (" + original + "+" + extra + ")");
            lbl_chance_help_full.SetText(total);
            lbl_chance_help_3.SetText(extra);
        }

        go_completed.SetActive(isCompleted);
        go_startable.SetActive(!isCompleted && !isStarted);
        go_started.SetActive(!isCompleted && isStarted);

        // The diary is visible whenever an exploration exists, whether it is running or done.
        go_diary.SetActive((go_completed.activeSelf || go_started.activeSelf) );

        go_info.SetActive(false);

        // The scroll range grows by 25 units per diary line, minus half the list's collider
        // height, plus 50: ten lines with a collider 300 high give 250 - 150 + 50 = 150 above the
        // minimum; the next line stops a short diary from giving a range below the minimum.
        scrDiary.maxContainerPos = scrDiary.minContainerPos + (lbl_diary.text.Split('\n').Length * 25 - scrDiary.GetComponent<BoxCollider2D>().size.y / 2 + 50);
        scrDiary.maxContainerPos = Mathf.Max(scrDiary.maxContainerPos, scrDiary.minContainerPos);

        // Step 3 of the explore tutorial is shown only once the exploration can be collected.
        if (go_completed.activeSelf)
            MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 3);

        if (timerSaveData != null)
        {
            btn_speedup_free.gameObject.SetActive(timerSaveData.isFree);
            btn_speedup_gold.gameObject.SetActive(!timerSaveData.isFree);
        }
    }

    #endregion // Init

    #region Update

    /// <summary>
    /// Each frame it handles at most one tapped control from the else-if chain (the info button is
    /// checked on its own), then updates the countdown display and the periodic refresh.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject == btn_info)
            go_info.SetActive(true);

        if (GUI_2D.Instance.tappedObject == btn_info_close)
            go_info.SetActive(false);
        else if (GUI_2D.Instance.tappedObject == btn_speedup_gold)
            GUI_2D.Instance.StartCoroutine(OnSpeedUpGold());
        else if (GUI_2D.Instance.tappedObject == btn_speedup_free)
            GUI_2D.Instance.StartCoroutine(OnSpeedUpGold());
        else if (GUI_2D.Instance.tappedObject == btn_speedup_video)
            GUI_2D.Instance.StartCoroutine(OnSpeedUpVideo());
        else if (GUI_2D.Instance.tappedObject == btn_collect)
            GUI_2D.Instance.StartCoroutine(OnCollect());
        else if (GUI_2D.Instance.tappedObject == btn_start)
            GUI_2D.Instance.StartCoroutine(OnStart());
        else if (GUI_2D.Instance.tappedObject == btn_start_video)
            GUI_2D.Instance.StartCoroutine(OnStartVideo());
        else if (GUI_2D.Instance.tappedObject == btn_start_video_free)
            GUI_2D.Instance.StartCoroutine(OnStartVideoFree());
        else if (GUI_2D.Instance.tappedObject == btn_chance)
            go_chance_help.SetActive(true);
        else if (GUI_2D.Instance.tappedObject == btn_chance_close)
            go_chance_help.SetActive(false);

        if (timerSaveData != null)
        {
            lbl_exploring_time.SetText(Util.GetFormattedTime3((int)timerSaveData.GetRechargeCountdown()));
            // Progress is the time still remaining as a share of the full duration, so the bar
            // shrinks as time passes: 900 seconds left of 3600 gives 0.25.
            float progress = (float)timerSaveData.GetRechargeCountdown() / timerSaveData.maxTime;
            pb.SetProgress(Mathf.Clamp01(progress));
            pb_renderer.material.mainTextureScale = new Vector2(progress, 1);
            // The gold price is recalculated every frame from the remaining time, so it drops
            // while the timer runs.
            lbl_timer_gold_price.SetText(Util.FormatCash(TimerManager.GetEarlyGoldByTime((float)timerSaveData.GetRechargeCountdown(), timerSaveData.maxTime,
                                                                                            GameDatas.GetSpeedUpMultiplier(timerSaveData.type))));
        }

        refreshTime -= Time.deltaTime;
        if (refreshTime < 0)
        {
            Refresh(gmExplore);
            refreshTime = 60;
        }
    }

    /// <summary>
    /// Marks the current timer as free to speed up and swaps the gold button for the free one; it
    /// needs timerSaveData to be set.
    /// </summary>
    public void SetFreeTimer()
    {
        timerSaveData.isFree = true;
        btn_speedup_free.gameObject.SetActive(timerSaveData.isFree);
        btn_speedup_gold.gameObject.SetActive(!timerSaveData.isFree);
    }

    #endregion // Update

    #region Actions

    // Exlpore Délerás
    IEnumerator OnStart()
    {
        if (!IsDisplayed() || IsDisplaying())
            yield break;

        // The explore timer is looked up by type only, so any exploration, on any level, blocks a
        // new start.
        TimerSaveData tsdInProgress = User.GetTimerSaveData(eTimerType.explore);
        if (tsdInProgress != null)     //already scheduled
        {
            // A running exploration opens the in-progress popup; a finished but uncollected one
            // opens a popup naming its level.
            if (tsdInProgress.GetRechargeCountdown() > 0)
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_TimerInProgress>(tsdInProgress, true, 1));
            else
            {
                // "Exploration In Progress!") "A feladás már folyamatban van egy másik elem".  
                GameMode gm = MissionSystem.GetLevel(eTier.gm_explore, tsdInProgress.id);
                if (gm != null)
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>(string.Format(Localization.Localize("POPUP_another_explore_title"), gm.Name), Localization.Localize("POPUP_another_explore_desc")));
            }
        }
        else
        {
            AchievementSystem.IncreaseValue(eAchievement.Explorer_Level1, 1);
            AchievementSystem.IncreaseValue(eAchievement.Explorer_Level2, 1);
            AchievementSystem.IncreaseValue(eAchievement.Explorer_Level3, 1);

            // Random.Range(0, 100) returns 0 to 99, so with a chance of 40 the reward flag is set
            // for 40 of the 100 values; the startTime argument is given the moment the exploration
            // should end, as ticks.
            timerSaveData = new TimerSaveData(eTimerType.explore,
            /*id*/                        gmExplore.levelID,
            /*sid*/                       0,
            /*maxTime*/                   gmExplore.GetExploreTime(),
            /*startTime*/                 System.DateTime.Now.AddSeconds(gmExplore.GetExploreTime()).Ticks,
            /*rewardFlag*/                Random.Range(0, 100) < gmExplore.GetChance(), //if set -> choose random reward
            /*extraParam*/                0);
            User.AddTimer(timerSaveData, true);
            Refresh();
            // Refresh() is the base overload, so the video speed-up label is set here once the new
            // timer exists.
            lbl_timer_video_time.SetText(string.Format(Localization.Localize("TIMER_video_title_2"), (int)(GameDatas.GetVideoSpeedUpTime(timerSaveData.type) / 60)));

            // Step 2 of the explore tutorial is shown, and the map refresh waits until that
            // coroutine finishes.
            yield return GUI_2D.Instance.StartCoroutine(MenuTutorial.ShowIE(MenuTutorial.eID.showGameModeExplore, 2));

            if(GUI_2D.Instance.guiMap != null)
                GUI_2D.Instance.guiMap.Refresh();
        }
        PluginManager.analytics.TrackEvent(eEvent.StartExplore,
        new Dictionary<string, object> { { "LevelID", gm.levelID }, { "Tier", ((int)User.GetMaxLevel().tier).ToString() }, { "UserLevel", User.GetMaxLevel().levelID.ToString() } });
        yield return 0;
    }

    // Videó reklám nézés a felfedezés elindítására
    IEnumerator OnStartVideo()
    {
        if (!IsDisplayed() || IsDisplaying())
            yield break;

        TimerSaveData tsdInProgress = User.GetTimerSaveData(eTimerType.explore);
        if (tsdInProgress != null)     //already scheduled
        {
            if (tsdInProgress.GetRechargeCountdown() > 0)
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_TimerInProgress>(tsdInProgress, true, 1));
            else
            {
                GameMode gm = MissionSystem.GetLevel(eTier.gm_explore, tsdInProgress.id);
                if (gm != null)
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>(string.Format(Localization.Localize("POPUP_another_explore_title"), gm.Name), Localization.Localize("POPUP_another_explore_desc")));
            }
        }
        else
        {
            if (PluginManager.ads.HasCachedRewardedVideo())
            {
                CGame.LastVideoAction = OnStartVideoEnded;
                PluginManager.ads.ShowRewardedVideo();
                PluginManager.analytics.TrackEvent(eEvent.RewardedVideo,
                new Dictionary<string,object>{ { "Placement", "Scavenge Start" }, { "LevelID", User.LastSelectedLevelId }, { "Tier", (int)User.LastSelectedTier } });
            }
            else
                yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowVideoWarning());
        }
        yield return 0;
    }

    /// <summary>
    /// Tutorial variant of the video start: it starts the exploration at once, without an ad, and
    /// applies the extraVideoChance bonus to both the roll and the stored extraParam.
    /// </summary>
    IEnumerator OnStartVideoFree()
    {
        if (!IsDisplayed() || IsDisplaying())
            yield break;

        TimerSaveData tsdInProgress = User.GetTimerSaveData(eTimerType.explore);
        if (tsdInProgress != null)     //already scheduled
        {
            if (tsdInProgress.GetRechargeCountdown() > 0)
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_TimerInProgress>(tsdInProgress, true, 1));
            else
            {
                GameMode gm = MissionSystem.GetLevel(eTier.gm_explore, tsdInProgress.id);
                if (gm != null)
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>(string.Format(Localization.Localize("POPUP_another_explore_title"), gm.Name), Localization.Localize("POPUP_another_explore_desc")));
            }
        }
        else
        {
            AchievementSystem.IncreaseValue(eAchievement.Explorer_Level1, 1);
            AchievementSystem.IncreaseValue(eAchievement.Explorer_Level2, 1);
            AchievementSystem.IncreaseValue(eAchievement.Explorer_Level3, 1);

            timerSaveData = new TimerSaveData(eTimerType.explore,
            /*id*/                        gmExplore.levelID,
            /*sid*/                       0,
            /*maxTime*/                   gmExplore.GetExploreTime(),
            /*startTime*/                 System.DateTime.Now.AddSeconds(gmExplore.GetExploreTime()).Ticks,
            /*rewardFlag*/                Random.Range(0, 100) < (gmExplore.GetChance() + extraVideoChance), //if set -> choose random reward
            /*extraParam*/                extraVideoChance);
            User.AddTimer(timerSaveData, true);
            Refresh();
            lbl_timer_video_time.SetText(string.Format(Localization.Localize("TIMER_video_title_2"), (int)(GameDatas.GetVideoSpeedUpTime(timerSaveData.type) / 60)));

            yield return GUI_2D.Instance.StartCoroutine(MenuTutorial.ShowIE(MenuTutorial.eID.showGameModeExplore, 2));

            if (GUI_2D.Instance.guiMap != null)
                GUI_2D.Instance.guiMap.Refresh();

        }
        PluginManager.analytics.TrackEvent(eEvent.StartExplore, 
           new Dictionary<string, object> { { "LevelID", gm.levelID }, { "Tier", ((int)User.GetMaxLevel().tier).ToString() }, { "UserLevel",User.GetMaxLevel().levelID.ToString()}  });
        yield return 0;
    }

    /// <summary>
    /// Charges the gold price for the remaining time (0 when the timer is free) and speeds the
    /// timer up by its full maxTime; it does nothing when no timer is loaded.
    /// </summary>
    IEnumerator OnSpeedUpGold()
    {
        if (timerSaveData != null)
        {
            int gold = timerSaveData.isFree ? 0 : TimerManager.GetEarlyGoldByTime((float)timerSaveData.GetRechargeCountdown(), timerSaveData.maxTime,
                                                                    GameDatas.GetSpeedUpMultiplier(timerSaveData.type));
            // When gold is short, the not-enough popup gets this same coroutine and the missing
            // amount, so the purchase can be tried again.
            if (User.Params[RewardType.gold] >= gold)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                User.Params[RewardType.gold] -= gold;
                User.OnParamChanged();
                bool isDone = User.SpeedUpTimer(timerSaveData, (int)timerSaveData.maxTime);
                GUI_2D.Instance.RefreshMap();

                PluginManager.analytics.TrackEvent(eEvent.TimerFinish,
                new Dictionary<string, object> { { "Type", timerSaveData.type.ToString() }, { "Tier", ((int)User.GetMaxLevel().tier).ToString() }, { "UserLevel", User.GetMaxLevel().levelID.ToString() } });
                PluginManager.analytics.TrackEvent(eEvent.SpendGold,
                new Dictionary<string, object> { { "Placement", "ScavegeTimerFinish" }, { "LevelID", User.LastSelectedLevelId }, { "Tier", User.LastSelectedTier }, { "Gold", gold } });
           }
            else
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup>(OnSpeedUpGold, RewardType.gold, gold - User.Params[RewardType.gold]));
            }
        }
        yield return 0;
    }

    /// <summary>
    /// Plays a rewarded video and registers OnTimerVideoEnded as its action, so the speed-up is
    /// applied by that action rather than here.
    /// </summary>
    IEnumerator OnSpeedUpVideo()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        if (PluginManager.ads.HasCachedRewardedVideo())
        {
            CGame.LastVideoAction = OnTimerVideoEnded;
            PluginManager.ads.ShowRewardedVideo();
            PluginManager.analytics.TrackEvent(eEvent.RewardedVideo,
            new Dictionary<string, object> { { "Placement", "Scavege Timer" }, { "LevelID", User.LastSelectedLevelId }, { "Tier", (int)User.LastSelectedTier } });
        }
        else
            yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowVideoWarning());
    }

    /// <summary>
    /// Starts the exploration after the video start path; it uses the extraVideoChance computed by
    /// the last Refresh for both the roll and the stored extraParam.
    /// </summary>
    IEnumerator OnStartVideoEnded()
    {
        AchievementSystem.IncreaseValue(eAchievement.Explorer_Level1, 1);
        AchievementSystem.IncreaseValue(eAchievement.Explorer_Level2, 1);
        AchievementSystem.IncreaseValue(eAchievement.Explorer_Level3, 1);

        timerSaveData = new TimerSaveData(eTimerType.explore,
        /*id*/                        gmExplore.levelID,
        /*sid*/                       0,
        /*maxTime*/                   gmExplore.GetExploreTime(),
        /*startTime*/                 System.DateTime.Now.AddSeconds(gmExplore.GetExploreTime()).Ticks,
        /*rewardFlag*/                Random.Range(0, 100) < (gmExplore.GetChance() + extraVideoChance), //if set -> choose random reward
        /*extraParam*/                extraVideoChance);
        User.AddTimer(timerSaveData, true);
        Refresh();
        lbl_timer_video_time.SetText(string.Format(Localization.Localize("TIMER_video_title_2"), (int)(GameDatas.GetVideoSpeedUpTime(timerSaveData.type) / 60)));

        yield return GUI_2D.Instance.StartCoroutine(MenuTutorial.ShowIE(MenuTutorial.eID.showGameModeExplore, 2));

        if (GUI_2D.Instance.guiMap != null)
            GUI_2D.Instance.guiMap.Refresh();

        PluginManager.analytics.TrackEvent(eEvent.StartExplore, 
           new Dictionary<string, object> { { "LevelID", gm.levelID }, { "Tier", ((int)User.GetMaxLevel().tier).ToString() }, { "UserLevel",User.GetMaxLevel().levelID.ToString()}  });
        yield return 0;
    }

    IEnumerator OnTimerVideoEnded()
    {
        // Shortens the timer by the video speed-up time in seconds, then refreshes the start-game
        // panel if it is open, and the map.
        bool isCompleted = User.SpeedUpTimer(timerSaveData, (int)GameDatas.GetVideoSpeedUpTime(timerSaveData.type));
        if (GUI_2D.Instance.Get<GUI_StartGame>() != null)
            GUI_2D.Instance.Get<GUI_StartGame>().Refresh();
        GUI_2D.Instance.RefreshMap();
        yield return 0;
    }

    // Gyűjt : kész
    IEnumerator OnCollect()
    {
        if (timerSaveData != null)
            GUI_2D.Instance.StartCoroutine(User.CompleteTimer(timerSaveData, false));

        MenuTutorial.Complete(MenuTutorial.eID.showGameModeExplore);
        yield return 0;
    }
#endregion // Actions
}
