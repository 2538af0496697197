/*
 * Opens the guild war event screen for one event ID with four tabs, and picks the first tab's page
 * and which tabs are locked from the event's status. Show reads the status and stores the first
 * page type in pages[0] and the results flag in isResults, then hands off to base.Show.
 * SetDefaultTabs reads those fields, gives every tab the same event ID and, in results mode, locks
 * all tabs but tab 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RDG;

public class GUI_GuildWarEvent : GUI_TabBase
{
    private int eventID;
    private bool isResults;
    private GuildWarEvent_EventInfo eventInfo;

    private Type[] pages = new Type[] { typeof(GUI_GuildWarEvent_ActiveInfoPage), typeof(GUI_GuildWarEvent_Ranking), typeof(GUI_GuildWarEvent_MyGuild), typeof(GUI_GuildWarEvent_HowToPlay) };

    public override IEnumerator Show(params object[] values)
    {
        // values[0] must be a boxed int event ID. The optional values[1] sets the initial tab only
        // when it is an int.
        eventID = (int)values[0];
        if (values.Length > 1 && values[1] != null && values[1] is int)
            FirstSelectedTab = (int)values[1];

        // A null result here means no info is cached for this ID. It is handled below as results
        // mode, but the requested first tab is kept.
        eventInfo = GuildWarEventManager.Instance.GetGuildWarEvent_EventInfo(eventID);
        if (eventInfo != null)
        {
            switch (eventInfo.Status)
            {
                case eGuildWarEvent_Status.inactive:
                    pages[0] = typeof(GUI_GuildWarEvent_UpcomingInfoPage);
                    isResults = false;
                    break;
                case eGuildWarEvent_Status.running:
                case eGuildWarEvent_Status.waiting_to_finish:
                    pages[0] = typeof(GUI_GuildWarEvent_ActiveInfoPage);
                    isResults = false;
                    break;
                // A finished event opens on tab 1 even if values[1] asked for another tab, because
                // tab 1 is the only tab left unlocked in results mode.
                case eGuildWarEvent_Status.finished:
                    pages[0] = typeof(GUI_GuildWarEvent_ActiveInfoPage);
                    isResults = true;
                    FirstSelectedTab = 1;
                    break;
            }
        }
        else
        {
            pages[0] = typeof(GUI_GuildWarEvent_ActiveInfoPage);
            isResults = true;
        }

        yield return base.Show(values);

        GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.guildWars);
        SoundManager.Instance.PlayMenuMusic(true);
        yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.guild_event);
    }

    protected override void SetDefaultTabs()
    {
        GetManager.GetTab(0).Set(pages[0], new object[] { eventID });
        GetManager.GetTab(1).Set(pages[1], new object[] { eventID });
        GetManager.GetTab(2).Set(pages[2], new object[] { eventID });
        GetManager.GetTab(3).Set(pages[3], new object[] { eventID });

        // Tab 1 (pages[1]) is never locked here, so results mode leaves only that page usable.
        GetManager.GetTab(0).Lock(isResults);
        GetManager.GetTab(2).Lock(isResults);
        GetManager.GetTab(3).Lock(isResults);
    }
}
