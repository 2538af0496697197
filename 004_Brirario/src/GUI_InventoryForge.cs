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
			IForgeableItem forgeable = ItemDatas.GetForgeableItemByFromItem(new DItem(itemID));
			if (forgeable != null && forgeable.IsForgeable())
			{
				yield return GUI_2D.Instance.ShowIE<GUI_ForgeStart>(forgeable, User.Me.GetForgeFreeSlot());
			}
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
