/*
 * Garage page for choosing a vehicle by tier. Start writes the car count for each tier, then opens
 * the tier of the currently selected vehicle. Each frame, while input is enabled, Update matches
 * the tapped transform first against the four tier buttons and then against the spawned vehicle
 * cards. Switching tier moves the highlight to that button and rebuilds the card list. Tapping a
 * card passes its vehicle ID to the GUI_Garage menu's SelectVehicle coroutine.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_Garage_CarSelection : GUI_Garage_MenuBase
{
    public GameObject go_anim_comp;

    [Header("Class selection")]
    public Transform btn_class_1;
    public Transform btn_class_2;
    public Transform btn_class_3;
    public Transform btn_class_4;

    public TextMesh lbl_class_1_count;
    public TextMesh lbl_class_2_count;
    public TextMesh lbl_class_3_count;
    public TextMesh lbl_class_4_count;

    public Transform goClassBtnSelection;

    [Header("Vehicle selection")]
    public GUI_ScrollList_Simple scrollList;
    public GUI_BattleCard_Vehicle go_scrollListItem;

    /// <summary>
    /// Tier whose cards are shown; SwitchToClass compares against it so choosing the same tier
    /// again does not rebuild the list.
    /// </summary>
    private eTier selectedTier;

    /// <summary>
    /// Cards spawned by InitScrollList for the current tier; Update scans them to find the tapped
    /// card, and every rebuild destroys and clears them.
    /// </summary>
    private List<GUI_BattleCard_Vehicle> goScrollListItems = new List<GUI_BattleCard_Vehicle>();

    void Start()
    {
        GarageCamera.instance.isGarage = true;

        TextExtensions.SetText(lbl_class_1_count, Util.FormatCash(User.Me.GetAvailableCarsForTier(new List<eTier> { eTier.tier1 }, true).Count, false));
        TextExtensions.SetText(lbl_class_2_count, Util.FormatCash(User.Me.GetAvailableCarsForTier(new List<eTier> { eTier.tier2 }, true).Count, false));
        TextExtensions.SetText(lbl_class_3_count, Util.FormatCash(User.Me.GetAvailableCarsForTier(new List<eTier> { eTier.tier3 }, true).Count, false));
        TextExtensions.SetText(lbl_class_4_count, Util.FormatCash(User.Me.GetAvailableCarsForTier(new List<eTier> { eTier.tier4 }, true).Count, false));

        SwitchToClass(VehicleDatas.GetVehicleDatas(User.Me.SelectedVehicle).tier);

        if (CGame.Instance.MainCamera != null)
            CGame.Instance.MainCamera.transform.parent.gameObject.GetComponent<GarageCamera>().SetDefaultCamPos(false);

        GUI_2D.Instance.HideBackgrounds(true);


    }
    void Update()
    {
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_class_1)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                SwitchToClass(eTier.tier1);
            }
            else if (GUI_2D.Instance.tappedObject == btn_class_2)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                SwitchToClass(eTier.tier2);
            }
            else if (GUI_2D.Instance.tappedObject == btn_class_3)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                SwitchToClass(eTier.tier3);
            }
            else if (GUI_2D.Instance.tappedObject == btn_class_4)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                SwitchToClass(eTier.tier4);
            }
            else
            {
                // The tap did not hit a tier button, so look for a spawned card whose transform
                // was tapped and select its vehicle; null entries are skipped.
                for (var i = 0; i < goScrollListItems.Count; i++)
                {
                    if (goScrollListItems[i] != null && goScrollListItems[i].transform != null &&
                        GUI_2D.Instance.tappedObject == goScrollListItems[i].transform)
                    {
                        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                        SelectVehicle(goScrollListItems[i].Vehicle.VehicleID, true);
                    }
                }
            }
        }
    }

    void SwitchToClass(eTier tier)
    {
        if (selectedTier == tier)
            return;

        selectedTier = tier;

        // Only the x coordinate follows the chosen button, so the highlight keeps its own y and z.
        Vector3 pos = goClassBtnSelection.transform.position;
        switch (selectedTier)
        {
            case eTier.tier1:
                pos.x = btn_class_1.transform.position.x;
                break;
            case eTier.tier2:
                pos.x = btn_class_2.transform.position.x;
                break;
            case eTier.tier3:
                pos.x = btn_class_3.transform.position.x;
                break;
            case eTier.tier4:
                pos.x = btn_class_4.transform.position.x;
                break;
        }
        goClassBtnSelection.transform.position = pos;

        InitScrollList();
    }

    void InitScrollList()
    {
        // The old cards are destroyed before the list is cleared, so they do not remain in the
        // scroll container.
        for (var i = 0; i < goScrollListItems.Count; i++)
        {
            Destroy(goScrollListItems[i].gameObject);
        }
        goScrollListItems.Clear();

        List<VehicleDatas> availableVehicles = User.Me.GetAvailableCarsForTier(new List<eTier> {selectedTier}, false);

        for (var i = 0; i < availableVehicles.Count; i++)
        {
            var item = GUI_BattleCard_Vehicle.Spawn(scrollList.container);
            // Cards sit 300 units apart starting at 150, so card 0 is at x 150 and card 2 is at x
            // 750.
            item.transform.localPosition = new Vector3(150 + 300 * i, 0, 0.1f);
            // eq parts
            List<DPart> equipParts = User.Me.Inventory.GetParts(availableVehicles[i].vehicleID);
            // Only parts flagged Equipped are passed to the card together with the vehicle.
            var listPl = new List<DPart>();
            foreach (var p in equipParts)
            {
                if (p.Equipped) listPl.Add(p);
            }
            item.Init(User.Me.Inventory.GetVehicle(availableVehicles[i].vehicleID), listPl);
            goScrollListItems.Add(item);
        }
        // The lower scroll limit is the screen width minus the total row width, capped at
        // maxContainerPos. For a width of 1200 and 6 cards it is 1200 - 1800 = -600. A row
        // narrower than the screen therefore cannot push the lower limit above maxContainerPos.
        scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth(true)-goScrollListItems.Count*300, scrollList.maxContainerPos);
    }

    public void SelectVehicle(int vhcID, bool force = false)
    {
        // The coroutine runs on GUI_2D rather than on this page, so it keeps running if this page
        // is disabled or destroyed.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.Get<GUI_Garage>().SelectVehicle(vhcID, force));
    }
}
