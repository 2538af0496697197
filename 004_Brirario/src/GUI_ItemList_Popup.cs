/*
 * Opens an item picker. Show unpacks the values array into the list component's settings and
 * passes them to a GUI_ItemList_Component that is spawned once under itemListSlot and reused on
 * later shows. Refresh goes straight to that component, and the close button closes the popup
 * through GUI_2D.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popup to pick one of the player's items: values are the categories, and optionally the use
/// action (dUseItem), the slot it is for, whether names show, and the item listed first.
/// </summary>
public class GUI_ItemList_Popup : GUI_Base
{
	public Transform btn_close;
	public Transform itemListSlot;
	public GameObject go_anim;

	GUI_ItemList_Component itemList;

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnClose;

		HashSet<eItemCategory> categories = (HashSet<eItemCategory>)values[0];
		// Missing trailing values fall back to defaults: with only the categories given, there is
		// no use action, the slot is 0, names are hidden and no item is put first. A second value
		// that is not a dUseItem also becomes null.
		dUseItem onUse = values.Length > 1 ? values[1] as dUseItem : null;
		int slot = values.Length > 2 ? (int)values[2] : 0;
		bool showName = values.Length > 3 && (bool)values[3];
		eItemID firstItemID = values.Length > 4 ? (eItemID)values[4] : eItemID.none;

		// The component is spawned only on the first Show; later shows call Init on the same
		// component, which rebuilds its grid.
		if (itemList == null) itemList = GUI_ItemList_Component.Spawn(itemListSlot != null ? itemListSlot : transform);
		itemList.Init(categories, onUse, slot, showName, firstItemID);

		yield return base.Show();
	}

	public void Refresh()
	{
		if (itemList != null) itemList.Refresh();
	}

	protected override void Update()
	{
		base.Update();
		if (inputEnabled && GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn_close)
		{
			GUI_2D.Instance.StartCoroutine(OnClose());
		}
	}

	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation(go_anim);
	}

	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
	}

	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
	}

	IEnumerator OnClose()
	{
		// Guards against a second close while one is already in progress.
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
