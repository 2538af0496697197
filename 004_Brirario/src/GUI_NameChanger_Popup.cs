/*
 * Lets the player spend one item from a set the caller chooses, and reports the outcome through
 * callbacks. Show takes the allowed item IDs plus OnOk and OnFailed, spawns a display for each
 * catalog item whose ID is allowed, and selects the first one. Refresh re-reads owned amounts and
 * switches between the use and get-more buttons for the selected item. Using an item closes the
 * highlight and this popup and then awaits OnOk; closing does the same and awaits OnFailed. Taps
 * reach these actions through Update only while inputEnabled is true.
 */
using Cookie.Stores;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_NameChanger_Popup : GUI_Base
{
	[Header("Navigation")]
	public Transform btnClose;

	[Header("Name")]
	public TextMesh lblName;

	[Header("Buttons")]
	public GameObject goUseItem;

	public GameObject goUseItemDisabled;

	public Transform btnUseItem;

	public GameObject goGetMore;

	public Transform btnGetMore;

	[Header("Scroller")]
	public GUI_ScrollList_Simple scrollList;

	[Header("Item slots")]
	private List<GUI_ItemDisplay> guiItems = new List<GUI_ItemDisplay>();

	private List<eItemID> ItemIDs = new List<eItemID>();

	public GameObject goAnim;

	private GUI_ItemDisplay SelectedItem;

	private dOnIEnumerator OnOk;

	private dOnIEnumerator OnFailed;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		OnCloseAction = OnClose;
		// values must hold the ID list, then OnOk, then OnFailed, in that order; a wrong type or
		// too few entries throws here.
		ItemIDs = (List<eItemID>)values[0];
		OnOk = (dOnIEnumerator)values[1];
		OnFailed = (dOnIEnumerator)values[2];
		InitItems();
		// Defaults to the first spawned display, or to null when no allowed item is in the
		// catalog.
		SelectedItem = ((guiItems != null && guiItems.Count > 0) ? guiItems[0] : null);

		Refresh();
		yield return base.Show(values);
	}

	protected override void Update()
	{
		base.Update();
		if (inputEnabled && GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == btnClose)
			{
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
			else if (GUI_2D.Instance.tappedObject == btnUseItem)
			{
				GUI_2D.Instance.StartCoroutine(OnUseItem());
			}
			else if (GUI_2D.Instance.tappedObject == btnGetMore)
			{
				GUI_2D.Instance.StartCoroutine(OnGetMore());
			}
		}
	}

	public override void OnReactivate()
	{
		Refresh();
		base.OnReactivate();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation(goAnim);
	}

	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_TOP(goAnim);
	}

	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_TOP(goAnim);
	}

	private void InitItems()
	{
		List<ItemDatas> datas = ItemDatas.GetDatas<ItemDatas>();
		if (datas != null)
		{
			int i = 0;
			for (int count = datas.Count; i < count; i++)
			{
				eItemID itemID = datas[i].ItemID;
				if (ItemIDs.Contains(itemID))
				{
					DItem dItem = new DItem(datas[i].ItemID, datas[i].SpecialID);
					int itemAmount = User.Me.GetItemAmount(dItem);
					GUI_ItemDisplay gUI_ItemDisplay = GUI_ItemDisplay.Spawn(scrollList.container);
					// Items run left to right, 130 units apart, starting at x 260, so the third
					// item sits at 520.
					gUI_ItemDisplay.transform.localPosition = new Vector3(260 + guiItems.Count * 130, 0f, 0.1f);
					gUI_ItemDisplay.Set(dItem, itemAmount);
					gUI_ItemDisplay.SetTapParams(gUI_ItemDisplay);
					gUI_ItemDisplay.SetTapAction(OnItemSelected);
					guiItems.Add(gUI_ItemDisplay);
				}
			}
		}
		// Sets how far the row can scroll left. With 8 items the minimum is 700 - 1040 = -340,
		// capped at maxContainerPos.
		scrollList.minContainerPos = Mathf.Min(700 - guiItems.Count * 130, scrollList.maxContainerPos);
	}

	private void Refresh()
	{
		// UnityEngine.Object overloads ==, so this check is true once the popup has been
		// destroyed, and Refresh then does nothing.
		if (this == null || base.gameObject == null)
		{
			return;
		}
		int i = 0;
		for (int count = guiItems.Count; i < count; i++)
		{
			DItem item = guiItems[i].Item;
			int itemAmount = User.Me.GetItemAmount(item);
			guiItems[i].Set(item, itemAmount);
			// Every display is drawn unselected here, SelectedItem included.
			guiItems[i].Select(false);
		}
		int num = (!(SelectedItem != null)) ? 0 : User.Me.GetItemAmount(SelectedItem.Item);
		// With nothing selected, both the use and disabled-use objects show. A selected item in
		// stock shows only use. A selected item at zero shows get-more and disabled-use.
		goUseItem.SetActive(SelectedItem == null || num > 0);
		goGetMore.SetActive(SelectedItem != null && num <= 0);
		goUseItemDisabled.SetActive(SelectedItem == null || num <= 0);
	}

	private void OnItemSelected(params object[] p)
	{
		GUI_ItemDisplay selectedItem = (GUI_ItemDisplay)p[0];
		SelectedItem = selectedItem;
		Refresh();
	}

	public IEnumerator OnClose()
	{
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			// The highlight closes before the popup, and OnFailed runs only after both are gone.
			yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
			yield return GUI_2D.Instance.CloseIE<GUI_NameChanger_Popup>();
			if (OnFailed != null)
			{
				yield return OnFailed();
			}
		}
	}

	private IEnumerator OnUseItem()
	{
		if (!inputEnabled)
		{
			yield break;
		}
		DReward itemsToConsume = new DReward();
		itemsToConsume.AddItem(SelectedItem.Item, 1);
		// Guild items are checked against the guild inventory. When there are enough, they go
		// straight to the success path without a ConsumeItem call.
		if (SelectedItem.Item.IsGuildItem())
		{
			if (User.Me.guildData.Inventory.HasEnoughResources(itemsToConsume))
			{
				// Clearing inputEnabled stops Update from starting another action while the item
				// is being used.
				inputEnabled = false;
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
				yield return OnConsumeItemSuccess();
			}
			else
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				yield return GUI_2D.Instance.ShowWarining(itemsToConsume);
			}
		}
		else if (User.Me.Inventory.HasEnoughResources(itemsToConsume))
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
			yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
			// The Validating overlay stays up until one of these two callbacks closes it.
			User.Me.Inventory.ConsumeItem(itemsToConsume, OnConsumeItemSuccess, OnConsumeItemFailed, string.Empty);
		}
		else
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			yield return GUI_2D.Instance.ShowWarining(itemsToConsume);
		}
	}

	private IEnumerator OnConsumeItemSuccess(params object[] p)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
		yield return GUI_2D.Instance.CloseIE<GUI_NameChanger_Popup>();
		if (OnOk != null)
		{
			yield return OnOk();
		}
		// Input is re-enabled only after OnOk has finished.
		inputEnabled = true;
	}

	private void OnConsumeItemFailed(string errorMessage)
	{
		// The popup stays open with input back on, so the player can try again.
		inputEnabled = true;
		GUI_2D.Instance.CloseImmediate<GUI_Validating>();
		UnityEngine.Debug.Log(errorMessage);
	}

	private IEnumerator OnGetMore()
	{
		if (SelectedItem != null)
		{
			yield return GUI_2D.Instance.ShowGetMore(SelectedItem.Item);
		}
	}
}
