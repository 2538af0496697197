using UnityEngine;

/// <summary>
/// Where a page holds its item list: the list is spawned under this object on first use.
/// </summary>
public class GUI_ItemList_Component_Slot : MonoBehaviour
{
	GUI_ItemList_Component _itemListComp;

	public GUI_ItemList_Component itemListComp
	{
		get
		{
			if (_itemListComp == null) _itemListComp = GUI_ItemList_Component.Spawn(transform);
			return _itemListComp;
		}
	}
}
