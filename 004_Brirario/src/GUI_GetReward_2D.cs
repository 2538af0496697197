/*
 * Shows a RewardType-to-amount dictionary as icons and counts and waits for OK. Each RewardType is
 * turned into the eItemID of the same name by parsing its text, and GUI_2D.SetRewardGUI then fills
 * that entry's icon and count label. Entries past the last count label are dropped, and unused
 * labels are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a currency or ticket reward (values[0]: amount per RewardType) as icons and counts; OK
/// closes.
/// </summary>
public class GUI_GetReward_2D : GUI_Base
{
	public Transform btn_ok;
	public ZZSprite[] rewardIcons;
	public TextMesh[] rewardCounts;
	public GameObject go_anim;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnOk;

		Dictionary<RewardType, int> reward = (Dictionary<RewardType, int>)values[0];
		int i = 0;
		// Dictionary enumeration order decides which entry gets which label.
		foreach (KeyValuePair<RewardType, int> kvp in reward)
		{
			if (rewardCounts == null || i >= rewardCounts.Length) break;
			// Enum.Parse throws when a RewardType has no eItemID member of the same name, so both
			// enums must share these names.
			DItem item = new DItem((eItemID)System.Enum.Parse(typeof(eItemID), kvp.Key.ToString()));
			// When rewardIcons is missing or shorter than rewardCounts, null is passed as that
			// entry's icon.
			GUI_2D.Instance.SetRewardGUI(item, kvp.Value, rewardIcons != null && i < rewardIcons.Length ? rewardIcons[i] : null, rewardCounts[i]);
			rewardCounts[i].gameObject.SetActive(true);
			i++;
		}
		// Example: 2 entries and 4 labels leave labels 2 and 3 hidden.
		for (; rewardCounts != null && i < rewardCounts.Length; i++) rewardCounts[i].gameObject.SetActive(false);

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
