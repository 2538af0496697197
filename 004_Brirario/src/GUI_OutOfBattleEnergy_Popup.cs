/*
 * Lets the player refill guild war energy by spending one energy item. Show rebuilds a display for
 * every UserGuildWarEnergyItemDatas entry with its owned amount, starts with nothing selected, and
 * hooks the GuildWarManager refill events, which OnDestroy unhooks. A refill shows the Validating
 * overlay and sends the request, and the result comes back only through those events. On success
 * the popup waits one second, then closes the overlay and itself; on failure it closes the overlay
 * and shows an error popup. Refresh re-reads amounts, highlights the selected display and picks
 * which buttons show.
 */
using Cookie.Stores;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_OutOfBattleEnergy_Popup : GUI_Base
{
	public GameObject goAnim;

	[Header("Navigation")]
	public Transform btnClose;

	[Header("General")]
	public GameObject goRefill;

	public GameObject goRefillDisabled;

	public Transform btnRefill;

	public GameObject goGetMore;

	public Transform btnGetMore;

	[Header("Scroller")]
	public GUI_ScrollList_Simple scrollList;

	[Header("Item slots")]
	private List<GUI_ItemDisplay> guiItems = new List<GUI_ItemDisplay>();

	private GUI_ItemDisplay SelectedItem;

	public override IEnumerator Show(params object[] values)
	{

		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		OnCloseAction = OnClose;



		InitItems();
		Refresh();

		// Removing each handler before adding it keeps a single subscription per handler when Show
		// runs again.
		GuildWarManager.Instance.OnRefillEnergySuccess -= OnRefillEnergySuccess;
		GuildWarManager.Instance.OnRefillEnergySuccess += OnRefillEnergySuccess;
		GuildWarManager.Instance.OnRefillEnergyFailed -= OnRefillEnergyFailed;
		GuildWarManager.Instance.OnRefillEnergyFailed += OnRefillEnergyFailed;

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
			else if (GUI_2D.Instance.tappedObject == btnRefill)
			{
				GUI_2D.Instance.StartCoroutine(OnRefill());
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
		GuildWarManager.Instance.OnRefillEnergySuccess -= OnRefillEnergySuccess;
		GuildWarManager.Instance.OnRefillEnergyFailed -= OnRefillEnergyFailed;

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
		// Displays from an earlier Show are destroyed first so that re-showing does not stack
		// duplicates, and the selection is cleared along with them.
		for (int j = 0; j < guiItems.Count; j++)
		{
			Destroy(guiItems[j].gameObject);
		}
		guiItems.Clear();
		SelectedItem = null;
		List<UserGuildWarEnergyItemDatas> datas = ItemDatas.GetDatas<UserGuildWarEnergyItemDatas>();
		if (datas != null)
		{
			for (int i = 0; i < datas.Count; i++)
			{
				DItem dItem = new DItem(datas[i].ItemID, datas[i].SpecialID);
				int num = User.Me.Inventory.Get(dItem);
				GUI_ItemDisplay gUI_ItemDisplay = GUI_ItemDisplay.Spawn(scrollList.container);
				// Slots sit 130 units apart starting at x 130, so index 2 lands at 390.
				gUI_ItemDisplay.transform.localPosition = new Vector3(130 + i * 130, 0f, 0.1f);
				gUI_ItemDisplay.Set(dItem, num);
				gUI_ItemDisplay.SetTapParams(gUI_ItemDisplay);
				gUI_ItemDisplay.SetTapAction(OnItemSelected);
				guiItems.Add(gUI_ItemDisplay);
			}
		}
		// With 3 items the minimum container position is 700 - 390 = 310, capped at
		// maxContainerPos.
		scrollList.minContainerPos = Mathf.Min(700 - guiItems.Count * 130, scrollList.maxContainerPos);
	}

	private void Refresh()
	{
		if (this == null || base.gameObject == null)
		{
			return;
		}
		int i = 0;
		for (int count = guiItems.Count; i < count; i++)
		{
			DItem item = guiItems[i].Item;
			guiItems[i].Set(item, User.Me.Inventory.Get(item));
			guiItems[i].Select(guiItems[i] == SelectedItem);
		}
		// With nothing selected, refill and disabled-refill both show. A selected item in stock
		// shows only refill. A selected item at zero shows get-more and disabled-refill.
		int selectedCount = (!(SelectedItem != null)) ? 0 : User.Me.Inventory.Get(SelectedItem.Item);
		goRefill.SetActive(SelectedItem == null || selectedCount > 0);
		goGetMore.SetActive(SelectedItem != null && selectedCount <= 0);
		goRefillDisabled.SetActive(SelectedItem == null || selectedCount <= 0);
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
			yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
			yield return GUI_2D.Instance.CloseIE<GUI_OutOfBattleEnergy_Popup>();
		}
	}

	private IEnumerator OnRefill()
	{
		DReward item = new DReward();
		// The request spends one unit of the selected item.
		item.AddItem(SelectedItem.Item, 1);
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
		GuildWarManager.Instance.GuildWar_RefillEnergy(item);
	}

	private IEnumerator OnGetMore()
	{
		if (SelectedItem != null)
		{
			// Opens the store on its chests page, passing only the selected item's ID.
			yield return GUI_2D.Instance.ShowStore(GUI_Store.eOpenType.chests, new List<eItemID> { SelectedItem.Item.ItemID });
		}
	}

	private void OnRefillEnergySuccess()
	{
		// The event handlers return void, so their sequences run as coroutines on the GUI_2D
		// instance.
		GUI_2D.Instance.StartCoroutine(OnRefillEnergySuccess_IE());
	}

	private IEnumerator OnRefillEnergySuccess_IE()
	{
		// Clearing input blocks taps during the one-second wait before closing.
		inputEnabled = false;
		yield return new WaitForSeconds(1f);
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return GUI_2D.Instance.CloseIE<GUI_OutOfBattleEnergy_Popup>();
	}

	private void OnRefillEnergyFailed(int errorCode)
	{
		GUI_2D.Instance.StartCoroutine(OnRefillEnergyFailed_IE(errorCode));
	}

	private IEnumerator OnRefillEnergyFailed_IE(int errorCode)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>("ERROR", "Refill is failed!");
	}
}
