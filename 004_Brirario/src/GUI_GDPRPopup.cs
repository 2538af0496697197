/*
 * Shows a consent popup with OK, cancel, read-privacy and optional close buttons, and reports the
 * user's choice through callbacks passed to Show. Show stores the callbacks, runs the base show,
 * then waits until the panel is no longer shown. Update checks the tapped object each frame and
 * starts the matching close coroutine. Each close coroutine disables input before closing, so only
 * the first tap is acted on, and it calls its callback only after the close finishes.
 */
using Prime31;
using System;
using System.Collections;
using UnityEngine;

public class GUI_GDPRPopup : GUI_Base
{
	public Transform btn_ok;
	public Transform btn_cancel;
	public Transform btn_read;
	public Transform btn_close;
	public TextMesh lbl_title;
	public TextMesh lbl_text;
	public TextMesh lbl_read;

	public GameObject go_anim;

	private Action _onOk;
	private Action _onCancel;

	/// <summary>
	/// Kept across shows: a call to Show with fewer than three values reuses the previous setting.
	/// </summary>
	private bool _needCloseButton;

	public GUI_GDPRPopup()
	{
	}

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		this.gameObject.SetActive(true);
		this.inputEnabled = false;

		// Routes the panel's close action to the cancel path, so that closing it that way runs the
		// cancel callback.
		OnCloseAction = OnCancel;

		if (values.Length > 1)
		{
			_onOk = (Action)values[0];
			_onCancel = (Action)values[1];
		}

		if( values.Length > 2 && values[2] != null && values[2] is bool )
			_needCloseButton = (bool)values[2];

		this.btn_close.gameObject.SetActive(_needCloseButton);
		yield return base.Show();

		// Show's coroutine ends only once the panel is hidden, so a caller yielding on it waits
		// for the user's answer.
		while (this.isShown)
		{
			yield return null;
		}
		yield break;
	}

	protected override void Update()
	{
		base.Update();

		if (GUI_2D.Instance.tappedObject != null && this.inputEnabled)
		{
			if (GUI_2D.Instance.tappedObject == this.btn_ok)
			{
				GUI_2D.Instance.StartCoroutine(this.OnOk());
				return;
			}
			if (GUI_2D.Instance.tappedObject == this.btn_cancel)
			{
				GUI_2D.Instance.StartCoroutine(this.OnCancel());
				return;
			}
			if (GUI_2D.Instance.tappedObject == this.btn_read)
			{
				// Opening the privacy page leaves the popup open with input still enabled.
				OnPrivacy();
			}
			else if( GUI_2D.Instance.tappedObject == this.btn_close)
			{
				GUI_2D.Instance.StartCoroutine(this.OnClose());
				return;
			}
		}
	}

	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation(this.go_anim);
	}

	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_TOP(this.go_anim);
	}

	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM(this.go_anim);
	}

	private IEnumerator OnOk()
	{
		if (this.inputEnabled)
		{
			this.inputEnabled = false;
			yield return GUI_2D.Instance.CloseIE(this);
			if (this._onOk != null)
			{
				this._onOk();
			}
		}
		yield break;
	}

	private IEnumerator OnCancel()
	{
		if (this.inputEnabled)
		{
			this.inputEnabled = false;
			yield return GUI_2D.Instance.CloseIE(this);
			if (this._onCancel != null)
			{
				this._onCancel();
			}
		}
		yield break;
	}

	private void OnPrivacy()
	{
		CGame.OpenPrivacy();
	}
	
	private IEnumerator OnClose()
	{
		if (this.inputEnabled)
		{
			this.inputEnabled = false;
			yield return GUI_2D.Instance.CloseIE(this);
		}
		yield break;
	}
}
