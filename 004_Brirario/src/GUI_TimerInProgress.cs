/*
 * Shows a running timer with its remaining time, a progress bar and the gold price to finish it
 * now, and lets the player finish it by paying gold, by watching a rewarded video, or for free.
 * Show must run first: it stores the TimerSaveData that Update reads every frame to redraw the
 * time, bar and price, and that the finish and video handlers later spend. Taps are read in Update
 * and start coroutines for closing, finishing or the video. The shared inputEnabled flag blocks
 * taps while the panel animates in or a tutorial runs, and stops a second close.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class GUI_TimerInProgress : GUI_Base
{
    public GameObject go_anim;
    public TextMesh lbl_title;
    public TextMesh lbl_time;
    public TextMesh lbl_gold;
    public Transform btn_close;
    public Transform btn_video;
    public Transform btn_finish;
    public Transform btn_free;
    public TextMesh lbl_title_car;
    public TextMesh lbl_title_weapon;
    public TextMesh lbl_title_parts;
    public TextMesh lbl_title_speedup;
    public TextMesh lbl_subtitle;
    public TextMesh lbl_video_time;
    public Progressbar pb;
    public MeshRenderer pb_renderer;
    public MeshRenderer pb_renderer_fx;
    public ParticleSystem ps_timer;
    public Animation anim_pb_timer;


    /// <summary>
    /// Set only by SetFree and never cleared here; while true, OnFinish charges 0 gold.
    /// </summary>
    private bool isFree;
    /// <summary>
    /// Set in Show from values[0]. While it is null, Update skips all timer display and OnFinish
    /// does nothing.
    /// </summary>
    private TimerSaveData timerSaveData;

    public TimerSaveData GetTimerSaverData() { return timerSaveData; }

    public override IEnumerator Show(params object[] values)
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        gameObject.SetActive(true);
        // Stored so that a tap on btn_close in Update starts OnClose.
        OnCloseAction = OnClose;
        inputEnabled = false;

        // values[0] must be a TimerSaveData or this cast throws. values[1] is an optional bool
        // that switches to the self speed-up titles.
        timerSaveData = (TimerSaveData)values[0];
        bool selfSpeedUp = values.Length > 1 ? (bool)values[1] : false;
        // The car, weapon and parts titles show only for their own timer type and only when
        // selfSpeedUp is false; for other types with selfSpeedUp false, none of the four titles is
        // visible.
        lbl_title_car.gameObject.SetActive(!selfSpeedUp && timerSaveData.type == eTimerType.car);
        lbl_title_weapon.gameObject.SetActive(!selfSpeedUp && timerSaveData.type == eTimerType.weapon);
        lbl_title_parts.gameObject.SetActive(!selfSpeedUp && timerSaveData.type == eTimerType.car_part);
        lbl_title_speedup.gameObject.SetActive(selfSpeedUp);
        lbl_subtitle.gameObject.SetActive(!selfSpeedUp);
        // These texts are set even when the label is hidden, so the speed-up title always matches
        // the type.
        switch (timerSaveData.type)
        {
            case eTimerType.explore:
                lbl_title_speedup.SetText(Localization.Localize("TIMER_explore_title"));
                lbl_subtitle.SetText(Localization.Localize("TIMER_subtitle_explore"));
                break;

            case eTimerType.car_part:
                lbl_title_speedup.SetText(Localization.Localize("TIMER_part_title"));
                lbl_subtitle.SetText(string.Empty);
                break;

            case eTimerType.forge:
            case eTimerType.forge2:
            case eTimerType.forge3:
                lbl_title_speedup.SetText(Localization.Localize("TIMER_forge_title"));
                lbl_subtitle.SetText(string.Empty);
                break;

            case eTimerType.daily_reward_box:
                lbl_title_speedup.SetText(Localization.Localize("TIMER_daily_reward_box_title"));
                lbl_subtitle.SetText(string.Empty);
                break;

            default:
                lbl_title_speedup.SetText(Localization.Localize("TIMER_general_title"));
                lbl_subtitle.SetText(string.Empty);
                break;
        }

        // The video speed-up time is divided by 60 and truncated, so 90 gives 1 and 59 gives 0.
        lbl_video_time.SetText(string.Format(Localization.Localize("TIMER_video_title"), (int)(GameDatas.GetVideoSpeedUpTime(timerSaveData.type) / 60f)));
        yield return base.Show();
        // Input is turned off again after the base show and turned on only once the tutorial step
        // has finished.
        inputEnabled = false;
        yield return MenuTutorial.ShowIE(MenuTutorial.eID.customization, 4);
        inputEnabled = true;

    }

    protected override void Update()
    {
        base.Update();
        // Taps are ignored while inputEnabled is false.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnCloseAction());
            }
            else if (GUI_2D.Instance.tappedObject == btn_video)
            {
                GUI_2D.Instance.StartCoroutine(OnVideoTimerTicket());
            }
            else if (GUI_2D.Instance.tappedObject == btn_finish)
            {
                GUI_2D.Instance.StartCoroutine(OnFinish());
            }
            else if (GUI_2D.Instance.tappedObject == btn_free)
            {
                // The free and finish buttons both run OnFinish; only isFree changes the price.
                GUI_2D.Instance.StartCoroutine(OnFinish());
            }
        }
        if (timerSaveData != null)
        {
            lbl_time.SetText(Util.GetFormattedTime3((int)timerSaveData.GetRechargeCountdown(), true));
            // For example, 30 left of a maxTime of 120 gives 0.25. The bar gets the clamped value,
            // but both texture scales get the raw value.
            float progress = ((float)timerSaveData.GetRechargeCountdown()) / timerSaveData.maxTime;

            pb.SetProgress(Mathf.Clamp01(progress));
            pb_renderer.material.mainTextureScale = new Vector2(progress, 1);
            pb_renderer_fx.material.mainTextureScale = new Vector2(progress, 1);
            // Same price formula that OnFinish charges when the timer is not free, so the label
            // matches the charge at the moment of the tap.
            lbl_gold.SetText(Util.FormatCash(TimerManager.GetEarlyGoldByTime(timerSaveData.GetRechargeCountdown(), timerSaveData.maxTime, GameDatas.GetSpeedUpMultiplier(timerSaveData.type)), false));
        }
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
    }

    /// <summary>
    /// Shows the free button in place of the paid finish button.
    /// </summary>
    public void SetFree()
    {
        isFree = true;
        btn_free.gameObject.SetActive(isFree);
        btn_finish.gameObject.SetActive(!isFree);
    }

    private IEnumerator OnClose()
    {
        // The flag is cleared before the close coroutine runs, so a second tap or a later OnClose
        // call does nothing.
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE<GUI_TimerInProgress>();
        }
    }

    IEnumerator OnFinish()
    {
        if (timerSaveData != null)
        {
            //Se define la cantidad de oro que cuesta terminar el temporizador al instante.
            int gold = isFree ? 0 : TimerManager.GetEarlyGoldByTime(timerSaveData.GetRechargeCountdown(), timerSaveData.maxTime, GameDatas.GetSpeedUpMultiplier(timerSaveData.type));

            // With enough gold, the price is taken off by adding a negative amount. With zero gold
            // and a free timer, 0 >= 0 still passes.
            if (User.Me.Inventory.Get(eItemID.gold) >= gold)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                User.Me.Inventory.Add(eItemID.gold, -gold);
                User.Me.Inventory.OnParamChanged();

                // Speeds up by the full maxTime. The panel closes only when SpeedUpTimer reports
                // the timer completed.
                bool isCompleted = User.Me.SpeedUpTimer(timerSaveData, (int)timerSaveData.maxTime);
                if (isCompleted == true)
                {
                    GUI_2D.Instance.StartCoroutine(OnClose());
                }

                //Overmind stuff
                Dictionary<string, object> parameters;
                // Two analytics events are sent: one for finishing the timer and one for the gold
                // spent, even when that gold is 0.
                parameters = new Dictionary<string, object>()
                { 
                    { "Type", timerSaveData.type.ToString() }, 
                    { "Tier", ((int)User.LastSelectedTier).ToString() }, 
                    { "UserLevel", User.LastSelectedLevelId.ToString() } 
                };
                PluginManager.analytics.TrackEvent(eEvent.TimerFinish, parameters);
                parameters = new Dictionary<string, object>()
                {
                    { "Placement", timerSaveData.type.ToString() }, 
                    { "LevelID", User.LastSelectedLevelId }, 
                    { "Tier", User.LastSelectedTier }, 
                    { "Gold", gold }
                };
                PluginManager.analytics.TrackEvent(eEvent.SpendGold, parameters);
                // Each use counts once toward all three timer-card achievement levels.
                AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level1, 1);
                AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level2, 1);
                AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level3, 1);
                // Logs the gold spent with the timer type as the reason.
                AdminTool.Instance.AddTransactionToBulk(eItemID.gold, gold, "Speed up timer: " + timerSaveData.type.ToString());
            }
            else
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // Opens the not-enough popup with OnFinish as its callback and the shortfall as
                // its amount: a price of 50 with 20 gold held gives 30.
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup>(new dOnIEnumerator(OnFinish), new DItem(eItemID.gold), (gold - User.Me.Inventory.Get(eItemID.gold))));
            }
        }
        yield return 0;
    }

    IEnumerator OnVideoTimerTicket()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        // Without a cached rewarded video, only a warning is shown and the timer is unchanged.
        if (PluginManager.ads.HasCachedRewardedVideo())
        {
            //Definiendo el origen de la publicidad que se muestra.
            CGame.lastVideoAdLocation = ("Timer_" + timerSaveData.type.ToString());
            // Stores OnVideoEnded as the action for this video. Nothing in this class calls
            // OnVideoEnded directly.
            CGame.LastVideoAction = OnVideoEnded;

            //Mostrando la  publicidad.
            PluginManager.ads.ShowRewardedVideo();

            //Enviando la información de overmind
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "Placement", timerSaveData.type.ToString() }, 
                { "LevelID", User.LastSelectedLevelId }, 
                { "Tier", (int)User.LastSelectedTier }
            };
            PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, parameters);
            // Achievements are counted when the video is shown, not when OnVideoEnded runs.
            AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level1, 1);
            AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level2, 1);
            AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level3, 1);
        }
        else
        {
            yield return GUI_2D.Instance.ShowVideoWarning();
        }
    }

    IEnumerator OnVideoEnded()
    {
        // Grants the video VIP points, then speeds the timer up by the video time for its type.
        User.AddVipPoint((int)VIPSystem.VIP_POINTS_REWARDED_VIDEO, eRewardType.VideoReward);
        bool isCompleted = User.Me.SpeedUpTimer(timerSaveData, (int)(GameDatas.GetVideoSpeedUpTime(timerSaveData.type)));
        // If the timer is not yet done, the panel stays open and plays the timer particle and bar
        // animation instead.
        if (isCompleted == true)
        {
            GUI_2D.Instance.StartCoroutine(OnClose());
        }
        // Runs whether or not the panel closes.
        GUI_2D.Instance.RefreshStartGame();
        ps_timer.Play();
        anim_pb_timer.Play();
        yield return 0;
    }
}
