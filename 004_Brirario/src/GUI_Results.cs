/*
 * Runs the end-of-run results screen as one long coroutine. Show silences the vehicle, hides every
 * panel and then reveals them in a fixed order: the score count-up, the cash rows, supply-crate
 * rewards, an occasional rewarded-video offer, and finally the continue button. The shared
 * inputEnabled flag stays false through that sequence, and Update only routes taps while it is
 * true. The video handlers store a completion coroutine in CGame.LastVideoAction, which grants the
 * reward through Inventory.AddReward, whose success or failure callback closes the GUI_Validating
 * screen.
 */
using Brirario.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Results : GUI_Base
{
    /// <summary>
    /// One stat row whose labels are looked up by child name under go on every Set call, so a row
    /// without a "lbl_value" or "lbl_cash" child simply skips that label.
    /// </summary>
    [Serializable]
    public class Comp_Stat
    {
        public GameObject go;

        [HideInInspector]
        public TextMesh lbl_value;
        TextMesh lbl_cash;

        /// <summary>
        /// Shows the row, shakes it, writes the value text and starts the cash count-up, then waits
        /// 0.05 s so consecutive rows appear staggered; the shake and count-up are not awaited and
        /// keep running after this returns.
        /// </summary>
        public IEnumerator Set(string value, int cash)
        {
            go.SetActive(true);
            // Started on GUI_2D.Instance because Comp_Stat is a plain serializable class and
            // cannot run coroutines itself.
            GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayShake(go, 5, 3));

            Transform t = null;
            t = go.transform.Find("lbl_value");
            if (t != null)
            {
                lbl_value = t.GetComponent<TextMesh>();
                lbl_value.SetText(value);
            }

            t = go.transform.Find("lbl_cash");
            if (t != null)
            {
                lbl_cash = t.GetComponent<TextMesh>();
                GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayNumberCounting(lbl_cash, cash));
            }

            yield return new WaitForSeconds(0.05f);
        }
    }

    [Space(10)]
    public Transform btn_continue;

    [Space(10)]
    public GameObject go_score_anim;
    public TextMesh lbl_score;
    public TextMesh lbl_hiscore;

    [Space(10)]
    public GameObject go_cash_reward;

    public Comp_Stat stat_score;
    public Comp_Stat stat_kills;
    public Comp_Stat stat_collected;
    public Comp_Stat stat_vehicle;
    public Comp_Stat stat_vipcash;
    public Comp_Stat stat_doublecash;
    public Comp_Stat stat_doublecash_fake;
    public Comp_Stat stat_final_cash;
    public Comp_Stat stat_mission_completed;

    [Space(10)]
    public Transform btn_video_cash;
    public TextMesh lblVideoCash;
    public Transform btn_video_gold;
    public TextMesh lblVideoGold;
    public GameObject go_video_reward_cash;
    public TextMesh lblVideoRewardedCash;
    public GameObject go_video_reward_gold;
    public TextMesh lblVideoRewardedGold;

    public Transform btn_doublecash;

    [Space(10)]
    public GameObject go_best_score;
    public GameObject go_stat_hiscore;
    public GameObject go_completed;

    [Space(10)]
    public MeshRenderer pb_star_bronze;
    public MeshRenderer pb_star_gold;

    [Space(10)]
    public GameObject go_ranking;
    public List<RankingSlot> rankingSlots;
    public GameObject go_ranking_notAvailable;
    public Transform btnLoginToGC;

    [Space(10)]
    public Renderer avatar;

    [Header("Crate reward")]
    public GUI_Crate_Reward pCrateReward;

    /// <summary>
    /// Fresh instance made from pCrateReward on each Show and parented to this screen.
    /// </summary>
    GUI_Crate_Reward crateReward;
    /// <summary>
    /// Result passed as values[0] to Show; every reveal step and the score count-up read from it.
    /// </summary>
    private Result _results;

    /// <summary>
    /// values[0] must be a Result, or the cast below throws before anything is shown.
    /// </summary>
    public override IEnumerator Show(params object[] values)
    {
        if (GameLogic.Instance.vehicle != null)
        {
            if (GameLogic.Instance.vehicle.vehicleSound != null)
            {
                GameLogic.Instance.vehicle.vehicleSound.Pause(true);
                GameLogic.Instance.vehicle.vehicleSound.StopMusic();
            }
        }

        GameLogic.Instance.roadObjectGenerator.DeactivateAllObjects();
        gameObject.SetActive(true);
        // Input stays off for the whole reveal and is switched back on only once the continue
        // button appears.
        inputEnabled = false;
        _results = (Result)values[0];

        crateReward = Instantiate<GUI_Crate_Reward>(pCrateReward, transform);
        crateReward.transform.localPosition = new Vector3(0, 0, -1);
        crateReward.Init(4000);

        // Gives the score label a small random tilt between -3 and 3 degrees on each showing.
        lbl_score.transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-3f, 3f));

        lbl_hiscore.SetText(Util.FormatCash(User.Me.BestScore));

        // deactivated all
        go_score_anim.SetActive(false);
        // Everything is hidden before base.Show so the sequence below can reveal each piece in
        // order.
        go_cash_reward.SetActive(false);
        go_best_score.SetActive(false);
        go_stat_hiscore.SetActive(false);

        stat_score.go.SetActive(false);
        stat_kills.go.SetActive(false);
        stat_collected.go.SetActive(false);
        stat_vehicle.go.SetActive(false);
        stat_vipcash.go.SetActive(false);
        stat_doublecash.go.SetActive(false);
        stat_doublecash_fake.go.SetActive(false);
        stat_final_cash.go.SetActive(false);
        stat_mission_completed.go.SetActive(false);

        btn_continue.gameObject.SetActive(false);

        btn_video_cash.gameObject.SetActive(false);
        btn_video_gold.gameObject.SetActive(false);
        go_video_reward_cash.SetActive(false);
        go_video_reward_gold.SetActive(false);

        btn_doublecash.gameObject.SetActive(false);
        go_completed.SetActive(false);
        go_ranking.SetActive(false);
        go_ranking_notAvailable.SetActive(false);

        rankingSlots.ForEach(s => s.go.SetActive(false));

        // Texture name is built from the avatar id, e.g. id 3 loads "avatar3_basic";
        // Resources.Load returns null when no such asset exists.
        var tex = Resources.Load<Texture2D>("avatar" + User.Me.AvatarID + "_basic");
        avatar.material.mainTexture = tex;

        yield return base.Show(values);

        // Set false again after base.Show returns, so taps stay ignored until the reveal finishes.
        inputEnabled = false;
        go_score_anim.SetActive(true);


        // Moves the score panel to world x and y zero, keeping z; it is animated back to its
        // parent's position further down.
        var scorePos = go_score_anim.transform.position;
        scorePos.x = scorePos.y = 0;
        go_score_anim.transform.position = scorePos;

        // Looping tick sound for the count-up; it is destroyed afterwards, and the null check
        // covers Play2DLoop returning nothing.
        var loop = SoundManager.Instance.Play2DLoop(SoundManager.eSoundClip2D.GUI_ScoreCalc_01);
        yield return AnimateScore();

        if (loop != null)
            Destroy(loop.gameObject);

        yield return new WaitForSeconds(0.15f);

        if (_results.IsBestScore)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_01);
            go_best_score.SetActive(true);
            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(0.15f);
        go_stat_hiscore.SetActive(true);
        yield return new WaitForSeconds(0.15f);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_02);

        yield return GUIAnimation.PlayAnim(go_score_anim, go_score_anim.transform.position, go_score_anim.transform.parent.position, 10.0f);
        yield return GUIAnimation.PlayShake(go_score_anim, 5f, 10f);

        go_cash_reward.SetActive(true);

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_01);
        // Each row is awaited in turn, so the rows pop in one after another with a sound before
        // most of them.
        yield return stat_score.Set(Util.FormatCash(_results.Score), _results.CashReward_score);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_01);
        yield return stat_kills.Set(Util.FormatCash(_results.Kills), _results.CashReward_kills);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_01);
        yield return stat_collected.Set(Util.FormatCash(_results.CoinsCollected), _results.CashReward_collected);
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_01);
        // The vehicle row shows a percentage, e.g. a bonus of 15 reads "+15%".
        yield return stat_vehicle.Set("+" + _results.VehicleCashBonus + "%", _results.CashReward_vehicle);
        yield return new WaitForSeconds(0.10f);
        // The final and VIP rows have no value text, only the counted cash amount.
        yield return stat_final_cash.Set(string.Empty, _results.CashReward);
        yield return stat_vipcash.Set(string.Empty, _results.CashRewardVIP);

        if (_results.GameMode.skullCount > 0)
        {
            // Only shown when skulls were earned, e.g. 2 skulls reads "x2", with no cash counted.
            yield return stat_mission_completed.Set("x" + _results.GameMode.skullCount, 0);
        }

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_01);

        yield return new WaitForSeconds(0.15f);

        // CRATE REWARD

        if (GameLogic.Instance.HasSupplyCrate())
        {
            DReward rewards = null;

            // Draws one random road-type mystery box per supply crate; the first reward found
            // seeds rewards and later ones are combined with the DReward + operator.
            for (int i = 0; i < GameLogic.Instance.GetSupplyCrates(); i++)
            {
                DMysteryBox crate = MysteryBoxDatas.GetRandomMysteryBoxData(
                    new List<DMysteryBox.eType>()
                    {
                        DMysteryBox.eType.road
                    });

                if (crate != null)
                {
                    if (rewards == null)
                        rewards = crate.GetRandomReward();
                    else
                        rewards += crate.GetRandomReward();
                }
            }

            // The reward is granted before its reveal animation is played.
            User.Me.Inventory.AddReward(
                rewards, 0, 0,
                onSuccess: User.Me.Inventory.OnAddRewardSuccess,
                onFailed: User.Me.Inventory.OnAddRewardFailed,
                rewardType: eRewardType.RoadCrate);

            yield return crateReward.IE_ShowReward(rewards);
        }

        var hasvideo = false;

        // 30% chance of a video offer; inside it 70% go to cash, so about 21% of results offer
        // cash, 9% gold and 70% nothing.
        if (UnityEngine.Random.value < 0.3f)
        {
            hasvideo = true;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_PopUp_Reward_Item_01);

            if (UnityEngine.Random.value < 0.7f)
            {
                // The button appears half a second later, which is why the wait below adds 0.5 s
                // when a video is offered.
                Util.CallWithDelay(0.5f, () =>
                {
                    // video for cash
                    btn_video_cash.gameObject.SetActive(true);
                    var vCash = IAPDatas.GetVideo(DVideo.eType.coin);

                    if (vCash != null && vCash.Reward != null)
                    {
                        // The same first-item amount fills both the button label and the banner
                        // shown after the reward is granted.
                        lblVideoCash.SetText("+" + Util.FormatCash(vCash.Reward.GetFirstItem().Value));
                        lblVideoRewardedCash.SetText("+" + Util.FormatCash(vCash.Reward.GetFirstItem().Value));
                    }
                });
            }
            else
            {
                Util.CallWithDelay(0.5f, () =>
                {
                    btn_video_gold.gameObject.SetActive(true);

                    var vGold = IAPDatas.GetVideo(DVideo.eType.gold);

                    if (vGold != null && vGold.Reward != null)
                    {
                        lblVideoGold.SetText("+" + Util.FormatCash(vGold.Reward.GetFirstItem().Value));
                        lblVideoRewardedGold.SetText("+" + Util.FormatCash(vGold.Reward.GetFirstItem().Value));
                    }
                });
            }
        }

        yield return new WaitForSeconds(0.15f + (hasvideo ? 0.5f : 0));

        // The same level-up flag decides in Update whether continue goes to the garage or restarts
        // the run.
        go_completed.SetActive(MissionSystem.needToHandleLevelUp);

        btn_continue.gameObject.SetActive(true);

        inputEnabled = true;

        if (GUI_2D.Instance.guiTopBar != null)
            GUI_2D.Instance.guiTopBar.RefreshParams();

        // Submits the player's stored best values, not this run's figures, to four leaderboards.
        UpdateLeaderboards();

        GUI_2D.Instance.guiNotification.ShowNotifications();

        // 3D sounds are stopped only when the game is no longer in progress and no 3D camera is
        // needed.
        if (GameLogic.Instance != null && GameLogic.Instance.State != GameLogic.eState.inprogress && !GUI_2D.Instance.Need3DCamera())
            SoundManager.Instance.StopAll3D();

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    /// <summary>
    /// Hides the top bar each time this screen is reactivated.
    /// </summary>
    public override void OnReactivate()
    {
        base.OnReactivate();

        GUI_2D.Instance.HideTopBar();
    }


    /// <summary>
    /// Each call hands one stored personal best to the social plugin under its own leaderboard id.
    /// </summary>
    void UpdateLeaderboards()
    {
        PluginManager.social.SubmitScore(eLeaderboard.SurvivalHighscore, User.Me.BestScore);
        PluginManager.social.SubmitScore(eLeaderboard.SurvivalBestCombo, User.Me.BestCombo);
        PluginManager.social.SubmitScore(eLeaderboard.SurvivalBestDistance, User.Me.BestDistance);
        PluginManager.social.SubmitScore(eLeaderboard.SurvivalBestKills, User.Me.BestKills);
    }

    /// <summary>
    /// t grows by deltaTime times animSpeed, so with speed 1 the count takes about one second; e.g.
    /// a score of 5000 shows 2500 at t 0.5, and clamping makes the last frame show the exact score.
    /// </summary>
    IEnumerator AnimateScore()
    {
        float t = 0;
        var animSpeed = 1f;
        StartCoroutine(GUIAnimation.PlayShake(lbl_score.gameObject, animSpeed, 5));

        while (t < 1f)
        {
            t += Time.deltaTime * animSpeed;
            t = Mathf.Clamp01(t);
            var score = _results.Score * t;

            lbl_score.SetText(Util.FormatCash(Mathf.RoundToInt(score)));
            // Waits one frame between updates.
            yield return 0;
        }
    }
    
    protected override void Update()
    {
        base.Update();

        // Taps are examined once per frame and only while input is enabled.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_continue)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

                if (MissionSystem.needToHandleLevelUp)
                {
                    GUI_2D.Instance.StartCoroutine(OnBackToMenu());
                }
                else
                {
                    GUI_2D.Instance.StartCoroutine(OnRestart());
                }
                // Must stay after the StartCoroutine calls: a started coroutine runs up to its
                // first yield at once, so OnBackToMenu and OnRestart check inputEnabled while it
                // is still true; setting it false earlier would make both do nothing.
                inputEnabled = false;

            }
            // These checks are separate ifs and leave input enabled; the video buttons are hidden
            // inside their handlers instead.
            if (GUI_2D.Instance.tappedObject == btnLoginToGC)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                PluginManager.social.Login();
            }
            if (GUI_2D.Instance.tappedObject == btn_video_cash)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnVideoCash());
            }
            if (GUI_2D.Instance.tappedObject == btn_video_gold)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(OnVideoGold());
            }
            
        }
    }

    /// <summary>
    /// Order matters: the results screen closes, game logic is destroyed, and the loading screen
    /// shows before the garage level is set.
    /// </summary>
    public IEnumerator OnBackToMenu()
    {
        if (inputEnabled)
        {
            GUI_2D.Instance.guiNotification.CloseNotification();
            yield return GUI_2D.Instance.CloseIE<GUI_Results>();
            CGame.Instance.DestroyGamelogic();
            yield return GUI_2D.Instance.ShowIE<GUI_Loading>();
            CGame.SetLevel(eLevel.Garage);
        }
    }

    /// <summary>
    /// Crossfades, offers the rate popup, closes this screen and then restarts the run on CGame, so
    /// the restart keeps running after this screen has closed.
    /// </summary>
    public IEnumerator OnRestart()
    {
        if (inputEnabled)
        {
            GUI_2D.Instance.guiNotification.CloseNotification();

            yield return GUI_CrossFader.Show();

            yield return GUI_2D.Instance.ShowRateNowPopup(false);

            yield return GUI_2D.Instance.CloseIE<GUI_Results>();
            CGame.Instance.StartCoroutine( CGame.Instance.RestartGame() );
        }
    }

    /// <summary>
    /// Needs input and an internet connection; without a cached video only a warning is shown and
    /// the button stays available.
    /// </summary>
    public IEnumerator OnVideoCash()
    {
        if (inputEnabled && GUI_2D.Instance.CheckInternet())
        {
            if (PluginManager.ads.HasCachedRewardedVideo())
            {
                CGame.lastVideoAdLocation = "ResultsCash";
                // Hidden at once so the same offer cannot be started twice.
                btn_video_cash.gameObject.SetActive(false);

                // The completion coroutine is set before the video starts so it is in place when
                // the video ends.
                CGame.LastVideoAction = OnVideoEndedCash;
                PluginManager.ads.ShowRewardedVideo();

                // Analytics event records the placement, the last selected level id and the tier
                // as an int.
                var data = new Dictionary<string, object>();
                data.Add("Placement", "Results_Cash");
                data.Add("LevelID", User.LastSelectedLevelId);
                data.Add("Tier", (int)User.LastSelectedTier);
                PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, data);
            }
            else
            {
                yield return GUI_2D.Instance.ShowVideoWarning();
            }
        }
    }

    /// <summary>
    /// Looks the coin video data up again; if it is missing, nothing is granted and the validating
    /// screen is left as it is.
    /// </summary>
    IEnumerator OnVideoEndedCash()
    {
        var vd = IAPDatas.GetVideo(DVideo.eType.coin);
        if (vd == null) yield break;

        User.Me.Inventory.AddReward(
            vd.Reward,
            (int)VIPSystem.VIP_POINTS_REWARDED_VIDEO,
            0,
            OnVideoEndedCashSuccess,
            OnVideoEndedCashFailed,
            eRewardType.VideoReward,
            vd);
    }

    /// <summary>
    /// On success the validating screen is closed first, then the rewarded-cash banner is shown if
    /// it still exists.
    /// </summary>
    IEnumerator OnVideoEndedCashSuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        if (go_video_reward_cash != null)
            go_video_reward_cash.SetActive(true);
    }

    /// <summary>
    /// On failure only the validating screen is closed; the offer button stays hidden and no banner
    /// appears.
    /// </summary>
    void OnVideoEndedCashFailed(string message)
    {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    /// <summary>
    /// Same flow as OnVideoCash, but for the gold video and its own placement names.
    /// </summary>
    public IEnumerator OnVideoGold()
    {
        if (inputEnabled && GUI_2D.Instance.CheckInternet())
        {
            if (PluginManager.ads.HasCachedRewardedVideo())
            {
                CGame.lastVideoAdLocation = "ResultsGold";
                btn_video_gold.gameObject.SetActive(false);

                CGame.LastVideoAction = OnVideoEndedGold;
                PluginManager.ads.ShowRewardedVideo();

                var data = new Dictionary<string, object>();
                data.Add("Placement", "Results_Gold");
                data.Add("LevelID", User.LastSelectedLevelId);
                data.Add("Tier", (int)User.LastSelectedTier);
                PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, data);
            }
            else
            {
                yield return GUI_2D.Instance.ShowVideoWarning();
            }
        }
    }

    /// <summary>
    /// Grants the gold video reward with the same VIP points and callbacks pattern as the cash
    /// version.
    /// </summary>
    IEnumerator OnVideoEndedGold()
    {
        var vd = IAPDatas.GetVideo(DVideo.eType.gold);
        if (vd == null) yield break;

        User.Me.Inventory.AddReward(
            vd.Reward,
            (int)VIPSystem.VIP_POINTS_REWARDED_VIDEO,
            0,
            OnVideoEndedGoldSuccess,
            OnVideoEndedGoldFailed,
            eRewardType.VideoReward,
            vd);
    }

    /// <summary>
    /// Closes validating, then reveals the rewarded-gold banner if it still exists.
    /// </summary>
    IEnumerator OnVideoEndedGoldSuccess(params object[] p)
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        if (go_video_reward_gold != null)
            go_video_reward_gold.SetActive(true);
    }

    /// <summary>
    /// Closes the validating screen without showing any reward.
    /// </summary>
    void OnVideoEndedGoldFailed(string message)
    {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

}
