/*
 * Shows the guild chat page inside a slide-in popup with a close button. Show waits for the chat
 * page's own Show coroutine to finish and only then runs the base Show.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The guild chat over the guild-war map: the guild chat page in a popup.
/// </summary>
public class GUI_GuildWar_ChatPopup : GUI_Base
{
	public Transform btn_close;
	public GUI_MyGuild_ChatPage chatPage;
	public GameObject go_anim;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnClose;

		// The chat page's Show runs on GUI_2D's coroutine runner and is awaited, so its content is
		// ready before the popup's own show begins.
		yield return GUI_2D.Instance.StartCoroutine(chatPage.Show());
		yield return base.Show();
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
