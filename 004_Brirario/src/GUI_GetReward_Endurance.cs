/*
 * Shows a daily showdown result from values[0] and waits for OK. It displays the place number, the
 * name and icon of the new league looked up through EnduranceManager, and the reward's first item
 * when there is one. A tap on btn_ok and the close action both run OnOk.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The daily showdown result (values[0]: ServerMessage_DailyShowdownEnded): place, league and the
/// reward of the message; OK closes.
/// </summary>
public class GUI_GetReward_Endurance : GUI_Base
{
	public Transform btn_ok;
	public TextMesh lbl_position;
	public TextMesh lbl_league_name;
	public ZZSprite zzLeagueIcon;
	public GUI_ItemDisplaySlot rewardSlot;
	public GameObject go_anim;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnOk;

		ServerMessage_DailyShowdownEnded message = (ServerMessage_DailyShowdownEnded)values[0];
		// Position is formatted with FormatCash, the same formatter GUI_ForgeStart uses for its
		// coin price.
		lbl_position.SetText(Util.FormatCash(message.Position));
		// NewLeagueID is cast to eLeagueID for both the name and the icon lookups.
		lbl_league_name.SetText(EnduranceManager.GetLeagueName((eLeagueID)message.NewLeagueID));
		zzLeagueIcon.Set(EnduranceManager.GetLeagueIcon((eLeagueID)message.NewLeagueID));
		// A null or empty reward hides the slot; with several items only the first is shown.
		if (message.Reward != null && message.Reward.Items.Count > 0)
		{
			rewardSlot.gameObject.SetActive(true);
			rewardSlot.SetItem(message.Reward.GetFirstItem().Key, message.Reward.GetFirstItem().Value, false, true, false, true);
		}
		else
		{
			rewardSlot.gameObject.SetActive(false);
		}

		// The loop after base.Show holds this coroutine until the screen hides, so a caller that
		// yields on Show resumes only after OK.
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
		// The flag is cleared before the sound and close, so a repeated tap during the hide
		// animation does nothing.
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
