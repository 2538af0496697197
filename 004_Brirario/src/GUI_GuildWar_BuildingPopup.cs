using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A war building opened from the map: its name and hit points and one defender card per player
/// in it (read again with GetBuildingInfo, 6002). A defender of their own building may repair it
/// with a repair item (RepairBuilding, 6004).
/// </summary>
public class GUI_GuildWar_BuildingPopup : GUI_Base
{
    public TextMesh lbl_name;
    public Progressbar pb_hitpoints;
    public Transform tr_defenders;
    public GUI_GuildWar_Defender p_defender;
    public Transform btn_repair;
    public Transform btn_close;

    public GuildWar_BuildingInfo BuildingInfo { get; private set; }

    private List<GUI_GuildWar_Defender> defenders = new List<GUI_GuildWar_Defender>();

    public override IEnumerator Show(params object[] values)
    {
        if (values.Length > 0 && values[0] is GuildWar_BuildingInfo)
        {
            BuildingInfo = (GuildWar_BuildingInfo)values[0];
        }
        GuildWarManager.Instance.OnBuildingInfoArrived -= OnBuildingInfoArrived;
        GuildWarManager.Instance.OnBuildingInfoArrived += OnBuildingInfoArrived;
        GuildWarManager.Instance.OnRepairBuildingSuccess -= OnRepaired;
        GuildWarManager.Instance.OnRepairBuildingSuccess += OnRepaired;
        Refresh();
        if (BuildingInfo != null)
        {
            GuildWarManager.Instance.GuildWar_GetBuildingInfo(BuildingInfo.WarID, BuildingInfo.GuildID, BuildingInfo.BuildingID);
        }
        yield return base.Show(values);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (GuildWarManager.Instance != null)
        {
            GuildWarManager.Instance.OnBuildingInfoArrived -= OnBuildingInfoArrived;
            GuildWarManager.Instance.OnRepairBuildingSuccess -= OnRepaired;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_GuildWar_BuildingPopup>());
            }
            else if (GUI_2D.Instance.tappedObject == btn_repair)
            {
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_ItemList_Popup>(new HashSet<eItemCategory>(default(eItemCategoryComparer)) { eItemCategory.userGuildWarBuildingRepairItem }, (dUseItem)OnRepair, 0, false));
            }
        }
    }

    void OnBuildingInfoArrived(GuildWar_BuildingInfo buildingInfo)
    {
        if (buildingInfo != null && BuildingInfo != null && buildingInfo.BuildingID == BuildingInfo.BuildingID && buildingInfo.GuildID == BuildingInfo.GuildID)
        {
            BuildingInfo = buildingInfo;
            Refresh();
        }
    }

    void OnRepaired()
    {
        if (BuildingInfo != null)
        {
            GuildWarManager.Instance.GuildWar_GetBuildingInfo(BuildingInfo.WarID, BuildingInfo.GuildID, BuildingInfo.BuildingID);
        }
    }

    IEnumerator OnRepair(DItem item, int slot)
    {
        if (item != null && BuildingInfo != null)
        {
            GuildWarManager.Instance.GuildWar_RepairBuilding(BuildingInfo.GuildID, BuildingInfo.BuildingID, new DReward(new Dictionary<DItem, int> { { item, 1 } }));
        }
        yield return GUI_2D.Instance.CloseIE<GUI_ItemList_Popup>();
    }

    void Refresh()
    {
        foreach (GUI_GuildWar_Defender d in defenders)
        {
            Destroy(d.gameObject);
        }
        defenders.Clear();
        if (BuildingInfo == null)
        {
            return;
        }

        lbl_name.SetText(BuildingInfo.Name);
        pb_hitpoints.SetProgress(BuildingInfo.GetProgress());
        foreach (GuildWar_PlayerInfo player in GuildWarManager.Instance.GetActualPlayerInfos(BuildingInfo.GuildID, BuildingInfo.BuildingID))
        {
            GUI_GuildWar_Defender d = Instantiate(p_defender, tr_defenders);
            d.Refresh(BuildingInfo, player);
            defenders.Add(d);
        }
        btn_repair.gameObject.SetActive(IsUserDefendingThisBuilding() && !BuildingInfo.IsDestroyed());
    }

    public bool IsUserDefendingThisBuilding()
    {
        return BuildingInfo != null && BuildingInfo.GuildID == User.Me.GuildID
            && GuildWarManager.Instance.GetPlayerInfo(User.Me.ID, BuildingInfo.BuildingID) != null;
    }

    public GUI_GuildWar_Defender GetMyDefenderCard()
    {
        return defenders.Find(d => d.PlayerInfo != null && d.PlayerInfo.ID == User.Me.ID);
    }
}
