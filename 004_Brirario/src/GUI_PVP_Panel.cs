/*
 * Drives the card for one running tournament. Refresh builds a GMPvP game mode from the tournament
 * data with a randomly picked mission. It then fills the name, usable car count, tier icons, the
 * player's rank block, background and first-place prize, and sets initied. After that, Update
 * redraws the countdown every frame. OnStart reads gameMode without a check, so Refresh must run
 * first. When the mode is unlocked, OnStart stores it in PvPManager.gameMode and cross-fades from
 * the PvP list to the arena info screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirario;
using Brirario.ServerManaging;
using Brirario.GardeMex.Database;
using Brirario.GardeMex.GameMode;
using UnityEngine;

public class GUI_PVP_Panel : MonoBehaviour
{
  public Transform btnBgr;
  [Header("Info")]
  public TextMesh lblName;
  public TextMesh lbl_carcount;
  public TextMesh lbl_duration;
  public List<ZZSprite> zz_cartiers;
  public MeshRenderer img_background;
  [Header("Rank")]
  public GameObject goHasRank;
  public GameObject goNoRank;
  public ZZSprite spr_rank;
  public TextMesh lbl_rank;
  public TextMesh lbl_rankname;
  public TextMesh lbl_current_position;
  [Header("Winner")]
  public ZZSprite zz_winner_price;
  public TextMesh lbl_winner_price;
  [NonSerialized]
  public bool IsActual;
  /// <summary>
  /// Set only at the end of Refresh; it keeps Update from reading gameMode before it exists.
  /// </summary>
  private bool initied;
  private GMPvP gameMode;

  public void Refresh(PVPTournamentData tD, int idx)
  {
    // A new mission is picked at random on every Refresh. The mode id is 50000 plus the panel
    // index, so idx 2 gives 50002.
    this.gameMode = new GMPvP(tD, eTier.gm_pvp, 50000 + idx, new Mission_PVP(tD.Missions[UnityEngine.Random.Range(0, tD.Missions.Count)]), tD.Tiers, tD.Energy);
    List<eTier> tiers = tD.Tiers;
    this.lblName.SetText(tD.Name, eFont.Font1, true, true);
    List<VehicleDatas> availableCarsForTier = User.Me.GetAvailableCarsForTier(tiers, true);
    this.lbl_carcount.SetText(string.Empty + availableCarsForTier.Count, eFont.Font1, true, true);
    // Icons fill slots from the end backwards while tiers are walked from last to first. With 5
    // slots and 3 tiers that have data, slots 4, 3 and 2 show the tiers in their original order
    // and the loop below hides slots 1 and 0. A tier with null data is skipped and uses no slot.
    int index1 = this.zz_cartiers.Count - 1;
    for (int index2 = tiers.Count - 1; index2 >= 0; --index2)
    {
      TierData tierData = CGame.Instance.storage.GetTierData(tiers[index2]);
      if (tierData != null)
      {
        this.zz_cartiers[index1].gameObject.SetActive(true);
        this.zz_cartiers[index1].Set(tierData.spriteId);
        --index1;
      }
    }
    for (; index1 >= 0; --index1)
      this.zz_cartiers[index1].gameObject.SetActive(false);
    PVPSaveData pvpSaveData = User.Me.GetPVPSaveData(this.gameMode.tournamentData.ID);
    PVPTournamentRange range = this.gameMode.tournamentData.GetTournamentRange(pvpSaveData.Score);
    // The rank block shows only after the tournament has been played, with goNoRank showing
    // otherwise. The sprite and labels below are still filled from the score's range even while
    // the block is hidden.
    this.goHasRank.SetActive(pvpSaveData.IsPlayed);
    this.goNoRank.SetActive(!this.goHasRank.activeSelf);
    this.spr_rank.Set(PvPManager.GetRankSprite(range.Rank));
    this.lbl_rank.SetText(PvPManager.GetSubRankName(range.SubRank), eFont.Font1, true, true);
    this.lbl_rank.color = PvPManager.GetRankColor(range.Rank);
    this.lbl_rankname.SetText(PvPManager.GetRankName(range.Rank, range.SubRank), eFont.Font1, true, true);
    this.RefreshPositions();
    this.img_background.material = PvPManager.GetTournamentImage(pvpSaveData.PvpID);
    // Only the first item of the first reward entry is shown as the winner prize. With no rewards,
    // the prize widgets keep whatever they showed before.
    if (this.gameMode.tournamentData.Rewards.Count > 0)
      GUI_2D.Instance.SetRewardGUI(this.gameMode.tournamentData.Rewards[0].Reward.GetFirstItem().Key, this.gameMode.tournamentData.Rewards[0].Reward.GetFirstItem().Value, this.zz_winner_price, this.lbl_winner_price, null, false, false);
    this.initied = true;
  }

  public void RefreshPositions()
  {
    if (this.gameMode == null || this.gameMode.tournamentData == null)
      return;
    this.lbl_current_position.SetText(this.gameMode.tournamentData.GetUserCurrentPositionStr(), eFont.Font1, true, true);
  }

  public void RefreshPlayerCount()
  {
  }

  public void Update()
  {
    if (!this.initied)
      return;
    // Before StartTime the countdown runs to the start; once server time passes StartTime it runs
    // to EndTime. So a tournament starting in 5 minutes shows 5 minutes, and one already running
    // shows the time left until it ends.
    TimeSpan timeSpan = !(this.gameMode.tournamentData.StartTime < ServerCommunication.Instance.GetServerTime()) ? this.gameMode.tournamentData.StartTime - ServerCommunication.Instance.GetServerTime() : this.gameMode.tournamentData.EndTime - ServerCommunication.Instance.GetServerTime();
    this.lbl_duration.SetText(RC4.LocalizeFormatted("PVP_tournament_ends", (object) Util.GetFormattedTime5(timeSpan)), eFont.Font1, true, true);
  }

  public IEnumerator OnStart()
  {
    // A locked mode does nothing at all, with no sound and no transition. PvPManager.gameMode is
    // set first because the arena info screen reads it when it opens.
    if (this.gameMode.IsUnlocked())
    {
      PvPManager.gameMode = this.gameMode;
      SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
      yield return GUI_CrossFader.Show();
      yield return GUI_2D.Instance.CloseIE<GUI_PVP>();
      yield return GUI_2D.Instance.ShowIE<GUI_PVP_ArenaInfo>(PvPManager.gameMode);
    }
  }
}
