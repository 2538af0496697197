/*
 * Shows the selected weapon's socket slots and lets the player place socketable items into them.
 * Refresh shows one slot per socket the weapon data allows and hides the rest. Each shown slot
 * opens, when tapped, an item list popup limited to socketable categories. A chosen item goes
 * through OnUseItem, which asks for confirmation if the socket is already filled, then OnUseItemOk
 * shows a validating popup and asks the inventory to add the modifier. The inventory's success and
 * failure events, subscribed in Awake and removed in OnDestroy, close the popups and refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Weapons_GunSockets : GUI_Weapons_MenuBase 
{
    
    public TextMesh lbl_socket_count;

	public GUI_ItemDisplaySlot[] weaponSocketSlots;

	// Use this for initialization
	void Awake () 
	{
		Refresh();
		// Removing each handler before adding it keeps at most one registration of it on the
		// inventory.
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
	
    override public void Refresh()
    {
		DWeapon weapon = User.Me.Weapon;
		
		if (weapon == null || weapon.Data == null)
		{
			return;
		}

        lbl_socket_count.SetText("" + weapon.Data.socketSlotCount, eFont.Font1, true, true);

		// Slot index equals socket index: with socketSlotCount 2 and four slots, slots 0 and 1 are
		// shown and 2 and 3 are hidden.
		for (int i = 0; i < weaponSocketSlots.Length; i++)
        {
			if (i < weapon.Data.socketSlotCount)
			{
				weaponSocketSlots[i].gameObject.SetActive(true);

				// Modifiers are keyed by socket index, and a slot counts as filled only when its
				// key exists with a non-null value.
				if (weapon != null && weapon.modifiers != null && weapon.modifiers.ContainsKey(i) && weapon.modifiers[i] != null)
				{
					weaponSocketSlots[i].SetItem(weapon.modifiers[i], 1, false, false, false, true);
					// The socket index is stored as the tap parameter, so OnAddItemToSlot receives
					// it in p[0].
					weaponSocketSlots[i].SetTapParams(i);
					System.Action<object[]> tapAction = new System.Action<object[]>(OnAddItemToSlot);                    
					weaponSocketSlots[i].SetTapAction(tapAction);
				}
				else
				{
					weaponSocketSlots[i].SetTapParams(i);
					System.Action<object[]> tapAction = new System.Action<object[]>(OnAddItemToSlot);
					weaponSocketSlots[i].SetEmptySocket(true, false, true, tapAction);
				}
			}
			else
			{
				weaponSocketSlots[i].gameObject.SetActive(false);
			}
        }		
    }

    void OnAddItemToSlot(params object[] p)
    {
		// Falls back to socket 0 when the tap passes no parameters.
		int slot = p.Length > 0 ? (int)p[0] : 0;
        dUseItem useItem = new dUseItem(OnUseItem);
		// The popup gets the OnUseItem callback and the socket index, which it passes back with
		// the chosen item.
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_ItemList_Popup>(new HashSet<eItemCategory>(default(eItemCategoryComparer)) { eItemCategory.socketableGeneralItem, eItemCategory.socketableWarItem }, useItem, slot, false));
    }

    IEnumerator OnUseItem(DItem item, int slot)
    {
        if (item != null)
        {
			DWeapon weapon = User.Me.Weapon;

			// An occupied socket first shows a confirmation popup with the current and new item,
			// and confirming leads to OnUseItemOk.
			if (weapon != null && weapon.GetModifier(slot) != null)
			{
				dUseItem useItem = new dUseItem(OnUseItemOk);
            	yield return GUI_2D.Instance.ShowIE<GUI_ConfirmSocketPopup>(useItem, weapon.GetModifier(slot), item, slot);
			}
			else
			{
				yield return OnUseItemOk(item, slot);
			}
        }
    }

    IEnumerator OnUseItemOk(DItem item, int slot)
    {
        if (item != null)
        {
            yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
			// The result is not returned here; it arrives later through the OnAddModifierSuccess
			// or OnAddModifierFailed event.
			User.Me.Inventory.AddModifierToWeaponSlot(User.Me.SelectedWeapon, slot, item, eRewardType.AddModifierToWeapon);
        }
    }

	void OnAddModifierSuccess()
	{
		GUI_2D.Instance.StartCoroutine(OnAddGuildItemToGuildArrived_IE());
	}
	
	/// <summary>
	/// Closes the validating popup, then the item list, and only then redraws the slots with the
	/// new modifier.
	/// </summary>
	IEnumerator OnAddGuildItemToGuildArrived_IE()
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return GUI_2D.Instance.CloseIE<GUI_ItemList_Popup>();
		Refresh();
	}
	
	void OnAddModifierFailed(int errorCode)
	{
		// On failure only the validating popup is closed, so the item list stays open for another
		// choice.
		GUI_2D.Instance.CloseImmediate<GUI_Validating>();
	}
}
