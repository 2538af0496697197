/*
 * Garage page that shows the selected vehicle's socket slots and lets the user put socketable
 * items into them. Refresh shows one slot for each socket the vehicle data allows and hides the
 * rest. Tapping a slot opens an item list popup; if the slot is already filled, a confirmation
 * popup comes first, and the chosen item is then sent to the inventory. The inventory's success
 * and failure events, subscribed in Awake and removed in OnDestroy, close the waiting popups, and
 * a success also refreshes the slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Garage_CarSockets : GUI_Garage_MenuBase
{
    public TextMesh lbl_socket_count;

    public GUI_ItemDisplaySlot[] vehicleSocketSlots;

    DVehicle dVehicle;

	private void Awake()
    {
        Refresh();

        // Removing the handler before adding it keeps it from being registered twice.
        User.Me.Inventory.OnAddModifierSuccess -= OnAddModifierSuccess;
        User.Me.Inventory.OnAddModifierSuccess += OnAddModifierSuccess;

        User.Me.Inventory.OnAddModifierFailed -= OnAddModifierFailed;
        User.Me.Inventory.OnAddModifierFailed += OnAddModifierFailed;
    }

    IEnumerator Start()
    {
        // Input stays off until the three socket tutorials have been checked, one after another.
        inputEnabled = false;

        yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.sockets_car_1);

        yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.sockets_car_2);

        yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.sockets_car_3);

        inputEnabled = true;
    }


    void OnDestroy()
    {
        User.Me.Inventory.OnAddModifierSuccess -= OnAddModifierSuccess;
        User.Me.Inventory.OnAddModifierFailed -= OnAddModifierFailed;
    }

	public override void Refresh ()
    {
        var rot = CGame.Instance.GetVehicle();
        if (rot == null) return;
        // The on-screen vehicle's ID is looked up in the inventory, and the inventory's save data
        // is applied to that vehicle before the slots are drawn.
        dVehicle = User.Me.Inventory.GetVehicle(rot.vehicleID);
        if (dVehicle == null || dVehicle.Data == null) return;
        rot.SetVehicleSaveData(dVehicle);
        TextExtensions.SetText(lbl_socket_count, "" + dVehicle.Data.socketSlotCount);
        for (int i = 0; i < vehicleSocketSlots.Length; i++)
        {
            if (i < dVehicle.Data.socketSlotCount)
            {
                vehicleSocketSlots[i].gameObject.SetActive(true);
                if (dVehicle != null && dVehicle.modifiers != null && dVehicle.modifiers.ContainsKey(i) && dVehicle.modifiers[i] != null)
                {
                    vehicleSocketSlots[i].SetItem(dVehicle.modifiers[i]);
                    vehicleSocketSlots[i].SetTapParams(i);
                    // Filled and empty slots both send taps to OnAddItemToSlot with their index,
                    // so tapping a filled slot offers to replace its item.
                    System.Action<object[]> tap = OnAddItemToSlot;
                    vehicleSocketSlots[i].SetTapAction(tap);
                }
                else
                {
                    vehicleSocketSlots[i].SetTapParams(i);
                    System.Action<object[]> tap = OnAddItemToSlot;
                    vehicleSocketSlots[i].SetEmptySocket(true, false, true, tap);
                }
            }
            else
            {
                vehicleSocketSlots[i].gameObject.SetActive(false);
            }
        }
	}

    void OnAddItemToSlot(params object[] p)
    {
        // The slot index comes from the tap params set in Refresh; with no params it falls back to
        // slot 0.
        int slot = (p.Length > 0) ? (int)p[0] : 0;
        dUseItem call = new dUseItem(OnUseItem);
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_ItemList_Popup>(new HashSet<eItemCategory>(default(eItemCategoryComparer)) { eItemCategory.socketableGeneralItem, eItemCategory.socketableWarItem }, call, slot, false));
    }

    IEnumerator OnUseItem(DItem item, int slot)
    {
        if (item != null)
        {
            // Replacing an existing modifier goes through a confirmation popup whose callback is
            // OnUseItemOk. An empty slot goes straight to OnUseItemOk, and a null item does
            // nothing.
            if (dVehicle != null && dVehicle.GetModifier(slot) != null)
            {
                dUseItem call = new dUseItem(OnUseItemOk);
                yield return GUI_2D.Instance.ShowIE<GUI_ConfirmSocketPopup>(call, dVehicle.GetModifier(slot),item, slot);
            }
            else
            {
                yield return OnUseItemOk(item, slot);
            }
        }
    }

    IEnumerator OnUseItemOk(DItem item, int slot)
    {
        yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
        User.Me.Inventory.AddModifierToVehicleSlot(User.Me.SelectedVehicle, slot, item, eRewardType.AddModifierToVehicle);
    }

    private void OnAddModifierSuccess()
    {
        GUI_2D.Instance.StartCoroutine(OnAddGuildItemToGuildArrived_IE());
    }

    private IEnumerator OnAddGuildItemToGuildArrived_IE()
    {
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.CloseIE<GUI_ItemList_Popup>();

        Refresh();
    }

    /// <summary>
    /// On failure only the validating popup is closed, so the item list stays open and the slots
    /// are not refreshed.
    /// </summary>
    private void OnAddModifierFailed(int errorCode)
    {
        GUI_2D.Instance.CloseImmediate<GUI_Validating>();
    }
}
