/*
 * Shows the profile's achievements page as a standalone screen. Show fills the page before the
 * base show animation runs. Closing starts either from a tap on btn_close, seen in Update, or from
 * OnCloseAction; both run OnClose.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The achievements screen opened from the "more" menu: the profile's achievements page on its own.
/// </summary>
public class GUI_Achievements : GUI_Base
{
	public Transform btn_close;
	public GUI_MyProfile_AchievementsPage page;
	public GameObject go_anim;

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnClose;

		// The page is awaited before base.Show, so it is filled before the show animation plays
		// and before input is turned on.
		if (page != null) yield return GUI_2D.Instance.StartCoroutine(page.Show());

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
		// Clearing inputEnabled first means a second tap or back-key press during CloseIE is
		// ignored.
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
