/*
 * One entry in the rank list. Init stores the tournament, a rank range and whether that range is
 * the player's current one, then calls Refresh. Refresh fills the name, icon, coloured sub-rank,
 * score limit, prestige, player count and reward state. The current entry is also scaled up and
 * marked with go_currentRank.
 */
using System.Collections.Generic;
using Brirario.GardeMex.Database;
using UnityEngine;

public class GUI_PVP_Rank_Panel : MonoBehaviour
{
  public TextMesh lbl_name;
  public ZZSprite zzs_icon;
  public TextMesh lbl_subRank;
  public TextMesh lbl_scoreLimit;
  public GUI_ItemDisplaySlot reward_slot;
  public TextMesh lbl_playerCount;
  public TextMesh lbl_prestige;
  public MeshRenderer bgr_image;
  public GameObject goReward;
  public GameObject goRewardTaken;
  public GameObject go_currentRank;
  public Animation anim;
  private PVPTournamentData tournamentData;
  private PVPTournamentRange range;
  private bool isActual;
  /// <summary>
  /// 5% larger on x and y, with z left at 1.
  /// </summary>
  private static readonly Vector3 HIGHLIGHT_SIZE = new Vector3(1.05f, 1.05f, 1f);

  public void Init(PVPTournamentData tournamentData, PVPTournamentRange range, bool isActual)
  {
    this.tournamentData = tournamentData;
    this.range = range;
    this.isActual = isActual;
    this.Refresh();
  }

  public void Refresh()
  {
    // Without a range, Refresh returns and leaves the panel unchanged, for example when it is
    // called before Init.
    if (this.range == null)
      return;
    this.gameObject.transform.localScale = this.isActual ? GUI_PVP_Rank_Panel.HIGHLIGHT_SIZE : V3.one;
    if (this.go_currentRank != null)
      this.go_currentRank.SetActive(this.isActual);
    this.lbl_name.SetText(PvPManager.GetRankName(this.range.Rank, this.range.SubRank), eFont.Font1, true, true);
    this.zzs_icon.Set(PvPManager.GetRankSprite(this.range.Rank));
    this.lbl_subRank.SetText(PvPManager.GetSubRankName(this.range.SubRank), eFont.Font1, true, true);
    this.lbl_subRank.color = PvPManager.GetRankColor(this.range.Rank);
    this.lbl_scoreLimit.SetText(Util.FormatCash(this.range.ScoreLimit), eFont.Font1, true, true);
    this.lbl_prestige.SetText(Util.FormatCash(this.range.PrestigePoint), eFont.Font1, true, true);
    PVPSaveData pvpSaveData = User.Me.GetPVPSaveData(this.tournamentData.ID);
    // Whether the reward counts as taken depends on the best rank and sub-rank in the save data,
    // not on the current score.
    bool flag = this.range.IsRewarded(pvpSaveData.MaxRank, pvpSaveData.MaxSubRank);
    this.goReward.SetActive(!flag);
    this.goRewardTaken.SetActive(flag);
    if (this.range.Reward != null)
    {
      KeyValuePair<DItem, int> rFirstItem = this.range.Reward.GetFirstItem();
      // A first item with a count of zero or less hides both reward markers. A null Reward leaves
      // the markers as set from the flag above.
      if (rFirstItem.Value > 0)
        this.reward_slot.SetItem(rFirstItem.Key, rFirstItem.Value, false, true, false, true);
      else
      {
        this.goReward.SetActive(false);
        this.goRewardTaken.SetActive(false);
      }
    }
    this.lbl_playerCount.SetText(Util.FormatCash(this.range.UserCount), eFont.Font1, true, true);
  }
}
