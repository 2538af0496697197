/*
 * Lets the player pick an age between MIN_AGE and MAX_AGE and stores it on OK. Show starts the
 * counter from User.Me.Age when one is set. Update moves the counter by one for each tap on minus
 * or plus. OnOk writes the age to User.Me, calls AddAgeToBulk, saves and closes. The close action
 * is marked unavailable here.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Asks the player's age (GDPR age gate): minus and plus change it, OK keeps it in User.Me.Age.
/// </summary>
public class GUI_AgeVerification : GUI_Base
{
	public Transform btn_ok;
	public Transform btn_minus;
	public Transform btn_plus;
	public TextMesh lbl_age;
	public GameObject go_anim;

	const int MIN_AGE = 1; // chosen: the youngest age the gate offers
	const int MAX_AGE = 99; // chosen: the oldest age the gate offers
	/// <summary>
	/// The counter lives on the instance, so when User.Me.Age is 0 or less a reopened screen shows
	/// the last value it held.
	/// </summary>
	int age = 18;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		inputEnabled = false;
		isCloseActionAvailable = false;

		if (User.Me.Age > 0) age = User.Me.Age;
		RefreshAge();

		// base.Show turns input on after the show animation; the loop that follows keeps this
		// coroutine alive until the screen hides, so a caller that yields on Show resumes after
		// OK.
		yield return base.Show();

		while (isShown) yield return 0;
	}

	void RefreshAge()
	{
		lbl_age.SetText(age.ToString());
	}

	protected override void Update()
	{
		base.Update();
		if (!inputEnabled || GUI_2D.Instance.tappedObject == null) return;

		if (GUI_2D.Instance.tappedObject == btn_minus)
		{
			// Example: at 1, another minus gives Max(1, 0) = 1, and at 99 plus gives Min(99, 100)
			// = 99, so the counter stays in range.
			age = Mathf.Max(MIN_AGE, age - 1);
			RefreshAge();
		}
		else if (GUI_2D.Instance.tappedObject == btn_plus)
		{
			age = Mathf.Min(MAX_AGE, age + 1);
			RefreshAge();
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
			// The age is set on User.Me before AddAgeToBulk and SaveData, and both run before the
			// close animation starts.
			User.Me.Age = age;
			User.Me.AddAgeToBulk();
			User.SaveData();
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
