/*
 * Confirms a forge. Show displays the first input and first output item of values[0] with its coin
 * price, and keeps the slot from values[1]. Either start button runs OnStart, which builds one
 * DReward of every input item plus the coins, checks each entry against the inventory, and then
 * either shows a warning or asks the inventory to consume the whole price. OnPaid adds the slot's
 * forge timer, closes, and refreshes the forge page if one is open. SetFree swaps in the free
 * button and drops both the coin price and the timer length.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Starts forging (values[0]: what to forge, IForgeableItem; values[1]: the forge slot): shows
/// what goes in and what comes out; start pays the items and cash and starts the slot's forge
/// timer. In the forge tutorial SetFree makes the first forge free.
/// </summary>
public class GUI_ForgeStart : GUI_Base
{
	public Transform btn_close;
	public Transform btn_forge_start;
	public Transform btn_forge_start_free;
	public GUI_ItemDisplaySlot slotFrom;
	public GUI_ItemDisplaySlot slotTo;
	public TextMesh lbl_price;
	public GameObject go_anim;

	/// <summary>
	/// Indexed by slot, so values[1] must be 0, 1 or 2.
	/// </summary>
	static readonly eTimerType[] forgeTimers = { eTimerType.forge, eTimerType.forge2, eTimerType.forge3 };

	IForgeableItem forgeable;
	int slot;
	bool isFree;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnClose;

		forgeable = (IForgeableItem)values[0];
		slot = (int)values[1];
		// Reset on every Show, so SetFree has to be called after Show has begun running; a call
		// made earlier is undone here.
		isFree = false;

		// Only the first item of each side is displayed, while OnStart charges every input item.
		slotFrom.SetItem(forgeable.GetConvertFrom().GetFirstItem().Key, forgeable.GetConvertFrom().GetFirstItem().Value, false, true, true, true);
		slotTo.SetItem(forgeable.GetConvertTo().GetFirstItem().Key, forgeable.GetConvertTo().GetFirstItem().Value, false, true, true, true);
		lbl_price.SetText(Util.FormatCash(forgeable.GetPriceCoin()));
		btn_forge_start.gameObject.SetActive(true);
		btn_forge_start_free.gameObject.SetActive(false);

		yield return base.Show();
	}

	public void SetFree()
	{
		isFree = true;
		btn_forge_start.gameObject.SetActive(false);
		btn_forge_start_free.gameObject.SetActive(true);
	}

	protected override void Update()
	{
		base.Update();
		if (!inputEnabled || GUI_2D.Instance.tappedObject == null) return;

		if (GUI_2D.Instance.tappedObject == btn_close)
		{
			GUI_2D.Instance.StartCoroutine(OnClose());
		}
		else if (GUI_2D.Instance.tappedObject == btn_forge_start || GUI_2D.Instance.tappedObject == btn_forge_start_free)
		{
			GUI_2D.Instance.StartCoroutine(OnStart());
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

	IEnumerator OnStart()
	{
		if (!inputEnabled) yield break;
		inputEnabled = false;
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

		DReward price = new DReward();
		// Input items are charged even when forging is free; only the coins are waived.
		foreach (var kvp in forgeable.GetConvertFrom().Items) price.AddItem(kvp.Key, kvp.Value);
		// Example: a 500-coin price that is not free adds a coin entry of 500; when free, or when
		// the price is 0, no coin entry is added.
		if (!isFree && forgeable.GetPriceCoin() > 0) price.AddItem(new DItem(eItemID.coin), forgeable.GetPriceCoin());

		foreach (var kvp in price.Items)
		{
			// Any shortfall shows a warning for the whole price and turns input back on. Nothing
			// is consumed, so the player can try again or close.
			if (User.Me.Inventory.Get(kvp.Key) < kvp.Value)
			{
				yield return GUI_2D.Instance.ShowWarining(price);
				inputEnabled = true;
				yield break;
			}
		}
		// Payment finishes through callbacks: OnPaid on success, OnFailed to turn input back on.
		User.Me.Inventory.ConsumeItem(price, OnPaid, OnFailed, "Forge " + forgeable.GetItemID());
	}

	IEnumerator OnPaid(params object[] p)
	{
		// Example: a 3600-second forge ends at server time plus 3600 s, in ticks; a free forge
		// gets length 0, ending at the current server time.
		int time = isFree ? 0 : forgeable.GetTimeToForge();
		User.Me.AddTimer(new TimerSaveData(forgeTimers[slot],
			(int)forgeable.GetItemID(),
			forgeable.GetSpecialID(),
			time,
			ServerCommunication.Instance.GetServerTime().AddSeconds(time).Ticks,
			false));
		yield return GUI_2D.Instance.CloseIE(this);
		// The forge page is refreshed only if GUI_2D currently has one.
		if (GUI_2D.Instance.Get<GUI_Inventory_ForgePage>() != null) GUI_2D.Instance.Get<GUI_Inventory_ForgePage>().Refresh();
	}

	void OnFailed(string message)
	{
		inputEnabled = true;
	}

	IEnumerator OnClose()
	{
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
