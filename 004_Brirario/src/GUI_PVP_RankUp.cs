/*
 * Rank-up popup. Show takes the score in PvPManager.NeedToHandleLevelUpScore and resolves the
 * previous and the new range of PvPManager.gameMode's tournament. It fills the old and new rank
 * widgets, waits, and runs the base show. It then adds the reward if
 * PvPManager.NeedToHandleLevelUpAddReward is set, sends analytics and quest events, and stays in
 * its coroutine until the popup is hidden. The close button and the generic close action both go
 * through OnContinue. When the reward flag is set, OnContinue first shows the reward screen and
 * then closes the popup.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUI_PVP_RankUp : GUI_Base
{
  public GameObject goAnim;
  public Transform btn_close;
  public GameObject goReward;
  public GameObject goRewardTaken;
  [Header("Old Rank")]
  public TextMesh lbl_oldRankName;
  public ZZSprite zzs_oldRankIcon;
  public TextMesh lbl_oldSubRank;
  [Header("New Rank")]
  public TextMesh lbl_newRankName;
  public ZZSprite zzs_newRankIcon;
  public TextMesh lbl_newSubRank;
  [Header("Reward")]
  public GUI_ItemDisplaySlot reward_slot;
  [Space]
  public MeshRenderer msh_tier_bgr;
  public Animation animShow;
  private PVPTournamentRange trOld;
  private PVPTournamentRange trActual;

  public override IEnumerator Show(params object[] values)
  {
    if (User.IsMusicEnabled)
      SoundManager.Instance.PlayMenuMusic(true);
    // The popup stays hidden while its widgets are filled. Input stays off until after base.Show,
    // so an early tap cannot start OnContinue.
    this.gameObject.SetActive(false);
    this.inputEnabled = false;
    // A generic close takes the same reward-and-close path as the close button.
    this.OnCloseAction = new dOnIEnumerator(this.OnContinue);
    PVPTournamentData tournamentData = PvPManager.gameMode.tournamentData;
    PVPSaveData pvpSaveData = User.Me.GetPVPSaveData(tournamentData.ID);
    // Both ranges come from the same score: the one the score falls in, and the one before it.
    this.trOld = tournamentData.GetPreviousTournamentRange(PvPManager.NeedToHandleLevelUpScore);
    this.trActual = tournamentData.GetTournamentRange(PvPManager.NeedToHandleLevelUpScore);
    this.zzs_oldRankIcon.Set(PvPManager.GetRankSprite(this.trOld.Rank));
    this.lbl_oldSubRank.SetText(PvPManager.GetSubRankName(this.trOld.SubRank), eFont.Font1, true, true);
    this.lbl_oldSubRank.color = PvPManager.GetRankColor(this.trOld.Rank);
    if (this.trActual != null)
    {
      // The flag decides whether the reward still to be collected or the "taken" marker is shown.
      // The same flag later controls adding the reward and showing the reward screen.
      this.goReward.SetActive(PvPManager.NeedToHandleLevelUpAddReward);
      this.goRewardTaken.SetActive(!PvPManager.NeedToHandleLevelUpAddReward);
      this.zzs_newRankIcon.Set(PvPManager.GetRankSprite(this.trActual.Rank));
      this.lbl_newSubRank.SetText(PvPManager.GetSubRankName(this.trActual.SubRank), eFont.Font1, true, true);
      this.lbl_newSubRank.color = PvPManager.GetRankColor(this.trActual.Rank);
      this.lbl_newRankName.SetText(PvPManager.GetRankName(this.trActual.Rank, this.trActual.SubRank), eFont.Font1, true, true);
      if (PvPManager.NeedToHandleLevelUpAddReward && this.trActual.Reward != null)
        this.reward_slot.SetItem(this.trActual.Reward.GetFirstItem().Key, this.trActual.Reward.GetFirstItem().Value, false, true, false, true);
    }
    yield return (object) new WaitForSeconds(0.33f);
    yield return (object) base.Show();
    // The reward is added to the inventory only after the popup has appeared. Success and failure
    // go to the inventory's own handlers.
    if (this.trActual != null && this.trActual.Reward != null && PvPManager.NeedToHandleLevelUpAddReward)
      User.Me.Inventory.AddReward(this.trActual.Reward, 0, 0, new ResponseMsg.dOnSuccess(User.Me.Inventory.OnAddRewardSuccess), new Action<string>(User.Me.Inventory.OnAddRewardFailed), eRewardType.RankUp);
    this.inputEnabled = true;
    PluginManager.analytics.TrackEvent(eEvent.RankUp, new System.Collections.Generic.Dictionary<string, object>()
    {
      {
        "Rank",
        (object) this.trActual.Rank.ToString()
      },
      {
        "SubRank",
        (object) this.trActual.SubRank.ToString()
      }
    }, false);
    // Every rank-up counts toward RankUpX. Rank values 3, 4 and 5 also trigger the Silver, Gold
    // and Diamond quests, and other values trigger nothing more.
    QuestSystem.OnEvent(Mission.eType.RankUpX, 1f, true);
    switch (this.trActual.Rank)
    {
      case 3:
        QuestSystem.OnEvent(Mission.eType.ReachSilver, 1f, true);
        break;
      case 4:
        QuestSystem.OnEvent(Mission.eType.ReachGold, 1f, true);
        break;
      case 5:
        QuestSystem.OnEvent(Mission.eType.ReachDiamond, 1f, true);
        break;
    }
    // Holds the Show coroutine open until isShown turns false, so a caller yielding on Show
    // resumes only after the popup closes.
    while (this.isShown)
      yield return (object) 0;
  }

  protected override void Update()
  {
    base.Update();
    // Returns unless a tap happened, input is enabled, and the tapped object is the close button.
    if (GUI_2D.Instance.tappedObject == null || !this.inputEnabled || !(GUI_2D.Instance.tappedObject == this.btn_close))
      return;
    GUI_2D.Instance.StartCoroutine(this.OnContinue());
  }

  public override IEnumerator PlayShowAnim()
  {
    // The clip is picked by the old rank: 1 to 5 map to Wood, Bronze, Silver, Gold and Diamond. A
    // null trOld or any other value keeps Wood. The method then waits for the clip's length, so it
    // finishes when the animation ends.
    string name = "GUI_PVP_RankUp_Wood";
    if (this.trOld != null)
    {
      switch (this.trOld.Rank)
      {
        case 1:
          name = "GUI_PVP_RankUp_Wood";
          break;
        case 2:
          name = "GUI_PVP_RankUp_Bronze";
          break;
        case 3:
          name = "GUI_PVP_RankUp_Silver";
          break;
        case 4:
          name = "GUI_PVP_RankUp_Gold";
          break;
        case 5:
          name = "GUI_PVP_RankUp_Diamond";
          break;
      }
    }
    float length = this.animShow.GetClip(name).length;
    this.animShow.Play(name);
    yield return (object) new WaitForSeconds(length);
  }

  public override IEnumerator PlayHideAnim()
  {
    yield return GUIAnimation.PlayHideAnim_TOP(this.goAnim);
  }

  private IEnumerator OnContinue()
  {
    if (this.inputEnabled)
    {
      // Input is cleared first, so a second tap or the close action cannot run this twice.
      this.inputEnabled = false;
      SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
      // The reward screen is awaited before the popup closes, so the two are shown one after the
      // other.
      if (this.trActual != null && PvPManager.NeedToHandleLevelUpAddReward)
        yield return (object) GUI_2D.Instance.ShowReward(this.trActual.Reward, true, false);
      yield return (object) GUI_2D.Instance.CloseIE((GUI_Base) this);
    }
  }
}
