/*
 * Fills the reward slots and waits for OK. values[0] is either a DReward or a single DItem. A
 * DItem becomes a one-item DReward whose count is values[1], or 1 when that is absent. The first
 * bool found anywhere in values becomes isFree. Slots are filled in the reward's item order;
 * unused slots are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows what the player got: values[0] is the reward (DReward) or an opened mystery box
/// (DMysteryBox, then its count), then whether it was free. The reward is already in the inventory;
/// OK closes.
/// </summary>
public class GUI_GetReward : GUI_Base
{
	public Transform btn_ok;
	public GUI_ItemDisplaySlot[] rewardSlots;
	public GameObject go_anim;

	/// <summary>
	/// Replaced on every Show; null when values[0] is neither a DReward nor a DItem.
	/// </summary>
	[System.NonSerialized] public DReward reward;
	[System.NonSerialized] public bool isFree;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnOk;

		reward = values[0] as DReward;
		if (reward == null && values[0] is DItem)
		{
			reward = new DReward();
			reward.AddItem((DItem)values[0], values.Length > 1 ? (int)values[1] : 1);
		}
		isFree = false;
		// Found by type, not position: for (reward, true) and (item, 3, true) alike isFree is
		// true, and with no bool it stays false.
		foreach (object v in values)
		{
			if (v is bool) { isFree = (bool)v; break; }
		}

		int i = 0;
		// With no reward or no slots, the slots keep whatever the previous Show left.
		if (reward != null && rewardSlots != null)
		{
			foreach (KeyValuePair<DItem, int> kvp in reward.Items)
			{
				// Example: 5 items and 4 slots show the first 4; 2 items and 4 slots show 2 and
				// hide the other 2.
				if (i >= rewardSlots.Length) break;
				rewardSlots[i].gameObject.SetActive(true);
				rewardSlots[i].SetItem(kvp.Key, kvp.Value, false, true, true, true);
				i++;
			}
			for (; i < rewardSlots.Length; i++) rewardSlots[i].gameObject.SetActive(false);
		}

		yield return base.Show();

		while (isShown) yield return 0;
	}

	protected override void Update()
	{
		base.Update();
		if (inputEnabled && GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn_ok)
		{
			GUI_2D.Instance.StartCoroutine(OnOk());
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

	IEnumerator OnOk()
	{
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
