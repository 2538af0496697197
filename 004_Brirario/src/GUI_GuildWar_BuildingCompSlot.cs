/*
 * Holds one building component in a fixed UI spot. It creates and initializes the component from
 * its inspector flags on the first SetBuildingInfo and only refreshes it after that.
 */
using UnityEngine;

public class GUI_GuildWar_BuildingCompSlot : MonoBehaviour
{
    [HideInInspector]
    public GUI_GuildWar_BuildingComp buildingComp;
    public bool isClickable = true;
    public bool autoScale = true;
    public bool needDecorationObjects = true;
    public bool showHP = true;
    public bool showSelected = true;
    public bool showTitle = true;
    public bool isLeft = true;

    public void SetBuildingInfo(GuildWar_BuildingInfo buildingInfo)
    {
        if (buildingComp == null)
        {
            buildingComp = GUI_GuildWar_BuildingComp.Spawn(transform, autoScale, needDecorationObjects, showHP, showSelected, showTitle, isLeft);
            buildingComp.Init(buildingInfo, isClickable);
        }
        else
        {
            buildingComp.RefresBuildingInfo(buildingInfo);
        }
    }    

    /// <summary>
    /// SetBuildingInfo must run first, since buildingComp is created there.
    /// </summary>
    public void ShowSelected(bool selected)
    {
        buildingComp.ShowSelected(selected, isLeft);
    }
}
