/*
 * Shows a single guild-war event panel for one of three tabs: active, upcoming or finished. Show
 * asks GuildWarEventManager for fresh event info and picks the first tab that has an event, and
 * SetSubMenu rebuilds the panel through Init whenever the tab changes. New event info forces the
 * current tab to rebuild, and an opened guild-war connection triggers another info request, so the
 * panel follows server updates while the page is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_MyGuild_EventsPage : GUI_TabPage
{
	public GUI_MyGuild_EventsPage_Event pEventPanel;
	public GUI_ScrollList_Simple scrollList;

	[Header("SubMenus")]
	public GameObject[] go_submenu_selection;
	public Transform btn_submenu_active;
	public Transform btn_submenu_upcoming;
	public Transform btn_submenu_finished;

	/// <summary>
	/// Index of the shown tab: 0 active, 1 upcoming, 2 finished; -1 means none yet.
	/// </summary>
	private int actualSubMenuIdx;

	/// <summary>
	/// Panels built by Init; Init destroys and clears them before building, so at most one exists
	/// at a time.
	/// </summary>
	private List<GUI_MyGuild_EventsPage_Event> goEvents = new List<GUI_MyGuild_EventsPage_Event>();

	// ------------------------------------------------------------
	// ABSTRACTS
	// ------------------------------------------------------------
	public override IEnumerator Show(params object[] values)
	{
		// -1 matches no tab, so the next SetSubMenu call rebuilds even if it picks the same tab as
		// before.
		this.actualSubMenuIdx = -1;

		// Refresh the event informations
		GuildWarEventManager.Instance.GuildWarEvent_GetAllEventInfo();

		this.SelectSubMenu();

		yield return base.Show(values);

		yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
		yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.guild_event);

		MenuTutorial.Show(MenuTutorial.eID.guildWarEvent, 2);
	}

	protected override void Update()
	{
		base.Update();

		if (GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == this.btn_submenu_active)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

				this.SetSubMenu(0);
			}
			else if (GUI_2D.Instance.tappedObject == this.btn_submenu_upcoming)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

				this.SetSubMenu(1);
			}
			else if (GUI_2D.Instance.tappedObject == this.btn_submenu_finished)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

				this.SetSubMenu(2);
			}
		}
	}

	private void OnEnable()
	{
		GuildWarEventManager.Instance.OnActualEventInfoArrived -= OnActualEventInfoArrived;
		GuildWarEventManager.Instance.OnActualEventInfoArrived += OnActualEventInfoArrived;

		ServerSocketCommunication.Instance.OnGuildwarConnectionOpen -= this.OnGuildwarConnectionOpen;
		ServerSocketCommunication.Instance.OnGuildwarConnectionOpen += this.OnGuildwarConnectionOpen;
	}

	private void OnDisable()
	{
		GuildWarEventManager.Instance.OnActualEventInfoArrived -= OnActualEventInfoArrived;

		ServerSocketCommunication.Instance.OnGuildwarConnectionOpen -= this.OnGuildwarConnectionOpen;
	}

	// ------------------------------------------------------------
	// METHODS
	// ------------------------------------------------------------
	private void SelectSubMenu()
	{
		// Prefers active, then upcoming, then finished; with no event at all it falls back to the
		// active tab, whose Init then builds no panel.
		if(GuildWarEventManager.Instance.actualGuildWarEvent != null)
		{
			this.SetSubMenu(0);
		}
		else if (GuildWarEventManager.Instance.nextGuildWarEvent != null)
		{
			this.SetSubMenu(1);
		}
		else if (GuildWarEventManager.Instance.lastGuildWarEvent != null)
		{
			this.SetSubMenu(2);
		}
        else
        {
            this.SetSubMenu(0);
        }
	}

	private void SetSubMenu(int subMenuIdx, bool forceRefresh = false)
	{
		// Re-selecting the shown tab is ignored unless forceRefresh is set, as it is when new
		// event info arrives.
		if (this.actualSubMenuIdx == subMenuIdx && !forceRefresh)
		{
			return;
		}
		this.actualSubMenuIdx = subMenuIdx;
		for (int i = 0; i < go_submenu_selection.Length; i++)
		{
			this.go_submenu_selection[i].SetActive(i == this.actualSubMenuIdx);
		}

		switch (this.actualSubMenuIdx)
		{
			case 0:
				// Only the active event carries this guild's info; the other tabs pass null, so
				// their rank and points show "-".
				Init(GuildWarEventManager.Instance.actualGuildWarEvent, GuildWarEventManager.Instance.actualGuildWarEventGuildInfo);
				break;
			case 1:
				Init(GuildWarEventManager.Instance.nextGuildWarEvent, null);
				break;
			case 2:
				Init(GuildWarEventManager.Instance.lastGuildWarEvent, null);
				break;
		}
	}

	private void Init(GuildWarEvent_EventInfo eventInfo, GuildWarEvent_GuildInfo guildInfo)
	{
        if (this.goEvents != null)
        {
            foreach (GUI_MyGuild_EventsPage_Event ep in this.goEvents)
            {
                Object.Destroy(ep.gameObject);
            }
        }
        this.goEvents.Clear();

        if (eventInfo != null)
        {
            // The panel is cloned from the pEventPanel template under the scroll container, and
            // the template itself is hidden afterwards.
            var go = Object.Instantiate<GUI_MyGuild_EventsPage_Event>(pEventPanel, scrollList.container);
            go.transform.localPosition = new Vector3(250f, 0f, 0.1f);

            go.Init(eventInfo, guildInfo);
            go.gameObject.SetActive(true);
            this.goEvents.Add(go);

            this.scrollList.isScrollingEnabled = false;
        }

		pEventPanel.gameObject.SetActive(false);
	}

	public GUI_MyGuild_EventsPage_Event GetActualEventForTutorial()
	{
		// Returns the built panel whose event ID matches the current active event, or null when
		// none matches, such as while another tab is shown.
		if (this.goEvents != null && GuildWarEventManager.Instance.actualGuildWarEvent != null)
		{
			foreach (GUI_MyGuild_EventsPage_Event eventPage in this.goEvents)
			{
				if (eventPage != null && eventPage.EventInfo != null && eventPage.EventInfo.ID == GuildWarEventManager.Instance.actualGuildWarEvent.ID)
				{
					return eventPage;
				}
			}
		}

		return null;
	}

	// ------------------------------------------------------------
	// EVENT HANDLERS
	// ------------------------------------------------------------
	private void OnActualEventInfoArrived(GuildWarEvent_EventInfo eventInfo)
	{
		// Rebuilds the current tab even though its index is unchanged.
		this.SetSubMenu(this.actualSubMenuIdx, true);
	}

	private void OnGuildwarConnectionOpen()
	{
		GuildWarEventManager.Instance.GuildWarEvent_GetAllEventInfo();
	}
}
