/*
 * Tabbed results screen for a finished guild war event. Show stores the event ID and a results
 * object from its arguments before it waits on the base Show. SetDefaultTabs gives each of the
 * three tabs a page type, the event ID and either the results' leaderboard or its guild info.
 */
using DG.Tweening;
using System.Collections;
using TbsFramework.Managers;
using UnityEngine;

public class GUI_GuildWarEventResults : GUI_TabBase
{
    private System.Type[] pages = new System.Type[]
    {
        typeof(GUI_GuildWarEventResults_SummaryPage),
        typeof(GUI_GuildWarEvent_Ranking),
        typeof(GUI_GuildWarEvent_MyGuild)
    };

    private int eventID;
    private GuildWarEvent_Results result;

    public override IEnumerator Show(params object[] values)
    {
        // values[0] must hold an int, and values[1] a GuildWarEvent_Results or null.
        eventID = (int)values[0];
        result = (GuildWarEvent_Results)values[1];

        yield return base.Show(values);
        GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.guildWars);
    }

    protected override void SetDefaultTabs()
    {
        // When result is null every tab gets a null payload. The Ranking page then requests the
        // leaderboard itself, and the summary page leaves its ranking rows as they were.
        GetManager.GetTab(0).Set(pages[0], eventID, result != null ? result.LeaderBoard : null);
        GetManager.GetTab(1).Set(pages[1], eventID, result != null ? result.LeaderBoard : null);
        GetManager.GetTab(2).Set(pages[2], eventID, result != null ? result.GuildInfo : null);
    }
}
