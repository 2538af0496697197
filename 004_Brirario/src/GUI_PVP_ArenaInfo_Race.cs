/*
 * Fills the race tab of a PvP tournament screen with the name, description, winner reward and
 * player count. It also shows the user's score and place with their change since the last recorded
 * values, plus the current and next rank. Init loads the user's save data and resolves the current
 * and next score ranges, which Refresh and the other refresh methods then read. OnUpdate takes an
 * input flag from its caller, sends taps on the start and result buttons to coroutines, and
 * rewrites the countdown. Starting a match checks PvP energy, then picks an opponent from the list
 * given to SetOpponents and opens car selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GUI_PVP_ArenaInfo_Race : MonoBehaviour
{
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
	public ZZSprite zz_reward_next;
	public TextMesh lbl_reward_next;
	
	public GameObject goNextRank;
	public ZZSprite spr_nextrank;
	public TextMesh lbl_nextrank;
	
	public GameObject goReward;
	public GameObject goRewardTaken;

	[Header("Start comp")]
	public GameObject go_Start;
	public Transform btnStart;
	public TextMesh lblEnergy;

	public Transform btnResultsWin;
	public Transform btnResultsLose;

    /// <summary>
    /// Stays null until Init runs. The refresh methods return early while it is null.
    /// </summary>
    private GMPvP gameMode;
	List<PvPPlayer> opponents;
    private PVPSaveData psd;
    /// <summary>
    /// These hold the range matching the saved score and the range after it. When trNext is null,
    /// Refresh hides the next-rank block.
    /// </summary>
    private PVPTournamentRange tr;
    private PVPTournamentRange trNext;
    private System.TimeSpan ts;

    public void Init(GMPvP gameMode)
    {
        this.gameMode = gameMode;

        psd = User.GetPVPSaveData(gameMode.tournamentData.ID);
        tr = gameMode.tournamentData.GetTournamentRange(psd.Score);
        trNext = gameMode.tournamentData.GetNextTournamentRange(psd.Score);
		
        btnResultsWin.gameObject.SetActive(false);
		btnResultsLose.gameObject.SetActive(false);

        Refresh();
	}

	public void RefreshEnergy()
	{
		if (gameMode != null)
		{
			// Shows the game mode's energy requirement, colored by tier. This is the same value
			// OnStart compares against the user's PvP energy.
			lblEnergy.SetText(EnergySystem.Colorize("x" + Util.FormatCash(gameMode.Energy, false), gameMode.tier));
		}
	}

	public void RefreshPositions()
	{
		if (gameMode != null && gameMode.tournamentData != null)
		{
            lbl_current_position.SetText(gameMode.tournamentData.GetUserCurrentPositionStr());

            // A LastPosition of 0 means no earlier place is known, so neither arrow shows.
            // Otherwise, a lower number than before counts as moving up.
            goPlaceDown.SetActive(gameMode.tournamentData.UserCurrentPosition > gameMode.tournamentData.LastPosition && gameMode.tournamentData.LastPosition > 0);
            goPlaceUp.SetActive(gameMode.tournamentData.UserCurrentPosition < gameMode.tournamentData.LastPosition && gameMode.tournamentData.LastPosition > 0);
			
			// Both differences are formatted, but only the one whose arrow is visible matters. For
			// example, last 10 and now 7 gives up = 3, shown as +3, while down = -3 gets no plus.
			int up = gameMode.tournamentData.LastPosition - gameMode.tournamentData.UserCurrentPosition;
			int down = gameMode.tournamentData.UserCurrentPosition - gameMode.tournamentData.LastPosition;

            lblPlaceUp.SetText((up > 0 ? "+" : string.Empty) + Util.FormatCash(up, false));
            lblPlaceDown.SetText((down > 0 ? "+" : string.Empty) + Util.FormatCash(down, false));
		}
	}

	public void RefreshPlayerCount()
	{
		if (gameMode != null && gameMode.tournamentData != null)
		{
			lbl_playercount.SetText(Util.FormatCash(gameMode.tournamentData.PlayerCount, false));
			// The player group is hidden when the count is 0.
			go_players.SetActive(gameMode.tournamentData.PlayerCount > 0);
		}
	}

    public void Refresh()
	{
		if (gameMode == null)
		{
			return;
		}

        // Info
        lblName.SetText(gameMode.tournamentData.Name);
        lblDescription.SetText(gameMode.tournamentData.Description);
		
		
        // The first entry of Rewards is treated as the winner's prize, and only its first item is
        // shown.
        if (gameMode.tournamentData.Rewards.Count > 0)
        {
            GUI_2D.Instance.SetRewardGUI(gameMode.tournamentData.Rewards[0].Reward.GetFirstItem().Key,
                gameMode.tournamentData.Rewards[0].Reward.GetFirstItem().Value,
                zz_winner_price, lbl_winner_price, null
                );

        }

        RefreshPlayerCount();
		

		// Score
		lbl_points.SetText(RC4.LocalizeFormatted("PVP_user_score", Util.FormatCash((int)psd.Score, false)));
        // The score arrows compare against LastScore, so equal scores show neither. Each label
        // gets the difference taken in its own direction, with its own sign prefix.
        goScoreDown.SetActive(psd.Score < gameMode.tournamentData.LastScore);
        goScoreUp.SetActive(psd.Score > gameMode.tournamentData.LastScore);

		lblScoreUp.SetText("+" + Util.FormatCash((int)(psd.Score - gameMode.tournamentData.LastScore), false));
		lblScoreDown.SetText("-" + Util.FormatCash((int)(gameMode.tournamentData.LastScore - psd.Score), false));
		
        RefreshPositions();

		// Rank
		spr_rank.Set(PvPManager.GetRankSprite(tr.Rank));
        lbl_rank.SetText(PvPManager.GetSubRankName(tr.SubRank));
        lbl_rank.color = PvPManager.GetRankColor(tr.Rank);

        lbl_rankname.SetText(PvPManager.GetRankName(tr.Rank, tr.SubRank));
        lbl_rankname.color = PvPManager.GetRankColor(tr.Rank);

		if (trNext != null)
		{
			goNextRank.SetActive(true);
            goScoreNextRank.SetActive(true);

			// Shows the points still needed for the next range. For example, a ScoreLimit of 1500
			// with a score of 1320 shows 180 pts.
			lbl_nextrank_points.SetText(string.Format("{0} pts", Util.FormatCash((int)(trNext.ScoreLimit - psd.Score), false)));

			spr_nextrank.Set(PvPManager.GetRankSprite(trNext.Rank));

            lbl_nextrank.SetText(PvPManager.GetSubRankName(trNext.SubRank));
            lbl_nextrank.color = PvPManager.GetRankColor(trNext.Rank);

			DReward rew = trNext.Reward;
			if (rew != null)
			{
				GUI_2D.Instance.SetRewardGUI(rew.GetFirstItem().Key, rew.GetFirstItem().Value, zz_reward_next, lbl_reward_next, null);
			}

			// Whether the next range's reward is already taken is judged from the best rank and
			// subrank the user has reached, not the current ones.
			bool taken = trNext.IsRewarded(psd.MaxRank, psd.MaxSubRank);
			goReward.SetActive(!taken);
			goRewardTaken.SetActive(taken);

		}
		else
		{
			goNextRank.SetActive(false);
            goScoreNextRank.SetActive(false);
		}
	}

	public void SetOpponents(List<PvPPlayer> players)
	{
		// Stored for OnStart, which stops early while it is null.
		opponents = players;
	}

	public void OnUpdate(bool inputEnabled)
	{
		// Taps are ignored when the caller passes false. Each button's coroutine is started on
		// GUI_2D.
		if (GUI_2D.Instance.tappedObject != null && inputEnabled)
		{
			if (GUI_2D.Instance.tappedObject == btnStart)
			{
				GUI_2D.Instance.StartCoroutine(OnStart());
			}
			else if (GUI_2D.Instance.tappedObject == btnResultsWin)
			{
				GUI_2D.Instance.StartCoroutine(OnResults(true));
			}
			else if (GUI_2D.Instance.tappedObject == btnResultsLose)
			{
				GUI_2D.Instance.StartCoroutine(OnResults(false));
			}
		}

		// gameMode is read here without a null check, so Init must have run first. Before the
		// start time, the label counts down to the start; after it, to the end, using the same
		// text key.
		if (gameMode.tournamentData != null)
		{
			if (gameMode.tournamentData.IsStarted())
			{
				ts = gameMode.tournamentData.EndTime - PvPManager.GetServerTime();

			}
			else
			{
				ts = gameMode.tournamentData.StartTime - PvPManager.GetServerTime();

			}

            lblTime.SetText(RC4.LocalizeFormatted("PVP_tournament_ends", Util.GetFormattedTime5(ts)));
		}
	}

	public IEnumerator OnStart()
    {
		// A due video interstitial is shown before the energy check, so it can play even if the
		// race then does not start.
		if (PluginManager.ads.NeedToShowVideoInterstitial())
		{
			PluginManager.ads.ShowVideoInterstitial();
		}

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        // With too little PvP energy, the coroutine waits for the out-of-energy popup and then
        // abandons the start.
        if (gameMode != null && User.Energy_PVP.GetEnergies() < gameMode.Energy)
		{
			yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_OutOfEnergy_Popup>(gameMode, User.Energy_PVP));
			yield break;
		}

		if (opponents == null || gameMode == null)
		{
			yield break;
		}
        		
		// The chosen opponent is stored on PvPManager before car selection opens.
		PvPManager.selectedOpponent = PvPManager.GetRandomPlayerForUser(gameMode, opponents);
		yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(gameMode));
    }

	public IEnumerator OnResults(bool win)
	{
		yield return 0;
	}


}
