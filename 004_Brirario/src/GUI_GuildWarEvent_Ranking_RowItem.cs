/*
 * One guild's row in a ranking list. Refresh fills the rank, tag, name, formatted points and score
 * type from a GuildRankInfo, or shows dashes when given null. It also keeps the guild ID so that
 * OnTap can open that guild's info. The rank label, score-type label and highlight object are
 * optional and are skipped when unassigned.
 */
using UnityEngine;

public class GUI_GuildWarEvent_Ranking_RowItem : MonoBehaviour
{
    public TextMesh lbl_Rank;
    public TextMesh lbl_Tag;
    public TextMesh lbl_Name;
    public TextMesh lbl_Points;
    public TextMesh lbl_scoreType;
    public GameObject go_IsMe;

    /// <summary>
    /// -1 marks a row that shows no guild.
    /// </summary>
    private int guildID = -1;

    public void Refresh(GuildRankInfo guildRankInfo)
    {
        if (guildRankInfo != null)
        {
            if (lbl_Rank != null)
            {
                lbl_Rank.SetText(guildRankInfo.Rank + ".", eFont.Font1, true);
            }
            lbl_Tag.SetText("[" + guildRankInfo.Tag + "]", eFont.Font1, true);
            lbl_Name.SetText(guildRankInfo.Name, eFont.Font1, true);
            lbl_Points.SetText(Util.FormatCash(guildRankInfo.Points), eFont.Font1, true);
            if (lbl_scoreType != null)
            {
                lbl_scoreType.SetText(GuildWarManager.Instance.GetLeaderboardType() == 2 ? "Wars Won" : "War Points", eFont.Font1, true);
            }
            if (go_IsMe != null)
            {
                // The highlight is on only for the player's own guild.
                go_IsMe.SetActive(guildRankInfo.GuildID == User.Me.GuildID);
            }
            guildID = guildRankInfo.GuildID;
        }
        else
        {
            if (lbl_Rank != null)
            {
                lbl_Rank.SetText("-", eFont.Font1, true);
            }
            lbl_Tag.SetText(string.Empty, eFont.Font1, true);
            lbl_Name.SetText("-", eFont.Font1, true);
            lbl_Points.SetText("-", eFont.Font1, true);
            if (go_IsMe != null)
            {
                go_IsMe.SetActive(false);
            }
            guildID = -1;
        }
    }

    public void OnTap()
    {
        // Only positive IDs open guild info, so dashed rows, which hold -1, ignore taps.
        if (guildID > 0)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowGuildInfo(guildID));
        }
    }
}
