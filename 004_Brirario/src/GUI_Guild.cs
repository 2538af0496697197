/*
 * Guild screen for players without a guild, with recommendation, search and create tabs. Show
 * reads an optional start argument, then starts a polling loop that opens GUI_MyGuild once the
 * player is in a guild and shows an approval popup when a guild request has been accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Guild: GUI_TabBase
{
    /// <summary>
    /// Page types for tabs 0 to 2; Show can replace the first with a passed Type, and the change
    /// stays on this instance for later Shows.
    /// </summary>
    private Type[] pages = { typeof(GUI_Guild_RecommendationPage),typeof(GUI_Guild_SearchPage),typeof(GUI_Guild_CreatePage)};

    public override IEnumerator Show(params object[] values)
    {
        // An int first argument picks the starting tab; a Type replaces the first page and opens
        // tab 0.
        if (values.Length > 0 && values[0] != null)
        {
            if (values[0] is int)
            {
                FirstSelectedTab = (int)values[0];
            }
            if(values[0] is Type)
            {
                pages[0] = (Type)values[0];
                FirstSelectedTab = 0;
            }
        }
        yield return base.Show(values);

        StartCoroutine(CheckGuildID());
        GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.guild);
    }

    protected override void SetDefaultTabs()
    {
        GetManager.GetTab(0).Set(pages[0]);
        GetManager.GetTab(1).Set(pages[1]);
        GetManager.GetTab(2).Set(pages[2]);
    }

    public void ShowCreatePage()
    {
        GetManager.SelectTab(2, true);
    }

    IEnumerator CheckGuildID()
    {        
        // Polls every 5 seconds outside tutorials and every second during one, for as long as this
        // component's coroutines run.
        while (true)
        {
            if (User.Me.ActualTutorialId == MenuTutorial.eID.None)
            {
                if (!User.IsInGuild)
                {
                    // Asks for the player's guild ID; CheckUserGuildID handles the answer.
                    GuildManager.GetUsersGuildID(CheckUserGuildID);
                }
                else
                {
                    yield return OnClose();
                    GUI_2D.Instance.Show<GUI_MyGuild>();
                }
                yield return new WaitForSeconds(5f);
            }
            else
                yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator CheckUserGuildID(params object[] p)
    {
        yield return null;
        if (p.Length > 0 && p[0] != null && p[0] is int)
        {
            int guildid = (int)p[0];
            // Fetches the guild only for a positive ID that differs from LastGuildID, e.g.
            // LastGuildID 0 and a returned 42.
            if (User.Me.LastGuildID != guildid && guildid > 0 && User.Me.ActualTutorialId == MenuTutorial.eID.None)
            {
                GuildManager.GetUsersGuild(true, false, false, true, false, OnMyRequestApproved);
            }
        }
    }

    IEnumerator OnMyRequestApproved(params object[] p)
    {
        // Updating and saving LastGuildID makes later callbacks with the same GuildID skip, so the
        // approval popup appears once per guild.
        if (User.Me.LastGuildID != User.Me.GuildID && User.Me.GuildID > 0 && User.Me.ActualTutorialId == MenuTutorial.eID.None)
        {
            GUI_MyGuild mg = GUI_2D.Instance.Get<GUI_MyGuild>();
            if (mg != null && !(mg.GetActualPage is GUI_Guild_SearchPage))
            {
                mg.ShowInfoPage();
            }
            User.Me.LastGuildID = User.Me.GuildID;
            User.Me.AddLastGuildIDToBulk();
            yield return GUI_2D.Instance.ShowIE<GUI_Guild_MyRequestApproved>(User.Me.guildData);
        }
    }
}
