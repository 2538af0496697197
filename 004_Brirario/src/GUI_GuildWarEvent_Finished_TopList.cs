/*
 * Shows the leading guilds of the finished event's leaderboard in a fixed set of row items, and
 * holds the continue button that the parent window watches to move on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_GuildWarEvent_Finished_TopList : MonoBehaviour
{
    public Transform btn_continue;
    public GUI_GuildWarEvent_Ranking_RowItem[] topGuilds;

    private ServerMessage_GuildWarEventEnded ServerMessage;
    private GuildWarEvent_Data EventDatas;
    private GuildWarEvent_Leaderboard Leaderboard;

	public void Init(ServerMessage_GuildWarEventEnded serverMessage, GuildWarEvent_Data eventDatas, GuildWarEvent_Leaderboard leaderboard)
    {
        ServerMessage = serverMessage;
        EventDatas = eventDatas;
        Leaderboard = leaderboard;

        // Rows take leaderboard entries in order; with 3 entries and 5 rows, rows 3 and 4 are
        // refreshed with null, and entries past the last row are not shown.
        for (int i = 0; i < topGuilds.Length; ++i)
        {
            if (leaderboard.guildInfos.Count > i)
            {
                topGuilds[i].Refresh(leaderboard.guildInfos[i]);
            }
            else
            {
                topGuilds[i].Refresh(null);
            }
        }
    }

    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        yield return GUI_2D.Instance.ShowPopupAnim(gameObject, gameObject);
        yield return null;
    }

    public IEnumerator Hide()
    {
        yield return GUI_2D.Instance.HidePopupAnim(gameObject, gameObject);
        gameObject.SetActive(false);
        yield return null;
    }
}
