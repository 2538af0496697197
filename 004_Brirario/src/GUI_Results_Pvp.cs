/*
 * Shows the end-of-match screen for a PvP game. It fades the arena ambience, decides win or loss
 * by comparing the player's mission value with the selected opponent's stored mission score, fills
 * both side panels, plays the winner animation, then grants rewards. Show sets gm, tr, tr2, won
 * and the skull counts before calling Refresh, which reads all of them, so that order must be
 * kept. Rewards come from one random pvp_reward_box roll per supply crate, plus prestige points on
 * a win, and all of them are sent to the inventory in a single AddReward call. Input stays blocked
 * until that is done; after that the continue button returns to the arena info screen through
 * OnContinue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GUI_Results_Pvp : GUI_Base
{
    [Header("Navigation")]
    public Transform btn_continue;

    [Header("Arena Info")]
    public TextMesh lbl_title;
    public TextMesh lbl_mission;

    [Header("Position")]
    public GameObject go_winner;
    public GameObject go_position2;

    [Header("Player")]
    public Transform tr_player_avatarParent;
    public TextMesh lbl_player_name;
    public TextMesh lbl_player_rankName;
    public ZZSprite zzs_player_rankIcon;
    public TextMesh lbl_player_subRank;
    public TextMesh lbl_player_score;
    public TextMesh lbl_player_missionText;

    public TextMesh lbl_skull_count;

    [Header("Opponent")]
    public Transform tr_opponent_avatarParent;
    public TextMesh lbl_opponent_name;
    public TextMesh lbl_opponent_rankName;
    public ZZSprite zzs_opponent_rankIcon;
    public TextMesh lbl_opponent_subRank;
    public TextMesh lbl_opponent_score;
    public TextMesh lbl_opponent_missionText;

    public TextMesh lbl_opponent_skull_count;

    [Header("Prefabs")]
    public GUI_Avatar pAvatarPlayer;

    [Header("Crate reward")]
    public GUI_Crate_Reward pCrateReward;
    /// <summary>
    /// Instance made from pCrateReward in Show; it plays the reveal of the rolled crate rewards.
    /// </summary>
    GUI_Crate_Reward crateReward;

    // anim
    [Header("Animations")]
    public Animation ani_win;

    GUI_Avatar player_avatar = null;
    GUI_Avatar opponent_avatar = null;

    GMPvP gm;
    Result _results;
    /// <summary>
    /// tr is looked up from the player's last tournament score and tr2 from the opponent's score;
    /// both give rank and sub-rank for the panels, and tr also gives the prestige points granted on
    /// a win.
    /// </summary>
    PVPTournamentRange tr, tr2;

    /// <summary>
    /// Set in Show; a tie counts as a win, because the player's current mission value only has to
    /// reach the opponent's MissionScore.
    /// </summary>
    bool won;

    /// <summary>
    /// Shown as "x" labels; Show fills them from the winner and loser skull constants according to
    /// won.
    /// </summary>
    int skullCountMe=0;
    int skullCountOpponent = 0;

    /// <summary>
    /// Fades the source from 1 to 0 in 21 steps (i = 0..20), with Util.WaitForRealSeconds(0.15f)
    /// between steps, about 3.15 s in all. If the source is null or destroyed, the remaining steps
    /// run without waiting, so the coroutine ends at once.
    /// </summary>
    public IEnumerator MArenaSoundDown(AudioSource arena)
    {
        for(int i=0;i<=20;i++)
        {
            if (arena != null)
            {
                // i / 20f gives the fraction of the fade done; for example, i = 10 gives volume
                // 0.5.
                arena.volume = Mathf.Lerp(1, 0, i / 20f);
                yield return Util.WaitForRealSeconds(0.15f);
            }
        }        
    }
    public override IEnumerator Show(params object[] values)
    {
        if (GameLogic.Instance.vehicle != null && GameLogic.Instance.vehicle.vehicleSound != null) 
        {
            GameLogic.Instance.vehicle.vehicleSound.Pause(true);
            GameLogic.Instance.vehicle.vehicleSound.StopMusic();

        }

        // Looked up by object name; if no such object exists, nothing is faded.
        GameObject go = GameObject.Find("AMB_Arena");
        if (go != null)
        {
            StartCoroutine(MArenaSoundDown(go.GetComponent<AudioSource>()));
        }
        this.gameObject.SetActive(true);

        // OnContinue is registered as the close action, so a close request takes the same exit
        // path as the continue button.
        OnCloseAction = OnContinue;
        // values[0] must be a Result whose GameMode is a GMPvP; the dereferences that follow
        // depend on it.
        _results = values[0] as Result;
        gm = _results.GameMode as GMPvP;

        tr = gm.tournamentData.GetTournamentRange(gm.tournamentData.LastScore);
        tr2 = gm.tournamentData.GetTournamentRange(PvPManager.selectedOpponent.Score);

        // Example: current 120 against opponent 120 gives won = true.
        won = gm.mission.current >= PvPManager.selectedOpponent.MissionScore;

        // Created before any reward is known, so it already exists when the crate rolls are shown
        // later.
        crateReward = Instantiate(pCrateReward, this.transform);
        crateReward.transform.localPosition = new Vector3(0, 0, -5);
        crateReward.Init(4000, false);

        if (won)
        {
            skullCountMe = GameDatas.PVP_SKULL_REWARD_WINNER;
            skullCountOpponent = GameDatas.PVP_SKULL_REWARD_LOSER;
            
            // Only a win counts toward the WinXPVP quest and sends a WinPVP analytics event with
            // the player's rank and sub-rank.
            QuestSystem.OnEvent(Mission.eType.WinXPVP, 1, true);

            Dictionary<string, object> ev = new Dictionary<string, object>()
            {
                { "Rank", tr.Rank.ToString() },
                { "SubRank", tr.SubRank.ToString() },
            };
            PluginManager.analytics.TrackEvent(eEvent.WinPVP, ev);

        }
        else
        {
            skullCountMe = GameDatas.PVP_SKULL_REWARD_LOSER;
            skullCountOpponent = GameDatas.PVP_SKULL_REWARD_WINNER;
        }

        // Runs here because it reads won, tr, tr2 and the skull counts assigned above.
        Refresh();

        yield return base.Show(values);
        // Blocks input for the winner animation and reward handling; input is re-enabled only at
        // the end of Show.
        inputEnabled = false;
        // 3D sounds are stopped only when the game is no longer in progress and no 3D camera is
        // needed.
        if(GameLogic.Instance != null && GameLogic.Instance.State!= GameLogic.eState.inprogress && !GUI_2D.Instance.Need3DCamera())
            SoundManager.Instance.StopAll3D();

        // animation
        yield return AnimateWinner(won ? 1 : 2);

        // Stays null on a loss with no supply crates; nothing is then sent to the inventory.
        DReward rewards = null;
        // give the player all the winner and loser crates
        if (GameLogic.Instance.HasSupplyCrate())
        {
            // One roll per supply crate, summed with +=; for example, 3 crates give three random
            // pvp_reward_box rewards combined into one DReward.
            for (int i = 0; i < GameLogic.Instance.GetSupplyCrates(); i++)
            {
                var box = MysteryBoxDatas.GetRandomMysteryBoxData(new List<DMysteryBox.eType>()
                {
                    DMysteryBox.eType.pvp_reward_box
                });
                // A missing box data is skipped, so fewer rewards than crates can result.
                if (box != null)
                {
                    if(rewards==null)
                    {
                        rewards = box.GetRandomReward(true);
                    }
                    else
                    {
                        rewards += box.GetRandomReward(true);
                    }
                }
            }

            if (rewards != null)
            {
                // The crate reveal shows only the crate rolls, because win prestige is added after
                // this point.
                yield return crateReward.IE_ShowReward(rewards);
            }
        }

        // On a win, prestige is the range's PrestigePoint plus the vehicle bonus truncated to int;
        // for example, 10 + (int)2.6 = 12.
        if (won && tr!= null)
        {
            
            if (rewards == null)
            {
                rewards = new DReward();
            }
            
            var d = tr.PrestigePoint;

            var v = CGame.Instance.GetVehicle();
            if (v != null && v.Parameters != null)
            {
                d += (int)v.Parameters.GetPVPPrestigePointsAdd();
            }

            rewards.AddItem(new DItem(eItemID.prestigePoint), d);
        }

        if (rewards != null)
        {
            // Crate and prestige rewards go out in one request, using the inventory's own success
            // and failure handlers and tagged as PVP.
            User.Me.Inventory.AddReward(rewards, 0, 0,
                    new ResponseMsg.dOnSuccess(User.Me.Inventory.OnAddRewardSuccess),
                    new System.Action<string>(User.Me.Inventory.OnAddRewardFailed),
                    eRewardType.PVP); 
        }

        // animate notification
        GUI_2D.Instance.guiNotification.ShowNotifications();

        // refresh topbar
        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.RefreshParams();
        }

        inputEnabled = true;
    }

    /// <summary>
    /// Fills both panels and places the winner marker at a quarter of the screen width left of
    /// centre on a win and right of centre on a loss; a width of 1080 gives x = -270 or 270.
    /// </summary>
    void Refresh()
    {
        // arena ifno
        lbl_title.SetText(gm.tournamentData.Name);
        // The mission name comes from PvPManager.gameMode, not from gm.
        lbl_mission.SetText(PvPManager.gameMode.mission.GetName(true));

        SetPlayerData(User.Me.GetFullName(), User.Me.AvatarID, tr.Rank, tr.SubRank, gm.mission.current, won);
        // The opponent panel gets !won, so exactly one side is marked as the winner.
        SetOpponentData(PvPManager.selectedOpponent.GetFullName(), PvPManager.selectedOpponent.AvatarID, tr2.Rank, tr2.SubRank, PvPManager.selectedOpponent.MissionScore, !won);
        go_winner.transform.localPosition = new Vector3(CGame.GetScreenWidth() * (won ? -0.25f : 0.25f), go_winner.transform.localPosition.y, go_winner.transform.localPosition.z);
        lbl_skull_count.SetText("x" + skullCountMe);
        lbl_opponent_skull_count.SetText("x" + skullCountOpponent);
    }

    /// <summary>
    /// The score is colored with Util.Colorize index 2 for the winning side and 6 otherwise. Each
    /// call instantiates a new avatar at 1.35 scale under the player parent.
    /// </summary>
    void SetPlayerData(string name, int avatarID, int rank, int subRank, float score, bool won)
    {
        lbl_player_name.SetText(name);
        lbl_player_rankName.SetText(PvPManager.GetRankName(rank, subRank));
        zzs_player_rankIcon.Set(PvPManager.GetRankSprite(rank));
        lbl_player_subRank.SetText(PvPManager.GetSubRankName(subRank));
        lbl_player_subRank.color = PvPManager.GetRankColor(rank);
        lbl_player_score.SetText(Util.Colorize(FormatScore(score), won ? 2 : 6));
        // The text comes from the shared PvPManager mission, so both panels show the same
        // parameter string.
        lbl_player_missionText.SetText(PvPManager.gameMode.mission.GetParamString_Results());

        player_avatar = Instantiate(pAvatarPlayer, tr_player_avatarParent);
        player_avatar.transform.localPosition = V3.zero;
        player_avatar.transform.localScale = new Vector3(1.35f, 1.35f, 1);
        player_avatar.Init(avatarID);
    }

    /// <summary>
    /// Fills the opponent panel in the same way as SetPlayerData, including a new avatar under the
    /// opponent parent.
    /// </summary>
    void SetOpponentData(string name, int avatarID, int rank, int subRank, float score, bool won)
    {
        lbl_opponent_name.SetText(name);
        lbl_opponent_rankName.SetText(PvPManager.GetRankName(rank, subRank));
        zzs_opponent_rankIcon.Set(PvPManager.GetRankSprite(rank));
        lbl_opponent_subRank.SetText(PvPManager.GetSubRankName(subRank));
        lbl_opponent_subRank.color = PvPManager.GetRankColor(rank);
        lbl_opponent_score.SetText(Util.Colorize(FormatScore(score), won ? 2 : 6));
        lbl_opponent_missionText.SetText(PvPManager.gameMode.mission.GetParamString_Results());

        opponent_avatar = Instantiate(pAvatarPlayer, tr_opponent_avatarParent);
        opponent_avatar.transform.localPosition = V3.zero;
        opponent_avatar.transform.localScale = new Vector3(1.35f, 1.35f, 1);
        opponent_avatar.Init(avatarID);
    }

    /// <summary>
    /// Formats by mission type. Distance uses Util.ToDistance; the two stay-longest types show one
    /// decimal (12.345 becomes "12.3"); every other type truncates to int for Util.FormatCash
    /// (1234.9 becomes 1234).
    /// </summary>
    string FormatScore(float score)
    {
        string ret = string.Empty;

        switch (PvPManager.gameMode.mission.type)
        {
            default: ret = Util.FormatCash((int)score); break;
            case Mission_PVP.eType.Distance: ret = Util.ToDistance(score); break;
            case Mission_PVP.eType.StayLeftLongest:
            case Mission_PVP.eType.StayRightLongest: ret = score.ToString("F1"); break;
        }

        return ret;
    }

    /// <summary>
    /// Waits the clip's length in scaled time; if the clip is missing, it returns at once and Show
    /// carries on.
    /// </summary>
    IEnumerator AnimateWinner(int winner)
    {
        // get animation
        var animName = winner == 1 ? "GUI_Results_PVP_Win1" : "GUI_Results_PVP_Win2";
        AnimationClip ac = ani_win.GetClip(animName);
        if (ac != null)
        {
            var animTime = ac.length;
            ani_win.Play(animName);
            yield return new WaitForSeconds(animTime);
        }
    }

    protected override void Update()
    {        
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_continue)
            {
                // Started on GUI_2D rather than on this object, whose deactivation on close would
                // stop a coroutine it owns.
                GUI_2D.Instance.StartCoroutine(OnContinue());
            }
        }
    }

    /// <summary>
    /// Clearing inputEnabled before the first yield makes later taps ignored. It then cross-fades,
    /// closes the rate popup and this screen, flags a new screen load, resets GameLogic to
    /// uninitialized and opens the arena info for the current PvP mode.
    /// </summary>
    public IEnumerator OnContinue()
    {
        if(inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // animate notification
            GUI_2D.Instance.guiNotification.CloseNotification();

            yield return GUI_CrossFader.Show();

            // close
            yield return GUI_2D.Instance.ShowRateNowPopup(false);
            yield return GUI_2D.Instance.CloseIE<GUI_Results_Pvp>();

            CGame.needToLoadNewScreen = true;

            // get back
            if (GameLogic.Instance != null)
            {
                GameLogic.Instance.ChangeState(GameLogic.eState.uninitialized);
            }
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_PVP_ArenaInfo>(PvPManager.gameMode));
        }
    }
}
