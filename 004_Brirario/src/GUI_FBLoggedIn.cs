/*
 * Shows the name and avatar of the UserInfo passed in values[0] and waits for OK. A tap on btn_ok
 * and the close action both run OnOk, which plays a click and closes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the profile found for the signed-in account (values[0]: UserInfo); OK closes.
/// </summary>
public class GUI_FBLoggedIn : GUI_Base
{
	public Transform btn_ok;
	public TextMesh lbl_name;
	public GUI_Avatar avatar;
	public GameObject go_anim;

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnOk;

		UserInfo user = (UserInfo)values[0];
		lbl_name.SetText(user.Name);
		avatar.Init(user.AvatarID);

		// The loop after base.Show keeps this coroutine running until the screen hides, so a
		// caller that yields on Show resumes after OK.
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
		// Clearing the flag first keeps a second tap from starting another close.
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
