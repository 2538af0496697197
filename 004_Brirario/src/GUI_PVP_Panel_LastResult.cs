/*
 * Shows a finished tournament's summary: its name, the name of the first entry in the top-player
 * list, and the first prize item. Update watches for a tap on btnViewResult each frame. On a tap,
 * OnView plays a click and asks the GUI_PVP screen to show its history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirario.GardeMex.GameMode;
using UnityEngine;

public class GUI_PVP_Panel_LastResult : MonoBehaviour
{
  public Transform btnViewResult;
  public TextMesh lblName;
  public TextMesh lblWinnerName;
  public TextMesh lblWinnerName2;
  public ZZSprite zz_winner_price;
  public TextMesh lbl_winner_price;
  private PVPTournamentData tournamentData;
  [NonSerialized]
  public bool initied;
  private GameMode gameMode;

  public void Refresh(PVPTournamentData tD)
  {
    this.tournamentData = tD;
    this.gameMode = new GMPvP(tD, eTier.gm_pvp, 50000, new Mission_PVP(tD.Missions[UnityEngine.Random.Range(0, tD.Missions.Count)]), tD.Tiers, tD.Energy);
    List<PvPPlayer> topPlayers = tD.GetTopPlayers();
    this.lblName.SetText(tD.Name, eFont.Font1, true, true);
    // A null or empty top-player list leaves the winner label blank.
    this.lblWinnerName.SetText(topPlayers != null && topPlayers.Count > 0 ? string.Empty + topPlayers[0].GetFullName() : string.Empty, eFont.Font1, true, true);
    // The second winner label mirrors the first one's final text, including the blank case.
    this.lblWinnerName2.SetText(this.lblWinnerName.text, eFont.Font1, true, true);
    if (this.tournamentData.Rewards.Count > 0)
      GUI_2D.Instance.SetRewardGUI(this.tournamentData.Rewards[0].Reward.GetFirstItem().Key, this.tournamentData.Rewards[0].Reward.GetFirstItem().Value, this.zz_winner_price, this.lbl_winner_price, null, false, false);
    this.initied = true;
  }

  public void Update()
  {
    if (!this.initied)
      return;
    // Compares the tapped transform with the view button using Unity's Object equality. OnView
    // runs on GUI_2D's coroutine host.
    if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == this.btnViewResult)
      GUI_2D.Instance.StartCoroutine(this.OnView());
  }

  public IEnumerator OnView()
  {
    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
    GUI_2D.Instance.Get<GUI_PVP>().ShowHistory();
    // All the work above happens at once; yield break only keeps OnView usable as a coroutine.
    yield break;
  }
}
