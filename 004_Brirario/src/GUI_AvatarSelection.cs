/*
 * Lets the player cycle through avatars and confirm one. Each prev or next tap writes the
 * neighbouring avatar's ID straight into User.Me.AvatarID and redraws the portrait, so the choice
 * already holds before OK. OnOk marks the avatar as set, saves, refreshes the top bar's avatar and
 * closes. OnCloseAction is also OnOk, so the close action confirms rather than cancels.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Picks the player's avatar: previous and next step through the avatars, OK keeps the shown one.
/// values[0] true when opened from the profile (it can then be closed without choosing).
/// </summary>
public class GUI_AvatarSelection : GUI_Base
{
	public Transform btn_ok;
	public Transform btn_prev;
	public Transform btn_next;
	public GUI_Avatar avatar;
	public GameObject go_anim;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		inputEnabled = false;
		// values may be empty; unless the first value is true, the close action is marked
		// unavailable.
		bool fromProfile = values.Length > 0 && (bool)values[0];
		isCloseActionAvailable = fromProfile;
		OnCloseAction = OnOk;

		avatar.Init(User.Me.AvatarID);

		yield return base.Show();

		while (isShown) yield return 0;
	}

	protected override void Update()
	{
		base.Update();
		if (!inputEnabled || GUI_2D.Instance.tappedObject == null) return;

		if (GUI_2D.Instance.tappedObject == btn_prev)
		{
			// The neighbour of the current ID is stored on User.Me at once, not only when OK is
			// tapped.
			User.Me.AvatarID = AvatarDatas.GetPrevAvatar(User.Me.AvatarID).ID;
			avatar.Init(User.Me.AvatarID);
		}
		else if (GUI_2D.Instance.tappedObject == btn_next)
		{
			User.Me.AvatarID = AvatarDatas.GetNextAvatar(User.Me.AvatarID).ID;
			avatar.Init(User.Me.AvatarID);
		}
		else if (GUI_2D.Instance.tappedObject == btn_ok)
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
			// IsAvatarSet goes out in the same SaveData call, and the top bar is refreshed only
			// when GUI_2D has one.
			User.IsAvatarSet = true;
			User.SaveData();
			if (GUI_2D.Instance.guiTopBar != null) GUI_2D.Instance.guiTopBar.RefreshAvatar();
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
