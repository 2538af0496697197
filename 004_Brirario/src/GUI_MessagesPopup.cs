/*
 * Lists the unread messages, one title per row button, and hides the rows that have no message.
 * Show subscribes to MessageSystem's read success and failure events, and OnDestroy unsubscribes
 * from them. A row tap runs that message's OnReadButton coroutine. Either read outcome closes
 * GUI_Validating, and OnReactivate then refreshes the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's inbox (MessageSystem): one row per message, newest first; tapping a row runs that
/// message's read action, and the server's answer (read or not) closes the validating overlay and
/// lists the inbox again.
/// </summary>
public class GUI_MessagesPopup : GUI_Base
{
	public Transform btn_close;
	public Transform[] btn_rows;
	public TextMesh[] lbl_rows;
	public GameObject go_anim;

	readonly List<ServerMessage> shown = new List<ServerMessage>();

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnClose;

		// Removing the handler before adding it keeps one handler per event, however many times
		// Show runs.
		MessageSystem.Instance.OnReadMessageSuccess -= OnReadMessageSuccess;
		MessageSystem.Instance.OnReadMessageSuccess += OnReadMessageSuccess;
		MessageSystem.Instance.OnReadMessageFailed -= OnReadMessageFailed;
		MessageSystem.Instance.OnReadMessageFailed += OnReadMessageFailed;

		Refresh();

		yield return base.Show();
	}

	public void Refresh()
	{
		shown.Clear();
		if (MessageSystem.Instance != null && MessageSystem.Instance.Messages != null)
		{
			// Only unread messages are kept, so a message that has been read drops out on the next
			// Refresh.
			shown.AddRange(MessageSystem.Instance.Messages.FindAll(m => !m.IsRead));
			// Comparing b to a sorts in descending order, so a message that arrived later comes
			// before one that arrived earlier.
			shown.Sort((a, b) => b.ArriveDate.CompareTo(a.ArriveDate));
		}
		// With 3 unread messages and 5 rows, rows 0–2 get titles and rows 3–4 are hidden; unread
		// messages beyond the row count are not shown.
		for (int i = 0; i < btn_rows.Length; i++)
		{
			bool has = i < shown.Count;
			btn_rows[i].gameObject.SetActive(has);
			if (has) lbl_rows[i].SetText(shown[i].Title);
		}
	}

	protected override void OnDestroy()
	{
		// Unsubscribes so MessageSystem no longer calls into a destroyed popup.
		MessageSystem.Instance.OnReadMessageSuccess -= OnReadMessageSuccess;
		MessageSystem.Instance.OnReadMessageFailed -= OnReadMessageFailed;
		base.OnDestroy();
	}

	// The inbox is on top again when the overlay closes, and OnReactivate lists it again.
	void OnReadMessageSuccess()
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// The error code is not used; a failure closes the overlay just as a success does.
	/// </summary>
	void OnReadMessageFailed(int errorCode)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	public override void OnReactivate()
	{
		base.OnReactivate();
		Refresh();
	}

	protected override void Update()
	{
		base.Update();
		if (!inputEnabled || GUI_2D.Instance.tappedObject == null) return;

		if (GUI_2D.Instance.tappedObject == btn_close)
		{
			GUI_2D.Instance.StartCoroutine(OnClose());
			return;
		}
		// The loop is bounded by both counts, so a tap maps only to a row that holds a message.
		for (int i = 0; i < btn_rows.Length && i < shown.Count; i++)
		{
			if (GUI_2D.Instance.tappedObject == btn_rows[i])
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
				GUI_2D.Instance.StartCoroutine(shown[i].OnReadButton());
			}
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
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
