/*
 * Shows an upcoming tournament card with its name, tier icons centred on tierPosCenter and prize
 * pool. Refresh fills these and sets initied. From then on, Update redraws the countdown text
 * every frame from tournamentData and the server time.
 */
using System;
using System.Collections.Generic;
using Brirario;
using Brirario.ServerManaging;
using Brirario.GardeMex.Database;
using Brirario.GardeMex.GameMode;
using UnityEngine;

public class GUI_PVP_Panel_ComingSoon : MonoBehaviour
{
  public TextMesh lblName;
  public TextMesh lbl_duration;
  public List<ZZSprite> zz_cartiers;
  public Transform tierPosCenter;
  public TextMesh lbl_pricepool;
  private PVPTournamentData tournamentData;
  [NonSerialized]
  public bool IsActual;
  [NonSerialized]
  public bool initied;
  private GameMode gameMode;
  private TimeSpan ts;
  /// <summary>
  /// Horizontal distance in local units between neighbouring tier icons.
  /// </summary>
  private float tierPosDelta = 94f;

  public void Refresh(PVPTournamentData tD)
  {
    this.tournamentData = tD;
    this.gameMode = new GMPvP(tD, eTier.gm_pvp, 50000, new Mission_PVP(tD.Missions[UnityEngine.Random.Range(0, tD.Missions.Count)]), tD.Tiers, tD.Energy);
    List<eTier> tiers = tD.Tiers;
    this.lblName.SetText(tD.Name, eFont.Font1, true, true);
    int index = this.zz_cartiers.Count - 1;
    // The loop starts at the smaller of the last tier index and the last slot index, so it never
    // walks more tiers than there are slots. With 6 tiers and 4 slots, only tiers 3 down to 0 are
    // considered.
    for (int index1 = Mathf.Min(tiers.Count - 1, index); index1 >= 0; --index1)
    {
      TierData tierData = CGame.Instance.storage.GetTierData(tiers[index1]);
      if (tierData != null)
      {
        this.zz_cartiers[index].gameObject.SetActive(true);
        this.zz_cartiers[index].Set(tierData.spriteId);
        --index;
      }
    }
    // When filling ends, index points at the last hidden slot and slots index+1 to Count-1 are
    // visible; num1 is the centre of that range. With 5 slots and 3 visible icons, index is 1 and
    // num1 is 3. Slots 2, 3 and 4 then sit at -94, 0 and +94 from tierPosCenter.
    float num1 = (this.zz_cartiers.Count + index) * 0.5f;
    for (int index2 = index + 1; index2 < this.zz_cartiers.Count; ++index2)
    {
      Transform transform = this.zz_cartiers[index2].transform;
      Vector3 localPosition = this.tierPosCenter.localPosition;
      Vector3 vector3 = localPosition + new Vector3((index2 - num1) * this.tierPosDelta, 0.0f, 0.0f);
      transform.localPosition = vector3;
    }
    for (; index >= 0; --index)
      this.zz_cartiers[index].gameObject.SetActive(false);
    this.lbl_pricepool.SetText(Util.FormatCash(tD.PricePool, false), eFont.Font1, true, true);
    this.initied = true;
  }

  public void Update()
  {
    if (!this.initied)
      return;
    // The countdown targets StartTime until the server time passes it, then EndTime. The result is
    // kept in ts.
    this.ts = !(this.tournamentData.StartTime < ServerCommunication.Instance.GetServerTime()) ? this.tournamentData.StartTime - ServerCommunication.Instance.GetServerTime() : this.tournamentData.EndTime - ServerCommunication.Instance.GetServerTime();
    this.lbl_duration.SetText(Util.GetFormattedTime5(this.ts), eFont.Font1, true, true);
  }
}
