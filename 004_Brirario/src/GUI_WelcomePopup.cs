/*
 * Shows the welcome popup with a slide sound, then keeps Show running until the popup is no longer
 * shown. A tap on btn_ok or the close action runs OnOk, which plays a click and closes the popup
 * once.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The first popup of the menu tutorial; OK closes it and the tutorial goes on.
/// </summary>
public class GUI_WelcomePopup : GUI_Base
{
	public Transform btn_ok;
	public GameObject go_anim;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnOk;

		yield return base.Show();

		while (isShown) yield return 0;
	}

	protected override void Update()
	{
		base.Update();
		if (inputEnabled && GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn_ok)
		{
			// Started on GUI_2D rather than on this popup, so the close coroutine goes on even if
			// this object gets deactivated.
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
			// Cleared first, so a second tap during the close does nothing.
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
