using System;
using UnityEngine;

/// <summary>
/// A place for one item: it spawns a GUI_ItemDisplay under itself on first use and passes the
/// item, the empty-socket state and the tap action on to it.
/// </summary>
public class GUI_ItemDisplaySlot : MonoBehaviour
{
	GUI_ItemDisplay itemDisplay;

	public DItem Item
	{
		get { return itemDisplay != null ? itemDisplay.Item : null; }
	}

	public GUI_ItemDisplay GetItemDisplay()
	{
		if (itemDisplay == null)
		{
			itemDisplay = GUI_ItemDisplay.Spawn(transform);
		}
		return itemDisplay;
	}

	/// <summary>
	/// The flags go to GUI_ItemDisplay.Set in order: show the add mark, the amount, the name, and lock
	/// the layout.
	/// </summary>
	public void SetItem(DItem item, int count = 0, bool useAvatar = true, bool showAmount = true, bool useStarRating = false, bool itemListActive = true)
	{
		GetItemDisplay().Set(item, count, useAvatar, showAmount, useStarRating, itemListActive);
	}

	public void SetEmptySocket(bool useAvatar, bool isActive = false, bool isTutorial = false, Action<object[]> action = null)
	{
		GetItemDisplay().SetEmptySocket(useAvatar, isActive, isTutorial, action);
	}

	public void SetTapAction(Action<object[]> onTap)
	{
		GetItemDisplay().SetTapAction(onTap);
	}

	public void SetTapParams(params object[] tapParams)
	{
		GetItemDisplay().SetTapParams(tapParams);
	}

	public void RemoveLock()
	{
		GetItemDisplay().RemoveLock();
	}

	public void RemoveBackground()
	{
		GetItemDisplay().RemoveBackground();
	}

	public void DestroyItemDisplay()
	{
		if (itemDisplay != null)
		{
			Destroy(itemDisplay.gameObject);
			itemDisplay = null;
		}
	}
}
