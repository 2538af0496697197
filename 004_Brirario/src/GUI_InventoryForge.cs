using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The forge part of the inventory screen: its forge slots, and one entry per token that can be
/// forged, which opens the forge start for that token.
/// </summary>
public class GUI_InventoryForge : MonoBehaviour
{
	[Serializable]
	public class ForgeToken
	{
		public eItemID itemID;

		/// <summary>
		/// Forges this token in the first free slot.
		/// </summary>
		public IEnumerator OnBgr()
		{
			return Forge(new DItem(itemID));
		}
	}

	/// <summary>
	/// Forges the item in the first free slot, on the forge page: its no-slot popup when every slot is busy or locked.
	/// </summary>
	public static IEnumerator Forge(DItem item)
	{
		IForgeableItem forgeable = ItemDatas.GetForgeableItemByFromItem(item);
		if (forgeable != null && forgeable.IsForgeable())
		{
			yield return GUI_2D.Instance.OnForge();
			yield return GUI_2D.Instance.Get<GUI_Inventory_ForgePage>().OnForgeItem(forgeable, User.Me.GetForgeFreeSlot());
		}
	}

	public GUI_InventoryForgeSlot[] slots;
	public ForgeToken[] tokens;

	public ForgeToken GetForgeToken(eItemID itemID)
	{
		if (tokens == null) return null;
		return Array.Find(tokens, t => t.itemID == itemID);
	}

	public void Refresh()
	{
		if (slots == null) return;
		foreach (GUI_InventoryForgeSlot slot in slots) slot.Refresh();
	}

	public void OnUpdate(bool inputEnabled)
	{
		if (slots == null) return;
		foreach (GUI_InventoryForgeSlot slot in slots) slot.OnUpdate(inputEnabled);
	}
}
