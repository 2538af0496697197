/*
 * Main arena tab, showing the tournament name, countdown, top prize, player count, the user's
 * score and place with their changes, and the current and next rank with its reward. Show takes a
 * GMPvP and an opponent that may still be null, caches the save data and ranges, and fills the
 * labels through Refresh. It keeps input off until SetOpponents arrives and has played any pending
 * score-change and rank-up popups. Update polls taps and redraws the countdown each frame. OnStart
 * checks energy, registers the opponent and opens car selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class GUI_PVP_ArenaInfo_RacePage : GUI_TabPage {

    //#########################################################################################
    //
    //  EDITOR FIELDS
    //
    //#########################################################################################
    #region EDITOR FIELDS
    public GameObject go_Loading;
    public GameObject go_Done;

    [Header("Info")]
    public TextMesh lblName;
    public TextMesh lblDescription;
    public TextMesh lblTime;

    public ZZSprite zz_winner_price;
    public TextMesh lbl_winner_price;

    public GameObject go_players;
    public TextMesh lbl_playercount;

    [Header("Score")]
    public TextMesh lbl_points;
    public GameObject goScoreUp;
    public TextMesh lblScoreUp;
    public GameObject goScoreDown;
    public TextMesh lblScoreDown;
    public GameObject goScoreNextRank;

    [Header("Place")]
    public TextMesh lbl_current_position;
    public GameObject goPlaceUp;
    public TextMesh lblPlaceUp;
    public GameObject goPlaceDown;
    public TextMesh lblPlaceDown;

    [Header("Rank")]
    public ZZSprite spr_rank;
    public TextMesh lbl_rank;
    public TextMesh lbl_rankname;
    public TextMesh lbl_nextrank_points;

    public GUI_ItemDisplaySlot reward_slot;

    public GameObject goNextRank;
    public ZZSprite spr_nextrank;
    public TextMesh lbl_nextrank;

    public GameObject goReward;
    public GameObject goRewardTaken;

    public TextMesh lbl_prestige;

    [Header("Start comp")]
    public GameObject go_Start;
    public Transform btnStart;
    public TextMesh lblEnergy;

    public Transform btnResultsWin;
    public Transform btnResultsLose;
    #endregion

    //#########################################################################################
    //
    //  PRIVATE MEMBERS
    //
    //#########################################################################################
    #region PRIVATE MEMBERS

    GMPvP gameMode;
    PvPPlayer opponent;
    /// <summary>
    /// Cached in Show and read by Refresh; Refresh treats a null trNext as there being no next
    /// rank.
    /// </summary>
    PVPSaveData psd;
    PVPTournamentRange tr;
    PVPTournamentRange trNext;
    /// <summary>
    /// Recomputed every Update from the server time.
    /// </summary>
    TimeSpan ts;
    #endregion

    public override IEnumerator Show(params object[] values) {
        gameMode = (GMPvP)values[0];
        opponent = (PvPPlayer)values[1];

        // The results buttons are optional references and always start hidden.
        if (btnResultsWin != null) {
            btnResultsWin.gameObject.SetActive(false);
        }

        if (btnResultsLose != null) {
            btnResultsLose.gameObject.SetActive(false);
        }

        // A null opponent means opponents are still loading, so the loading view is shown instead
        // of the done view.
        go_Loading.SetActive(opponent == null);
        go_Done.SetActive(opponent != null);

        psd = User.Me.GetPVPSaveData(gameMode.tournamentData.ID);
        tr = gameMode.tournamentData.GetTournamentRange(psd.Score);
        trNext = gameMode.tournamentData.GetNextTournamentRange(psd.Score);

        Refresh();

        // Taps are ignored until SetOpponents turns input back on.
        inputEnabled = false;
        yield return base.Show(values);
        // Stops the arena ambience sound, found by object name, if it exists.
        GameObject ambience = GameObject.Find("AMB_Arena");
        if (ambience != null) {
            ambience.GetComponent<AudioSource>().Stop();
        }
    }

    public void RefreshEnergy() {
        if (null != this.gameMode) {
            // Label reads "x" plus the formatted energy cost, coloured by the game mode's tier.
            TextExtensions.SetText(this.lblEnergy, EnergySystem.Colorize("x" + Util.FormatCash(this.gameMode.Energy, false), this.gameMode.tier), eFont.Font1, true, true);
        }
    }

    public void RefreshPositions() {
        if (null != this.gameMode && this.gameMode.tournamentData != null) {
            TextExtensions.SetText(this.lbl_current_position, this.gameMode.tournamentData.GetUserCurrentPositionStr(), eFont.Font1, true, true);
            // A lower position number is better. Arrows appear only once a previous position
            // exists (LastPosition > 0). Example: last 12, now 9 shows the up arrow with "+" and
            // 3.
            this.goPlaceDown.SetActive(this.gameMode.tournamentData.UserCurrentPosition > this.gameMode.tournamentData.LastPosition && this.gameMode.tournamentData.LastPosition > 0);
            this.goPlaceUp.SetActive(this.gameMode.tournamentData.UserCurrentPosition < this.gameMode.tournamentData.LastPosition && this.gameMode.tournamentData.LastPosition > 0);
            // Both differences are written to their labels; only the label whose arrow is active
            // is visible.
            int digit = this.gameMode.tournamentData.UserCurrentPosition - this.gameMode.tournamentData.LastPosition;
            int diffDown = this.gameMode.tournamentData.LastPosition - this.gameMode.tournamentData.UserCurrentPosition;
            TextExtensions.SetText(this.lblPlaceUp, ((diffDown <= 0) ? string.Empty : "+") + Util.FormatCash(diffDown, false), eFont.Font1, true, true);
            TextExtensions.SetText(this.lblPlaceDown, ((digit <= 0) ? string.Empty : "+") + Util.FormatCash(digit, false), eFont.Font1, true, true);
        }
    }

    public void RefreshPlayerCount() {
        if (null != this.gameMode && this.gameMode.tournamentData != null) {
            TextExtensions.SetText(this.lbl_playercount, Util.FormatCash(this.gameMode.tournamentData.PlayerCount, false), eFont.Font1, true, true);
            // The player icon is hidden while the count is zero.
            this.go_players.SetActive(this.gameMode.tournamentData.PlayerCount > 0);
        }
    }


    public override void Refresh() {
        base.Refresh();

        // Without a game mode there is no cached data, so nothing below is drawn.
        if (gameMode == null) { return; }

        RefreshEnergy();

        TextExtensions.SetText(lblName, gameMode.tournamentData.Name, eFont.Font1, true, true);
        TextExtensions.SetText(lblDescription, gameMode.tournamentData.Description, eFont.Font1, true, true);

        // The winner prize shows the first item of the first reward entry, and only when a reward
        // exists.
        if (gameMode.tournamentData.Rewards.Count > 0) {
            GUI_2D.Instance.SetRewardGUI(gameMode.tournamentData.Rewards[0].Reward.GetFirstItem().Key, gameMode.tournamentData.Rewards[0].Reward.GetFirstItem().Value, zz_winner_price, lbl_winner_price, null, false, false);
        }

        RefreshPlayerCount();


        TextExtensions.SetText(lbl_points, RC4.LocalizeFormatted("PVP_user_score", Util.FormatCash((int)psd.Score, false)), eFont.Font1, true, true);
        // Compared with the last seen score. Example: 1250 against 1200 shows the up arrow with
        // "+50"; equal scores show neither arrow.
        goScoreDown.SetActive(psd.Score < gameMode.tournamentData.LastScore);
        goScoreUp.SetActive(psd.Score > gameMode.tournamentData.LastScore);
        TextExtensions.SetText(lblScoreUp, "+" + Util.FormatCash((int)(psd.Score - gameMode.tournamentData.LastScore), false), eFont.Font1, true, true);
        TextExtensions.SetText(lblScoreDown, "-" + Util.FormatCash((int)(gameMode.tournamentData.LastScore - psd.Score), false), eFont.Font1, true, true);

        RefreshPositions();

        spr_rank.Set(PvPManager.GetRankSprite(tr.Rank));
        TextExtensions.SetText(lbl_rank, PvPManager.GetSubRankName(tr.SubRank), eFont.Font1, true, true);
        lbl_rank.color = PvPManager.GetRankColor(tr.Rank);
        TextExtensions.SetText(lbl_rankname, PvPManager.GetRankName(tr.Rank, tr.SubRank), eFont.Font1, true, true);
        lbl_rankname.color = PvPManager.GetRankColor(tr.Rank);
        TextExtensions.SetText(lbl_prestige, Util.FormatCash(tr.PrestigePoint, false), eFont.Font1, true, true);

        //Next Rank INFO
        if (trNext != null) {
            goNextRank.SetActive(true);
            goScoreNextRank.SetActive(true);
            // Points still needed for the next rank. Example: limit 2000 and score 1250 give "750
            // pts".
            TextExtensions.SetText(lbl_nextrank_points, string.Format("{0} pts", Util.FormatCash((int)(trNext.ScoreLimit - psd.Score), false)), eFont.Font1, true, true);

            spr_nextrank.Set(PvPManager.GetRankSprite(trNext.Rank));
            TextExtensions.SetText(lbl_nextrank, PvPManager.GetSubRankName(trNext.SubRank), eFont.Font1, true, true);
            lbl_nextrank.color = PvPManager.GetRankColor(trNext.Rank);

            DReward dReward = trNext.Reward;
            if (dReward != null) {
                reward_slot.SetItem(dReward.GetFirstItem().Key, dReward.GetFirstItem().Value, false, true, false, true);
            }

            // Compared against the highest rank the user has reached, so the reward shows as taken
            // once it has been earned.
            bool b = trNext.IsRewarded(psd.MaxRank, psd.MaxSubRank);
            goReward.SetActive(!b);
            goRewardTaken.SetActive(b);
        } else { 
            goNextRank.SetActive(false);
            goScoreNextRank.SetActive(false);
        }
    }

    public IEnumerator SetOpponents(PvPPlayer player) {
        opponent = player;
        // Replaces the loading view now that an opponent exists.
        go_Loading.SetActive(false);
        go_Done.SetActive(true);
        
        if (PvPManager.NeedToShowScoreChange) {
            // Fresh read that shadows the cached field, so the comparison uses the current score.
            PVPSaveData psd = User.Me.GetPVPSaveData(gameMode.tournamentData.ID);
            if (psd.Score != gameMode.tournamentData.LastScore) {
                yield return GUI_2D.Instance.ShowIE<GUI_PVP_ScoreChanged>();
            }

            // The flag is cleared even when the score did not change and no popup was shown.
            PvPManager.NeedToShowScoreChange = false;
        }

        if(PvPManager.NeedToHandleLevelUpScore > 0) {
            // Both level-up flags are cleared only after the rank-up popup has finished.
            yield return GUI_2D.Instance.ShowIE<GUI_PVP_RankUp>();
            PvPManager.NeedToHandleLevelUpScore = 0;
            PvPManager.NeedToHandleLevelUpAddReward = false;
        }

        // Input opens last, so Start cannot be tapped while these popups run.
        inputEnabled = true;
    }

    protected override void Update() {
        base.Update();

        // Taps count only while input is on. The handlers run on GUI_2D, so they are tied to that
        // object rather than to this page.
        if(GUI_2D.Instance.tappedObject != null && inputEnabled) {
            if (GUI_2D.Instance.tappedObject == btnStart) {
                GUI_2D.Instance.StartCoroutine(OnStart());
            } else if (GUI_2D.Instance.tappedObject == btnResultsWin) {
                GUI_2D.Instance.StartCoroutine(OnResults(true));
            } else if (GUI_2D.Instance.tappedObject == btnResultsLose) {
                GUI_2D.Instance.StartCoroutine(OnResults(false));
            }
        }

        if(this.gameMode.tournamentData != null) {
            // Before the tournament starts, the countdown measures time until the start; after
            // that, time until the end.
            if (this.gameMode.tournamentData.IsStarted())
                ts = this.gameMode.tournamentData.EndTime - ServerCommunication.Instance.GetServerTime();
            else
                ts = this.gameMode.tournamentData.StartTime - ServerCommunication.Instance.GetServerTime();

            TextExtensions.SetText(lblTime, RC4.LocalizeFormatted("PVP_tournament_ends", Util.GetFormattedTime5(ts)), eFont.Font1, true, true);
        }
    }

    public IEnumerator OnStart() {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        #region Energy Check
        // With too little PvP energy, the out-of-energy popup is shown and the start stops here.
        if (this.gameMode != null && User.Energy_PVP.GetEnergies() < this.gameMode.Energy) {
            yield return GUI_2D.Instance.ShowIE<GUI_OutOfEnergy_Popup>(gameMode, User.Energy_PVP);
            yield break;
        }
        #endregion

        // Nothing happens until an opponent has arrived.
        if (opponent != null && gameMode != null) {
            if (PluginManager.ads.NeedToShowVideoInterstitial())
                PluginManager.ads.ShowVideoInterstitial();

            //Init gamemode here.
            PvPManager.SetUpPlayerForUser(this.gameMode, opponent);
            PvPManager.selectedOpponent = opponent;
            PvPManager.gameMode = gameMode;
            yield return GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(gameMode);
        }
    }

    public IEnumerator OnResults(bool win) {
        yield return 0;
    }
    #region PRIVATE METHODS
    #endregion
}
