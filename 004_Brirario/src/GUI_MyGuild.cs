/*
 * Hosts the guild screen as five tab pages: info, chat, store, events and search. Show picks the
 * starting tab, prepares chat history and restarts a polling coroutine on GUI_2D.Instance. Each
 * frame, Update refetches guild chat through a refresh timestamp kept on ChatManager. A handler
 * subscribed in OnEnable counts unseen messages for the chat tab badge and scans new membership
 * messages to decide whether to refetch guild data. While the user has no guild, the poller asks
 * for the guild ID; when it changes, it fetches the guild, moves to the info page and shows the
 * approval popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GUI_MyGuild : GUI_TabBase
{
	/// <summary>
	/// The coroutine runs on GUI_2D.Instance, not on this component, so it is stopped by hand in
	/// Show before a restart and again in OnDestroy.
	/// </summary>
	Coroutine _checkGuildID;

	/// <summary>
	/// The array index is the tab index: SetDefaultTabs assigns the pages by position, and Show
	/// clamps the requested tab to 0..Length-1.
	/// </summary>
	Type[] pages = new Type[] {
		typeof(GUI_MyGuild_InfoPage),
		typeof(GUI_MyGuild_ChatPage),
		typeof(GUI_MyGuild_StorePage),
		typeof(GUI_MyGuild_EventsPage),
		typeof(GUI_Guild_SearchPage),
	};

	public override IEnumerator Show(params object[] values)
	{
		// try to load actual tab
		if(values.Length > 0 && values[0] != null && values[0] is int)
		{
			// Example: a value of 7 clamps to 4 (the search page) and -2 clamps to 0; a first
			// argument that is not an int leaves FirstSelectedTab unchanged.
			FirstSelectedTab = Mathf.Clamp((int)values[0], 0, pages.Length - 1);
		}
		ChatManager.InitChatHistory();
		yield return base.Show(values);

		// Sets the chat tab badge count to zero, the same call OnMessageArrived makes with its
		// unseen count.
		GetManager.GetTab(1).SetBadgeVisible(0);

		// Stopping the previous poller keeps repeated Show calls from stacking several coroutines.
		if(_checkGuildID != null)
			GUI_2D.Instance.StopCoroutine(_checkGuildID);

		_checkGuildID = GUI_2D.Instance.StartCoroutine(CheckGuildID());

		GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.guild);

        MenuTutorial.Show(MenuTutorial.eID.guildWarEvent, 1, false);
    }

	protected override void SetDefaultTabs()
	{
		GetManager.GetTab(0).Set(pages[0]);
		GetManager.GetTab(1).Set(pages[1]);
		GetManager.GetTab(2).Set(pages[2]);
		GetManager.GetTab(3).Set(pages[3]);
		GetManager.GetTab(4).Set(pages[4]);
		GetManager.GetTab(0).Lock(false);
		GetManager.GetTab(1).Lock(false);
		GetManager.GetTab(2).Lock(false);
		GetManager.GetTab(3).Lock(false);
		GetManager.GetTab(4).Lock(false);
	}

	public void ShowInfoPage()
	{
		// Puts the info page type back into tab 0, which ShowEditPage may have replaced with the
		// edit page.
		GetManager.GetTab(0).Set<GUI_MyGuild_InfoPage>();
		GetManager.SelectTab(0, true);
	}

	public void ShowEditPage()
	{
		GetManager.GetTab(0).Set<GUI_MyGuild_EditPage>();
		GetManager.SelectTab(0, true);
	}

	int _selectedTabIdx;

	/// <summary>
	/// The newest guild chat ID already scanned for membership messages; -1 makes every message
	/// count as new on the first scan.
	/// </summary>
	long _LastChatMessageID = -1;

	protected override void Update()
	{
		base.Update();

		if(User.IsInGuild )
		{
			// chat
			_selectedTabIdx = GetManager.SelectedTabIdx;
			// Refreshes every 5 s while the chat tab (index 1) is selected and every 30 s
			// otherwise. Example: if the last update was at 100 s, a refresh happens after 105 s
			// on the chat tab and after 130 s on any other tab.
			if( (_selectedTabIdx == 1 && ChatManager._lastChatUpdateTime + 5f < Time.realtimeSinceStartup) ||
				(ChatManager._lastChatUpdateTime + 30f < Time.realtimeSinceStartup))
			{
				// The newest ID is recorded before the fetch, so messages the fetch brings in are
				// newer than it and get scanned by OnMessageArrived.
				_LastChatMessageID = ChatManager.GetLastChatMessageID(eChatChannel.guild);

				ChatManager.GetChatMessages(eChatChannel.guild, 0);

				// realtimeSinceStartup ignores Time.timeScale, so the 5 s and 30 s intervals hold
				// even while the game is paused or slowed.
				ChatManager._lastChatUpdateTime = Time.realtimeSinceStartup;
			}
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		// The poller lives on GUI_2D.Instance and would keep running after this object is
		// destroyed.
		if(_checkGuildID != null)
			GUI_2D.Instance.StopCoroutine(_checkGuildID);

		// save messages
		ChatManager.SaveChannelHistory(eChatChannel.guild);
	}

	void OnApplicationQuit()
	{
		// save messages
		ChatManager.SaveChannelHistory(eChatChannel.guild);
	}

	void OnEnable()
	{
		// Removing before adding keeps a single subscription if OnEnable runs twice; removing a
		// handler that is not subscribed does nothing.
		ChatManager.OnMessageArrived[(int)eChatChannel.guild] -= OnMessageArrived;
		ChatManager.OnMessageArrived[(int)eChatChannel.guild] += OnMessageArrived;

		// load guild timers
		if(GuildManager.guildTimers == null || GuildManager.guildTimers.Count == 0)
		{
			// Guild timers are requested only when none are cached yet.
			GuildManager.GetUserTimers(null);
		}
	}

	void OnDisable()
	{
        ChatManager.OnMessageArrived[(int)eChatChannel.guild] -= OnMessageArrived;
	}

	void OnMessageArrived()
	{
		// get unseen chat messages from guild
		int count = 0;
		bool _IsInGuildMessage = false;
		bool _getGuild = false;
		if(User.IsInGuild)
		{
			long _lastChatID = ChatManager.GetLastSeenChatMessageID(eChatChannel.guild);
			List<ChatMessage> chats = ChatManager.GetChannel(eChatChannel.guild);
			if(chats != null)
			{
				// Walks back from the newest message and stops at the first one that is null,
				// already seen or sent by the user. Example: with last seen ID 9 and messages 10,
				// 11 (own), 12 and 13, the count is 2.
				for(int i=chats.Count - 1; i>=0; i--)
				{
					if(chats[i] != null && chats[i].id > _lastChatID && chats[i].userID != User.ID)
					{
						count++;
					}
					else
					{
						break;
					}
				}

				// new requests
				for(int i=chats.Count - 1; i>=0; i--)
				{
					// This second pass ignores the sender and takes every message newer than
					// _LastChatMessageID, stopping at the first older or null one.
					if(chats[i] != null && chats[i].id > _LastChatMessageID)
					{
						switch(chats[i].type)
						{
						// A join also sets _getGuild, which becomes the second argument of
						// GetUsersGuild; kick, leave, promote and demote make the same call with
						// that argument false.
						case eChatMessageType.memberJoin:
						{
							_IsInGuildMessage = true;
							_getGuild = true;
							break;
						}
						case eChatMessageType.memberKick:
						case eChatMessageType.memberLeave:
						case eChatMessageType.memberPromote:
						case eChatMessageType.memberDemote:
						{
							_IsInGuildMessage = true;
							break;
						}
						}
					}
					else
					{
						break;
					}
				}
				// Moves the marker forward so the next arrival scans only messages that came after
				// this one.
				_LastChatMessageID = ChatManager.GetLastChatMessageID(eChatChannel.guild);

				// update page content
				if(_IsInGuildMessage)
				{
					GuildManager.GetUsersGuild(true, _getGuild, false, true, false, null);
				}
			}
		}
		// Runs even outside a guild, where count stays 0 and the badge is cleared.
		GetManager.GetTab(1).SetBadgeVisible(count);
	}

	IEnumerator CheckGuildID()
	{
		// The loop never ends by itself; only StopCoroutine ends it. While the user is in a
		// tutorial (ActualTutorialId not 0), it waits 1 s without sending a request.
		while(true)
		{
			if(User.Me.ActualTutorialId == 0)
			{
				if(!User.IsInGuild)
				{
					GuildManager.GetUsersGuildID(CheckUserGuildID);
				}
				yield return new WaitForSeconds(5);
			}
			else
			{
				yield return new WaitForSeconds(1);
			}
		}
	}

	IEnumerator CheckUserGuildID(params object[] p)
	{
		yield return null;
		if(p.Length > 0 && p[0] != null && p[0] is int)
		{
			int guildid = (int)p[0];
			// The guild is fetched only for a positive ID that differs from LastGuildID, and only
			// outside the tutorial.
			if(User.Me.LastGuildID != guildid && guildid > 0 && User.Me.ActualTutorialId == 0)
			{
				GuildManager.GetUsersGuild(true, false, false, true, false, OnMyRequestApproved);
			}
		}
	}

	IEnumerator OnMyRequestApproved(params object[] p)
	{
		// The check runs again against GuildID at callback time, so the page switch and popup
		// happen only if the fetched guild differs from LastGuildID.
		if(User.Me.LastGuildID != User.Me.GuildID && User.Me.GuildID > 0 && User.Me.ActualTutorialId == 0)
		{
			GUI_MyGuild mg = GUI_2D.Instance.Get<GUI_MyGuild>();
			// A user on the search page stays there; from any other page the screen moves to the
			// info page.
			if(mg != null && !(mg.GetActualPage is GUI_Guild_SearchPage))
			{
				mg.ShowInfoPage();
			}
			// Storing the ID before the popup makes the next poll see the same ID in
			// CheckUserGuildID, so it does not refetch.
			User.Me.LastGuildID = User.Me.GuildID;
			User.Me.AddLastGuildIDToBulk();

			yield return GUI_2D.Instance.ShowIE<GUI_Guild_MyRequestApproved>(User.Me.guildData);
		}
	}
}
