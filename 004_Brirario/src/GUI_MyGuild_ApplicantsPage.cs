/*
 * Lists the pending membership requests of the user's guild in a scroll list. Show and
 * OnReactivate both rebuild the rows, and only while the user is in a guild. Each rebuild destroys
 * the old rows, clones the prefab once for each non-null request, stacks the clones at a fixed row
 * height and sets the scroll limit. A tap on the close button in Update, or the base class close
 * action, plays a sound and closes the page through GUI_2D.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;


public class GUI_MyGuild_ApplicantsPage : GUI_Base
{
	/// <summary>
	/// The vertical distance between stacked applicant rows, also used to work out the scroll
	/// range.
	/// </summary>
	private const float ROW_HEIGHT = 70.0f;

	public GameObject go_anim;

	// ScrollList
	public GUI_ScrollList_Simple scrollList;
	public GUI_GuildApplicantInfo go_applicantInfoPrefab;
	public GameObject goHasApplicants;
	public GameObject goNoApplicants;

	// Buttons
	public Transform btn_close;

	/// <summary>
	/// The rows made by the last rebuild; this page owns them and destroys them at the start of the
	/// next rebuild.
	/// </summary>
	List<GUI_GuildApplicantInfo> applicants = new List<GUI_GuildApplicantInfo>();

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);

		// Sends the base class's close action to the same handler as the close button.
		OnCloseAction = OnClose;

		RefreshContetnt();
		yield return base.Show(values);
	}

	public override void OnReactivate()
	{
		base.OnReactivate();
		RefreshContetnt();
	}

	protected override void Update ()
	{
		base.Update ();

		if (GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btn_close)
		{
			GUI_2D.Instance.StartCoroutine(OnClose());
		}
	}

	public override void PrepareShowAnim ()
	{
		// HACK: set initial position of show anim to current position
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

	void RefreshContetnt()
	{
		if(User.IsInGuild)
		{
			RefreshApplicantList();
		}
	}

	void RefreshGuildData()
	{
		GuildManager.GetUsersGuild(true, true, false, true, false, null);
	}

	void RefreshApplicantList()
	{
		// Old rows are destroyed first, so reopening the page does not duplicate them.
		for(int i=0; i<applicants.Count; i++)
		{
			GameObject.Destroy(applicants[i].gameObject);
		}
		applicants.Clear();

		if(User.Me.guildData != null && User.Me.guildData.membershipRequests != null)
		{
			GUI_GuildApplicantInfo info;
			// index counts only non-null requests, so null entries leave no gaps. Example: the row
			// at index 2 sits at y = 20 - 2*70 = -120.
			int index = 0;
			float startY = 20;
			for(int i=0; i<User.Me.guildData.membershipRequests.Count; i++)
			{
				if(User.Me.guildData.membershipRequests[i] != null)
				{
					info = (GameObject.Instantiate(go_applicantInfoPrefab, scrollList.container) as GUI_GuildApplicantInfo);
					info.transform.localScale = V3.one;
					// Rows stack downward from startY, one ROW_HEIGHT apart.
					info.transform.localPosition = new Vector3(0, startY - index * ROW_HEIGHT, 0);
					info.gameObject.SetActive(true);

					info.Init(User.Me.guildData.membershipRequests[i]);

					applicants.Add(info);
					index++;
				}
			}

			// clamp scroll position
			scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, index * ROW_HEIGHT - 580);

			// restart scrolling
			Vector3 pos = scrollList.container.localPosition;
			// Puts the container back at y = 0, so each rebuild starts at the top of the list.
			pos.y = 0;
			scrollList.container.localPosition = pos;

			// hide prefab
			go_applicantInfoPrefab.gameObject.SetActive(false);
		}
		// When guild data or its request list is null, the list is already cleared, so the
		// no-applicants view shows.
		goHasApplicants.SetActive(applicants.Count > 0);
		goNoApplicants.SetActive(applicants.Count == 0);
	}

	IEnumerator OnClose()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
		yield return GUI_2D.Instance.CloseIE(this);
	}
}
